/*
 * Extension methods for rearranging and hiding parts of a WPF Grid by moving cell contents and row
 * or column definitions. Every operation locates cell content through GetChild, which scans
 * Grid.Children by their attached row and column. Swaps reassign those attached values and then
 * reorder the definition collections, so widths and heights travel with their contents.
 * ReorderColumns builds on SwapColumns, ColumnDefinitionEx.Index and IsSplitter to put named
 * columns into a given order while stepping past splitter columns. RowDefinitionEx collapses and
 * restores rows, keeping the last saved absolute row height in a static field shared by all rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public static class GridEx
    {
        public static bool SwapRows( this Grid grid, int row1, int row2 )
        {
            // An index out of range, or two equal indices, returns false and changes nothing.
            if (row1 < 0 || row1 >= grid.RowDefinitions.Count ||
                row2 < 0 || row2 >= grid.RowDefinitions.Count || row1 == row2)
            {
                return false;
            }

            UIElement uiElem1 = null;

            // Each column is handled on its own because GetChild matches both row and column;
            // after the loop uiElem1 holds the element found in row1 of the last column.
            for (int col = 0; col < grid.ColumnDefinitions.Count; col++)
            {
                uiElem1 = grid.GetChild(row1, col, typeof(UIElement));
                var uiElem2 = grid.GetChild(row2, col,  typeof(UIElement));
                if( uiElem1 != null )
                {
                    Grid.SetRow( uiElem1, row2 );
                }

                if( uiElem2 != null )
                {
                    Grid.SetRow( uiElem2, row1 );
                }
            }

            var rowDef1 = grid.RowDefinitions[row1];
            var rowDef2 = grid.RowDefinitions[row2];
            // Example with definitions A,B,C,D,E and rows 1 and 3: removing B and D leaves A,C,E;
            // inserting D at 1 and then B at 3 gives A,D,C,B,E. Both branches insert at the lower
            // index first, so the second insert lands in the right place.
            grid.RowDefinitions.Remove(rowDef1);
            grid.RowDefinitions.Remove(rowDef2);

            if (row1 > row2)
            {
                grid.RowDefinitions.Insert(row2, rowDef1);
                grid.RowDefinitions.Insert(row1, rowDef2);
            }
            else
            {
                grid.RowDefinitions.Insert(row1, rowDef2);
                grid.RowDefinitions.Insert(row2, rowDef1);
            }

            // Focus goes to the child of the Border taken from row1 in the last column, which now
            // sits in row2.
            var border = uiElem1 as Border;
            if( border != null && border.Child != null )
            {
                border.Child.Focus();
            }

            return true;
        }


        public static bool SwapColumns( this Grid grid, int col1, int col2 )
        {
            if (col1 < 0 || col1 >= grid.ColumnDefinitions.Count ||
                col2 < 0 || col2 >= grid.ColumnDefinitions.Count || col1 == col2)
            {
                return false;
            }

            for (int row = 0; row < grid.RowDefinitions.Count; row++)
            {
                UIElement uiElem1 = grid.GetChild(row, col1, typeof(UIElement));
                UIElement uiElem2 = grid.GetChild(row, col2 , typeof(UIElement));
                
                if( uiElem1 != null )
                {
                    Grid.SetColumn( uiElem1, col2 );
                }

                if( uiElem2 != null )
                {
                    Grid.SetColumn( uiElem2, col1 );
                }
            }

            // The content moves above used the original indices; ordering them here makes the
            // lower slot get refilled first.
            if (col1 > col2)
            {
                var temp = col1;
                col1 = col2;
                col2 = temp;
            }

            var colDef1 = grid.ColumnDefinitions[col1];
            var colDef2 = grid.ColumnDefinitions[col2];
            grid.ColumnDefinitions.Remove(colDef1);
            grid.ColumnDefinitions.Remove(colDef2);

            // Example with A,B,C and columns 0 and 2: removing both leaves B; C is inserted at 0,
            // giving C,B; then 2 equals the count, so A is appended, giving C,B,A.
            if (col1 >= grid.ColumnDefinitions.Count)
            {
                grid.ColumnDefinitions.Add(colDef2);
            }
            else
            {
                grid.ColumnDefinitions.Insert(col1, colDef2);
            }

            if (col2 >= grid.ColumnDefinitions.Count)
            {
                grid.ColumnDefinitions.Add(colDef1);
            }
            else
            {
                grid.ColumnDefinitions.Insert(col2, colDef1);
            }

            return true;
        }

        /// <summary>
        /// Walks listOrder and moves each named column into the next target position. The index
        /// advances once per name, so a name with no matching column still uses up a slot.
        /// </summary>
        public static void ReorderColumns(this Grid grid, List<string> listOrder)
		{   
			int index = 0;
			foreach (var name in listOrder)
			{
                foreach( var column in grid.ColumnDefinitions )
                {
                    // Empty names never match, so they only advance the target index.
                    if (name != "" && name == column.Name)
                    {
                        int sortedIndex = column.Index();
                        var col = grid.ColumnDefinitions[index];
                        if (col == null)
                            break;
                        // When the target slot holds a splitter, the target moves one step right
                        // so the splitter stays where it is; that extra step carries over to later
                        // names.
                        bool splitter = col.IsSplitter();
                        if (splitter)
                            ++index;

                        if (index == sortedIndex)
                            break;

                        // SwapColumns changes ColumnDefinitions, so the inner loop stops right
                        // away instead of continuing over the changed collection.
                        grid.SwapColumns(index, sortedIndex);
                        break;
                    }
                }
				++index;
			}
		}
		
		/// <summary>
		/// Types are compared exactly with GetType, so derived types never match. A Border in the
		/// cell is returned as itself unless its child is exactly targetType, in which case the
		/// child is returned. With typeof(UIElement) this means only Border cells are found, unless
		/// a child is a plain UIElement. With no match the result is null, and a later Border in
		/// the same cell replaces an earlier one.
		/// </summary>
		public static UIElement GetChild(this Grid grid, int row, int col, System.Type targetType)
        {
            UIElement uiChild = null;
            foreach (UIElement child in  grid.Children)
            {
                var r = Grid.GetRow(child);
                var c = Grid.GetColumn(child);
                if (r == row && c == col)
                {
                    var border = child as Border;
                    if (border != null)
                    {
                        if (border.Child != null && border.Child.GetType() == targetType)
                        {
                            uiChild = border.Child;
                            break;
                        }
                        else
                        {
                            uiChild = border;
                        }

                    }
                    else if (child.GetType() == targetType)
                    {
                        uiChild = child;
                        break;
                    }

                }
            }

            return uiChild;
        }         
    }

	public static class ColumnDefinitionEx
	{
        /// <summary>
        /// Returns the column's position in its parent grid, or 0 when it has no parent grid.
        /// </summary>
        public static int Index(this ColumnDefinition column)
        {
            int index = 0;
            Grid grid = column.Parent as Grid;
            if (grid != null)
            {
                index = grid.ColumnDefinitions.IndexOf(column);
            }

            return index;
        }

         public static bool IsSplitter(this ColumnDefinition column)
        {
            bool splitter = false;
            Grid grid = column.Parent as Grid;
            // A column counts as a splitter when row 0 of it holds a GridSplitter, either directly
            // or as the child of a Border; any other Border there gives null from the cast.
            GridSplitter gridSplitter = grid.GetChild(0, column.Index(), typeof(GridSplitter)) as GridSplitter;
            splitter = gridSplitter != null;
            return splitter;
        }
	}

    public static class RowDefinitionEx
    {
        /// <summary>
        /// Last absolute height saved by Collapse, shared by every row, so expanding any row
        /// restores the most recently saved height; 0 means nothing has been saved.
        /// </summary>
        public static double _pixels = 0;

        public static void Collapse(this RowDefinition row, bool bCollapse)
        {
            Grid grid = row.Parent as Grid;
            
            if (grid != null)
            {
                Visibility desiredVisibility;
                GridUnitType type = row.Height.GridUnitType;
                double value = row.Height.Value;
                
                if (bCollapse)
                {
                    desiredVisibility = Visibility.Collapsed;
                    // Only absolute heights are saved; star or auto heights keep their value but
                    // become Auto.
                    if (row.Height.IsAbsolute)
                    {
                        _pixels = row.Height.Value;
                        row.Tag = row.Height.Value;
                    }

                    type = GridUnitType.Auto;
                }
                else
                {
                    desiredVisibility = Visibility.Visible;

                    // Example: collapsing a 40 pixel row stores 40 and leaves a height of 40 Auto;
                    // expanding then gives 40 pixels. With nothing stored, the row's current value
                    // is kept as a pixel height.
                    if (_pixels != 0)
                    {
                        value = _pixels;
                    }

                    type = GridUnitType.Pixel;
                }

                row.Height = new GridLength(value, type);

                var rowIndex = row.Index();

                // The cells GetChild finds in this row are shown or hidden to match; with
                // typeof(UIElement) these are the Border cells.
                for (var col = 0; col < grid.ColumnDefinitions.Count; col++)
                {
                    var child = grid.GetChild(rowIndex, col, typeof(UIElement));
                    if (child != null && child.Visibility != desiredVisibility) // otherwise the whole grid gets refreshed
                    {
                        child.Visibility = desiredVisibility;
                    }
                }
            }
        }

        /// <summary>
        /// True when no found cell in the row is visible, including a row with no cells at all.
        /// </summary>
        public static bool IsCollapsed(this RowDefinition row)
        {
            Grid grid = row.Parent as Grid;
            var rowIndex = row.Index();
            for (var col = 0; col < grid.ColumnDefinitions.Count; col++)
            {
                var child = grid.GetChild(rowIndex, col, typeof(UIElement));
                if (child != null && child.Visibility == Visibility.Visible)
                    return false;
            }
            return true;
        }

        public static int Index(this RowDefinition row)
        {
            // Returns 0 when the row has no parent grid, which is the same value as for the first
            // row.
            int index = 0;
            Grid grid = row.Parent as Grid;
            if (grid != null)
            {
                index = grid.RowDefinitions.IndexOf(row);
            }
            return index;
        }
    }
}
