/*
 * Shows a watch grid of PLC expressions, signals and logic-behavior elements whose values are
 * refreshed from the running simulation. Rows enter through InsertData (from command parameters or
 * a list of logic resources) or through the expression editor's Add button, and each entry is
 * wrapped in a CApPlcExpressionData held by _dataModel, whose Data collection is the grid's items
 * source. Each added row has its own events, its UI expression properties and, for logic-behavior
 * rows, its resource and behavior deletion events hooked here. RemoveExpressionDataFromWatchTree
 * and UnregisterEvents detach those hooks again. Refreshing happens on simulation stop, on each
 * significant time while auto update is on, and on a manual Update click. Toolbar states and
 * column widths are saved to window settings on close and restored on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;

using SolroTor.PlcExpression;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using System.Globalization;
using COMMANDPARAMSLib;
using System.Text.RegularExpressions;


namespace SolroTor.SignalMonitoring
{
    /// <summary>
    /// Interaction logic for CUiSignalMonitoring.xaml
    /// </summary>
    public partial class CUiSignalMonitoring : TxWindow
    {
        #region members
        /// <summary>
        /// Owns the Data collection bound as the grid's ItemsSource, plus per-row collapse state,
        /// so every add or remove of a watched row goes through it.
        /// </summary>
        private CApPlcExpressionDataModel _dataModel;

        /// <summary>
        /// The integer values match the item type codes returned by GetItemType on the command
        /// parameters, so InsertData can cast them directly.
        /// </summary>
        public enum ItemDataType
        {
            Module = 0,
            ModuleEntry = 1,
            LBElement = 2
        }

        //This member sets to False the value in the auto update button,
        // so the user can use the Execute button only after all the components were added, (Simultaion can hang while components are added while in simulation).
        //By counting twice the double click on the button we avoid the singal click.
        private int _btnRefreshClickCounter;

        //Watch Window Registry Const Members
        private const string _CONNECT_TO_SIMULATION = "ConnectToSimulationValueMode";
        private const string _APPLY_STYLES = "ApplyStylesValueMode";
        /// <summary>
        /// The three width keys map to grid columns 0, 1 and 2 in that order, both when storing and
        /// when restoring.
        /// </summary>
        private const string _NAME_COLUMN_WIDTH = "NameColumnWidth";
        private const string _VALUE_COLUMN_WIDTH = "ValueColumnWidth";
        private const string _PATH_COLUMN_WIDTH = "PathColumnWidth";
        #endregion members

        #region public properties

        /// <summary>
        /// Exposes the grid so code outside the window can reach the watch rows.
        /// </summary>
        public C1.WPF.FlexGrid.C1FlexGrid WatchTree
        {
            get { return c1FGWatchTree; }
        }

        public TxExpressionEditor ExprEditor
        {
            get { return m_expressionEditor; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// The cell factory set here decides how each grid cell is drawn; resizing is limited to
        /// columns so row heights stay under the AutoSizeRows calls used throughout the window.
        /// </summary>
        public CUiSignalMonitoring()
        {
            InitializeComponent();
            c1FGWatchTree.AllowResizing = C1.WPF.FlexGrid.AllowResizing.Columns;
            c1FGWatchTree.CellFactory = new CApPlcSignalMonitoringCellFactory();
            // The command inserts data right after Show, before Loaded.
            _dataModel = new CApPlcExpressionDataModel();
            c1FGWatchTree.ItemsSource = _dataModel.Data;
        }

        /// <summary>
        /// Must be called before the editor is used; in design mode nothing is wired. The operands
        /// cache is seeded from whatever expression the editor holds at this moment, and
        /// ShouldListenToPick lets the editor take operands from picks.
        /// </summary>
        public void Initialize()
        {
            if(!IsInDesignMode)
            {
                m_expressionEditor.Operators = CApPlcExpressionElementsFactory.Instance.Operators;
                m_expressionEditor.Functions = CApPlcExpressionElementsFactory.Instance.Functions;
                m_expressionEditor.ExpressionBuilder = new CApPlcExpressionBuilder();
                m_expressionEditor.OperandsCache = CApPlcSignalMonitoringUtils.GetOperands(m_expressionEditor.Expression);
                m_expressionEditor.ShouldListenToPick = true;
            }
        }

        /// <summary>
        /// Subscribes the document-level and mode-end handlers first, then restores saved settings;
        /// the restore can simulate Update clicks, which may also subscribe to
        /// SignificantTimeReached.
        /// </summary>
        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TxApplication.ActiveDocument.SimulationPlayer.SimulationStopped += SimulationPlayer_SimulationStopped;
            TxApplication.ActiveDocument.Unloading += ActiveDocument_Unloading;
            RegisterForEvents();
            LoadValuesFromRegistry();

        }

        /// <summary>
        /// Closing on document unload makes the Closed handler run and detach every handler before
        /// the document goes away.
        /// </summary>
        private void ActiveDocument_Unloading(object sender, TxDocument_UnloadingEventArgs args)
        {
            this.Close();
        }

        /// <summary>
        /// Mirrors TxWindow_Loaded: row and mode-end handlers are detached, then the player and
        /// document handlers, and the current button states and column widths are saved last.
        /// </summary>
        private void TxWindow_Closed(object sender, EventArgs e)
        {
            UnregisterEvents();
            TxApplication.ActiveDocument.SimulationPlayer.SimulationStopped -= SimulationPlayer_SimulationStopped;
            TxApplication.ActiveDocument.SimulationPlayer.SignificantTimeReached -= SimulationPlayer_SignificantTimeReached;
            TxApplication.ActiveDocument.Unloading -= ActiveDocument_Unloading;
            StoreValuesToRegistry();
        }


        private void TxWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion public methods

        #region control events
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // Update button click
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Counter states: 0 means no click pending; 1 means one single click has been seen; a
            // value of 2 or more means a double click was registered between clicks.
            bool shouldRegisterSignificantTimeReachedEvent = false;
            // Update requires only one click
            if (_btnRefreshClickCounter == 0)
            {
                // Example: counter 0, one click makes it 1 and leaves auto update off; a following
                // double click adds 2, giving 3, so the second Click of that double click reaches
                // the last branch, resets to 0 and turns auto update on.
                _btnRefreshClickCounter++;
                btnRefresh.IsChecked = false;
            }
            // If user clicked UPDATE button and then turned auto update back on, update button requires double click
            else if (_btnRefreshClickCounter == 1)
            {
                // Two separate single clicks therefore alternate the counter 0, 1, 0, and each
                // still refreshes once while keeping auto update off.
                _btnRefreshClickCounter--;
                btnRefresh.IsChecked = false;
            }
            // User double click auto update button, updates the UI status
            else if (_btnRefreshClickCounter >= 2)
            {
                _btnRefreshClickCounter = 0;
                btnRefresh.IsChecked = true;
                // Only this branch turns on per-step refreshing; every other branch removes the
                // handler, and removing an unsubscribed handler from a C# event does nothing.
                shouldRegisterSignificantTimeReachedEvent = true;
            }
            // Every click path refreshes the values once, whichever mode results.
            InvalidateTreeItems();
            if (shouldRegisterSignificantTimeReachedEvent)
                TxApplication.ActiveDocument.SimulationPlayer.SignificantTimeReached += SimulationPlayer_SignificantTimeReached;
            else
                TxApplication.ActiveDocument.SimulationPlayer.SignificantTimeReached -= SimulationPlayer_SignificantTimeReached;
        }

        private void btnRefresh_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Adds 2 so that the Click that follows sees a value of at least 2 and switches auto
            // update on.
            _btnRefreshClickCounter += 2;
        }

        // apply the decoration in the tree
        private void btnApplyStyles_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Sets the shared static flag on the utilities class, then repaints the grid and
            // refits row heights.
            CApPlcSignalMonitoringUtils.APPLY_STYLES = btnApplyStyles.IsChecked.Value;
            // Guards against the handler running before the grid field is assigned.
            if (c1FGWatchTree != null)
            {
                InvalidateTreeItems();
                c1FGWatchTree.Invalidate();
                c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            }
        }

        //add selected items to expression editor button
        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            // The editor's expression is cast to a PLC expression and added as one new top-level
            // row.
            TxPlcExpression plcExpression = m_expressionEditor.Expression as TxPlcExpression;
            AddExpressionToWatchTree(plcExpression);
        }

        //remove selected item from expression editor
        private void OnRemoveButtonClick(object sender, RoutedEventArgs e)
        {
            DeleteSelectedExpression();
        }

        public void c1FGWatchTree_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selecting the cell under the pointer before the context menu opens makes Copy,
            // Delete and Copy-to-editor act on the row that was right-clicked.
            C1.WPF.FlexGrid.HitTestInfo hit = c1FGWatchTree.HitTest(e);
            if (hit.CellType == C1.WPF.FlexGrid.CellType.Cell)
            {
                c1FGWatchTree.Select(hit.Row, hit.Column, false);
            }
        } 

        private void c1FGWatchTree_GroupCollapsedChanged(object sender, C1.WPF.FlexGrid.CellRangeEventArgs e)
        {
            // Stores the new collapse state in the data model so UpdateGridAfterChange can restore
            // it after the rows are rebuilt.
            CApPlcExpressionData data = c1FGWatchTree.Rows[e.Row].DataItem as CApPlcExpressionData;
            _dataModel.SetIsCollapsed(data, (c1FGWatchTree.Rows[e.Row] as C1.WPF.FlexGrid.GroupRow).IsCollapsed);
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (c1FGWatchTree.SelectedItem is CApPlcExpressionData)
            {
                // Copies the row's expression text, not its current value.
                Clipboard.SetText((c1FGWatchTree.SelectedItem as CApPlcExpressionData).ExpressionText);
            }
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedExpression();
        }

        private void miCopyToExpressionEditor_Click(object sender, RoutedEventArgs e)
        {
            if (c1FGWatchTree.SelectedItem is CApPlcExpressionData)
            {
                m_expressionEditor.Text = (c1FGWatchTree.SelectedItem as CApPlcExpressionData).ExpressionText;
                xpndrExpressionEditor.IsExpanded = true;
            }
        }
        private void c1FGWatchTree_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        private void c1FGWatchTree_SelectionChanged(object sender, C1.WPF.FlexGrid.CellRangeEventArgs e)
        {
            // Menu rules: Copy needs any selection; Copy-to-editor is off for logic-behavior rows,
            // for rows under a logic-behavior top parent and for non-expression rows; Delete is on
            // only for top-level rows, those with no ParentData.
            if (c1FGWatchTree.SelectedItem != null)
            {
                miCopy.IsEnabled = true;
                if (c1FGWatchTree.SelectedItem is CApPlcLBElementExpressionData || !(c1FGWatchTree.SelectedItem is CApPlcExpressionData)
                    || (c1FGWatchTree.SelectedItem as CApPlcExpressionData).TopParentData is CApPlcLBElementExpressionData)
                    miCopyToExpressionEditor.IsEnabled = false;
                else
                    miCopyToExpressionEditor.IsEnabled = true;
                if (c1FGWatchTree.SelectedItem is CApPlcExpressionData && ((c1FGWatchTree.SelectedItem as CApPlcExpressionData).ParentData == null))
                    miDelete.IsEnabled = true;
                else
                    miDelete.IsEnabled = false;
            }
            else
            {
                miCopy.IsEnabled = miCopyToExpressionEditor.IsEnabled = miDelete.IsEnabled = false;
            }
            // Selecting a cell in a value or path column moves the selection to the name column of
            // the same row, so selection always stays in column 0.
            if (e.Column > 0)
            {
                c1FGWatchTree.Select(e.Row, 0);
            }
        }

        private void c1FGWatchTree_ScrollPositionChanged(object sender, EventArgs e)
        {
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        private void c1FGWatchTree_ResizedColumn(object sender, C1.WPF.FlexGrid.CellRangeEventArgs e)
        {
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }
        #endregion control events

        private void expressionData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        /// <summary>
        /// Removes the selected row together with all of its event hooks, then refits row heights;
        /// with no selection nothing happens.
        /// </summary>
        private void DeleteSelectedExpression()
        {
            if (c1FGWatchTree.SelectedItem != null)
            {
                CApPlcExpressionData expressionToDelete = c1FGWatchTree.SelectedItem as CApPlcExpressionData;
                RemoveExpressionDataFromWatchTree(expressionToDelete);
                c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            }
        }

        /// <summary>
        /// Asks the data model to recompute values and returns the items that changed, then
        /// repaints only the name and value cells of those items that are in a visible row.
        /// </summary>
        private void InvalidateTreeItems()
        {
            List<CApPlcExpressionData> itemsToInvalidate = _dataModel.UpdateExpressionsAndValues();
            // Collects the data item of each grid row in row order; an item's position in this
            // list is used as its grid row index.
            List<CApPlcExpressionData> rows = new List<CApPlcExpressionData>();
            foreach (C1.WPF.FlexGrid.Row row in c1FGWatchTree.Rows)
            {
                CApPlcExpressionData data = row.DataItem as CApPlcExpressionData;
                if (data != null)
                {
                    rows.Add(data);
                }
            }
            if (itemsToInvalidate != null && itemsToInvalidate.Count > 0)
            {
                for (int i = 0; i < itemsToInvalidate.Count; i++)
                {
                    int index = rows.IndexOf(itemsToInvalidate[i]);
                    if (index != -1 && c1FGWatchTree.Rows[index].IsVisible)
                    {
                        // Covers columns 0 and 1 only; the path column is left unrepainted.
                        C1.WPF.FlexGrid.CellRange cr = new C1.WPF.FlexGrid.CellRange(index, 0, index, 1);
                        c1FGWatchTree.Invalidate(cr);
                    }
                }
            }

        }

        /// <summary>
        /// Hooks deletion and rename of the UI properties of the row and of its direct expression
        /// children only; grandchildren are not visited.
        /// </summary>
        private void RegisterUISignalExpressionProperties(CApPlcExpressionData expressionData)
        {
            CApUISignalExpressionProperties uiSgnExprProp = expressionData.UIExpressionProperties as CApUISignalExpressionProperties;
            if (uiSgnExprProp != null)
            {
                uiSgnExprProp.UISignalExpressionDeleted += UIExpressionProperties_UISignalExpressionDeleted;
                uiSgnExprProp.UISignalExpressionNameChanged += UIExpressionProperties_UISignalExpressionNameChanged;
                //now register the UIExpressionProperties for each of the CompositeChildren
                foreach (CApPlcExpressionData child in expressionData.ExpressionChildren)
                {
                    CApUISignalExpressionProperties uiSgnExprPropChild = child.UIExpressionProperties as CApUISignalExpressionProperties;
                    if (uiSgnExprPropChild != null)
                    {
                        uiSgnExprPropChild.UISignalExpressionDeleted += UIExpressionProperties_UISignalExpressionDeleted;
                        uiSgnExprPropChild.UISignalExpressionNameChanged += UIExpressionProperties_UISignalExpressionNameChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses RegisterUISignalExpressionProperties for the same two levels and also calls
        /// UnregisterEvents on each properties object, so it must run before a row is dropped or
        /// its expression replaced.
        /// </summary>
        private void UnRegisterUISignalExpressionProperties(CApPlcExpressionData expressionData)
        {
            CApUISignalExpressionProperties uiSgnExprProp = expressionData.UIExpressionProperties as CApUISignalExpressionProperties;
            if (uiSgnExprProp != null)
            {
                uiSgnExprProp.UISignalExpressionDeleted -= UIExpressionProperties_UISignalExpressionDeleted;
                uiSgnExprProp.UISignalExpressionNameChanged -= UIExpressionProperties_UISignalExpressionNameChanged;
                uiSgnExprProp.UnregisterEvents();
                //now unregister the UIExpressionProperties for each of the CompositeChildren
                foreach (CApPlcExpressionData child in expressionData.ExpressionChildren)
                {
                    CApUISignalExpressionProperties uiSgnExprPropChild = child.UIExpressionProperties as CApUISignalExpressionProperties;
                    if (uiSgnExprPropChild != null)
                    {
                        uiSgnExprPropChild.UISignalExpressionDeleted -= UIExpressionProperties_UISignalExpressionDeleted;
                        uiSgnExprPropChild.UISignalExpressionNameChanged -= UIExpressionProperties_UISignalExpressionNameChanged;
                        uiSgnExprPropChild.UnregisterEvents();
                    }
                }
            }

        }

        private void signal_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            AdjustNameColumnMinWidth();
            c1FGWatchTree.Invalidate();
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        /// <summary>
        /// Besides repainting, the handler detaches itself and the rename handler from the deleted
        /// object so the gone object no longer references the window.
        /// </summary>
        private void signal_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            c1FGWatchTree.Invalidate();
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            ITxObject signal = sender as ITxObject;
            signal.Deleted -= signal_Deleted;
            signal.NameChanged -= signal_NameChanged;
        }

        /// <summary>
        /// Raised by a row's own Deleted event; the sender is that row's data object.
        /// </summary>
        private void expressionData_Deleted(object sender)
        {
            RemoveExpressionDataFromWatchTree((CApPlcExpressionData)sender);
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        /// <summary>
        /// handles app mode end, used to update items being watched.
        /// </summary>
        private void CUiSignalMonitoring_ModeEnd(object sender, TxPerformanceModeManagerEx_ModeEventArgs args)
        {
            // After an editing-suspended mode ends, logic-behavior rows are checked against their
            // source expression: rows whose source is null or empty are removed, and rows whose
            // text changed take the new expression.
            if (args.Mode.Mode == TxPerformanceModeType.TxNoEditingPerformanceMode)
            {
                // Removals are gathered first and done after the loop because removing from Data
                // while enumerating it would break the enumeration.
                List<CApPlcLBElementExpressionData> elementsToRemove = new List<CApPlcLBElementExpressionData>();
                List<CApPlcLBElementExpressionData> plcElementsToAdd = new List<CApPlcLBElementExpressionData>();
                foreach (var expressionData in _dataModel.Data)
                {
                    var lbExpressionData = expressionData as CApPlcLBElementExpressionData;
                    if (lbExpressionData != null)
                    {
                        TxPlcExpression updatedPlcExpression = lbExpressionData.GetSourceExpression();
                        //remove if missing.
                        if (updatedPlcExpression == null || string.IsNullOrEmpty(updatedPlcExpression.ExpressionString))
                        {
                           elementsToRemove.Add(lbExpressionData);
                        }
                        else if (!updatedPlcExpression.ExpressionString.Equals(lbExpressionData.UIExpressionProperties.ExpressionString))
                        {
                            lbExpressionData.UpdatePlcExpression(updatedPlcExpression);
                        }
                    }
                }
                foreach (var elementsToRemoveItem in elementsToRemove)
                {
                    RemoveExpressionDataFromWatchTree(elementsToRemoveItem);
                }
            }
            // After a no-UI mode ends, each signal row with a module is checked against that
            // module's expression entries.
            if (args.Mode.Mode == TxPerformanceModeType.TxNoUiPerformanceMode)
            {
                foreach (var expressionData in _dataModel.Data)
                {
                    var signalExpressionData = expressionData as CApPlcSignalExpressionData;
                    if (signalExpressionData != null && signalExpressionData.Module != null)
                    {
                        foreach (TxPlcModuleExpression plcModuleExpression in signalExpressionData.Module.PlcEntries.OfType<TxPlcModuleExpression>())
                        {
                            bool bApplyExpressionModification = false;
                            // Only the entry with the same UniqueId as the row's entry is treated
                            // as its source.
                            if (plcModuleExpression.UniqueId == signalExpressionData.ModuleExpressionEntry.UniqueId) //signal entry was clearly identified
                            {
                                TxPlcExpression updatedPlcExpression = plcModuleExpression.Expression as TxPlcExpression;
                                if (!updatedPlcExpression.ExpressionString.Equals(signalExpressionData.PlcExpression.ExpressionString))
                                {
                                    bApplyExpressionModification = true;
                                    //delete all properties prior to changing the PlcExpression - In that way the entire list of instances is deleted from its memory 
                                    UnRegisterUISignalExpressionProperties(signalExpressionData);
                                    signalExpressionData.UpdatePlcExpression(updatedPlcExpression);
                                    RegisterUISignalExpressionProperties(signalExpressionData);
                                }
                                if (plcModuleExpression.ResultSignal != null)
                                {
                                    // The result signal's events are moved from the old signal
                                    // object to the one now on the module entry.
                                    signalExpressionData.UnregisterSignalForEvents(signalExpressionData.ModuleExpressionEntry.ResultSignal);
                                    signalExpressionData.ModuleExpressionEntry.ResultSignal = plcModuleExpression.ResultSignal;
                                    signalExpressionData.RegisterSignalForEvents(signalExpressionData.ModuleExpressionEntry.ResultSignal);
                                }
                                // Stops scanning the module only when the expression text was
                                // replaced; otherwise later entries are still checked.
                                if (bApplyExpressionModification)
                                    break;
                            }
                        }
                    }
                }
            }
            // Both mode types end with the name column width, row heights and collapse states
            // brought up to date.
            if (args.Mode.Mode == TxPerformanceModeType.TxNoEditingPerformanceMode || args.Mode.Mode == TxPerformanceModeType.TxNoUiPerformanceMode)
            {
                AdjustNameColumnMinWidth();
                c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
                UpdateGridAfterChange();
            }            
        }

        private void LogicBehavior_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            ITxPlcLogicResource resource = null;
            TxPlcLogicBehavior deletedLogicBehavior = sender as TxPlcLogicBehavior;
            // Removes every logic-behavior row whose resource belongs to the deleted behavior,
            // collecting them first for the same enumeration reason as in the mode-end handler.
            if (deletedLogicBehavior != null)
            {
                List<CApPlcLBElementExpressionData> elementsToRemove = new List<CApPlcLBElementExpressionData>();
                //remove expression that refers to the LB element
                foreach (var expressionData in _dataModel.Data)
                {
                    var lbExpressionData = expressionData as CApPlcLBElementExpressionData;
                    if (lbExpressionData != null)
                    {
                        resource = lbExpressionData.Resource;
                        if (lbExpressionData.Resource.LogicBehavior == deletedLogicBehavior)
                        {
                            elementsToRemove.Add(lbExpressionData);
                        }
                    }
                }
                foreach (var elementsToRemoveItem in elementsToRemove)
                {
                    RemoveExpressionDataFromWatchTree(elementsToRemoveItem);
                }
                c1FGWatchTree.Invalidate();
                c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            }

        }

        /// <summary>
        /// Removes the logic-behavior rows bound to the deleted resource, but only when that
        /// resource still reports a logic behavior.
        /// </summary>
        private void Resource_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            ITxPlcLogicResource deletedResource = sender as ITxPlcLogicResource;
            if (deletedResource != null)
            {
                if (deletedResource.LogicBehavior != null)
                {
                    List<CApPlcLBElementExpressionData> elementsToRemove = new List<CApPlcLBElementExpressionData>();
                    //remove expression that refers to the LB element
                    foreach (var expressionData in _dataModel.Data)
                    {
                        var lbExpressionData = expressionData as CApPlcLBElementExpressionData;
                        if (lbExpressionData != null && lbExpressionData.Resource == deletedResource)
                        {
                            elementsToRemove.Add(lbExpressionData);
                        }
                    }
                    foreach (var elementsToRemoveItem in elementsToRemove)
                    {
                        RemoveExpressionDataFromWatchTree(elementsToRemoveItem);
                    }
                    c1FGWatchTree.Invalidate();
                    c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
                }

            }
        }

        /// <summary>
        /// Subscribed only while auto update is on, so values refresh at each significant
        /// simulation time.
        /// </summary>
        private void SimulationPlayer_SignificantTimeReached(object sender, TxSimulationPlayer_SignificantTimeReachedEventArgs args)
        {
            InvalidateTreeItems();
        }

        private void SimulationPlayer_SimulationStopped(object sender, TxSimulationPlayer_SimulationStoppedEventArgs args)
        {
            InvalidateTreeItems();
        }
        /// <summary>
        /// Wraps the expression in a new row without filtering against existing rows, wires its
        /// events, adds it to Data and restores collapse states; called by the Add button and open
        /// to outside callers.
        /// </summary>
        public void AddExpressionToWatchTree(TxPlcExpression expression)
        {
            CApPlcExpressionData expressionData = new CApPlcExpressionData(expression);
            expressionData.RegisterForEvents();
            expressionData.PropertyChanged += expressionData_PropertyChanged;
            expressionData.Deleted += expressionData_Deleted;
            _dataModel.Data.Add(expressionData);
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            RegisterUISignalExpressionProperties(expressionData);
            UpdateGridAfterChange();
        }

        /// <summary>
        /// A renamed element can change the widest token in the name column, so the minimum width
        /// is recomputed before repainting.
        /// </summary>
        private void UIExpressionProperties_UISignalExpressionNameChanged(object sender)
        {
            AdjustNameColumnMinWidth();
            c1FGWatchTree.Invalidate();
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        private void UIExpressionProperties_UISignalExpressionDeleted(object sender)
        {
            c1FGWatchTree.Invalidate();
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        /// <summary>
        /// Removes the row from Data first, then detaches resource and behavior deletion handlers
        /// for logic-behavior rows, the UI properties and the row's own events, so no handler keeps
        /// pointing at the removed row.
        /// </summary>
        public void RemoveExpressionDataFromWatchTree(CApPlcExpressionData expressionData)
        {
            _dataModel.Data.Remove(expressionData);
            TxObjectList plcSignalsFromExpression = TxPlcExpressionEx.GetSignalsFromExpression(expressionData.PlcExpression);
            CApPlcLBElementExpressionData lbElementExpressionData = expressionData as CApPlcLBElementExpressionData;
            if (lbElementExpressionData != null)
            {
                lbElementExpressionData.Resource.Deleted -= Resource_Deleted;
                lbElementExpressionData.Resource.LogicBehavior.Deleted -= LogicBehavior_Deleted;
            }
            UnRegisterUISignalExpressionProperties(expressionData);
            expressionData.UnregisterForEvents();
            expressionData.PropertyChanged -= expressionData_PropertyChanged;
            expressionData.Deleted -= expressionData_Deleted;
            UpdateGridAfterChange();
        }

        /// <summary>
        /// Reads each command item by index, builds rows for modules, single module entries or
        /// logic-behavior elements, and drops rows through FilterExistingExpressions before
        /// collecting them.
        /// </summary>
        public void InsertData(ICoPlcSignalMonitoringCommandParams cmdParams)
        {
            List<CApPlcExpressionData> modulesToInit = new List<CApPlcExpressionData>();
           
            int Count = 0;
            cmdParams.GetItemsCount(ref Count);
            for (int i=0; i < Count ; i++)
            {
                int type = 0 ;
                cmdParams.GetItemType(i,ref type);
                // Type codes outside the enum values match no case and the item is skipped.
                ItemDataType selectedtype = (ItemDataType)type;
                switch (selectedtype)
                {
                    case ItemDataType.Module:
                        {
                            ITApiObj Module = null;
                            cmdParams.GetModule(i, ref Module);
                            ITxObject o = CApPlcSignalMonitoringUtils.GetTxObjectFromApiObj(Module);
                            ITxPlcModule module = o as ITxPlcModule;
                            // Objects that are not PLC modules are skipped without error.
                            if (module == null)
                                break;
                            modulesToInit.AddRange(_dataModel.FilterExistingExpressions(_dataModel.CreateData(module)));
                            break;
                        }
                    case ItemDataType.ModuleEntry:
                        {
                            ITApiObj Module = null;
                            string entryid = null;
                            cmdParams.GetModuleEntry(i, ref Module, ref entryid);
                            ITxObject o = CApPlcSignalMonitoringUtils.GetTxObjectFromApiObj(Module);
                            ITxPlcModule module = o as ITxPlcModule;
                            if (module == null)
                                break;
                            // Here the entry id passed to CreateData limits the new rows to that
                            // one entry of the module.
                            modulesToInit.AddRange(_dataModel.FilterExistingExpressions(_dataModel.CreateData(module,entryid)));
                            break;
                        }
                    case ItemDataType.LBElement:
                        {
                            ITApiObj Resource = null;
                            string name = null;
                            int itype=0;
                            cmdParams.GetLBElement(i, ref Resource, ref name, ref itype);
                            ITxObject o = CApPlcSignalMonitoringUtils.GetTxObjectFromApiObj(Resource);
                            ITxPlcLogicResource r = o as ITxPlcLogicResource;
                            // The element kind code is cast straight to the logic-behavior element
                            // type enum.
                            CApPlcLBElementExpressionData.LbElementType elementype = (CApPlcLBElementExpressionData.LbElementType)itype;
                            if (r != null)
                                modulesToInit.AddRange(_dataModel.FilterExistingExpressions(_dataModel.CreateData(r, name, elementype)));
                            break;
                        }
                }
            }
          
            // init all the modules
            foreach (CApPlcExpressionData expressionData in modulesToInit)
            {
                CApPlcLBElementExpressionData lbElementExpressionData = expressionData as CApPlcLBElementExpressionData;
                if (lbElementExpressionData != null)
                {
                    lbElementExpressionData.Resource.Deleted += Resource_Deleted;
                    lbElementExpressionData.Resource.LogicBehavior.Deleted += LogicBehavior_Deleted;
                }
                expressionData.RegisterForEvents();
                expressionData.PropertyChanged += expressionData_PropertyChanged;
                expressionData.Deleted += expressionData_Deleted;
                RegisterUISignalExpressionProperties(expressionData);
                _dataModel.Data.Add(expressionData);
            }
            // Heights and collapse states are refreshed once after the whole batch instead of per
            // row.
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            UpdateGridAfterChange();
        }

        /// <summary>
        /// For each logic resource in the list, one row is created for every exit, parameter and
        /// action of its logic behavior; items that are not logic resources are ignored.
        /// </summary>
        public void InsertData(TxObjectList items)
        {
            List<CApPlcExpressionData> dataToInit = new List<CApPlcExpressionData>();

            foreach (var item in items)
            {
                var resource = item as ITxPlcLogicResource;
                if (resource != null)
                {
                    foreach (ITxPlcLogicBehaviorExit exit in resource.LogicBehavior.Exits)
                       dataToInit.AddRange( _dataModel.FilterExistingExpressions( _dataModel.CreateData(resource, exit.Name, CApPlcLBElementExpressionData.LbElementType.Exit)));
                    foreach (ITxPlcLogicBehaviorParameter parameter in resource.LogicBehavior.Parameters)
                        dataToInit.AddRange(_dataModel.FilterExistingExpressions(_dataModel.CreateData(resource, parameter.Name, CApPlcLBElementExpressionData.LbElementType.Parameter)));
                    foreach (ITxPlcLogicBehaviorAction action in resource.LogicBehavior.Actions)
                        dataToInit.AddRange(_dataModel.FilterExistingExpressions(_dataModel.CreateData(resource, action.Name, CApPlcLBElementExpressionData.LbElementType.Action)));
                }
            }

            // init all the modules
            foreach (CApPlcExpressionData expressionData in dataToInit)
            {
                CApPlcLBElementExpressionData lbElementExpressionData = expressionData as CApPlcLBElementExpressionData;
                if (lbElementExpressionData != null)
                {
                    lbElementExpressionData.Resource.Deleted += Resource_Deleted;
                    lbElementExpressionData.Resource.LogicBehavior.Deleted += LogicBehavior_Deleted;
                }
                expressionData.RegisterForEvents();
                expressionData.PropertyChanged += expressionData_PropertyChanged;
                expressionData.Deleted += expressionData_Deleted;
                RegisterUISignalExpressionProperties(expressionData);
                _dataModel.Data.Add(expressionData);
            }
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
            UpdateGridAfterChange();
        }


        #region store/load values from registry
        /// <summary>
        /// Stores the auto-update and apply-styles states and the actual widths of columns 0, 1 and
        /// 2 under the window's setting keys.
        /// </summary>
        private void StoreValuesToRegistry()
        {
            // Auto Update button state
            TxWindowSettings.StoreWindowValue(this, _CONNECT_TO_SIMULATION, btnRefresh.IsChecked.Value);
            //Apply Styles button state
            TxWindowSettings.StoreWindowValue(this, _APPLY_STYLES, btnApplyStyles.IsChecked.Value);
            TxWindowSettings.StoreWindowValue(this, _NAME_COLUMN_WIDTH, c1FGWatchTree.Columns[0].ActualWidth);
            TxWindowSettings.StoreWindowValue(this, _VALUE_COLUMN_WIDTH, c1FGWatchTree.Columns[1].ActualWidth);
            TxWindowSettings.StoreWindowValue(this, _PATH_COLUMN_WIDTH, c1FGWatchTree.Columns[2].ActualWidth);
        }

        /// <summary>
        /// Restores settings; a missing or unparseable value leaves its default: auto update off,
        /// apply styles on and column widths as laid out.
        /// </summary>
        private void LoadValuesFromRegistry()
        {
            // Load the Auto Update button state
            object valueFromRegistry;
            Boolean valueModeFromRegistry = false;
            TxWindowSettings.RestoreWindowValue(this, _CONNECT_TO_SIMULATION, out valueFromRegistry);
            if (valueFromRegistry != null)
                Boolean.TryParse(valueFromRegistry as string, out valueModeFromRegistry);

            // Replays a double click followed by a click: the counter goes from 0 to 2, so the
            // Click branch for 2 or more turns auto update on and subscribes to
            // SignificantTimeReached exactly as a user double click would.
            if (valueModeFromRegistry)
            {
                this.btnRefresh_MouseDoubleClick(this, null);
                this.btnRefresh_Click(this, null);
            }
            // Load Apply button state
            bool valueApplyFromRegistry = true;
            TxWindowSettings.RestoreWindowValue(this, _APPLY_STYLES, out valueFromRegistry);
            if (valueFromRegistry != null)
                Boolean.TryParse(valueFromRegistry as string, out valueApplyFromRegistry);
            // Setting IsChecked runs the apply-styles handler, which updates the shared flag and
            // repaints the grid.
            this.btnApplyStyles.IsChecked = valueApplyFromRegistry;

            // Load column widths
            TxWindowSettings.RestoreWindowValue(this, _NAME_COLUMN_WIDTH, out valueFromRegistry);
            if (valueFromRegistry != null)
            {
                double nameColWidth;
                if (double.TryParse(valueFromRegistry as string, out nameColWidth))
                    c1FGWatchTree.Columns[0].Width = new GridLength(nameColWidth);
            }
            TxWindowSettings.RestoreWindowValue(this, _VALUE_COLUMN_WIDTH, out valueFromRegistry);
            if (valueFromRegistry != null)
            {
                double valueColWidth;
                if (double.TryParse(valueFromRegistry as string, out valueColWidth))
                    c1FGWatchTree.Columns[1].Width = new GridLength(valueColWidth);
            }
            TxWindowSettings.RestoreWindowValue(this, _PATH_COLUMN_WIDTH, out valueFromRegistry);
            if (valueFromRegistry != null)
            {
                double pathColWidth;
                if (double.TryParse(valueFromRegistry as string, out pathColWidth))
                    c1FGWatchTree.Columns[2].Width = new GridLength(pathColWidth);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Reapplies the collapse state stored in each data item to its group row after Data
        /// changes, then recomputes the name column width and repaints.
        /// </summary>
        private void UpdateGridAfterChange()
        {
            // The collapse handler is detached while states are set from code so these changes are
            // not written back into the data model.
            c1FGWatchTree.GroupCollapsedChanged -= c1FGWatchTree_GroupCollapsedChanged;
            // DeferNotifications batches the row changes into one refresh instead of one per group
            // row.
            using (c1FGWatchTree.Rows.DeferNotifications())
            {
                foreach (C1.WPF.FlexGrid.GroupRow groupRow in c1FGWatchTree.Rows.OfType<C1.WPF.FlexGrid.GroupRow>())
                {
                    if ((groupRow.DataItem as CApPlcExpressionData).IsCollapsed != groupRow.IsCollapsed)
                        groupRow.IsCollapsed = (groupRow.DataItem as CApPlcExpressionData).IsCollapsed;
                }
            }
            c1FGWatchTree.GroupCollapsedChanged += c1FGWatchTree_GroupCollapsedChanged;
            AdjustNameColumnMinWidth();
            c1FGWatchTree.Invalidate();
            c1FGWatchTree.AutoSizeRows(0, c1FGWatchTree.Rows.Count - 1, 2);
        }

        /// <summary>
        /// Sets the name column's minimum width to the widest single word found in any row's
        /// expression text, with a floor of 150 plus the tree indent.
        /// </summary>
        private void AdjustNameColumnMinWidth()
        {
            double maxTextWidth = 150;
            List<string> items = new List<string>();
            foreach (C1.WPF.FlexGrid.Row row in c1FGWatchTree.Rows)
            {
                CApPlcExpressionData data = row.DataItem as CApPlcExpressionData;
                // Splits on spaces that lie outside double-quoted segments, so a quoted name with
                // spaces stays one token; for example, A AND "x y" gives A, AND and "x y".
                string[] splittedText = Regex.Split(data.ExpressionText, "(?<=^[^\"]*(?:\"[^\"]*\"[^\"]*)*) (?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
                items.AddRange(splittedText);
            }
            items = items.Distinct().ToList();
            foreach (string item in items)
            {
                // Each token is measured with the grid's own font family, style, weight, stretch
                // and size, so the result matches what the cell shows.
                FormattedText text = new FormattedText(item, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                    new Typeface(c1FGWatchTree.FontFamily, c1FGWatchTree.FontStyle, c1FGWatchTree.FontWeight, c1FGWatchTree.FontStretch), c1FGWatchTree.FontSize, c1FGWatchTree.Foreground);
                double newTextWidth = text.Width;
                if (maxTextWidth < newTextWidth)
                    maxTextWidth = newTextWidth;
            }
            // The tree indent is added so the widest token still fits after the indentation of
            // nested rows.
            c1FGWatchTree.Columns[0].MinWidth = maxTextWidth + c1FGWatchTree.TreeIndent;
        }

        private void RegisterForEvents()
        {
            TxApplicationEx.PerformanceModeManager().ModeEnd += CUiSignalMonitoring_ModeEnd;
        }

        /// <summary>
        /// Called on close; detaches the mode-end handler and, for every row still in Data, the
        /// same hooks that RemoveExpressionDataFromWatchTree detaches, while leaving the rows in
        /// the collection.
        /// </summary>
        private void UnregisterEvents()
        {
            TxApplicationEx.PerformanceModeManager().ModeEnd -= CUiSignalMonitoring_ModeEnd;
            foreach (CApPlcExpressionData expressionData in _dataModel.Data)
            {
                TxObjectList plcSignalsFromExpression = TxPlcExpressionEx.GetSignalsFromExpression(expressionData.PlcExpression);
                var lbElementExpressionData = expressionData as CApPlcLBElementExpressionData;
                if (lbElementExpressionData != null)
                {
                    lbElementExpressionData.Resource.Deleted -= Resource_Deleted;
                    lbElementExpressionData.Resource.LogicBehavior.Deleted -= LogicBehavior_Deleted;
                }

                UnRegisterUISignalExpressionProperties(expressionData);
                expressionData.UnregisterForEvents();
                expressionData.PropertyChanged -= expressionData_PropertyChanged;
                expressionData.Deleted -= expressionData_Deleted;
            }
        }
        #endregion private methods

    }
}
