// Stand-in for the third-party WPF grid (C1.WPF.FlexGrid, assembly C1.WPF.FlexGrid.4); not the vendor's code.
// A plain WPF control: one row a data item of its items source, the columns declared in markup, each
// cell a border whose child the cell factory makes. Rows and columns are kept in lists; a click selects
// a row, a double click or F2 edits a cell, Enter or leaving the editor ends the edit. The user does not
// drag or resize columns here, so the column events are declared for their handlers and never raised.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF;

namespace C1.WPF.FlexGrid
{
    /// <summary>A cell, or a row or column of cells: the index of its row and of its column.</summary>
    public partial struct CellRange
    {
        public CellRange(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }
    }

    /// <summary>The cell, row or column an event is about; setting <see cref="Cancel"/> refuses the change.</summary>
    public class CellRangeEventArgs : EventArgs
    {
        public CellRangeEventArgs(CellRange range)
        {
            Row = range.Row;
            Column = range.Column;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>What a click selects; the stand-in's grid selects rows whatever it is set to.</summary>
    public enum SelectionMode
    {
        Cell,
        Row
    }

    /// <summary>The cell about to be edited.</summary>
    public class CellEditEventArgs : CellRangeEventArgs
    {
        public CellEditEventArgs(CellRange range) : base(range)
        {
        }

        /// <summary>The editor of the cell (when the edit has ended).</summary>
        public FrameworkElement Editor { get; internal set; }
    }

    /// <summary>The cell under a point; -1 where there is none.</summary>
    public partial class HitTestInfo
    {
        public int Row { get; internal set; }

        public int Column { get; internal set; }
    }

    /// <summary>A row of the grid: the data item it shows and whether it is selected.</summary>
    public partial class Row
    {
        private bool m_selected;

        internal Row(C1FlexGrid grid, object dataItem)
        {
            Grid = grid;
            DataItem = dataItem;
        }

        internal C1FlexGrid Grid { get; private set; }

        public object DataItem { get; private set; }

        public bool Selected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
                Grid.UpdateSelectionVisuals();
            }
        }
    }

    /// <summary>A column of the grid: the property of the data item it shows, its width and its templates.</summary>
    public class Column
    {
        private GridLength m_width = GridLength.Auto;
        private double m_minWidth;
        private bool m_visible = true;

        internal ColumnCollection Owner { get; set; }

        /// <summary>The binding of the cells to the data item.</summary>
        public BindingBase Binding { get; set; }

        /// <summary>The path of <see cref="Binding"/>: the name of the property the column shows.</summary>
        public string BoundPropertyName
        {
            get
            {
                Binding binding = Binding as Binding;
                return binding == null || binding.Path == null ? null : binding.Path.Path;
            }
        }

        public object Header { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public DataTemplate CellEditingTemplate { get; set; }

        public GridLength Width
        {
            get { return m_width; }
            set
            {
                m_width = value;
                OnLayoutChanged();
            }
        }

        /// <summary>The width the column takes: its pixel width, or the laid-out width when it sizes itself.</summary>
        public double ActualWidth
        {
            get
            {
                if (!Visible)
                {
                    return 0;
                }
                if (Width.IsAbsolute)
                {
                    return Width.Value;
                }
                return Owner != null && Owner.ActualWidthOf != null ? Math.Max(Owner.ActualWidthOf(this), MinWidth) : MinWidth;
            }
        }

        public double MinWidth
        {
            get { return m_minWidth; }
            set
            {
                m_minWidth = value;
                OnLayoutChanged();
            }
        }

        public bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                OnLayoutChanged();
            }
        }

        public bool IsVisible
        {
            get { return Visible; }
        }

        public bool IsReadOnly { get; set; }

        public bool AllowResizing { get; set; } = true;

        /// <summary>The position of the column in the grid.</summary>
        public int Index
        {
            get { return Owner == null ? -1 : Owner.IndexOf(this); }
        }

