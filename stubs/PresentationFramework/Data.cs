// Stand-in, for Mono (which has no WPF), of WPF's default collection views that the plug-in's view models
// filter and count; not WPF. A view lists the items of its source that pass its filter, in source order
// (sorting and grouping are not there); it reads the source again on Refresh and on a new filter.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace System.Windows.Data
{
    public static class CollectionViewSource
    {
        private static readonly ConditionalWeakTable<object, ListCollectionView> s_views = new ConditionalWeakTable<object, ListCollectionView>();

        /// <summary>The one view of a list that every caller shares; null for a source that is not a list.</summary>
        public static ICollectionView GetDefaultView(object source)
        {
            IList list = source as IList;
            return list == null ? null : s_views.GetValue(source, s => new ListCollectionView(list));
        }
    }

    /// <summary>A list's view, with the order that <see cref="CustomSort"/> keeps (not applied).</summary>
    public class ListCollectionView : CollectionView
    {
        public ListCollectionView(IList list) : base(list)
        {
        }

        public IComparer CustomSort { get; set; }
    }

    public class CollectionView : ICollectionView
    {
        private readonly IEnumerable m_source;
        private Predicate<object> m_filter;
        private List<object> m_items;

        public CollectionView(IEnumerable collection)
        {
            m_source = collection;
            Refresh();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler CurrentChanged;
        public event CurrentChangingEventHandler CurrentChanging;

        /// <summary>The number of items that pass the filter.</summary>
        public virtual int Count
        {
            get { return m_items.Count; }
        }

        public Predicate<object> Filter
        {
            get { return m_filter; }
            set
            {
                m_filter = value;
                Refresh();
            }
        }

        public bool CanFilter { get { return true; } }
        public bool CanGroup { get { return false; } }
        public bool CanSort { get { return false; } }
        public CultureInfo Culture { get; set; }
        public object CurrentItem { get { return null; } }
        public int CurrentPosition { get { return -1; } }
        public ObservableCollection<GroupDescription> GroupDescriptions { get; } = new ObservableCollection<GroupDescription>();
        public ReadOnlyObservableCollection<object> Groups { get { return null; } }
        public bool IsCurrentAfterLast { get { return false; } }
        public bool IsCurrentBeforeFirst { get { return true; } }
        public bool IsEmpty { get { return m_items.Count == 0; } }
        public SortDescriptionCollection SortDescriptions { get; } = new SortDescriptionCollection();
        public IEnumerable SourceCollection { get { return m_source; } }

        public bool Contains(object item)
        {
            return m_items.Contains(item);
        }

        public void Refresh()
        {
            m_items = m_source.Cast<object>().Where(item => m_filter == null || m_filter(item)).ToList();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IDisposable DeferRefresh()
        {
            return new Deferral(this);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        public bool MoveCurrentTo(object item) { return false; }
        public bool MoveCurrentToFirst() { return false; }
        public bool MoveCurrentToLast() { return false; }
        public bool MoveCurrentToNext() { return false; }
        public bool MoveCurrentToPosition(int position) { return false; }
        public bool MoveCurrentToPrevious() { return false; }

        private sealed class Deferral : IDisposable
        {
            private readonly CollectionView m_view;

            public Deferral(CollectionView view)
            {
                m_view = view;
            }

            public void Dispose()
            {
                m_view.Refresh();
            }
        }
    }
}
