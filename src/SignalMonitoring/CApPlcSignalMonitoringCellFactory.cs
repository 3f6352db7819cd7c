/*
 * Styles the cells of a C1FlexGrid that shows PLC expressions. Both Create overrides first store
 * the grid, border and cell range in fields, and every private helper reads those fields, so the
 * helpers only make sense during one of those calls. Every data cell gets row striping, selection
 * highlighting and group-row collapse state. When CApPlcSignalMonitoringUtils.APPLY_STYLES is
 * true, the value column is coloured by its boolean result, and the name column's content is
 * replaced by a wrapping row of visual elements. That row is built by walking the expression tree
 * recursively, and each element selects its cell when clicked.
 */
using C1.WPF.FlexGrid;
using SolroTor.PlcExpression;
using EngineeringInternalExtension;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SolroTor.SignalMonitoring
{
    /// <summary>
    /// A flex grid cell factory.
    /// </summary>
    class CApPlcSignalMonitoringCellFactory : CellFactory
    {
        /// <summary>
        /// The grid, border and range of the cell being built right now; the next Create call
        /// overwrites them.
        /// </summary>
        private C1FlexGrid _grid;
        private Border _border;
        private CellRange _range;

        /// <summary>
        /// Receives the visual elements of one name cell, in display order; it is replaced with a
        /// new list for each cell before generation starts.
        /// </summary>
        private List<UIElement> _expressionElements;

        /// <summary>
        /// The fields are stored even for headers; after the base content is built, only 4 units of
        /// left and right padding are added.
        /// </summary>
        public override void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            _grid = grid;
            _border = bdr;
            _range = rng;

            base.CreateColumnHeaderContent(grid, bdr, rng);
            _border.Padding = new Thickness(4, 0, 4, 0);
        }

        /// <summary>
        /// The base content must be created first, because the styling steps read or replace
        /// _border.Child. Striping and collapse state are applied to every cell, while styling
        /// depends on the global flag.
        /// </summary>
        public override void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            _grid = grid;
            _border = bdr;
            _range = rng;

            base.CreateCellContent(grid, bdr, rng);

            SetRowBackgroundColors();
            SetIsCollapsed();

            if (CApPlcSignalMonitoringUtils.APPLY_STYLES)
            {
                SetValueContentStyle();
                SetNameContentFormatAndStyle();
            }
        }

        /// <summary>
        /// Copies IsCollapsed from the row's expression data onto the group row, so the grid's
        /// grouping follows the model; other rows are left alone.
        /// </summary>
        private void SetIsCollapsed()
        {
            GroupRow row = GetCurrentGroupRow();
            if (row != null && row.DataItem is CApPlcExpressionData)
            {
                row.IsCollapsed = (row.DataItem as CApPlcExpressionData).IsCollapsed;
            }
        }

        /// <summary>
        /// Striping counts only visible rows. For example, if row 1 is hidden, row 2 has visible
        /// index 1 and gets AlternatingRowBackground. A hidden row returns at once and its border
        /// keeps whatever background it had.
        /// </summary>
        private void SetRowBackgroundColors()
        {
            if (!_grid.Rows[_range.Row].IsVisible) { return; }

            // background color
            int indexOfVisibleRow = GetIndexOfVisibleRow(_grid.Rows[_range.Row]);
            if (indexOfVisibleRow >= 0)
            {
                if (indexOfVisibleRow % 2 == 0)
                {
                    _border.Background = _grid.RowBackground;
                }

                else if (indexOfVisibleRow % 2 == 1)
                {
                    _border.Background = _grid.AlternatingRowBackground;
                }
            }

            // A TopRow of -1 means nothing is selected. Only the top row of the selection is
            // highlighted, and because this step runs after striping, it wins over it.
            if (_grid.Selection.TopRow >= 0)
            {
                if (_range.Row == _grid.Selection.TopRow)
                {
                    _border.Background = _grid.SelectionBackground;
                }
            }
        }

        private void SetValueContentStyle()
        {
            // Column index 1 holds the value. Only a TextBlock child of a Bool-typed expression is
            // recoloured: green for true, red for false; all other types keep the default
            // foreground.
            if (_grid.Columns[_range.Column].Index == 1)
            {
                if (!(_border.Child is TextBlock))
                {
                    return;
                }

                CApPlcExpressionData plcExpressionData = _grid.Rows[_range.Row].DataItem as CApPlcExpressionData;
                if (plcExpressionData != null && plcExpressionData.UIExpressionProperties.HWType == Tecnomatix.Engineering.TxPlcHardwareType.Bool)
                {
                    if (plcExpressionData.UIExpressionProperties.ExpressionValue.BooleanValue)
                    {
                        (_border.Child as TextBlock).Foreground = Brushes.Green;
                    }
                    else
                    {
                        (_border.Child as TextBlock).Foreground = Brushes.Red;
                    }
                }
            }
        }

        /// <summary>
        /// Column index 0 holds the name. The element list is rebuilt for each cell, and the panel
        /// replaces the container grid's second child. RemoveAt(1) needs at least two children to
        /// be present. If the child is not a Grid, the generated panel is simply dropped.
        /// </summary>
        private void SetNameContentFormatAndStyle()
        {
            if (_grid.Columns[_range.Column].Index == 0)
            {
                _expressionElements = new List<UIElement>();
                GenerateExpressionUIElements(_grid.Rows[_range.Row].DataItem as CApPlcExpressionData);

                WrapPanel cellPanel = GetCellPanel(_expressionElements);

                if (_border.Child is Grid)
                {
                    Grid containerGrid = _border.Child as Grid;
                    UIElementCollection elementCollection = containerGrid.Children;
                    elementCollection.RemoveAt(1);
                    elementCollection.Add(cellPanel);
                }
            }
        }

        /// <summary>
        /// Does the same as the left-button handler: hit-tests the click against the grid that
        /// contains the element and selects the cell only when the hit is on a data cell.
        /// </summary>
        private static void label_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            C1FlexGrid containingGrid = GetGridFromElement(sender as FrameworkElement);
            if (containingGrid != null)
            {
                HitTestInfo hti = containingGrid.HitTest(e);
                if (hti.CellType == CellType.Cell)
                {
                    containingGrid.Select(hti.Row, hti.Column, false);
                }
            }
        }

        /// <summary>
        /// Clicks land on the generated elements inside a cell, so the handler looks up the owning
        /// grid and selects the cell under the mouse itself.
        /// </summary>
        private static void label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            C1FlexGrid containingGrid = GetGridFromElement(sender as FrameworkElement);
            if (containingGrid != null)
            {
                HitTestInfo hti = containingGrid.HitTest(e);
                if (hti.CellType == CellType.Cell)
                {
                    containingGrid.Select(hti.Row, hti.Column, false);
                }
            }
        }

        /// <summary>
        /// Traverses the VisualTree upwards in search of the containing grid.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static C1FlexGrid GetGridFromElement(FrameworkElement element)
        {
            // Walks upward through FrameworkElement.Parent, the logical parent, one step per
            // recursion. It returns null as soon as an ancestor is not a FrameworkElement.
            if (element != null)
            {
                if (element is C1FlexGrid)
                {
                    return element as C1FlexGrid;
                }
                FrameworkElement parent = element.Parent as FrameworkElement;
                return GetGridFromElement(parent);
            }
            return null;
        }

        /// <summary>
        /// Emits the elements of one node in order: an optional "(", the node's own token, its
        /// children with an optional badge, and an optional ")". recLevel is 0 only for the root,
        /// and the recursion is as deep as the expression tree.
        /// </summary>
        private void GenerateExpressionUIElements(CApPlcExpressionData expression, int recLevel = 0)
        {
            if (expression == null) { return; }

            // outcome for parentheses
            bool isExpressionInParentheses = expression.UIExpressionProperties.IsExpressionInParentheses;
            // A root with no children is a single token, so it never gets parentheses, even if the
            // flag is set; nested leaves still keep theirs.
            if (isExpressionInParentheses && expression.ExpressionChildren.Count == 0 && recLevel == 0)
            {
                isExpressionInParentheses = false;
            }

            if (isExpressionInParentheses)
            {
                TextBlock parentheses = new TextBlock();
                parentheses.VerticalAlignment = VerticalAlignment.Center;
                parentheses.Margin = new Thickness(1);
                parentheses.FontWeight = FontWeights.Bold;
                parentheses.Foreground = Brushes.Blue;
                parentheses.Text = "(";

                _expressionElements.Add(parentheses);

                AddElementMouseEvents(parentheses);
            }

            var elementType = expression.UIExpressionProperties.ExpressionType;
            // outcome for name
            switch (elementType)
            {
                // Functions and operands get the same token, which is styled as a boolean chip
                // when the hardware type is Bool.
                case UIExpressionProperties.UIExpressionType.FUNCTION:
                    AddStyledExpressionElement(expression.UIExpressionProperties.ExpressionValue,
                        expression.UIExpressionProperties.ExpressionString,
                        expression.UIExpressionProperties.HWType == Tecnomatix.Engineering.TxPlcHardwareType.Bool);
                    break;

                case UIExpressionProperties.UIExpressionType.OPERAND:
                    AddStyledExpressionElement(expression.UIExpressionProperties.ExpressionValue,
                        expression.UIExpressionProperties.ExpressionString,
                        expression.UIExpressionProperties.HWType == Tecnomatix.Engineering.TxPlcHardwareType.Bool);
                    break;

                // A constant becomes plain text with no border and no colour state.
                case UIExpressionProperties.UIExpressionType.CONSTANT:
                    TextBlock constant = new TextBlock();
                    constant.VerticalAlignment = VerticalAlignment.Center;
                    constant.Margin = new Thickness(3,0,3,0);

                    constant.Text = expression.UIExpressionProperties.ExpressionString;

                    _expressionElements.Add(constant);

                    AddElementMouseEvents(constant);
                    break;
            }

            // recursion
            bool isFunction = expression.UIExpressionProperties.ExpressionType == UIExpressionProperties.UIExpressionType.FUNCTION;
            // The children of a FUNCTION node are never walked, so a function is shown as its
            // single token.
            for (int i = 0; i < expression.ExpressionChildren.Count && !isFunction; i++)
            {
                // The badge carries the node's own name. It goes before the only child (unary,
                // which gives badge A) or between two children (binary, which gives A badge B).
                // With three or more children, no badge is added.
                if ((expression.ExpressionChildren.Count == 1 && i == 0) ||
                    (expression.ExpressionChildren.Count == 2 && i == 1))
                {
                    Border functionOrExpressionBadge = new Border();
                    TextBlock functionOrExpressionBadgeText = new TextBlock();

                    functionOrExpressionBadge.VerticalAlignment = VerticalAlignment.Center;
                    functionOrExpressionBadge.Margin = new Thickness(1);
                    functionOrExpressionBadge.BorderBrush = Brushes.Blue;
                    functionOrExpressionBadge.BorderThickness = new Thickness(1);
                    functionOrExpressionBadge.CornerRadius = new CornerRadius(4);
                    functionOrExpressionBadge.Height = 12;

                    functionOrExpressionBadgeText.Text = expression.PlcExpression.GetNameFromExpression();
                    functionOrExpressionBadgeText.Margin = new Thickness(2, 0, 2, 0);
                    functionOrExpressionBadgeText.VerticalAlignment = VerticalAlignment.Center;
                    functionOrExpressionBadgeText.HorizontalAlignment = HorizontalAlignment.Center;
                    functionOrExpressionBadgeText.FontSize = 9;

                    functionOrExpressionBadge.Child = functionOrExpressionBadgeText;

                    // Badges at the root are filled blue with white text, and nested badges are
                    // inverted, so the outermost operator stands out.
                    if (recLevel == 0)
                    {
                        functionOrExpressionBadge.Background = Brushes.Blue;
                        functionOrExpressionBadgeText.Foreground = Brushes.White;
                    }
                    else
                    {
                        functionOrExpressionBadge.Background = Brushes.White;
                        functionOrExpressionBadgeText.Foreground = Brushes.Blue;
                    }

                    _expressionElements.Add(functionOrExpressionBadge);

                    AddElementMouseEvents(functionOrExpressionBadge);
                }

                var child = expression.ExpressionChildren[i];
                // Each child is one level deeper, so any further badges use the nested colours.
                GenerateExpressionUIElements(child, recLevel + 1);
            }
            // The closing parenthesis uses the same flag as the opening one, which keeps the pairs
            // balanced.
            if (isExpressionInParentheses)
            {
                TextBlock parentheses = new TextBlock();
                parentheses.VerticalAlignment = VerticalAlignment.Center;
                parentheses.Margin = new Thickness(1);
                parentheses.FontWeight = FontWeights.Bold;
                parentheses.Foreground = Brushes.Blue;
                parentheses.Text = ")";

                _expressionElements.Add(parentheses);

                AddElementMouseEvents(parentheses);
            }
        }

        /// <summary>
        /// A boolean token is a bordered box with a 6-unit rectangle marker next to the text. True
        /// gives a green border, a light green background and a filled marker; false gives a red
        /// border, a pink background and a marker that is only outlined. A non-boolean token is a
        /// plain white box with a black border.
        /// </summary>
        private void AddStyledExpressionElement(Tecnomatix.Engineering.TxPlcValue plcValue, string elementName, bool isBool)
        {
            if (isBool)
            {
                Border elementBorder = new Border();
                StackPanel elementStackPanel = new StackPanel();
                Rectangle elementRect = new Rectangle();
                TextBlock elementText = new TextBlock();

                elementBorder.VerticalAlignment = VerticalAlignment.Center;
                elementBorder.BorderThickness = new Thickness(1);
                elementBorder.Margin = new Thickness(1);

                elementStackPanel.Orientation = Orientation.Horizontal;

                elementRect.Width = 6;
                elementRect.Margin = new Thickness(-1);
                elementRect.StrokeThickness = 1;

                elementText.VerticalAlignment = VerticalAlignment.Center;
                elementText.Margin = new Thickness(3, 0, 3, 0);

                elementStackPanel.Children.Add(elementRect);
                elementStackPanel.Children.Add(elementText);

                elementBorder.Child = elementStackPanel;

                elementText.Text = elementName;

                //style
                if (plcValue.BooleanValue)
                {
                    elementBorder.BorderBrush = Brushes.Green;
                    elementBorder.Background = new SolidColorBrush(Color.FromRgb(201, 237, 201));

                    elementRect.Stroke = Brushes.Green;
                    elementRect.Fill = Brushes.Green;

                    elementText.Foreground = Brushes.Green;
                }
                else
                {
                    elementBorder.BorderBrush = Brushes.Red;
                    elementBorder.Background = new SolidColorBrush(Color.FromRgb(255, 224, 230));

                    elementRect.Stroke = Brushes.Red;

                    elementText.Foreground = Brushes.Red;
                }

                _expressionElements.Add(elementBorder);

                AddElementMouseEvents(elementBorder);
            }
            else
            {
                Border operandBorder = new Border();
                TextBlock operandText = new TextBlock();

                operandBorder.VerticalAlignment = VerticalAlignment.Center;
                operandBorder.BorderThickness = new Thickness(1);
                operandBorder.BorderBrush = Brushes.Black;
                operandBorder.Margin = new Thickness(1);
                operandBorder.Background = Brushes.White;

                operandText.Margin = new Thickness(3, 0, 3, 0);
                operandText.VerticalAlignment = VerticalAlignment.Center;

                operandBorder.Child = operandText;

                operandText.Text = elementName;

                _expressionElements.Add(operandBorder);

                AddElementMouseEvents(operandBorder);
            }
        }

        /// <summary>
        /// Attaches both mouse handlers. Every generated element is new, so each one gets exactly
        /// one pair.
        /// </summary>
        private void AddElementMouseEvents(FrameworkElement element)
        {
            element.MouseLeftButtonDown +=
                new System.Windows.Input.MouseButtonEventHandler(label_MouseLeftButtonDown);
            element.MouseRightButtonDown +=
                new System.Windows.Input.MouseButtonEventHandler(label_MouseRightButtonDown);
        }

        /// <summary>
        /// Column 1 puts the panel in the slot of the container grid's child that was removed.
        /// Elements are added in list order, so the display order matches generation order, and
        /// they wrap onto new lines when the cell is narrow.
        /// </summary>
        private static WrapPanel GetCellPanel(List<UIElement> elements)
        {
            WrapPanel wrapPanel = new WrapPanel();
            wrapPanel.Orientation = Orientation.Horizontal;
            wrapPanel.VerticalAlignment = VerticalAlignment.Center;
            wrapPanel.SnapsToDevicePixels = true;
            Grid.SetColumn(wrapPanel, 1);

            foreach (UIElement element in elements)
            {
                wrapPanel.Children.Add(element);
            }

            return wrapPanel;
        }

        /// <summary>
        /// Returns null for ordinary rows, and SetIsCollapsed treats that as nothing to do.
        /// </summary>
        private GroupRow GetCurrentGroupRow()
        {
            Row row = _grid.Rows[_range.Row];
            if (row is GroupRow)
            {
                return row as GroupRow;
            }
            return null;
        }

        /// <summary>
        /// Scans every grid row and builds a new list each time it is called. Because this happens
        /// per cell, the cost grows with the row count for every cell drawn.
        /// </summary>
        private List<Row> GetVisibleRows()
        {
            List<Row> visibleRows = new List<Row>();
            foreach (Row row in _grid.Rows)
            {
                if (row.IsVisible)
                {
                    visibleRows.Add(row);
                }
            }
            return visibleRows;
        }

        /// <summary>
        /// Compares by reference and returns the row's position among visible rows, or -1 when the
        /// row is not among them.
        /// </summary>
        private int GetIndexOfVisibleRow(Row row)
        {
            int index = -1;

            var visibleRows = GetVisibleRows();
            for (int i = 0; i < visibleRows.Count; i++)
            {
                if (row == visibleRows[i])
                {
                    index = i;
                    return index;
                }
            }
            return index;
        }
    }
}
