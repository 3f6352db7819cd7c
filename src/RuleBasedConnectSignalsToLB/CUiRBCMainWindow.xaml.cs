/*
 * Code-behind for a WPF window that lists logic behaviors and their pins next to lists of signals
 * and internals, and lets the user drag a signal or internal pin onto a pin to add it to that
 * pin's matched objects. The constructor builds the view model from the currently selected logic
 * behaviors, registers selection events and loads persisted layout settings; closing stores the
 * settings and undoes that setup. Column-header clicks sort each list view and remember, per list
 * view, the header and adorner last used. Dragging runs in stages: mouse-down records a start
 * point, mouse-move starts the drag, drag-enter validates and caches the effect and error text in
 * fields that drag-over and drag-leave reuse, and drop validates again before adding. The
 * internals row of the grid is shown or collapsed depending on whether the view model's Internals
 * collection is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

using SolroTor.RuleBasedConnectSignalsToLB.Resources;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
  public partial class CUiRBCMainWindow : Tecnomatix.Engineering.Ui.WPF.TxWindow
  {
    /// <summary>
    /// Maps each list view to the header last clicked for sorting and its adorner. It is created on
    /// the first sortable header click, and it holds nothing for list views that were never sorted.
    /// </summary>
    private Dictionary<ListView, Tuple<GridViewColumnHeader, SortAdorner>> sortedListViews = null;

    /// <summary>
    /// Selects which of the three main grid column definitions GetViewColumnDefinition returns.
    /// </summary>
    public enum ViewColumnType
    {
      LBs,
      Splitter,
      Signals
    }

    /// <summary>
    /// Selects which of the three row definitions of the signals area GetSignalsViewRowDefinition
    /// returns.
    /// </summary>
    public enum SignalsViewRowType
    {
      Signals,
      Splitter,
      Internals
    }

    /// <summary>
    /// Set through the out parameter of ValidateConnectionDrop in Pin_DragEnter and Pin_Drop. A
    /// non-empty value together with a None effect is what opens the error tooltip.
    /// </summary>
    private string errorMessageOnValidateSignal = "";

    #region Construction

    public CUiRBCMainWindow()
    {
      InitializeComponent();

      // Outside design mode, DataContext must be set before any ViewModel access, because
      // ViewModel only casts DataContext and would otherwise be null.
      if (!IsInDesignMode)
      {
        CApRBCMainViewModel vm = new CApRBCMainViewModel(CApRBCSelectionUtils.GetSelectedLogicBehaviors());
        vm.SelectionEvents.RegisterForSelectionEvents();
        DataContext = vm;

        ViewModel.LoadPersistentSettings(this);

        // Sets the initial row layout before subscribing, so the internals row already matches the
        // collection's starting count.
        UpdateInternalsViewVisibility();

        ViewModel.Internals.CollectionChanged += Internals_CollectionChanged;
        resourceFilterEditBox.SetValidator(new CApRBCResourceFilterValidator());
      }
    }

    /// <summary>
    /// Returns null when DataContext is not the main view model, for example in design mode, where
    /// the constructor never assigns it.
    /// </summary>
    public CApRBCMainViewModel ViewModel
    {
      get
      {
        return (DataContext as CApRBCMainViewModel);
      }
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// Saves the layout first, while the window's columns and rows still hold the user's sizes,
    /// then releases both apps and the selection-event registration made in the constructor.
    /// </summary>
    private void TxWindow_Closed(object sender, EventArgs e)
    {
      ViewModel.StorePersistentSettings(this);

      ViewModel.SignalsApp.Uninitialize();
      ViewModel.InternalsApp.Uninitialize();
      ViewModel.SelectionEvents.UnRegisterFromSelectionEvents();
    }

    private void TxWindow_ContentRendered(object sender, EventArgs e)
    {
      ViewModel.ImportRulesIfNeeded();
    }

    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Rebuilds SelectedLBs from the list view's full selection rather than applying the added and
    /// removed items. For example, after three rows are selected the collection holds exactly those
    /// three models; the cast assumes every item is a CApLBModel.
    /// </summary>
    private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ListView listView = sender as ListView;
      if (listView != null)
      {
        ObservableCollection<CApLBModel> collection = ViewModel.SelectedLBs;
        collection.Clear();
        CApRBCUtils.AddRange<CApLBModel>(collection, listView.SelectedItems.Cast<CApLBModel>());

        ViewModel.UpdateMatchesOnlyFilter_OnSelectedLBCollectionChanged();
      }
    }

    private void ButtonSettings_Click(object sender, RoutedEventArgs e)
    {
      CUiRBCSettingsWindow settingsWindow = new CUiRBCSettingsWindow(ViewModel);
      bool? result = settingsWindow.ShowDialog(true);
    }

    private void ToolBar_Loaded(object sender, RoutedEventArgs e)
    {
      ToolBar toolBar = sender as ToolBar;
      // OverflowGrid is the part name in the standard ToolBar template; collapsing it hides the
      // overflow toggle. If the template has no such part, nothing changes.
      var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
      if (overflowGrid != null)
      {
        overflowGrid.Visibility = Visibility.Collapsed;
      }
    }

    private void GridViewColumnHeader_SetMinWidth_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Clamps a column back to the minimum whenever the header shrinks to or below it. For
      // example, with a minimum of 30, dragging a column to 20 resets it to 30.
      if (e.NewSize.Width <= CApRBCUtils.ColumnHeaderMinWidth)
      {
        e.Handled = true;
        (sender as GridViewColumnHeader).Column.Width = CApRBCUtils.ColumnHeaderMinWidth;
      }
    }

    private void Sortable_GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
    {
      GridViewColumnHeader column = sender as GridViewColumnHeader;
      // Headers without a Tag are not sortable; the Tag holds the bound property name used for
      // sorting.
      if (column.Tag == null)
      {
        return; // *** the padding header right of the last column sorts nothing ***
      }
      ListView listView = CApRBCUtils.FindAncestor<ListView>(column);

      string field = column.Tag.ToString();

      GridViewColumnHeader lastHeaderSorted = null;
      SortAdorner lastAdornerSorted = null;

      if (sortedListViews == null)
      {
        sortedListViews = new Dictionary<ListView, Tuple<GridViewColumnHeader, SortAdorner>>();
      }

      // A list view seen for the first time gets a null entry here, which is replaced with the
      // real header and adorner at the end of this method.
      if (sortedListViews.ContainsKey(listView))
      {
        lastHeaderSorted = sortedListViews[listView].Item1;
        lastAdornerSorted = sortedListViews[listView].Item2;
      }
      else
      {
        sortedListViews.Add(listView, null);
      }

      // Direction is Descending only when the same header is clicked again while it is Ascending.
      // Clicks on Name then go Ascending, Descending, Ascending; a click on any other header
      // always starts Ascending.
      ListSortDirection direction = ListSortDirection.Ascending;
      if (lastHeaderSorted != null)
      {
        // Undoes the previous sort: removes its adorner, drops its sort descriptions and clears
        // the margin that was reserved on its header text.
        AdornerLayer.GetAdornerLayer(lastHeaderSorted).Remove(lastAdornerSorted);
        listView.Items.SortDescriptions.Clear();

        TextBlock txtbl1 = CApRBCUtils.FindChild<TextBlock>(lastHeaderSorted);
        if (txtbl1 != null)
        {
          txtbl1.Margin = new Thickness(0, 0, 0, 0);
        }

        if (lastHeaderSorted == column && lastAdornerSorted.Direction == ListSortDirection.Ascending)
        {
          direction = ListSortDirection.Descending;
        }
      }

      lastHeaderSorted = column;
      lastAdornerSorted = new SortAdorner(lastHeaderSorted, direction);
      AdornerLayer.GetAdornerLayer(lastHeaderSorted).Add(lastAdornerSorted);

      // *** AddressString is a special case because of numbers mixed into the string such as "%I1.0" ***
      if (field == "AddressString")
      {
        // Address sorting uses a comparer on the default collection view instead of a property
        // sort description. Setting CustomSort on a ListCollectionView clears its
        // SortDescriptions.
        ListCollectionView collectionView = CollectionViewSource.GetDefaultView(listView.ItemsSource) as ListCollectionView;
        collectionView.CustomSort = new AddressComparer(direction);
      }
      else
      {
        listView.Items.SortDescriptions.Add(new SortDescription(field, direction));
        listView.Items.Refresh();
      }
      // Reserves 16 units on the right of the sorted header's text; the next sort click resets it
      // to zero.
      TextBlock txtbl2 = CApRBCUtils.FindChild<TextBlock>(lastHeaderSorted);
      if (txtbl2 != null)
      {
        txtbl2.Margin = new Thickness(0, 0, 16, 0);
      }

      sortedListViews[listView] = new Tuple<GridViewColumnHeader, SortAdorner>(lastHeaderSorted, lastAdornerSorted);
    }

    /// <summary>
    /// The GetColumn overloads map a persisted-settings enum value to the named column element; any
    /// other value yields null.
    /// </summary>
    public GridViewColumn GetColumn(CUiRBCPersistentSettings.LBsColumnType type)
    {
      switch (type)
      {
        case CUiRBCPersistentSettings.LBsColumnType.EntrySignals: return EntriesSignalsColumn;
        case CUiRBCPersistentSettings.LBsColumnType.Entries: return EntriesColumn;
        case CUiRBCPersistentSettings.LBsColumnType.LogicBehaviors: return LBColumn;
        case CUiRBCPersistentSettings.LBsColumnType.Exits: return ExitsColumn;
        case CUiRBCPersistentSettings.LBsColumnType.ExitSignals: return ExitsSignalsColumn;
        default: return null;
      }
    }

    public GridViewColumn GetColumn(CUiRBCPersistentSettings.SignalsColumnType type)
    {
      switch (type)
      {
        case CUiRBCPersistentSettings.SignalsColumnType.Name: return SignalNameColumn;
        case CUiRBCPersistentSettings.SignalsColumnType.Type: return SignalTypeColumn;
        case CUiRBCPersistentSettings.SignalsColumnType.Address: return SignalAddressColumn;
        case CUiRBCPersistentSettings.SignalsColumnType.Comment: return SignalCommentColumn;
        default: return null;
      }
    }

    public GridViewColumn GetColumn(CUiRBCPersistentSettings.InternalsColumnType type)
    {
      switch (type)
      {
        case CUiRBCPersistentSettings.InternalsColumnType.Name: return InternalNameColumn;
        case CUiRBCPersistentSettings.InternalsColumnType.Type: return InternalTypeColumn;
        case CUiRBCPersistentSettings.InternalsColumnType.Resource: return InternalResourceColumn;
        case CUiRBCPersistentSettings.InternalsColumnType.Comment: return InternalCommentColumn;
        default: return null;
      }
    }

    public ColumnDefinition GetViewColumnDefinition(ViewColumnType type)
    {
      switch (type)
      {
        case ViewColumnType.LBs: return LBsViewGridColumnDef;
        case ViewColumnType.Splitter: return LBsToSignalsSplitterColumnDef;
        case ViewColumnType.Signals: return SignalsViewGridColumnDef;
        default: return null;
      }
    }

    public RowDefinition GetSignalsViewRowDefinition(SignalsViewRowType type)
    {
      switch (type)
      {
        case SignalsViewRowType.Signals: return SignalsViewGridRowDef;
        case SignalsViewRowType.Splitter: return SignalsInternalsSplitterGridRowDef;
        case SignalsViewRowType.Internals: return InternalsViewGridRowDef;
        default: return null;
      }
    }

    /// <summary>
    /// Context menus are not part of the window's visual tree and do not inherit its DataContext,
    /// so it is assigned on each open so that menu bindings reach the view model.
    /// </summary>
    private void SynchContextMenuDataContext(ContextMenu cm)
    {
      cm.DataContext = ViewModel;
    }

    /// <summary>
    /// Returns the data item of the element the menu was opened on, or null when the placement
    /// target is not a FrameworkElement.
    /// </summary>
    private object GetModelObject(ContextMenu cm)
    {
      FrameworkElement fe = cm.PlacementTarget as FrameworkElement;
      if (fe != null)
      {
        return fe.DataContext;
      }

      return null;
    }

    private void SelectedLBsContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      ContextMenu cm = sender as ContextMenu;
      SynchContextMenuDataContext(cm);
    }

    private void PinContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      ContextMenu cm = sender as ContextMenu;
      CApLBPinModel pinModel = GetModelObject(cm) as CApLBPinModel;
      if (pinModel != null)
      {
        // CommandParams is set before the menu's DataContext, so commands see the clicked pin. If
        // the target is not a pin, neither is set and earlier values remain.
        ViewModel.CommandParams = new CApRBPinCommandParams(pinModel);
        SynchContextMenuDataContext(cm);
      }
    }

    private void PinSignalContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      ContextMenu cm = sender as ContextMenu;
      // The pin is found by walking up from the clicked signal element; both the pin and the
      // signal's model are required before the parameters are set.
      CApLBPinModel pinModel = FindPinFromSignalUiElement(cm.PlacementTarget);
      IConnectionModel connectionModel = GetModelObject(cm) as IConnectionModel;
      if ((pinModel != null) && (connectionModel != null))
      {
        ViewModel.CommandParams = new CApRBPinConnectionCommandParams(pinModel, connectionModel);
        SynchContextMenuDataContext(cm);
      }
    }

    private CApLBPinModel FindPinFromSignalUiElement(DependencyObject signalUiElement)
    {
      return CApRBCUtils.FindAncestorWithDataContext<CApLBPinModel>(signalUiElement);
    }

    private ToolTip ErrorToolTip
    {
      get
      {
        // Created once and reused for every drag. Relative placement makes the offsets measured
        // from the PlacementTarget's top-left corner.
        if (errorToolTip == null)
        {
          errorToolTip = new ToolTip();
          errorToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
        }

        return errorToolTip;
      }
    }

    /// <summary>
    /// Pointer position at left-button down, relative to the window root, used to tell a click from
    /// a drag.
    /// </summary>
    private Point startPoint;
    /// <summary>
    /// Private data format key: pins accept only drag data stored under this key by this window.
    /// </summary>
    private const string signalDataObjectString = "signal_object_RBC";
    /// <summary>
    /// Effect decided in Pin_DragEnter and reused in Pin_DragOver and Pin_DragLeave without
    /// validating again.
    /// </summary>
    DragDropEffects dragEffect;
    ToolTip errorToolTip = null;

    private void Signals_ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      startPoint = e.GetPosition(null);
    }

    private void Signals_ListView_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      Point mousePos = e.GetPosition(null);
      Vector diff = startPoint - mousePos;

      // A drag starts only with the left button held and the pointer moved past the system
      // threshold on at least one axis.
      if (e.LeftButton != MouseButtonState.Pressed || IsDragDistanceTooShort(diff))
      {
        return;
      }

      ListView listView = sender as ListView;

      ListViewItem listViewItem = CApRBCUtils.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
      if (listViewItem == null)
      {
        return;
      }

      // Only rows whose data item is an IConnectionModel start a drag; DoDragDrop returns only
      // after the drag ends.
      IConnectionModel signalModel = listView.ItemContainerGenerator.ItemFromContainer(listViewItem) as IConnectionModel;
      if (signalModel != null)
      {
        DataObject dragData = new DataObject(signalDataObjectString, signalModel);

        DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.All);
      }
    }

    /// <summary>
    /// True only when both axes are within the system thresholds. For example, with thresholds of
    /// 4, a move of (3, 5) is not too short, so a drag starts.
    /// </summary>
    private static bool IsDragDistanceTooShort(Vector positionDifference)
    {
      return (Math.Abs(positionDifference.X) <= SystemParameters.MinimumHorizontalDragDistance) && (Math.Abs(positionDifference.Y) <= SystemParameters.MinimumVerticalDragDistance);
    }

    private void Pin_DragEnter(object sender, DragEventArgs e)
    {
      e.Handled = true;

      Border border = sender as Border;
      if (border == null)
      {
        throw new ArgumentException("Sender is not Border.");
      }

      // Validation runs only when the border handling the event is also the event's Source.
      // Otherwise the effect is None and the message is cleared, so no tooltip appears.
      if ((sender == e.Source) && (e.Data.GetDataPresent(signalDataObjectString)))
      {
        IConnectionModel signalModel = e.Data.GetData(signalDataObjectString) as IConnectionModel;
        CApLBPinModel pinModel = GetPinModel(e.OriginalSource as DependencyObject, border);

        if (ValidateConnectionDrop(signalModel, pinModel, out errorMessageOnValidateSignal))
        {
          dragEffect = e.Effects = DragDropEffects.Copy;
        }
        else
        {
          dragEffect = e.Effects = DragDropEffects.None;
        }
      }
      else
      {
        dragEffect = e.Effects = DragDropEffects.None;
        errorMessageOnValidateSignal = "";
      }

      if ((dragEffect == DragDropEffects.None) && (errorMessageOnValidateSignal.Length > 0))
      {
        // Places the tooltip 10 units right of and below the pointer, inside the rejecting border.
        Point p = e.GetPosition(border as IInputElement);
        ErrorToolTip.HorizontalOffset = p.X + 10;
        ErrorToolTip.VerticalOffset = p.Y + 10;
        ErrorToolTip.Content = errorMessageOnValidateSignal;
        ErrorToolTip.PlacementTarget = border;
        ErrorToolTip.IsOpen = true;
      }
    }

    /// <summary>
    /// Reapplies the effect cached on enter on every over event, keeps a shown error tooltip
    /// following the pointer while the drop is rejected, and closes it when the drop is allowed.
    /// </summary>
    private void Pin_DragOver(object sender, DragEventArgs e)
    {
      e.Handled = true;
      e.Effects = this.dragEffect;

      Border border = sender as Border;
      if (border == null)
      {
        throw new ArgumentException("Sender is not Border.");
      }

      if (dragEffect == DragDropEffects.None)
      {
        Point p = e.GetPosition(sender as Border);
        ErrorToolTip.HorizontalOffset = p.X + 10;
        ErrorToolTip.VerticalOffset = p.Y + 10;
      }
      else
      {
        ErrorToolTip.IsOpen = false;
      }
    }

    private void Pin_DragLeave(object sender, DragEventArgs e)
    {
      e.Handled = true;
      e.Effects = this.dragEffect;

      ErrorToolTip.IsOpen = false;
    }

    private void Pin_Drop(object sender, DragEventArgs e)
    {
      ErrorToolTip.IsOpen = false;
      // Validation is repeated here instead of relying on dragEffect, so a rejected drop adds
      // nothing.
      if (!e.Data.GetDataPresent(signalDataObjectString))
      {
        return;
      }

      IConnectionModel connectionModel = e.Data.GetData(signalDataObjectString) as IConnectionModel;

      Border border = sender as Border;
      CApLBPinModel pinModel = GetPinModel(e.OriginalSource as DependencyObject, border);

      if (ValidateConnectionDrop(connectionModel, pinModel, out errorMessageOnValidateSignal))
      {
        // *** connecting internal to the LB might result in a need to connect LBI through its FLB, as well ***
        if (connectionModel as CApLBInternalPinModel != null)
        {
          CApLBInternalPinModel internalPinModel = connectionModel as CApLBInternalPinModel;
          // When dropping an internal needs some logic behaviors modified first, the view model
          // must report success; if it returns false, the drop is abandoned before anything is
          // added.
          IEnumerable<ITxPlcLogicResource> lbs = CApRBCUtils.GetLBsForModeling_ToConnectOrDisconnectInternal(internalPinModel);
          if (lbs.Count() > 0)
          {
            bool lbModified = ViewModel.ProcessLBEquipmentsForModeling(lbs, CApRBCMainViewModel.LBModificationType.ConnectInternals);
            if (!lbModified)
            {
              return;
            }
          }
        }

        // Drops add to MatchedObjects, not ConnectedObjects; validation already rejected objects
        // present in either collection.
        pinModel.MatchedObjects.Add(connectionModel);
      }
    }

    /// <summary>
    /// Uses the border's own data context when it is a pin; otherwise the border shows a signal, so
    /// the nearest ancestor whose data context is a pin is used.
    /// </summary>
    private CApLBPinModel GetPinModel(DependencyObject dependencyObject, Border border)
    {
      // *** first try and check the data context on the border itself ***
      CApLBPinModel pinModel = border.DataContext as CApLBPinModel;
      if (pinModel != null)
      {
        return pinModel;
      }

      // *** if the data context on the border is not a pin, it means it is a signal, so search for its pin ***
      return FindPinFromSignalUiElement(border);
    }

    /// <summary>
    /// Dispatches on the runtime type. Any other model is rejected with an empty message, so
    /// drag-enter shows no tooltip for it.
    /// </summary>
    private bool ValidateConnectionDrop(IConnectionModel connectionModel, CApLBPinModel pinModel, out string errorMessage)
    {
      CApSignalModel signalModel = connectionModel as CApSignalModel;
      if (signalModel != null)
      {
        return ValidateSignalDrop(signalModel, pinModel, out errorMessage);
      }

      CApLBInternalPinModel internalPinModel = connectionModel as CApLBInternalPinModel;
      if (internalPinModel != null)
      {
        return ValidateInternalPinDrop(internalPinModel, pinModel, out errorMessage);
      }

      // *** should never reach here ***
      errorMessage = string.Empty;
      return false;
    }

    /// <summary>
    /// Checks run in order and the first failure sets the message: data type, already connected,
    /// already matched, then the entry and exit rules.
    /// </summary>
    private bool ValidateSignalDrop(CApSignalModel signalModel, CApLBPinModel pinModel, out string errorMessage)
    {
      errorMessage = string.Empty;

      // *** try to find the pin and check for incompatible signal ***
      if (signalModel.DataType != pinModel.DataType)
      {
        errorMessage = StringTable.ErrorConnectionDrop_DataType;
        return false;
      }

      if (pinModel.ConnectedObjects.Contains(signalModel))
      {
        errorMessage = StringTable.ErrorConnectionDrop_SignalAlreadyConnected;
        return false;
      }

      if (pinModel.MatchedObjects.Contains(signalModel))
      {
        errorMessage = StringTable.ErrorConnectionDrop_SignalAlreadyMatched;
        return false;
      }

      // *** must not allow connecting more than one signal to a non TxBool Entry pin ***
      if (pinModel as CApLBEntryModel != null)
      {
        // A non-TxBool entry pin takes a single object in total across connected and matched. For
        // example, an entry with one matched signal rejects a second signal of the same type with
        // the data-type-formatted message.
        if (pinModel.DataType != TxPlcSignalDataType.TxBool)
        {
          if (pinModel.ConnectedObjects.Count + pinModel.MatchedObjects.Count > 0)
          {
            errorMessage = string.Format(StringTable.ErrorConnectionDrop_MultiMatch_NonBoolEntry, CApRBCUtils.ToString(pinModel.DataType));
            return false;
          }
        }
      }

      if (pinModel as CApLBExitModel != null)
      {
        // A signal that is already connected or matched to any exit is refused for another exit
        // pin.
        if (signalModel.IsConnectedToExit)
        {
          errorMessage = StringTable.ErrorConnectionDrop_SignalConnectedToExit;
          return false;
        }

        if (signalModel.IsMatchedToExit)
        {
          errorMessage = StringTable.ErrorConnectionDrop_SignalMatchedToExit;
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Same order as for signals, plus direction rules: an internal entry may only go on an exit
    /// pin, an internal exit only on an entry pin, and finally the internal must accept the pin's
    /// logic behavior.
    /// </summary>
    private bool ValidateInternalPinDrop(CApLBInternalPinModel internalPinModel, CApLBPinModel pinModel, out string errorMessage)
    {
      errorMessage = string.Empty;

      // *** try to find the pin and check for incompatible signal ***
      if (internalPinModel.DataType != pinModel.DataType)
      {
        errorMessage = StringTable.ErrorConnectionDrop_DataType;
        return false;
      }

      if (pinModel.ConnectedObjects.Contains(internalPinModel))
      {
        if (internalPinModel as CApLBInternalEntryModel != null)
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalEntryAlreadyConnected;
        }
        else
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalExitAlreadyConnected;
        }
        return false;
      }

      if (pinModel.MatchedObjects.Contains(internalPinModel))
      {
        if (internalPinModel as CApLBInternalEntryModel != null)
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalEntryAlreadyMatched;
        }
        else
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalExitAlreadyMatched;
        }
        return false;
      }

      // *** must not allow connecting more than one signal to a non TxBool Entry pin ***
      if (pinModel as CApLBEntryModel != null)
      {
        if (pinModel.DataType != TxPlcSignalDataType.TxBool)
        {
          if (pinModel.ConnectedObjects.Count + pinModel.MatchedObjects.Count > 0)
          {
            errorMessage = string.Format(StringTable.ErrorConnectionDrop_MultiMatch_NonBoolEntry, CApRBCUtils.ToString(pinModel.DataType));
            return false;
          }
        }
      }

      if (internalPinModel as CApLBInternalEntryModel != null)
      {
        if (pinModel as CApLBExitModel == null)
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalEntryIncompatiblePinType;
          return false;
        }
      }

      if (internalPinModel as CApLBInternalExitModel != null)
      {
        if (pinModel as CApLBEntryModel == null)
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalExitIncompatiblePinType;
          return false;
        }
      }

      if (!internalPinModel.CanConnectToLB(pinModel.LB))
      {
        if (internalPinModel as CApLBInternalEntryModel != null)
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalEntryIncompatibleLB;
        }
        else
        {
          errorMessage = StringTable.ErrorConnectionDrop_InternalExitIncompatibleLB;
        }
        return false;
      }

      return true;
    }

    private void Internals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateInternalsViewVisibility();
    }

    private void UpdateInternalsViewVisibility()
    {
      // The internals row is shown exactly when the Internals collection has at least one item.
      UpdateInternalsViewVisibility(ViewModel.Internals.Count > 0);
    }

    private void UpdateInternalsViewVisibility(bool show)
    {
      RowDefinition signalsViewRowDef = GetSignalsViewRowDefinition(SignalsViewRowType.Signals);
      RowDefinition signalsInternalsSplitterRowDef = GetSignalsViewRowDefinition(SignalsViewRowType.Splitter);
      RowDefinition internalsViewRowDef = GetSignalsViewRowDefinition(SignalsViewRowType.Internals);

      // Visibility is read from the internals row height rather than stored, so repeated calls
      // with the same value change nothing.
      bool internalsViewVisible = internalsViewRowDef.Height.Value > 0;

      if (show)
      {
        if (!internalsViewVisible)
        {
          signalsInternalsSplitterRowDef.Height = new GridLength(8, GridUnitType.Pixel); // *** same value as in the splitter MaxHeight="8" ***
          // Showing restores the splitter row and the saved signals-to-internals ratio, but only
          // when the row is currently collapsed.
          ViewModel.ApplyPersistentSettings_SignalsToInternalsRatio(this);
        }
      }
      else
      {
        if (internalsViewVisible)
        {
          // The current ratio is saved before collapsing, so it reflects the visible layout and
          // not the zero heights set below.
          ViewModel.SynchronizePersistentSettings_SignalsToInternalsRatio(this);

          // MinHeight is zeroed because a row's MinHeight overrides a smaller Height, which would
          // keep the rows from collapsing to zero.
          signalsViewRowDef.MinHeight = 0;
          signalsViewRowDef.Height = new GridLength(1, GridUnitType.Star);
          signalsInternalsSplitterRowDef.Height = new GridLength(0, GridUnitType.Pixel);
          internalsViewRowDef.MinHeight = 0;
          internalsViewRowDef.Height = new GridLength(0, GridUnitType.Pixel);
        }
      }
    }
    #endregion
  }
}