        private void OnLayoutChanged()
        {
            if (Owner != null && Owner.LayoutChanged != null)
            {
                Owner.LayoutChanged(this);
            }
        }
    }

    /// <summary>The rows of a grid.</summary>
    public partial class RowCollection : ObservableCollection<Row>
    {
        /// <summary>The selected rows, in their order.</summary>
        public List<Row> Selected
        {
            get { return this.Where(x => x.Selected).ToList(); }
        }
    }

    /// <summary>The columns of a grid, in their shown order.</summary>
    public class ColumnCollection : ObservableCollection<Column>
    {
        /// <summary>Told when the width or the visibility of a column changes.</summary>
        internal Action<Column> LayoutChanged { get; set; }

        /// <summary>Gives the laid-out width of a column.</summary>
        internal Func<Column, double> ActualWidthOf { get; set; }

        protected override void InsertItem(int index, Column item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Column item)
        {
            item.Owner = this;
            base.SetItem(index, item);
        }
    }

    /// <summary>Makes the content of the cells. A column with a template shows its template; otherwise a
    /// true/false value gets a check box and a number a numeric box (both edit the value in place), and
    /// any other value a text, edited in a text box.</summary>
    public partial class CellFactory
    {
        public virtual void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
            Column column = grid.Columns[range.Column];
            object dataItem = grid.Rows[range.Row].DataItem;
            if (column.CellTemplate != null)
            {
                bdr.Child = new ContentPresenter { Content = dataItem, ContentTemplate = column.CellTemplate };
            }
            else if (!CreateValueEditor(bdr, column, dataItem))
            {
                TextBlock text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
                SetBinding(text, TextBlock.TextProperty, column, dataItem, BindingMode.OneWay);
                bdr.Child = text;
            }
        }

        public virtual void CreateCellContentEditor(C1FlexGrid grid, Border bdr, CellRange range)
        {
            Column column = grid.Columns[range.Column];
            object dataItem = grid.Rows[range.Row].DataItem;
            if (column.CellEditingTemplate != null || column.CellTemplate != null)
            {
                bdr.Child = new ContentPresenter { Content = dataItem, ContentTemplate = column.CellEditingTemplate ?? column.CellTemplate };
            }
            else if (!CreateValueEditor(bdr, column, dataItem))
            {
                TextBox text = new TextBox();
                SetBinding(text, TextBox.TextProperty, column, dataItem, BindingMode.TwoWay);
                bdr.Child = text;
            }
        }

        public virtual void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
            Column column = grid.Columns[range.Column];
            bdr.Child = new TextBlock { Text = Convert.ToString(column.Header ?? column.BoundPropertyName), Margin = new Thickness(2, 0, 2, 0) };
        }

        /// <summary>A check box for a true/false value, a numeric box for a number; false for any other value.</summary>
        private static bool CreateValueEditor(Border bdr, Column column, object dataItem)
        {
            object value = GetValue(column, dataItem);
            if (value is bool)
            {
                CheckBox checkBox = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, IsEnabled = !column.IsReadOnly };
                SetBinding(checkBox, ToggleButton.IsCheckedProperty, column, dataItem, BindingMode.TwoWay);
                bdr.Child = checkBox;
                return true;
            }
            if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint ||
                value is long || value is ulong || value is float || value is double || value is decimal)
            {
                C1NumericBox numericBox = new C1NumericBox { IsEnabled = !column.IsReadOnly };
                SetBinding(numericBox, C1NumericBox.ValueProperty, column, dataItem, BindingMode.TwoWay);
                bdr.Child = numericBox;
                return true;
            }
            return false;
        }

        private static object GetValue(Column column, object dataItem)
        {
            PropertyInfo property = column.BoundPropertyName == null || dataItem == null ? null : dataItem.GetType().GetProperty(column.BoundPropertyName);
            return property == null ? null : property.GetValue(dataItem, null);
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty property, Column column, object dataItem, BindingMode mode)
        {
            if (column.BoundPropertyName != null)
            {
                Binding binding = new Binding(column.BoundPropertyName)
                {
                    Source = dataItem,
                    Mode = mode,
                    UpdateSourceTrigger = element is TextBox ? UpdateSourceTrigger.Explicit : UpdateSourceTrigger.PropertyChanged,
                    NotifyOnTargetUpdated = true
                };
                element.SetBinding(property, binding);
            }
        }
    }

    /// <summary>The grid. Its rows follow the items source (and its collection changes); its columns are declared.</summary>
    public partial class C1FlexGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(C1FlexGrid), new PropertyMetadata(null, OnItemsSourceChanged));

        private readonly RowCollection m_rows = new RowCollection();
        private readonly ColumnCollection m_columns = new ColumnCollection();
        private Grid m_cellsPanel;
        private CellRange m_selection = new CellRange(-1, -1);
        private CellRange m_editedCell = new CellRange(-1, -1);
        private Border m_editedBorder;

        static C1FlexGrid()
        {
            FrameworkElementFactory scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            FrameworkElementFactory cells = new FrameworkElementFactory(typeof(Grid), "PART_Cells");
            scrollViewer.AppendChild(cells);
            TemplateProperty.OverrideMetadata(typeof(C1FlexGrid), new FrameworkPropertyMetadata(new ControlTemplate(typeof(C1FlexGrid)) { VisualTree = scrollViewer }));
        }

        public C1FlexGrid()
        {
            m_columns.CollectionChanged += (sender, e) => Refresh();
            m_columns.LayoutChanged = UpdateColumnWidth;
            m_columns.ActualWidthOf = column =>
            {
                int index = column.Index;
                return m_cellsPanel != null && index >= 0 && index < m_cellsPanel.ColumnDefinitions.Count ? m_cellsPanel.ColumnDefinitions[index].ActualWidth : 0;
            };
        }

        public event EventHandler<CellRangeEventArgs> SelectionChanged;
        public event EventHandler<CellEditEventArgs> BeginningEdit;
        public event EventHandler<CellEditEventArgs> CellEditEnded;
        public event EventHandler ItemsSourceChanging;
        public event EventHandler ItemsSourceChanged;
