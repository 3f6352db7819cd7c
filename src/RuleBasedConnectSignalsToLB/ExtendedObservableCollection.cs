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
            foreach (INotifyPropertyChanged changed in this)
            {
                changed.PropertyChanged += new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
            }
        }

        public ExtendedObservableCollection(IEnumerable<T> collection) :
            base(collection)
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ExtendedObservableCollection_CollectionChanged);
            foreach (INotifyPropertyChanged changed in this)
            {
                changed.PropertyChanged += new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
            }
        }

        protected override void ClearItems()
        {
            foreach (INotifyPropertyChanged changed in this)
            {
                changed.PropertyChanged -= new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
            }
            base.ClearItems();
        }

        private void ExtendedObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UnSubscribeFromPropertyChanged(e);
            this.SubscribeForPropertyChanged(e);
        }

        private void SubscribeForPropertyChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged changed in e.NewItems)
                {
                    changed.PropertyChanged += new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
                }
            }
        }

        private void UnSubscribeFromPropertyChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged changed in e.OldItems)
                {
                    changed.PropertyChanged -= new PropertyChangedEventHandler(this.CollectionItem_PropertyChanged);
                }
            }
        }

        private void CollectionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ItemPropertyChanged != null)
            {
                this.ItemPropertyChanged(sender, e);
            }
        }
    }


}
