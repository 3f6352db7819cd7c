/*
 * Shows a searchable palette of logic-behavior elements and lets the user drag them out. When the
 * current item of the data context's default view is a function operand, the functions are grouped
 * by category into a name-sorted tree; otherwise the flat collection view is shown in a list box.
 * One text box filters whichever of the two controls is visible, and its text is kept per element
 * type, so switching types brings back that type's earlier search. Mouse-down records the start
 * point and the item under the pointer. Mouse-move past the system drag threshold then starts a
 * drag whose format string depends on the item's type. Category names marked expanded are held in
 * a static set shared by every instance, so a rebuilt tree marks the same categories expanded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolroTor.PlcExpression;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// Interaction logic for CUiLBEditorElementsBucket.xaml
    /// </summary>
    public partial class CUiLBEditorElementsBucket : UserControl
    {
        /// <summary>
        /// Saved filter text for each element type, indexed by casting the ElementTypes value to
        /// int, so every enum value must fall within 0 to count-1.
        /// </summary>
        private string[] m_filters;
        public ElementTypes ActiveFilterType {get; set;}
       
        /// <summary>
        /// Pointer position at left-button down, relative to the window root because GetPosition
        /// gets null; the mouse-move handlers measure the drag distance from here.
        /// </summary>
        private Point m_startPoint;
        private ICollectionView m_source;
        private ListBoxItem m_draggedListBoxItem;
        private TreeViewItem m_draggedTreeViewItem;
       
        public CUiLBEditorElementsBucket()
        {
            InitializeComponent();
            m_filters = new string[Enum.GetValues(typeof(ElementTypes)).Length];
            for(int i=0; i< m_filters.Length; i++)
            {
                // Every slot starts empty so that restoring a type's text never yields null.
                m_filters[i] = "";
            }
        }

        public void InitializeFilter(ElementTypes newElemType)
        {
            // The current text must be saved under the old type before ActiveFilterType changes.
            // For example, with Input active and "ab" typed, switching to Output stores "ab" under
            // Input and then loads Output's saved text.
            m_filters[(int)ActiveFilterType] = m_textBox.Text;
            ActiveFilterType = newElemType;
            m_textBox.Text = m_filters[(int)ActiveFilterType];
            // Assigning Text raises TextChanged only when the value differs, so this call covers a
            // restored text equal to the current one.
            Filter();
        }

        public void UpdateFilter()
        {
            Filter();
        }
        private void m_listBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The default view is shared by everything bound to the same collection, so the filter
            // set later applies to all of them.
            m_source = CollectionViewSource.GetDefaultView(this.DataContext);
            m_listBox.DataContext = m_source;
            Filter();
        }

        private void Filter()
        {
            // Only the visible control is filtered. In the list, operands and logic-behavior
            // elements match on a case-insensitive substring of Name, and any other item always
            // passes. An empty text matches everything because IndexOf of an empty string returns
            // 0.
            if (m_listBox.Visibility == System.Windows.Visibility.Visible && m_source != null)
            {    
                m_source.Filter = item =>
                    item is ITxExpressionOperand ?
                         (item as ITxExpressionElement).Name.IndexOf(m_textBox.Text, StringComparison.OrdinalIgnoreCase) >= 0 :
                         (item is ITxPlcLogicBehaviorElement) ? (item as ITxPlcLogicBehaviorElement).Name.IndexOf(m_textBox.Text, StringComparison.OrdinalIgnoreCase) >= 0 : true;
            }
            else if (m_treeView.Visibility == System.Windows.Visibility.Visible && m_treeView.ItemsSource != null)
            {
                ICollectionView viewSource = CollectionViewSource.GetDefaultView(m_treeView.ItemsSource);
                if(viewSource != null)
                {
                    viewSource.Filter = item => {
                        if (item is FunctionCategory)
                        {
                            bool categoryFilter = (item as FunctionCategory).Name.IndexOf(m_textBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
                            bool categoryFilterFromFunctions = categoryFilter;
                            ICollectionView funcViewSource = CollectionViewSource.GetDefaultView((item as FunctionCategory).Functions);
                            funcViewSource.Filter = item2 =>
                            {
                                if (categoryFilter)
                                    return true;
                                if(item2 is ITxExpressionFunctionOperand)
                                {
                                    bool valid = (item2 as ITxExpressionFunctionOperand).Name.IndexOf(m_textBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
                                    if (valid)
                                        categoryFilterFromFunctions = true;
                                    return valid;
                                }
                                else
                                {
                                    // Non-function entries always pass and also keep their
                                    // category visible.
                                    categoryFilterFromFunctions = true;
                                    return true;
                                }
                            };

                            return categoryFilterFromFunctions;
                                
                            }
                        // Top-level items that are not categories are never filtered out.
                        return true;
                    };
                }
            }
        }

        private void m_textBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Filter();
        }

        private void m_listBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_startPoint = e.GetPosition(null);
            // This is null when the press was not on an item, for example on empty space, and then
            // no drag starts.
            m_draggedListBoxItem = FindAnchestor<ListBoxItem>((DependencyObject)e.OriginalSource);
        }

        private void m_listBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPoint = e.GetPosition(null);
            Vector diff = m_startPoint - currentPoint;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The X and Y distances are checked separately against the system thresholds, and
                // either one exceeding its threshold starts the drag.
                if(Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    if (m_draggedListBoxItem != null)
                    {
                        ListBox listBox = sender as ListBox;
                        // Maps the container back to its data item.
                        Object itemDraggedData = listBox.ItemContainerGenerator.ItemFromContainer(m_draggedListBoxItem);
                        DataObject data = null;
                        // Drop targets must use these same format strings. Items of any other type
                        // create no data object and so start no drag.
                        if (itemDraggedData is ITxExpressionOperand)
                        {
                            data = new DataObject("LBOperandFormat", itemDraggedData);
                        }
                        else
                        {
                            if (itemDraggedData is TxPlcLogicBehaviorInternalEntryParameter)
                            {
                                data = new DataObject("TxPlcInternalEntryFormat", itemDraggedData);
                            }
                            else if (itemDraggedData is TxPlcLogicBehaviorInternalExitParameter)
                            {
                                data = new DataObject("TxPlcInternalExitFormat", itemDraggedData);
                            }
                        }
                        if (data != null)
                            DragDrop.DoDragDrop(m_draggedListBoxItem, data, DragDropEffects.Move);
                    }
                }
            }
        }

        private void m_treeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_startPoint = e.GetPosition(null);
            m_draggedTreeViewItem = FindAnchestor<TreeViewItem>((DependencyObject)e.OriginalSource);
        }

        private void m_treeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPoint = e.GetPosition(null);
            Vector diff = m_startPoint - currentPoint;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    if (m_draggedTreeViewItem != null)
                    {
                        // Header holds the item's data. Category nodes are not operands, so only
                        // function leaves can be dragged.
                        Object itemDraggedData = m_draggedTreeViewItem.Header;
                        DataObject data = null;
                        if (itemDraggedData is ITxExpressionOperand)
                        {
                            data = new DataObject("LBOperandFormat", itemDraggedData);
                        }

                        if(data != null)
                            DragDrop.DoDragDrop(m_draggedTreeViewItem, data, DragDropEffects.Move);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the start object itself if it is already a T. Otherwise it walks visual parents
        /// and returns null after passing the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            m_source = CollectionViewSource.GetDefaultView(this.DataContext);
            // Only the current item is checked to choose tree mode. An empty collection has no
            // current item and falls back to the list.
            if (m_source != null && m_source.CurrentItem != null && m_source.CurrentItem is ITxExpressionFunctionOperand)
            {
                m_treeView.Visibility = System.Windows.Visibility.Visible;
                m_listBox.Visibility = System.Windows.Visibility.Hidden;
                // The set orders categories by FunctionCategory.CompareTo, that is, by name.
                var categoriesSorted = new SortedSet<FunctionCategory>();
                foreach (var singleF in m_source)
                {
                    // Every item is cast to CApPlcExpressionFunctionOperand to read its category,
                    // not only the item that selected tree mode.
                    string category = (singleF as CApPlcExpressionFunctionOperand).Category;
                    // Does a linear search by name, because the sorted set is keyed by comparison
                    // rather than by name.
                    FunctionCategory categoryToModify = GetCategory(categoriesSorted, category);
                    if (categoryToModify != null)
                    {
                        categoryToModify.SortedFunctions.Add(singleF as ITxExpressionFunctionOperand);
                    }
                    else
                    {
                        categoryToModify = new FunctionCategory(category);
                        // Restores the expansion mark saved from earlier trees.
                        if (m_treeViewExpandedStates.Contains(category))
                        {
                            categoryToModify.IsExpanded = true;
                        }
                        categoryToModify.SortedFunctions.Add(singleF as ITxExpressionFunctionOperand);
                        categoriesSorted.Add(categoryToModify);
                    }
                }
                foreach (var category in categoriesSorted)
                {
                    // Copies each category's name-sorted set into the collection that the tree and
                    // the function filter use.
                    category.Functions = new ObservableCollection<ITxExpressionFunctionOperand>(category.SortedFunctions);
                }
                // A new collection gets its own default view with no filter, until Filter runs
                // again.
                m_treeView.ItemsSource = new ObservableCollection<FunctionCategory>(categoriesSorted);
                
            }
            else
            {
                m_treeView.Visibility = System.Windows.Visibility.Hidden;
                m_listBox.Visibility = System.Windows.Visibility.Visible;
                m_listBox.DataContext = m_source;
            }
        }

        /// <summary>
        /// Returns the first category whose name equals the given one by ordinal equality, or null
        /// if there is none.
        /// </summary>
        private FunctionCategory GetCategory(IEnumerable<FunctionCategory> categories, string category)
        {
            foreach(var cat in categories)
            {
                if (cat.Name == category)
                {
                    return cat;
                }
            }
            return null;
        }

        /// <summary>
        /// Static, so it is shared by all instances and outlives any single tree. It is keyed by
        /// category name.
        /// </summary>
        private static HashSet<string> m_treeViewExpandedStates = new HashSet<string>();

        private void m_treeView_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested items, so OriginalSource identifies the node that
            // actually changed. Only category headers are recorded.
            if(e.OriginalSource is TreeViewItem)
            {
                TreeViewItem item = e.OriginalSource as TreeViewItem;
                if(item.Header is FunctionCategory)
                {
                    m_treeViewExpandedStates.Add((item.Header as FunctionCategory).Name);
                }
            }
        }

        private void m_treeView_Collapsed(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TreeViewItem)
            {
                TreeViewItem item = e.OriginalSource as TreeViewItem;
                if (item.Header is FunctionCategory)
                {
                    // Removing a name that is not present does nothing.
                    m_treeViewExpandedStates.Remove((item.Header as FunctionCategory).Name);
                }
            }
        }
    }

  

    /// <summary>
    /// A tree node for one category. SortedFunctions collects functions while the tree is built,
    /// and Functions is the ordered copy that is shown and filtered.
    /// </summary>
    public class FunctionCategory : IComparable<FunctionCategory>
    {
        public string Name { get; set; }
        public bool IsExpanded { get; set; }
        public ObservableCollection<ITxExpressionFunctionOperand> Functions { get; set; }

        /// <summary>
        /// Because this is a set, a second function whose name compares equal within the same
        /// category is not added.
        /// </summary>
        public SortedSet<ITxExpressionFunctionOperand> SortedFunctions { get; private set; }

        public FunctionCategory(string name)
        {
            Name = name;
            IsExpanded = false;
            Functions = new ObservableCollection<ITxExpressionFunctionOperand>();
            SortedFunctions = new SortedSet<ITxExpressionFunctionOperand>(new FunctionComparer());
        }

        public int CompareTo(FunctionCategory other)
        {
            // Uses a culture-sensitive comparison. Two categories with the same name compare as
            // equal, but GetCategory keeps such duplicates from being created.
            return string.Compare(Name, other.Name);
        }
    }

    public class FunctionComparer : IComparer<ITxExpressionFunctionOperand>
    {
        public int Compare(ITxExpressionFunctionOperand x, ITxExpressionFunctionOperand y)
        {
            // Orders functions by name with the same culture-sensitive comparison used for
            // categories.
            return string.Compare(x.Name, y.Name);
        }
    }

    public class BucketElementImageConverter : IValueConverter
    {
        /// <summary>
        /// Operands supply their own image. Internal entry and exit parameters get the icon for
        /// their element type, and any other value yields null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            BitmapSource elementBitmapSource = null;
            if (value is ITxExpressionOperand)
            {
                elementBitmapSource = (value as ITxExpressionOperand).Image;
            }
            else
            {
                if(value is TxPlcLogicBehaviorInternalEntryParameter)
                {
                    elementBitmapSource = CApLBEditorServices.GetBitmapSourceByType(ElementTypes.InternalEntry);
                }else if (value is TxPlcLogicBehaviorInternalExitParameter)
                {
                    elementBitmapSource = CApLBEditorServices.GetBitmapSourceByType(ElementTypes.InternalExit);
                }
            }
            
            return elementBitmapSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works one way only.
            throw new NotImplementedException();
        }
    }
}