#pragma warning disable CS0067
        public event EventHandler<CellRangeEventArgs> DraggedColumn;
        public event EventHandler<CellRangeEventArgs> ResizingColumn;
        public event EventHandler<CellRangeEventArgs> ResizedColumn;
#pragma warning restore CS0067

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public RowCollection Rows
        {
            get { return m_rows; }
        }

        public ColumnCollection Columns
        {
            get { return m_columns; }
        }

        public CellFactory CellFactory { get; set; }

        public SelectionMode SelectionMode { get; set; }

        /// <summary>When true, no cell is edited.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>The editor of the cell being edited; null while no cell is edited.</summary>
        public FrameworkElement ActiveEditor { get; private set; }

        /// <summary>The current cell.</summary>
        public CellRange Selection
        {
            get { return m_selection; }
            set
            {
                m_selection = value;
                UpdateSelectionVisuals();
                OnSelectionChanged();
            }
        }

        /// <summary>The row of the current cell; setting it selects that row alone.</summary>
        public int SelectedIndex
        {
            get { return m_selection.Row; }
            set { Select(value, Math.Max(m_selection.Column, 0)); }
        }


        /// <summary>Makes the cell the current one and its row the only selected row.</summary>
        public void Select(int row, int column)
        {
            for (int i = 0; i < m_rows.Count; i++)
            {
                m_rows[i].Selected = i == row;
            }
            Selection = new CellRange(row, column);
        }

        /// <summary>Opens the editor of a cell unless the grid or the column is read-only or a handler of
        /// <see cref="BeginningEdit"/> cancels it.</summary>
        public bool StartEditing(bool fullEdit, int row, int column)
        {
            FinishEditing();
            if (row < 0 || row >= m_rows.Count || column < 0 || column >= m_columns.Count || IsReadOnly || m_columns[column].IsReadOnly)
            {
                return false;
            }
            CellEditEventArgs args = new CellEditEventArgs(new CellRange(row, column));
            BeginningEdit?.Invoke(this, args);
            Border border = FindCell(row, column);
            if (args.Cancel || border == null)
            {
                return false;
            }
            GetCellFactory().CreateCellContentEditor(this, border, new CellRange(row, column));
            m_editedCell = new CellRange(row, column);
            m_editedBorder = border;
            ActiveEditor = border.Child as FrameworkElement;
            if (ActiveEditor != null)
            {
                ActiveEditor.LostKeyboardFocus += Editor_LostKeyboardFocus;
                ActiveEditor.Focus();
            }
            return true;
        }

        /// <summary>Writes the open editor's value into the data item and shows the cell again.</summary>
        public void FinishEditing()
        {
            if (ActiveEditor == null)
            {
                return;
            }
            FrameworkElement editor = ActiveEditor;
            ActiveEditor = null;
            editor.LostKeyboardFocus -= Editor_LostKeyboardFocus;
            BindingExpression expression = editor.GetBindingExpression(TextBox.TextProperty);
            if (expression != null)
            {
                expression.UpdateSource();
            }
            CellRange edited = m_editedCell;
            m_editedBorder.Child = null;
            GetCellFactory().CreateCellContent(this, m_editedBorder, edited);
            m_editedCell = new CellRange(-1, -1);
            m_editedBorder = null;
            CellEditEnded?.Invoke(this, new CellEditEventArgs(edited) { Editor = editor });
        }

        /// <summary>The cell under a point given in the grid's coordinates.</summary>
        public HitTestInfo HitTest(Point point)
        {
            HitTestInfo info = new HitTestInfo { Row = -1, Column = -1 };
            if (m_cellsPanel != null)
            {
                foreach (Border border in m_cellsPanel.Children.OfType<Border>().Where(x => x.Tag is CellRange))
                {
                    Point corner = border.TranslatePoint(new Point(0, 0), this);
                    if (new Rect(corner, new Size(border.ActualWidth, border.ActualHeight)).Contains(point))
                    {
                        CellRange range = (CellRange)border.Tag;
                        info.Row = range.Row;
                        info.Column = range.Column;
                    }
                }
            }
            return info;
        }

        public void ScrollIntoView(int row, int column)
        {
            Border border = FindCell(row, column);
            if (border != null)
            {
                border.BringIntoView();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_cellsPanel = GetTemplateChild("PART_Cells") as Grid;
            Refresh();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            if (e.Key == Key.F2 && ActiveEditor == null && m_selection.Row >= 0)
            {
                e.Handled = StartEditing(true, m_selection.Row, Math.Max(m_selection.Column, 0));
            }
            else if (e.Key == Key.Enter && ActiveEditor != null)
            {
                FinishEditing();
                e.Handled = true;
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1FlexGrid grid = (C1FlexGrid)d;
            grid.ItemsSourceChanging?.Invoke(grid, EventArgs.Empty);
            INotifyCollectionChanged oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= grid.Items_CollectionChanged;
            }
            INotifyCollectionChanged newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null)
            {
                newItems.CollectionChanged += grid.Items_CollectionChanged;
            }
            grid.LoadRows();
            grid.ItemsSourceChanged?.Invoke(grid, EventArgs.Empty);
        }

        /// <summary>Rows follow the items; a row keeps its selection while its item stays. A removal
        /// or reset tells the selection handlers.</summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FinishEditing();
            LoadRows();
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                OnSelectionChanged();
            }
        }

        private void LoadRows()
        {
            HashSet<object> selectedItems = new HashSet<object>(m_rows.Where(x => x.Selected).Select(x => x.DataItem));
            m_rows.Clear();
            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    AddRows(item, 0, selectedItems);
                }
            }
            Refresh();
        }

        private void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, new CellRangeEventArgs(m_selection));
        }

        private CellFactory GetCellFactory()
        {
            return CellFactory ?? (CellFactory = new CellFactory());
        }

        private Border FindCell(int row, int column)
        {
            return m_cellsPanel == null ? null : m_cellsPanel.Children.OfType<Border>()
                .FirstOrDefault(x => x.Tag is CellRange && ((CellRange)x.Tag).Row == row && ((CellRange)x.Tag).Column == column);
        }

        /// <summary>Lays the header and the cells out again, one grid column a visible column.</summary>
        private void Refresh()
        {
            if (m_cellsPanel == null)
            {
                return;
            }
            ActiveEditor = null;
            m_cellsPanel.Children.Clear();
            m_cellsPanel.RowDefinitions.Clear();
            m_cellsPanel.ColumnDefinitions.Clear();
            foreach (Column column in m_columns)
            {
                m_cellsPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Visible ? column.Width : new GridLength(0), MinWidth = column.Visible ? column.MinWidth : 0 });
            }
            for (int row = -1; row < m_rows.Count; row++)
            {
                m_cellsPanel.RowDefinitions.Add(new RowDefinition { Height = row < 0 || m_rows[row].IsVisible ? GridLength.Auto : new GridLength(0) });
                for (int column = 0; column < m_columns.Count; column++)
                {
                    Border border = new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(1) };
                    Grid.SetRow(border, row + 1);
                    Grid.SetColumn(border, column);
                    if (row < 0)
                    {
                        border.Background = SystemColors.ControlBrush;
                        GetCellFactory().CreateColumnHeaderContent(this, border, new CellRange(row, column));
                    }
                    else
                    {
                        border.Tag = new CellRange(row, column);
                        border.MouseLeftButtonDown += Cell_MouseLeftButtonDown;
                        GetCellFactory().CreateCellContent(this, border, new CellRange(row, column));
                    }
                    m_cellsPanel.Children.Add(border);
                }
            }
            UpdateSelectionVisuals();
        }

        private void UpdateColumnWidth(Column column)
        {
            int index = column.Index;
            if (m_cellsPanel != null && index >= 0 && index < m_cellsPanel.ColumnDefinitions.Count)
            {
                m_cellsPanel.ColumnDefinitions[index].Width = column.Visible ? column.Width : new GridLength(0);
                m_cellsPanel.ColumnDefinitions[index].MinWidth = column.Visible ? column.MinWidth : 0;
            }
        }

        internal void UpdateSelectionVisuals()
        {
            if (m_cellsPanel == null)
            {
                return;
            }
            foreach (Border border in m_cellsPanel.Children.OfType<Border>().Where(x => x.Tag is CellRange))
            {
                int row = ((CellRange)border.Tag).Row;
                border.Background = row < m_rows.Count && m_rows[row].Selected ? SystemColors.HighlightBrush : Brushes.Transparent;
            }
        }

        private void Cell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CellRange range = (CellRange)((Border)sender).Tag;
            if (e.ClickCount == 2)
            {
                StartEditing(true, range.Row, range.Column);
                return;
            }
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                m_rows[range.Row].Selected = !m_rows[range.Row].Selected;
                Selection = range;
            }
            else if (range.Row != m_selection.Row || range.Column != m_selection.Column || m_rows.Count(x => x.Selected) != 1)
            {
                Select(range.Row, range.Column);
            }
        }

        private void Editor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FrameworkElement editor = sender as FrameworkElement;
            if (editor != null && !editor.IsKeyboardFocusWithin)
            {
                FinishEditing();
            }
        }
    }
}
