/*
 * Restyles FlexGrid cells after the default styling when the grid is a CUiCPGrid. Non-header cells
 * that the grid reports as disabled get a dark gray background and dark gray text, so their text
 * blends in. Text cells are set bold or normal depending on whether the grid says they should be
 * marked with an expression.
 */
using C1.WPF.FlexGrid;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolroTor.GenericConceptualConveyor
{
    public class CApCPCellFactory : CellFactory
    {
        public override void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
            // The base styling runs first, so the background, foreground and weight set below are
            // applied on top of it.
            base.ApplyCellStyles(grid, cellType, range, bdr);

            if (grid != null && grid is CUiCPGrid)
            {
                int col = range.Column;
                int row = range.Row;

                // Cells with negative or out-of-range indexes are skipped before the grid is asked
                // about them.
                if ((row >= 0 && col >= 0) && (row < grid.Rows.Count) && (col < grid.Columns.Count) &&
                    cellType != CellType.RowHeader && (grid as CUiCPGrid).ShouldDisableCell(row, col))
                {
                    bdr.Background = new SolidColorBrush(Colors.DarkGray);
                    TextBlock tb = bdr.Child as TextBlock;
                    if (tb != null)
                    {
                        tb.Foreground = new SolidColorBrush(Colors.DarkGray);
                    }
                }
                // Both branches assign the weight, so the result never depends on what the
                // TextBlock had before.
                TextBlock txtbl = bdr.Child as TextBlock;
                if (txtbl != null && cellType != CellType.RowHeader)
                {
                    if ((grid as CUiCPGrid).ShouldMarkWithExpression(row, col))
                    {
                        txtbl.FontWeight = System.Windows.FontWeights.Bold;
                    }
                    else
                    {
                        txtbl.FontWeight = System.Windows.FontWeights.Normal;
                    }
                }
            }
        }
    }
}
