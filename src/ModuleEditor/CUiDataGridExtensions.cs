using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SolroTor.ModuleEditor
{
    /// <summary>
    /// Finds the header and cell containers of a DataGrid.
    /// </summary>
    internal static class CUiDataGridExtensions
    {
        /// <summary>
        /// The header of the column at that display index, or null when it is not realised.
        /// </summary>
        public static DataGridColumnHeader GetColumnHeaderFromColumn(this DataGrid dataGrid, int column)
        {
            DataGridColumnHeadersPresenter presenter = FindChild<DataGridColumnHeadersPresenter>(dataGrid);
            if (presenter == null)
            {
                return null;
            }
            return (DataGridColumnHeader)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }

        /// <summary>
        /// The cell of that row and column; the row is scrolled into view when it is not realised.
        /// </summary>
        public static DataGridCell GetCell(this DataGrid dataGrid, int row, int column)
        {
            DataGridRow rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(row);
            if (rowContainer == null)
            {
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[row]);
                rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(row);
            }
            DataGridCellsPresenter presenter = rowContainer == null ? null : FindChild<DataGridCellsPresenter>(rowContainer);
            return presenter == null ? null : (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }

        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
