// Stand-in for the third-party WPF grid (C1.WPF.FlexGrid, assembly C1.WPF.FlexGrid.4); not the vendor's code.
// The selected items, the cell values by row and column, cell styles applied on Invalidate, and a click
// told to its handlers after the mouse button is let go. Rows keep their height (AutoSizeRows does nothing).
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF.FlexGrid
{
    public enum CellType
    {
        None,
        Cell,
        ColumnHeader,
        RowHeader
    }

    public partial class CellFactory
    {
        /// <summary>Styles a cell after its content is made.</summary>
        public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
        }
    }

    public partial class C1FlexGrid
    {
        public bool AutoGenerateColumns { get; set; }

        public event EventHandler ScrollPositionChanged;

        public event MouseButtonEventHandler Click;

        /// <summary>The data item of the current row; setting it selects that item's row alone.</summary>
        public object SelectedItem
        {
            get { return m_selection.Row >= 0 && m_selection.Row < m_rows.Count ? m_rows[m_selection.Row].DataItem : null; }
            set
            {
                Row row = m_rows.FirstOrDefault(x => Equals(x.DataItem, value));
                Select(row == null ? -1 : m_rows.IndexOf(row), Math.Max(m_selection.Column, 0));
            }
        }

        /// <summary>The data items of the selected rows.</summary>
        public IList SelectedItems
        {
            get { return m_rows.Selected.Select(x => x.DataItem).ToList(); }
        }

        /// <summary>The value a cell shows: the column's property of the row's data item.</summary>
        public object this[int row, int column]
        {
            get
            {
                string property = m_columns[column].BoundPropertyName;
                object item = m_rows[row].DataItem;
                return property == null || item == null ? null : item.GetType().GetProperty(property).GetValue(item, null);
            }
        }

        /// <summary>Selects the rows from row1 to row2; the current cell becomes (row2, column2).</summary>
        public void Select(int row1, int column1, int row2, int column2, bool scrollIntoView)
        {
            for (int i = 0; i < m_rows.Count; i++)
            {
                m_rows[i].Selected = i >= Math.Min(row1, row2) && i <= Math.Max(row1, row2);
            }
            Selection = new CellRange(row2, column2);
            if (scrollIntoView)
            {
                ScrollIntoView(row2, column2);
            }
        }

        public void AutoSizeRows(int row1, int row2, double extraSpace, bool includeHeaders)
        {
        }

        /// <summary>Applies the cell factory's styles to the cells again.</summary>
        public void Invalidate()
        {
            if (m_cellsPanel == null)
            {
                return;
            }
            UpdateSelectionVisuals();
            foreach (Border border in m_cellsPanel.Children.OfType<Border>().Where(x => x.Tag is CellRange))
            {
                GetCellFactory().ApplyCellStyles(this, CellType.Cell, (CellRange)border.Tag, border);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Click?.Invoke(this, e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollPositionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
