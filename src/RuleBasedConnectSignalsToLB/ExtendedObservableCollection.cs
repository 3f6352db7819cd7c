/*
 * Observable collection that also raises ItemPropertyChanged whenever any item it holds raises
 * PropertyChanged, so listeners need one subscription for all items. It watches its own
 * CollectionChanged to hook added items and unhook removed ones. The constructors that take
 * initial items hook those items directly, because filling through the base constructor raises no
 * CollectionChanged.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class ExtendedObservableCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        // Events
        public event PropertyChangedEventHandler ItemPropertyChanged;

        // Methods
        public ExtendedObservableCollection()
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ExtendedObservableCollection_CollectionChanged);
        }

        public ExtendedObservableCollection(List<T> list) :
            base(list)
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ExtendedObservableCollection_CollectionChanged);
            this.SubscribeForPropertyChanged(this);
        }

        public ExtendedObservableCollection(IEnumerable<T> collection) :
            base(collection)
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ExtendedObservableCollection_CollectionChanged);
            this.SubscribeForPropertyChanged(this);
        }

        protected override void ClearItems()
        {
            // Clear reports a Reset with no OldItems, so the items must be unhooked here, before
            // the base call removes them.
            this.UnSubscribeFromPropertyChanged(this);
            base.ClearItems();
        }

        private void ExtendedObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For Replace and Move both lists are set, so a moved item ends up hooked exactly
            // once.
            this.UnSubscribeFromPropertyChanged(e.OldItems);
            this.SubscribeForPropertyChanged(e.NewItems);
        }

        private void SubscribeForPropertyChanged(IList items)
        {
            if (items != null)
            {
                foreach (INotifyPropertyChanged changed in items)
                {
                    changed.PropertyChanged += new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
                }
            }
        }

        private void UnSubscribeFromPropertyChanged(IList items)
        {
            if (items != null)
            {
                foreach (INotifyPropertyChanged changed in items)
                {
                    // Removing a newly created delegate works because delegates to the same method
                    // on the same instance compare equal.
                    changed.PropertyChanged -= new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
                }
            }
        }

        private void CollectionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ItemPropertyChanged != null)
            {
                // The sender passed on is the item, not the collection.
                this.ItemPropertyChanged(sender, e);
            }
        }
    }


}
