// Stand-in for the third-party WPF grid (C1.WPF.FlexGrid, assembly C1.WPF.FlexGrid.4); not the vendor's code.
// Hierarchical items: with a child-items path, an item that has children becomes a group row followed by
// its children's rows, which are hidden while the group row is collapsed. Appearance properties are kept
// for the host's styles; the rows size to their content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    public enum AllowResizing
    {
        None,
        Columns,
        Rows,
        Both
    }

    public enum HeadersVisibility
    {
        None,
        Column,
        Row,
        All
    }

    public partial struct CellRange
    {
        public CellRange(int row, int column, int row2, int column2) : this(row, column)
        {
        }

        public int TopRow { get { return Row; } }
    }

    public partial class HitTestInfo
    {
        public CellType CellType { get { return Row >= 0 && Column >= 0 ? CellType.Cell : CellType.None; } }
    }

    public partial class Row
    {
        /// <summary>False while a group row above it is collapsed.</summary>
        public bool IsVisible { get; internal set; } = true;

        /// <summary>How deep the item lies under the top-level items.</summary>
        internal int Depth { get; set; }
    }

    /// <summary>The row of an item that has children.</summary>
    public class GroupRow : Row
    {
        private bool m_isCollapsed;

        internal GroupRow(C1FlexGrid grid, object dataItem) : base(grid, dataItem)
        {
        }

        /// <summary>Hides or shows the rows of the children.</summary>
        public bool IsCollapsed
        {
            get { return m_isCollapsed; }
            set
            {
                if (m_isCollapsed != value)
                {
                    m_isCollapsed = value;
                    Grid.OnGroupCollapsedChanged(this);
                }
            }
        }
    }

    public partial class RowCollection
    {
        /// <summary>The grid lays its rows out anew after each change, so there is nothing to hold back.</summary>
        public IDisposable DeferNotifications()
        {
            return new Deferral();
        }

        private sealed class Deferral : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public partial class C1FlexGrid
    {
        public static readonly DependencyProperty ColumnHeaderStyleProperty = Register<Style>("ColumnHeaderStyle");
        public static readonly DependencyProperty BottomLeftCornerStyleProperty = Register<Style>("BottomLeftCornerStyle");
        public static readonly DependencyProperty TopLeftCornerStyleProperty = Register<Style>("TopLeftCornerStyle");
        public static readonly DependencyProperty CellStyleProperty = Register<Style>("CellStyle");
        public static readonly DependencyProperty RowStyleProperty = Register<Style>("RowStyle");
        public static readonly DependencyProperty GroupRowStyleProperty = Register<Style>("GroupRowStyle");
        public static readonly DependencyProperty RowHeaderStyleProperty = Register<Style>("RowHeaderStyle");
        public static readonly DependencyProperty RowBackgroundProperty = Register<Brush>("RowBackground");
        public static readonly DependencyProperty AlternatingRowBackgroundProperty = Register<Brush>("AlternatingRowBackground");
        public static readonly DependencyProperty SelectionBackgroundProperty = Register<Brush>("SelectionBackground");

        public event EventHandler<CellRangeEventArgs> GroupCollapsedChanged;

        public Style ColumnHeaderStyle { get { return (Style)GetValue(ColumnHeaderStyleProperty); } set { SetValue(ColumnHeaderStyleProperty, value); } }
        public Style BottomLeftCornerStyle { get { return (Style)GetValue(BottomLeftCornerStyleProperty); } set { SetValue(BottomLeftCornerStyleProperty, value); } }
        public Style TopLeftCornerStyle { get { return (Style)GetValue(TopLeftCornerStyleProperty); } set { SetValue(TopLeftCornerStyleProperty, value); } }
        public Style CellStyle { get { return (Style)GetValue(CellStyleProperty); } set { SetValue(CellStyleProperty, value); } }
        public Style RowStyle { get { return (Style)GetValue(RowStyleProperty); } set { SetValue(RowStyleProperty, value); } }
        public Style GroupRowStyle { get { return (Style)GetValue(GroupRowStyleProperty); } set { SetValue(GroupRowStyleProperty, value); } }
        public Style RowHeaderStyle { get { return (Style)GetValue(RowHeaderStyleProperty); } set { SetValue(RowHeaderStyleProperty, value); } }
        public Brush RowBackground { get { return (Brush)GetValue(RowBackgroundProperty); } set { SetValue(RowBackgroundProperty, value); } }
        public Brush AlternatingRowBackground { get { return (Brush)GetValue(AlternatingRowBackgroundProperty); } set { SetValue(AlternatingRowBackgroundProperty, value); } }
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }

        /// <summary>The property of an item that holds its children; none for a flat list.</summary>
        public string ChildItemsPath { get; set; }

        public int FrozenRows { get; set; }

        public HeadersVisibility HeadersVisibility { get; set; }

        public AllowResizing AllowResizing { get; set; }

        public double TreeIndent { get; set; } = 16;

        public void Select(int row, int column, bool scrollIntoView)
        {
            Select(row, column);
            if (scrollIntoView)
            {
                ScrollIntoView(row, column);
            }
        }

        public HitTestInfo HitTest(MouseButtonEventArgs e)
        {
            return HitTest(e.GetPosition(this));
        }

        /// <summary>Makes the cells again.</summary>
        public void Invalidate(CellRange range)
        {
            Refresh();
        }

        /// <summary>The rows' heights follow their content already.</summary>
        public void AutoSizeRows(int firstRow, int lastRow, double extraSpace)
        {
        }

        /// <summary>Adds the item's row and, under a child-items path, its children's rows after it.</summary>
        private void AddRows(object item, int level, HashSet<object> selectedItems)
        {
            IEnumerable children = ChildItemsPath == null || item == null ? null : item.GetType().GetProperty(ChildItemsPath)?.GetValue(item, null) as IEnumerable;
            List<object> childList = new List<object>();
            if (children != null)
            {
                foreach (object child in children)
                {
                    childList.Add(child);
                }
            }
            Row row = childList.Count > 0 ? new GroupRow(this, item) : new Row(this, item);
            row.Depth = level;
            row.Selected = selectedItems.Contains(item);
            Rows.Add(row);
            foreach (object child in childList)
            {
                AddRows(child, level + 1, selectedItems);
            }
        }

        /// <summary>Shows or hides the rows under the group row and tells the handlers.</summary>
        internal void OnGroupCollapsedChanged(GroupRow group)
        {
            int index = Rows.IndexOf(group);
            if (index < 0)
            {
                return;
            }
            List<GroupRow> ancestors = new List<GroupRow>();
            foreach (Row row in Rows)
            {
                while (ancestors.Count > 0 && ancestors[ancestors.Count - 1].Depth >= row.Depth)
                {
                    ancestors.RemoveAt(ancestors.Count - 1);
                }
                row.IsVisible = ancestors.TrueForAll(a => !a.IsCollapsed);
                if (row is GroupRow)
                {
                    ancestors.Add((GroupRow)row);
                }
            }
            Refresh();
            GroupCollapsedChanged?.Invoke(this, new CellRangeEventArgs(new CellRange(index, 0)));
        }

        private static DependencyProperty Register<T>(string name)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(C1FlexGrid), new PropertyMetadata(null));
        }
    }
}
