// Stand-in for the third-party WPF controls (C1.WPF, assembly C1.WPF.4); not the vendor's code.
// A menu list is a list of menu items; a click on an item is told to the list's ItemClick handlers
// with the clicked item as the source, and closes the drop-down (popup) that holds the list.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>The arguments of an event about one element: the element it comes from.</summary>
    public class SourcedEventArgs : EventArgs
    {
        public SourcedEventArgs(object source)
        {
            Source = source;
        }

        public object Source { get; private set; }
    }

    /// <summary>A list of menu items. Items of its items source get a <see cref="C1MenuItem"/> each.</summary>
    public class C1MenuList : ItemsControl
    {
        /// <summary>Raised when an item of the list, or of one of its items, is clicked.</summary>
        public event EventHandler<SourcedEventArgs> ItemClick;

        internal void OnItemClick(C1MenuItem item)
        {
            ItemClick?.Invoke(this, new SourcedEventArgs(item));
            DependencyObject holder = LogicalTreeHelper.GetParent(this);
            while (holder != null && !(holder is Popup))
            {
                holder = LogicalTreeHelper.GetParent(holder);
            }
            if (holder != null)
            {
                (holder as Popup).IsOpen = false;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1MenuItem;
        }
    }

    /// <summary>An item of a menu: its header, and the items below it.</summary>
    public class C1MenuItem : HeaderedItemsControl
    {
        /// <summary>The items control that holds the item: the menu list or the item above it.</summary>
        public ItemsControl Menu
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) ?? Parent as ItemsControl; }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1MenuItem;
        }

        /// <summary>A click tells the menu list that holds the item.</summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled)
            {
                return;
            }
            DependencyObject holder = Menu;
            while (holder is C1MenuItem)
            {
                holder = (holder as C1MenuItem).Menu;
            }
            C1MenuList list = holder as C1MenuList;
            if (list != null)
            {
                list.OnItemClick(this);
                e.Handled = true;
            }
        }
    }
}
