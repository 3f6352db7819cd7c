/*
 * Code-behind for a WPF window that edits one PLC logic behavior and writes the edits back into
 * the document. The logic behavior is wrapped in a view model, and a side bucket lists one kind of
 * element, chosen by a group of toggle buttons that act as a single choice. Each checked handler
 * points the bucket at a collection and records the kind in m_activeFilter, so the next handler
 * can uncheck the previous button. Apply and OK write the changes inside one undo transaction,
 * while Cancel deletes signals created automatically. Closing reports the command, unsubscribes
 * and releases the view model. A tab template selector and three binding converters for the
 * window's XAML follow the window class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using Tecnomatix.Engineering.Plc;
using COMMANDPARAMSLib;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// Interaction logic for CUiLBEditorWindow.xaml
    /// </summary>
    public partial class CUiLBEditorWindow : TxWindow
    {
        /// <summary>
        /// Share of the lower grid's width the bucket gets the first time it opens; with an 800 px
        /// grid this gives a 200 px bucket.
        /// </summary>
        private const double m_cDefaultRelativeWidthSize = 0.25;
        private ITxCommand m_command;
        private ICoDialogCommandParams m_cmdParams;
        private TxPlcLogicBehavior m_lb;
        private string m_titlePrefix;
        /// <summary>
        /// Holds the kind of the currently checked toggle button, or Undefined when none is
        /// checked, so the next checked handler knows which button to uncheck.
        /// </summary>
        private ElementTypes m_activeFilter;
        /// <summary>
        /// Updated whenever the bucket is hidden, so reopening it restores the width the user last
        /// dragged it to.
        /// </summary>
        private double m_bucketRelativeSize = m_cDefaultRelativeWidthSize; // resize between the element bucket and the other grids
        /// <summary>
        /// True while the bucket is hidden. ShowElementsBucket resizes only when this is true, so
        /// switching from one button to another keeps the open bucket's width. OnElementNameChanged
        /// reads false as meaning the bucket is visible.
        /// </summary>
        private bool m_shouldRestoreBucketSize = true;
        
        public CUiLBEditorWindow(TxPlcLogicBehavior lb)
        {
            m_lb = lb;

            // This must run before Title is read and before Resources is looked up, because both
            // come from the XAML.
            InitializeComponent();

            // The XAML title is kept as a prefix, so UpdateTitle can rebuild the title without
            // adding a second suffix.
            m_titlePrefix = Title;
            UpdateTitle(); 

            // InitBucketsElements reaches the view model through DataContext, not through this
            // resource, so it relies on DataContext being this same object.
            CApLBEditorLBEditor viewModel = Resources["lbEditorVM"] as CApLBEditorLBEditor;
            viewModel.Initialize(new CApLBEditorLB(lb));
            InitBucketsElements();
        
            // Containers may not be generated yet inside the constructor; a null container passes
            // null, which AdjustExpander ignores.
            foreach(object expanderData in m_expanders.Items)
            {
                // The items are expander data; each one's expander lies in its generated container
                DependencyObject container = m_expanders.ItemContainerGenerator.ContainerFromItem(expanderData);
                AdjustExpander(container == null ? null : FindVisualChild<Expander>(container));
            }
        }
        
        /// <summary>
        /// Rebuilds the view model from the same logic behavior and attaches the name-change
        /// handlers to the fresh collections.
        /// </summary>
        public void ReloadAfterUnlock()
        {
            CApLBEditorLBEditor viewModel = Resources["lbEditorVM"] as CApLBEditorLBEditor;
            viewModel.Initialize(new CApLBEditorLB(m_lb));
            InitBucketsElements();
            // Setting -1 and then 0 raises a selection change even when the first tab was already
            // selected, so the tab content rebinds to the rebuilt data.
            m_tabs.SelectedIndex = -1;
            m_tabs.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the command and its parameters for TxWindow_Closed. The exit status starts as
        /// unspecified, so closing without Apply or OK reports that status.
        /// </summary>
        public void Initialize(ITxCommand command, ICoDialogCommandParams expParams)
        {
            m_command = command;
            m_cmdParams = expParams;
            if (m_cmdParams != null)
                m_cmdParams.SetExitStatus(CoCommandExitStatus.CCES_UNSPECIFIED);
        }

        /// <summary>
        /// Becomes true after a confirmed Apply. WindowResult is true after OK, false after Cancel,
        /// and null if the window closes any other way.
        /// </summary>
        public bool ApplyButtonPressed { get; private set; }
        public bool? WindowResult { get; private set; }
 
        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A device shows the error parameters button, and sub-equipment shows the internal
            // entries and exits buttons. In every other case those buttons keep the visibility set
            // in XAML.
            CApLBEditorLB lb = (DataContext as CApLBEditorLBEditor).Element;
            if (lb.IsDevice)
                m_button_errorParams.Visibility = Visibility.Visible;
            if (lb.IsSubEquipment)
            {
                m_button_internalEnrties.Visibility = Visibility.Visible;
                m_button_internalExits.Visibility = Visibility.Visible;
            }

            // Removed again in TxWindow_Closed, so a closed window no longer reacts to the
            // document unloading.
            TxApplication.ActiveDocument.Unloading += ActiveDocument_Unloading;
            // Fixes the button row's minimum height at its laid-out height, so resizing the window
            // cannot squeeze the buttons.
            m_mainGrid_btnRowDefinition.MinHeight = m_mainGrid_btnRowDefinition.ActualHeight;
        }

        private void UpdateTitle()
        {
            // For example, the prefix "Editor" and the resource "Cell1" give "Editor - Cell1".
            // This is called again after Apply so a renamed resource shows in the title.
            Title = m_titlePrefix + " - " + m_lb.Resource.Name;
        }

        /// <summary>
        /// Event-handler form, used when an expander expands or collapses; it forwards only when
        /// the sender really is an Expander.
        /// </summary>
        private void AdjustExpander(object sender, EventArgs e)
        {
            if (sender is Expander)
                AdjustExpander(sender as Expander);
        }

        /// <summary>
        /// An expanded expander's row gets star height so that expanded rows share the spare space,
        /// while a collapsed row shrinks to Auto. The row index comes from the expander's
        /// CApLBEditorExpanderData, and the grid is the first Grid found under m_expanders.
        /// </summary>
        private void AdjustExpander(Expander expander)
        {
            if (expander == null || expander.DataContext == null)
                return;
            CApLBEditorExpanderData footerGridInfo = expander.DataContext as CApLBEditorExpanderData;
            if (m_expanders != null)
            {

                Grid grid = FindVisualChild<Grid>(m_expanders);
                GridLength newRowDefinition;
                if (expander.IsExpanded)
                {

                    newRowDefinition = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    newRowDefinition = GridLength.Auto;
                }
                grid.RowDefinitions[footerGridInfo.Row].Height = newRowDefinition;
            }
        }

        /// <summary>
        /// Sets every expander row back to content height; it runs when the expanders get new data,
        /// before each expander adjusts its own row.
        /// </summary>
        private void ResetAllExpanders()
        {
            if (m_expanders != null)
            {
                Grid grid = FindVisualChild<Grid>(m_expanders);
                if (grid != null)
                {
                    foreach (RowDefinition row in grid.RowDefinitions)
                    {
                        row.Height = GridLength.Auto;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search: each child is tested before the search goes into it, and the first
        /// match is returned. If no descendant has the requested type, the result is null.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// The other checked handlers follow the same order. Unchecking the previous button raises
        /// button_Unchecked, but this button is already checked, so the bucket stays open.
        /// InitializeFilter runs last, after the bucket has its new DataContext.
        /// </summary>
        private void entries_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                m_elementsBucket.DataContext = viewModel.Element.Entries;
                m_activeFilter = ElementTypes.Entry;
            }
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        private void params_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                m_elementsBucket.DataContext = viewModel.Element.Parameters;
                m_activeFilter = ElementTypes.Parameter;
            }
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        private void consts_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                m_elementsBucket.DataContext = viewModel.Element.Constants;
                m_activeFilter = ElementTypes.Constant;
            }
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        /// <summary>
        /// Functions come from the shared factory instance rather than the view model, so this
        /// handler skips the view-model null check.
        /// </summary>
        private void functions_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            m_elementsBucket.DataContext = SolroTor.PlcExpression.CApPlcExpressionElementsFactory.Instance.Functions;
            m_activeFilter = ElementTypes.Function;
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        private void internalEnrties_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                m_elementsBucket.DataContext = viewModel.Element.ParentEquipentInternalEntries;
                m_activeFilter = ElementTypes.InternalEntry;
            }
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        private void internalExits_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                m_elementsBucket.DataContext = viewModel.Element.ParentEquipentInternalExits;
                m_activeFilter = ElementTypes.InternalExit;
            }
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        private void errors_button_Checked(object sender, RoutedEventArgs e)
        {
            var initialActiveFilter = m_activeFilter;
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                m_elementsBucket.DataContext = viewModel.Element.ErrorParameters;
                m_activeFilter = ElementTypes.ErrorParam;
            }
            ShowElementsBucket();
            UncheckButton(initialActiveFilter);         
            m_elementsBucket.InitializeFilter(m_activeFilter);
        }

        /// <summary>
        /// Shared by every toggle button. The bucket hides only when no button is left checked,
        /// which means the user unchecked the active button rather than switching to another one.
        /// </summary>
        private void button_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsButtonChecked())
            {
                HideElementsBucket();
                m_activeFilter = ElementTypes.Undefined;
            }
        }

        /// <summary>
        /// On the first selection the filter is Undefined, which falls to the default case, so no
        /// button is unchecked.
        /// </summary>
        private void UncheckButton(ElementTypes filterType)
        {
            switch (filterType)
            {
                case ElementTypes.Entry:
                    m_button_entries.IsChecked = false;
                    break;
                case ElementTypes.Constant:
                    m_button_consts.IsChecked = false;
                    break;
                case ElementTypes.Parameter:
                    m_button_parameters.IsChecked = false;
                    break;
                case ElementTypes.Function:
                    m_button_functions.IsChecked = false;
                    break;
                case ElementTypes.InternalEntry:
                    m_button_internalEnrties.IsChecked = false;
                    break;
                case ElementTypes.InternalExit:
                    m_button_internalExits.IsChecked = false;
                    break;
                case ElementTypes.ErrorParam:
                    m_button_errorParams.IsChecked = false;
                    break;
                default:
                    break;
            }
        }

        private bool IsButtonChecked()
        {
            if (m_button_entries.IsChecked == true || m_button_consts.IsChecked == true || m_button_parameters.IsChecked == true ||
                m_button_functions.IsChecked == true || m_button_internalEnrties.IsChecked == true || m_button_internalExits.IsChecked == true ||
                m_button_errorParams.IsChecked == true)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Column 2 holds the bucket. For example, a 900 px grid with a ratio of 0.25 gets a 225 px
        /// column, which can't be dragged below 100 px.
        /// </summary>
        private void ShowElementsBucket()
        {
            if (m_shouldRestoreBucketSize)
            {
                m_elementsBucketBorder.Visibility = Visibility.Visible;
                m_elementBucketSplitter.Visibility = Visibility.Visible;

                double width = m_lowerGrid.ActualWidth;
                double elemBucketWidth = width * m_bucketRelativeSize;

                m_lowerGrid.ColumnDefinitions[2].Width = new GridLength(elemBucketWidth);
                m_lowerGrid.ColumnDefinitions[2].MinWidth = 100;
                m_shouldRestoreBucketSize = false;
            }
        }

        /// <summary>
        /// The ratio is read before the column collapses. For example, a 300 px bucket in a 900 px
        /// grid stores about 0.333. Setting width and minimum to 0 frees the space for the star
        /// column 0.
        /// </summary>
        private void HideElementsBucket()
        {
            double width = m_lowerGrid.ActualWidth;
            double elemBucketWidth = m_lowerGrid.ColumnDefinitions[2].ActualWidth;
            m_bucketRelativeSize = elemBucketWidth / width;

            m_lowerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            m_lowerGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
            m_lowerGrid.ColumnDefinitions[2].Width = new GridLength(0);
            m_lowerGrid.ColumnDefinitions[2].MinWidth = 0;

            m_elementsBucketBorder.Visibility = Visibility.Hidden;
            m_elementBucketSplitter.Visibility = Visibility.Hidden;
            m_shouldRestoreBucketSize = true;
        }

        /// <summary>
        /// Hooks the name-change event on each element already in the entries, constants,
        /// parameters and exits, then follows each collection so later additions and removals
        /// update the hooks.
        /// </summary>
        private void InitBucketsElements()
        {
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;

            AttachElementTypeBucketUpdateEvent(viewModel.Element.Entries);
            AttachElementTypeBucketUpdateEvent(viewModel.Element.Constants);
            AttachElementTypeBucketUpdateEvent(viewModel.Element.Parameters);
            AttachElementTypeBucketUpdateEvent(viewModel.Element.Exits);

            viewModel.Element.Entries.CollectionChanged += ElementsCollectionChanged;
            viewModel.Element.Constants.CollectionChanged += ElementsCollectionChanged;
            viewModel.Element.Parameters.CollectionChanged += ElementsCollectionChanged;
            viewModel.Element.Exits.CollectionChanged += ElementsCollectionChanged;
        }

        /// <summary>
        /// Only Add and Remove change the subscriptions; Replace, Move and Reset leave them as they
        /// are.
        /// </summary>
        private void ElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IEnumerable<CApLBEditorLBElement> items = null;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                items = e.NewItems.Cast<CApLBEditorLBElement>();
                AttachElementTypeBucketUpdateEvent(items);
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                items = e.OldItems.Cast<CApLBEditorLBElement>();
                DetachElementTypeBucketUpdateEvent(items);
            }
        }

        private void AttachElementTypeBucketUpdateEvent(IEnumerable<CApLBEditorLBElement> items)
        {
            if (items != null)
            {
                // The items are copied to a list before the handler is attached to each element.
                items.ToList().ForEach(el => el.ElementNameChanged += OnElementNameChanged);
            }
        }

        private void DetachElementTypeBucketUpdateEvent(IEnumerable<CApLBEditorLBElement> items)
        {
            if (items != null)
            {
                items.ToList().ForEach(el => el.ElementNameChanged -= OnElementNameChanged);
            }
        }
        
        /// <summary>
        /// While the bucket is visible, its filter is refreshed so the new name appears. Then every
        /// PLC expression of the logic behavior that uses the old name is rewritten to use the new
        /// one.
        /// </summary>
        protected void OnElementNameChanged(object sender, ElementNameChangedEventArgs e)
        {
            if (!m_shouldRestoreBucketSize)
                m_elementsBucket.UpdateFilter();

            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null)
            {
                CApLBEditorLB lb = viewModel.Element;
                if (lb != null)
                {
                    string oldName = e.OldName;
                    string newName = e.NewName;

                    lb.UpdateAllElementsPlcExpressions(oldName, newName);
                }
            }
        }
        /// <summary>
        /// The dialog's result is None when no simulation is running and OK when the user agrees to
        /// pause; both apply the changes, and only Cancel skips them.
        /// </summary>
        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            if(WarningMessageBeforeApplyingChanges()!= MessageBoxResult.Cancel)
            {
                ApplyChanges();

                // Notify command params on apply button pressed
                UpdateTitle();
                // Together with the exit status below, this reports that the command ran without
                // undo even if the window is later closed without OK.
                ApplyButtonPressed = true;
                if(m_cmdParams != null)
                    m_cmdParams.SetExitStatus(CoCommandExitStatus.CCES_COMMAND_EXEC_NO_UNDO);
            }
        }

        /// <summary>
        /// Same steps as Apply, except that the window closes afterwards and WindowResult becomes
        /// true.
        /// </summary>
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            if (WarningMessageBeforeApplyingChanges() != MessageBoxResult.Cancel)
            {
                ApplyChanges();

                WindowResult = true;
                if (m_cmdParams != null)
                    m_cmdParams.SetExitStatus(CoCommandExitStatus.CCES_COMMAND_EXEC_NO_UNDO);
                Close();
            }
        }

        /// <summary>
        /// Returns None when no simulation is running and Cancel if the user declines. When the
        /// user confirms, the running simulation is paused before any change is applied.
        /// </summary>
        private MessageBoxResult WarningMessageBeforeApplyingChanges()
        {
            MessageBoxResult boxResult = MessageBoxResult.None;

            TxSimulationPlayer simulationPlayer = TxApplication.ActiveDocument.SimulationPlayer;
            if (simulationPlayer.IsSimulationRunning())
            {
                boxResult = MessageBox.Show(
                    CApLBEditorServices.GetResourceManager().GetString("WARNING_MESSAGE_BEFORE_APPLYING_CHANGES"),
                    CApLBEditorServices.GetResourceManager().GetString("WARNING"),
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Asterisk);

                if (boxResult == MessageBoxResult.OK)
                {
                    simulationPlayer.Pause();
                }
            }
            return boxResult;
        }

        /// <summary>
        /// Groups the whole write-back into one undo transaction and batches change notifications.
        /// The finally block ends the performance mode and then the transaction, the reverse of the
        /// order they began, even if UpdateModel throws.
        /// </summary>
        private void ApplyChanges()
        {
            TxApplication.ActiveUndoManager.StartTransaction();

            //Don't raise notifications for every new element that uses the Append method
            EngineeringInternalExtension.TxPerformanceModeEx performanceMode = new EngineeringInternalExtension.TxPerformanceModeEx(EngineeringInternalExtension.TxPerformanceModeType.BatchChanges);
            EngineeringInternalExtension.TxApplicationEx.PerformanceModeManager().BeginMode(performanceMode);
            try
            {
                CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
                if (viewModel != null)
                {
                    viewModel.Element.UpdateModel();
                    viewModel.NotifyPropertyChangedIsUnlocked();
                }

                if (viewModel.Element.IsInModeling)
                {
                    // Keeps the user's current working space, so the switch below returns to it
                    // after the refresh.
                    ITxComponent lastComponent = TxApplication.ActiveDocument.CurrentModelingWorkingSpace;
                    //Change the working space to refresh the lb external view
                    EngineeringInternalExtension.TxDocumentEx.SetCurrentModelingWorkingSpace(m_lb.Resource as ITxComponent);
                    EngineeringInternalExtension.TxDocumentEx.SetCurrentModelingWorkingSpace(lastComponent);
                }
            }
            finally
            {
                EngineeringInternalExtension.TxApplicationEx.PerformanceModeManager().EndMode(performanceMode);

                TxApplication.ActiveUndoManager.EndTransaction();
            }
        }

        /// <summary>
        /// Signals that the editor created automatically are deleted in one undo transaction, and
        /// any already invalid are skipped. No transaction is opened when the list is empty.
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = false;

            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel.Element.AutomaticallyCreatedSignals.Count > 0)
            {
                TxApplication.ActiveUndoManager.StartTransaction();
                if (viewModel != null)
                {
                    foreach (TxPlcSignalBase signal in viewModel.Element.AutomaticallyCreatedSignals)
                    {
                        if (signal.IsValid())
                        {
                            signal.Delete();
                        }
                    }
                }
                TxApplication.ActiveUndoManager.EndTransaction(); 
            }
            Close();
        }

        /// <summary>
        /// The command is reported only when Initialize supplied both a command and parameters. The
        /// finally block removes the logic behavior from CCopLBEditorCmd.LBsInEditing, unsubscribes
        /// from the document and releases the view model, even if the report throws.
        /// </summary>
        private void TxWindow_Closed(object sender, System.EventArgs e)
        {
            try
            {
                if (m_command != null && m_cmdParams != null)
                {
                    EngineeringInternalExtension.TxCommandManager cmdManager = new EngineeringInternalExtension.TxCommandManager();
                    cmdManager.NotifyCommandExecuted(m_command, m_cmdParams);
                }
            }
            finally
            {
                CCopLBEditorCmd.LBsInEditing.Remove(m_lb);
                TxApplication.ActiveDocument.Unloading -= ActiveDocument_Unloading;
                CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
                viewModel.Uninitialize();
            }
        }

        private void m_expanders_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rows are first reset to Auto, so expander heights from the previous tab do not carry
            // over.
            ResetAllExpanders();

            // The overview (a tab of no element type) shows the expanders of the logic behavior itself
            CApLBEditorLBEditor viewModel = DataContext as CApLBEditorLBEditor;
            if (viewModel != null && e.NewValue is CApTabData && !(e.NewValue is CApElementTabData))
            {
                viewModel.SelectedElements = new List<CApLBEditorElement>() { viewModel.Element };
            }
        }

        /// <summary>
        /// Closes without checking which objects are unloading; TxWindow_Closed then does the
        /// cleanup.
        /// </summary>
        private void ActiveDocument_Unloading(object sender, TxDocument_UnloadingEventArgs args)
        {
            // close if the lb is on the unloading
            Close();
        }
    }

    /// <summary>
    /// Tab data of type CApElementTabData gets the element template; any other item, null included,
    /// gets the overview template.
    /// </summary>
    public class TabDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OverviewTabDataTemplate { get; set; }
        public DataTemplate ElementTabDataTemplate { get; set; }
  
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CApElementTabData)
            {
                return ElementTabDataTemplate;
            }
            else
            {
                return OverviewTabDataTemplate;
            }
        }
    }
    /// <summary>
    /// Only the way back does work: Convert returns null, and ConvertBack wraps a single
    /// CApLBEditorElement in a list. A value of any other kind, null included, gives an empty list.
    /// </summary>
    public class SelectedElementsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<CApLBEditorElement> lst = new List<CApLBEditorElement>();
            if (value is CApLBEditorElement)
            {
                lst.Add(value as CApLBEditorElement);
            }
            return lst;
        }
    }

    /// <summary>
    /// The parameter must be the editor view model. The first logic-behavior element in the list
    /// picks the first element tab that holds it; that tab's selected rows are cleared and set to
    /// its row. Later elements are added as further rows only if they are in the same tab. The
    /// result is that tab's index, 0 when nothing matches, and DoNothing for a null list.
    /// </summary>
    public class SelectedElementsToTabIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            CApLBEditorLBEditor lbEdtior = parameter as CApLBEditorLBEditor;
            List<CApLBEditorElement> lst = value as List<CApLBEditorElement>;
            int tabIndex = 0;

            CApElementTabData elemTabData = null;
            if (lst != null)
            {
                foreach (CApLBEditorElement item in lst)
                {
                    CApLBEditorLBElement element = item as CApLBEditorLBElement;
                    if (element != null)
                    {
                        if (elemTabData == null)
                        {
                            for (int tabdataIndex = 0; tabdataIndex < lbEdtior.TabsData.Count; ++tabdataIndex)
                            {
                                // Example: for [a, b] with a at row 3 of tab 2 and b at row 5 of
                                // tab 2, the selected rows become {3, 5} and 2 is returned. If b
                                // were in tab 1 instead, it would be ignored.
                                elemTabData = lbEdtior.TabsData[tabdataIndex] as CApElementTabData;
                                if (elemTabData != null)
                                {
                                    int rowIndex = elemTabData.Elements.IndexOf(element);
                                    if (rowIndex >= 0)
                                    {
                                        elemTabData.ElementsGridInfo.SelectedRows.Clear();
                                        elemTabData.ElementsGridInfo.SelectedRows.Add(rowIndex);
                                        tabIndex = tabdataIndex;
                                        break;
                                    }
                                }
                                // Reached only when this tab did not hold the element, so a
                                // non-matching tab is not kept as elemTabData for the next
                                // element.
                                elemTabData = null;
                            }
                        }
                        else
                        {
                            int rowIndex = elemTabData.Elements.IndexOf(element);
                            if (rowIndex >= 0)
                            {
                                elemTabData.ElementsGridInfo.SelectedRows.Add(rowIndex);
                            }
                        }
                    }
                }
            }
            else
            {
                return Binding.DoNothing;
            }

            return tabIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// A non-empty string gives Visible. Null, an empty string or a value that is not a string
    /// gives Hidden, which keeps the element's layout space. ConvertBack is not supported.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string text = value as string;
                if (!string.IsNullOrEmpty(text))
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
