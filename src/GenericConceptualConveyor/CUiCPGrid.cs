/*
 * A FlexGrid for conveyor control points that blocks edits to cells conflicting with a row's
 * stopper flag or object list, and tells callers which name cells to mark because their point
 * carries a condition expression. The constructor hooks BeginningEdit so every edit attempt is
 * checked by ShouldDisableCell before it starts.
 */
using System.Collections.ObjectModel;
using C1.WPF.FlexGrid;

namespace SolroTor.GenericConceptualConveyor
{
    public class CUiCPGrid : C1FlexGrid
    {

        #region Constants
        public const int NAME_COLUMN_INDEX = 0;
        public const int OBJECTS_COLUMN_INDEX = 2;
        public const int STOPPER_COLUMN_INDEX = 3;
        public const int ORIENTATION_COLUMN_INDEX = 4;
        public const int SPEED_COLUMN_INDEX = 5;

        #endregion
        public CUiCPGrid()
        {
            BeginningEdit += _gridControlPoints_OnBeginningEdit;
        }

        private void _gridControlPoints_OnBeginningEdit(object sender, CellEditEventArgs e)
        {
            int row = e.Row;
            int col = e.Column;

            // Setting Cancel on BeginningEdit stops the edit before an editor opens, so a blocked
            // cell stays read-only without extra styling.
            if (ShouldDisableCell(row, col))
            {
                e.Cancel = true;
            }
        }

        public bool ShouldDisableCell(int row, int col)
        {
            // The stopper cell must hold a bool and the objects cell a string, since both are cast
            // directly. Example: stopper true disables columns 2, 4 and 5, while objects "A" with
            // stopper false disables 3, 4 and 5.
            return (((bool)this[row, STOPPER_COLUMN_INDEX]) && (col == ORIENTATION_COLUMN_INDEX || col == SPEED_COLUMN_INDEX || col == OBJECTS_COLUMN_INDEX)) ||
                    (((string)this[row, OBJECTS_COLUMN_INDEX] != "") && (col == ORIENTATION_COLUMN_INDEX || col == SPEED_COLUMN_INDEX || col == STOPPER_COLUMN_INDEX));
        }

        public bool ShouldMarkWithExpression(int row, int col)
        {
            bool shouldExpress = false;

            // Only name cells (column 0) of a grid bound to this collection type can be marked.
            // The row number indexes the collection directly, so grid rows must follow collection
            // order.
            ObservableCollection<CApGenericConceptualConveyorControlPoint> Points = ItemsSource as ObservableCollection<CApGenericConceptualConveyorControlPoint>;
            if (Points != null && col == NAME_COLUMN_INDEX)
            {
                if (Points[row].ConditionExpression != null && !string.IsNullOrEmpty(Points[row].ConditionExpression.ExpressionString))
                {
                    shouldExpress = true;
                }
            }


            return shouldExpress;
        }
    }
}
