/*
 * Edits the ordered entry list of one PLC module (expressions, simple calls and if/else pairs) in
 * a data grid, writing every change straight into `_sourcePlcModule`. On load it records each
 * entry's unique id in `_initialOrderList`, subscribes to signal events, and fills `_entriesList`
 * through `LoadEntries`, which the grid shows through a collection view. Add, edit, delete, move
 * and paste each change the module, then rebuild `_entriesList` and refresh the view, so row
 * objects are recreated after every edit and must be found again by id or index. Adding and
 * editing go through separate expression editor commands whose params are mapped back to rows.
 * Cancel deletes expression entries that are not in the recorded snapshot and moves the rest back
 * into snapshot order; closing unsubscribes, notifies the command manager and closes every editor
 * dialog that was opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using Tecnomatix.Engineering.Ui.WPF;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using COMMANDPARAMSLib;
using EngineeringInternalExtension;
using SolroTor.ExpressionEditors;
using Tecnomatix.Engineering;

namespace SolroTor.ModuleEditor
{
    /// <summary>
    /// Interaction logic for CUiModuleEditorWindow.xaml
    /// </summary>
    public partial class CUiModuleEditorWindow : TxWindow
    {
        /// <summary>
        /// Grid rows rebuilt by `LoadEntries` in module order, where an if/else pair becomes a
        /// single row; indexes into this list are also used as grid indexes when reselecting rows.
        /// </summary>
        private List<CUiPlcModuleEntry> _entriesList = new List<CUiPlcModuleEntry>();
        /// <summary>
        /// Unique ids of the module's entries when the window loaded, in module order and without
        /// duplicates; `CancelChanges` uses it to find added expression entries and to restore
        /// order, and `DeleteEntries` edits it.
        /// </summary>
        private List<string> _initialOrderList = new List<string>();
        /// <summary>
        /// Default view over `_entriesList`; because `List&lt;T&gt;` raises no change
        /// notifications, `Refresh` must be called after every `LoadEntries` for the grid to show
        /// the new rows.
        /// </summary>
        private ICollectionView _collecionView;
        /// <summary>
        /// Maps the params of each open edit dialog to the row it edits; while a row's id is among
        /// the values, Edit is disabled for it, and `UpdateModuleEntry` removes the pair when that
        /// dialog closes.
        /// </summary>
        private Dictionary<ICoPlcExpressionEditorCommandParams, CUiPlcModuleEntry> _editedParamsToEntriesMap = new Dictionary<ICoPlcExpressionEditorCommandParams, CUiPlcModuleEntry>();
        /// <summary>
        /// Every expression editor command opened by this window, so that `TxWindow_Closed` can
        /// close their dialogs; commands are only ever added here.
        /// </summary>
        private List<CCoEditPlcExpressionCmd> _commandList = new List<CCoEditPlcExpressionCmd>();
        private ITxPlcModule _sourcePlcModule;
        /// <summary>
        /// Reset and recomputed on each call of `UpdateWidthOfResultSignalColumn`.
        /// </summary>
        private double _maxCol1Width;
        /// <summary>
        /// Header of the first grid column, looked up once and then reused for measuring its text.
        /// </summary>
        private DataGridColumnHeader _firstColHeader;
        private ITxCommand _command;
        private ICoPlcModuleCallEditorCommandParams _cmdParams;
        /// <summary>
        /// Computed once on load; it gates the Add to Watch Monitor button.
        /// </summary>
        private Boolean _isLineSimulationMode;
        /// <summary>
        /// Set true by adding, moving and pasting, and reset by `CancelChanges`; it drives whether
        /// Cancel is enabled.
        /// </summary>
        private Boolean _isModuleChanged;

        /// <summary>
        /// Only stores its arguments; event subscriptions and data loading wait for
        /// `TxWindow_Loaded`.
        /// </summary>
        public CUiModuleEditorWindow(ITxCommand command, ICoPlcModuleCallEditorCommandParams cmdParams, ITxPlcModule plcModule)
        {
            InitializeComponent();
            _sourcePlcModule = plcModule;
            _command = command;
            _cmdParams = cmdParams;
        }

        /// <summary>
        /// The order matters: the snapshot is taken before rows are built, the view is created over
        /// an already filled list, and `_isLineSimulationMode` is set before `UpdateToolBarButtons`
        /// reads it.
        /// </summary>
        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTitle();
            _sourcePlcModule.Deleted += _sourcePlcModule_Deleted;
            _sourcePlcModule.NameChanged += _sourcePlcModule_NameChanged;
            FillInitialEntriesInfo();
            LoadEntries();
            _collecionView = CollectionViewSource.GetDefaultView(_entriesList);
            _dataGrid.ItemsSource = _collecionView;
            _isLineSimulationMode = IsLineSimulationMode();
            UpdateToolBarButtons();
            TxApplication.ActiveDocument.Unloading += ActiveDocument_Unloading;
            TxApplication.DocumentCollection.StudyModeChanging += DocumentCollection_StudyModeChanging;
        }

        private void TxWindow_Closed(object sender, EventArgs e)
        {
            // Signal handlers are removed only while the module is still valid, since its entries
            // are read to find the signals.
            if (_sourcePlcModule != null && _sourcePlcModule.IsValid())
            {
                foreach (ITxPlcModuleEntry plcEntry in _sourcePlcModule.PlcEntries)
                {
                    UnregisterForSignalsEvents(plcEntry);
                }
            }
            
            // Module handlers are detached even when the module has become invalid, as long as the
            // reference exists.
            if (_sourcePlcModule != null)
            {
                _sourcePlcModule.Deleted -= _sourcePlcModule_Deleted;
                _sourcePlcModule.NameChanged -= _sourcePlcModule_NameChanged;
            }
            
            // Reports the original command and params as executed when the window closes,
            // whichever way it closes.
            TxCommandManager txCommandManager = new TxCommandManager();
            txCommandManager.NotifyCommandExecuted(_command, _cmdParams);


            // Closes the dialog of every editor command opened from this window, including ones
            // already closed by the user.
            foreach (CCoEditPlcExpressionCmd plcExpressionEditorCmd in _commandList)
            {
                plcExpressionEditorCmd.CloseCommandDlg();
            }

            TxApplication.ActiveDocument.Unloading -= ActiveDocument_Unloading;
            TxApplication.DocumentCollection.StudyModeChanging -= DocumentCollection_StudyModeChanging;
        }

        /// <summary>
        /// With the module gone, `UpdateToolBarButtons(true)` disables the editing buttons; Cancel
        /// is then turned off explicitly, because `UpdateToolBarButtons` may have enabled it from
        /// `_isModuleChanged`.
        /// </summary>
        private void _sourcePlcModule_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            UpdateToolBarButtons(true);
            _buttonCancel.IsEnabled = false;
        }

        private void _sourcePlcModule_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            UpdateTitle();
            
        }

        /// <summary>
        /// OK keeps the changes already written to the module and clears the undo history before
        /// closing; cleanup happens in `TxWindow_Closed`.
        /// </summary>
        private void _buttonOK_Click(object sender, RoutedEventArgs e)
        {
            TxApplication.ActiveUndoManager.ClearAllTransactions();
            Close();
        }

        private void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelChanges();
        }

        /// <summary>
        /// Restores the snapshot in two passes. First it deletes expression entries whose ids are
        /// not in `_initialOrderList`; then it moves the remaining rows back into snapshot order.
        /// It does nothing to the module if the module is no longer valid, but it still resets the
        /// change flag.
        /// </summary>
        private void CancelChanges()
        {

            if (_sourcePlcModule.IsValid())
            {
                foreach (ITxPlcModuleEntry plcEntry in _sourcePlcModule.PlcEntries)
                {
                    // The id test runs for every entry, but only expression entries are deleted;
                    // added entries of other kinds stay.
                    bool delete = !_initialOrderList.Contains(plcEntry.UniqueId);
                    if (delete && plcEntry is ITxPlcModuleExpression)
                    {
                        _sourcePlcModule.DeleteEntry(plcEntry);
                    }
                }
                // Rows are rebuilt so that the deleted entries no longer take part in reordering.
                LoadEntries();
                // Reordering is needed only when there are at least two rows.
                if (_entriesList.Count > 1)
                {
                    List<CUiPlcModuleEntry> desiredList = new List<CUiPlcModuleEntry>();
                    // Rows are collected in snapshot order; snapshot ids with no matching row are
                    // skipped.
                    foreach (string uniqueId in _initialOrderList)
                    {
                        CUiPlcModuleEntry entry = _entriesList.FirstOrDefault(n => n.UniqueId == uniqueId);
                        if (entry != null)
                        {
                            desiredList.Add(entry);
                        }
                    }

                    // The first row in snapshot order stays put, and every other row is moved
                    // directly after it. Working in reverse order gives the right result. For
                    // example, with snapshot A,B,C and current order C,A,B, the reversed list is
                    // C,B,A: moving C after A gives A,C,B, and then moving B after A gives A,B,C.
                    CUiPlcModuleEntry firstEntry = desiredList.First();
                    desiredList.Reverse();
                    foreach (CUiPlcModuleEntry item in desiredList)
                    {
                        if (item != firstEntry)
                        {
                            // When the anchor is an if/else pair, items go after its Else so that
                            // they land after the whole pair.
                            CUiPlcModuleStatementEntry s1 = firstEntry as CUiPlcModuleStatementEntry;
                            CUiPlcModuleStatementEntry s2 = item as CUiPlcModuleStatementEntry;
                            if (s1 != null)
                            {
                                if (s2 != null)
                                {
                                    // For a pair, the Else is moved first and the If second, both
                                    // after the same anchor, so the If ends up directly before its
                                    // Else.
                                    _sourcePlcModule.MoveEntryAfter(s2.ModuleElseStatement, s1.ModuleElseStatement);
                                    _sourcePlcModule.MoveEntryAfter(s2.ModuleIfStatement, s1.ModuleElseStatement);
                                }
                                else
                                {
                                    _sourcePlcModule.MoveEntryAfter(item.ModuleEntry, s1.ModuleElseStatement);
                                }
                            }
                            else if (s2 != null)
                            {
                                _sourcePlcModule.MoveEntryAfter(s2.ModuleElseStatement, firstEntry.ModuleEntry);
                                _sourcePlcModule.MoveEntryAfter(s2.ModuleIfStatement, firstEntry.ModuleEntry);
                            }
                            else
                            {
                                _sourcePlcModule.MoveEntryAfter(item.ModuleEntry, firstEntry.ModuleEntry);
                            }
                        }                        
                    }
                    // Rows are rebuilt again to reflect the restored order before the view
                    // refresh.
                    LoadEntries();
                }

                _collecionView.Refresh();
            }
            // After restoring, nothing is pending, which disables Cancel in
            // `UpdateToolBarButtons`.
            _isModuleChanged = false;
            UpdateToolBarButtons();
        }

        private void UpdateTitle()
        {
            // Called on load and on every rename of the module, so the title tracks the module
            // name.
            Title = string.Format("{0} - {1}", SolroTorResources.MODULE_EDITOR_TITLE, _sourcePlcModule.Name);
        }

        /// <summary>
        /// Closing on document unload or a study mode change lets `TxWindow_Closed` detach all
        /// handlers first.
        /// </summary>
        private void ActiveDocument_Unloading(object sender, TxDocument_UnloadingEventArgs args)
        {
            Close();
        }

        private void DocumentCollection_StudyModeChanging(object sender, TxDocumentCollection_StudyModeChangingEventArgs args)
        {
           Close();
        }

        #region Properties

        /// <summary>
        /// Returns null unless exactly one row is selected.
        /// </summary>
        private CUiPlcModuleEntry SelectedEntry
        {
            get
            {
                if (IsSingleSelection)
                {
                    return _dataGrid.SelectedItems[0] as CUiPlcModuleEntry;
                }

                return null;
            }
        }

        private IEnumerable<CUiPlcModuleEntry> SelectedEntries
        {
            get
            {
                // `OfType` skips any selected item that is not a module row.
                return _dataGrid.SelectedItems.OfType<CUiPlcModuleEntry>();
            }
        }

        private Boolean IsSingleSelection
        {
            get
            {
                return (_dataGrid.SelectedItems.Count == 1);
            }
        }

        private Boolean IsSingleOrEmptySelection
        {
            get
            {
                return (_dataGrid.SelectedItems.Count <= 1);
            }
        }

        /// <summary>
        /// True when at least one selected row is an expression row; rows of other kinds are
        /// ignored.
        /// </summary>
        private Boolean SelectionExists
        {
            get
            {
                foreach (CUiPlcModuleEntry entry in _dataGrid.SelectedItems)
                {
                    CUiPlcModuleExpressionEntry expEntry = entry as CUiPlcModuleExpressionEntry;
                    if (expEntry != null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Copy is allowed only when every selected row is an expression with a result signal. An
        /// empty selection gives false, and so does a selection of one expression plus one simple
        /// call.
        /// </summary>
        private Boolean IsCopyEnabled
        {
            get
            {
                Boolean isEnabled = (_dataGrid.SelectedItems.Count > 0);
                if (isEnabled)
                {
                    foreach (CUiPlcModuleEntry entry in _dataGrid.SelectedItems)
                    {
                        CUiPlcModuleExpressionEntry expEntry = entry as CUiPlcModuleExpressionEntry;
                        if (expEntry == null || expEntry.ModuleExpression.ResultSignal == null)
                        {
                            isEnabled = false;
                        }
                    }
                }
                return isEnabled;
            }
        }

        private Boolean IsPasteDataAvailable
        {
            get
            {
                return CApPasteData.IsPasteDataAvailable;
            }
        }

        /// <summary>
        /// The index of the single selected row in `_entriesList`, or null for none or many;
        /// `HandleAddUpdateEntry` reads it before rebuilding so it can reselect the same position.
        /// </summary>
        private int? SelectedItemIndex
        {
            get
            {
                if (IsSingleSelection)
                {
                    return _entriesList.IndexOf(SelectedEntry);
                }

                return null;
            }
        }

        public ITxPlcModule EditedModule
        {
            get
            {
                return _sourcePlcModule;
            }
        }

        #endregion

        /// <summary>
        /// Replaces the current selection with the given rows.
        /// </summary>
        private void SetSelection(IEnumerable<CUiPlcModuleEntry> list)
        {
            ClearSelection();
            foreach (CUiPlcModuleEntry entry in list)
            {
                _dataGrid.SelectedItems.Add(entry);
            }
        }

        private void SetSelection(CUiPlcModuleEntry entry)
        {
            ClearSelection();
            _dataGrid.SelectedItems.Add(entry);
        }

        private void ClearSelection()
        {
            _dataGrid.SelectedItems.Clear();
        }

        /// <summary>
        /// Takes the snapshot that `CancelChanges` restores. An id already listed is skipped, so
        /// each entry's signals are subscribed only once.
        /// </summary>
        private void FillInitialEntriesInfo()
        {
            _initialOrderList.Clear();
            foreach (ITxPlcModuleEntry plcEntry in _sourcePlcModule.PlcEntries)
            {
                if (!_initialOrderList.Contains(plcEntry.UniqueId))
                {
                    _initialOrderList.Add(plcEntry.UniqueId);
                    RegisterForSignalsEvents(plcEntry);
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows from the module in module order. An If entry creates no row by itself;
        /// it is held until the next Else, which adds a single pair row. For example, module
        /// entries If1, Expr, Else1 give the rows Expr and then (If1, Else1). Entries of any other
        /// kind add no row.
        /// </summary>
        private void LoadEntries()
        {
            _entriesList.Clear();
            TxPlcModuleIfStatement moduleIfStatement = null;
            foreach (ITxPlcModuleEntry plcEntry in _sourcePlcModule.PlcEntries)
            {
                if (plcEntry is TxPlcModuleIfStatement)
                {
                    moduleIfStatement = plcEntry as TxPlcModuleIfStatement;
                }
                else if (plcEntry is TxPlcModuleElseStatement)
                {
                    _entriesList.Add(new CUiPlcModuleStatementEntry(moduleIfStatement, plcEntry as TxPlcModuleElseStatement));
                }
                else if (plcEntry is TxPlcModuleSimpleCall)
                {
                    _entriesList.Add(new CUiPlcModuleSimpleCallEntry(plcEntry as TxPlcModuleSimpleCall));
                }
                else if (plcEntry is TxPlcModuleExpression)
                {
                    _entriesList.Add(new CUiPlcModuleExpressionEntry(plcEntry as TxPlcModuleExpression));
                }
            }
        }

        #region Toolbar buttons specific methods

        /// <summary>
        /// Recomputes the enabled state of every toolbar button from the selection and the module
        /// state. `moduleDeleted` is forced true whenever the module is invalid, whatever the
        /// caller passed. Copy does not depend on `moduleDeleted`, while Paste does.
        /// </summary>
        private void UpdateToolBarButtons(Boolean moduleDeleted = false)
        {
            _buttonCancel.IsEnabled = _isModuleChanged;
            moduleDeleted = (!_sourcePlcModule.IsValid()) ? true : moduleDeleted;
            _buttonToolbarNewEntry.IsEnabled = !moduleDeleted;
            Boolean isEditedModule = false;
            if (IsSingleSelection && SelectedEntry is CUiPlcModuleExpressionEntry)
            {
                // The match is made by `UniqueId` because the map holds row objects from before
                // later `LoadEntries` calls, so an identity check would fail.
                var editedEntry = _editedParamsToEntriesMap.Values.FirstOrDefault(x => x.UniqueId == SelectedEntry.UniqueId);
                isEditedModule = editedEntry != null;
            }

            // Edit needs a single expression row that is not already open in an edit dialog.
            _buttonToolbarEditEntry.IsEnabled = IsSingleSelection && SelectedEntry is CUiPlcModuleExpressionEntry && !isEditedModule && !moduleDeleted;
            _buttonToolbarDeleteEntry.IsEnabled = !moduleDeleted && SelectedEntries.Count() > 0;
            _buttonToolbarMoveUp.IsEnabled = !moduleDeleted && SelectedEntries.Count() > 0;
            _buttonToolbarMoveDown.IsEnabled = !moduleDeleted && SelectedEntries.Count() > 0;
            _buttonToolbarCopy.IsEnabled = IsCopyEnabled;
            // Paste needs at most one selected row, which becomes the insertion point.
            _buttonToolbarPaste.IsEnabled = IsSingleOrEmptySelection && IsPasteDataAvailable && !moduleDeleted;
            // Watch monitoring is offered only in line simulation mode with at least one
            // expression row selected.
            _buttonToolbarAddToWatchMonitor.IsEnabled = _isLineSimulationMode && SelectionExists;
        }

        private void _buttonToolbarNewEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenNewEditPlcExpressionCmd(true);
        }

        private void _buttonToolbarEditEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenNewEditPlcExpressionCmd(false);
        }

        private void _buttonToolbarCopy_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CopyEntries();
        }

        private void _buttonToolbarPaste_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PasteEntries();
        }

        /// <summary>
        /// Handles both the `AddNewEntry` event and the `Closed` event of a new-entry editor. It
        /// marks the module as changed even when the dialog was canceled, but adds an entry only if
        /// it was not canceled. Any row found in the map is ignored, because add mode does not read
        /// it.
        /// </summary>
        private void AddNewModuleEntry(ICoPlcExpressionEditorCommandParams expressionEditorCommandParams)
        {
            ITxPlcSignal signal;
            string expressionText;
            CoCommandExitStatus exitStatus;
            GetDataFromParams(expressionEditorCommandParams, out signal, out expressionText, out exitStatus);
            CUiPlcModuleEntry editedEntry = null;
            if (_editedParamsToEntriesMap.ContainsKey(expressionEditorCommandParams))
            {
                editedEntry = _editedParamsToEntriesMap[expressionEditorCommandParams];
            }
            
            _isModuleChanged = true;
            if (exitStatus != CoCommandExitStatus.coStsCanceled)
            {
                HandleAddUpdateEntry(editedEntry, signal, expressionText, true);
            }
        }

        /// <summary>
        /// Handles the `Closed` event of an editor opened for an existing row. It applies the
        /// result unless the dialog was canceled, then drops the map pair so that Edit becomes
        /// available for that row again.
        /// </summary>
        private void UpdateModuleEntry(ICoPlcExpressionEditorCommandParams expressionEditorCommandParams)
        {
            ITxPlcSignal signal;
            string expressionText;
            CoCommandExitStatus exitStatus;
            GetDataFromParams(expressionEditorCommandParams, out signal, out expressionText, out exitStatus);
            CUiPlcModuleEntry editedEntry = null;
            if (_editedParamsToEntriesMap.ContainsKey(expressionEditorCommandParams))
            {
                editedEntry = _editedParamsToEntriesMap[expressionEditorCommandParams];
            }
     
            if (exitStatus != CoCommandExitStatus.coStsCanceled)
            {
                HandleAddUpdateEntry(editedEntry, signal, expressionText);
            }

            if (editedEntry != null)
            {
                _editedParamsToEntriesMap.Remove(expressionEditorCommandParams);
                UpdateToolBarButtons();
            }            
        }

        /// <summary>
        /// Applies one editor result inside a no-response performance mode; the finally block ends
        /// that mode even if parsing or a module call throws.
        /// </summary>
        private void HandleAddUpdateEntry(CUiPlcModuleEntry editedEntry, ITxPlcSignal signal, String expressionText, Boolean addNewEntry = false)
        {
            TxPerformanceModeEx txPerformanceModeEx = new TxPerformanceModeEx(TxPerformanceModeType.TX_ALL_NO_RESPONSE);
            TxApplicationEx.PerformanceModeManager().BeginMode(txPerformanceModeEx);
            try
            {
            // Read before `LoadEntries` replaces the rows, so the same position can be selected
            // afterwards.
            int? selectedItemIndex = SelectedItemIndex;
            // The editor returns the expression as a persistent string, matching the persistency
            // flag set in `PrepareEditPlcExpressionParams`.
            ITxExpression expression = TxPlcExpressionEx.GetExpressionFromPersistentString(expressionText);
            if (addNewEntry)
            {
                _sourcePlcModule.AddEntry(signal, expression);
                // New signals are subscribed here, because the snapshot subscription covered only
                // the entries that existed at load.
                RegisterForSignalsEvents(signal, expression);
            }
            else
            {
                // `editedEntry` is the row captured when the dialog opened; its `ModuleExpression`
                // still refers to the module's entry even though the row object itself is stale.
                CUiPlcModuleExpressionEntry expressionEntry = editedEntry as CUiPlcModuleExpressionEntry;
                if (expressionEntry != null)
                {
                    // Handlers on the old signals are removed before the signal and expression are
                    // replaced, so that subscriptions follow the new signals.
                    UnregisterForSignalsEvents(expressionEntry.ModuleExpression);
                    expressionEntry.ModuleExpression.ResultSignal = signal;
                    expressionEntry.ModuleExpression.Expression = expression;
                    RegisterForSignalsEvents(expressionEntry.ModuleExpression);
                }
            }
            LoadEntries();
            _collecionView.Refresh();

            if (addNewEntry)
            {
                // After an add, the last row is selected as the new entry; after an edit, the
                // previous index is selected again.
                _dataGrid.SelectedItem = _entriesList.Last();
            }
            else if (selectedItemIndex.HasValue)
            {
                _dataGrid.SelectedIndex = (int)selectedItemIndex;
            }
            if (_dataGrid.SelectedItem != null)
            {
                _dataGrid.ScrollIntoView(_dataGrid.SelectedItem);
            }
            _dataGrid.Focus();
            UpdateToolBarButtons();
            // New or edited result signals can change the width the first column needs.
            UpdateWidthOfResultSignalColumn();
            }
            finally
            {
                TxApplicationEx.PerformanceModeManager().EndMode(txPerformanceModeEx);
            }
        }

        private void _buttonToolbarDeleteEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
           DeleteEntries();
        }

        /// <summary>
        /// Asks for confirmation with a singular or plural message, deletes each selected row's
        /// module entries, rebuilds the rows and updates the snapshot. Buttons and column width are
        /// refreshed whether or not the user confirms.
        /// </summary>
        private void DeleteEntries()
        {
            string message = string.Empty;
            if (SelectedEntries.Count() == 1)
            {
                message = ModuleEditorResources.DELETE_MESSAGE;
            }
            else
            {
                message = ModuleEditorResources.DELETE_MESSAGE_MULTI;
            }

            // Save selected item
            string selectedItemId = string.Empty;
            // `selectedItemId` is set only when exactly one row is selected.
            if (SelectedEntry != null)
            {
                selectedItemId = SelectedEntry.UniqueId;
            }
            
            System.Windows.Forms.DialogResult result = TxMessageBox.Show(message, ModuleEditorResources.DELETE_CAPTION, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                // Ids of all rows before deletion, so that any row id that appears only after the
                // reload can be detected.
                List<string> deletedList = new List<string>();
                foreach (CUiPlcModuleEntry entry in _entriesList)
                {
                    deletedList.Add(entry.UniqueId);
                }

                foreach (CUiPlcModuleEntry moduleEntry in SelectedEntries)
                {
                    CUiPlcModuleStatementEntry statementEntry = moduleEntry as CUiPlcModuleStatementEntry;
                    if (statementEntry != null)
                    {
                        // A pair row removes both of its entries, the Else first and then the If.
                        _sourcePlcModule.DeleteEntry(statementEntry.ModuleElseStatement);
                        _sourcePlcModule.DeleteEntry(statementEntry.ModuleIfStatement);
                    }
                    else
                    {
                        _sourcePlcModule.DeleteEntry(moduleEntry.ModuleEntry);
                    }
                    // Unsubscribing acts only on expression entries; for other row kinds the call
                    // does nothing.
                    UnregisterForSignalsEvents(moduleEntry.ModuleEntry);
                }
                LoadEntries();

                List<string> deletedListAfter = new List<string>();
                foreach (CUiPlcModuleEntry entry in _entriesList)
                {
                    if (!deletedList.Contains(entry.UniqueId))
                    {
                        deletedListAfter.Add(entry.UniqueId);
                    }
                }

                // Insert deleted item in list of initial entries with keeping of the right order
                int indexOfInitialItem = _initialOrderList.IndexOf(selectedItemId);
                // If the deleted row's id is in the snapshot, it is removed there, and any ids
                // that appeared only after the reload take its place, so `CancelChanges` will not
                // look for the deleted row.
                if (indexOfInitialItem != -1)
                {
                    _initialOrderList.RemoveAt(indexOfInitialItem);
                    if (deletedListAfter.Count > 0)
                    {
                        _initialOrderList.InsertRange(indexOfInitialItem, deletedListAfter);
                    }
                }

                _collecionView.Refresh();
            }

            UpdateToolBarButtons();
            UpdateWidthOfResultSignalColumn();
        }

        private void _buttonToolbarMoveUp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MoveEntry(moveUp: true);
        }

        private void _buttonToolbarMoveDown_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MoveEntry();
        }

        /// <summary>
        /// Moves every selected row one place up or down. The indexes are processed nearest the
        /// target edge first, so adjacent selected rows move as a block: rows 2 and 3 moving up go
        /// to 1 and 2. If the first processed row is already at the edge, the loop stops and
        /// nothing moves; for example, rows 0 and 2 moving up leave everything in place.
        /// </summary>
        private void MoveEntry(Boolean moveUp = false)
        {
            List<int> selectedIndexes = new List<int>();
            foreach (CUiPlcModuleEntry entry in SelectedEntries)
            {
                selectedIndexes.Add(_entriesList.IndexOf(entry));
            }

            selectedIndexes.Sort();
            if (!moveUp)
            {
                selectedIndexes.Reverse();
            }
            for (int i = 0; i < selectedIndexes.Count; i++)
            {
                int index = selectedIndexes[i];
                CUiPlcModuleEntry entry = _entriesList.ElementAt(index);
                CUiPlcModuleStatementEntry statementEntry = entry as CUiPlcModuleStatementEntry;
                int nextEntryIndex = moveUp ? index - 1 : index + 1;
                // The bounds check covers the single neighbour that this row swaps with.
                if (nextEntryIndex < 0 || nextEntryIndex > _entriesList.Count - 1)
                {
                    break;
                }
                CUiPlcModuleEntry nextEntry = _entriesList.ElementAt(nextEntryIndex);
                CUiPlcModuleStatementEntry nextEntryStatement = nextEntry as CUiPlcModuleStatementEntry;
                // The new index is stored before the move so that the reselection below follows
                // the row.
                selectedIndexes[i] = nextEntryIndex;
           
                if (statementEntry != null)
                {
                    if (nextEntryStatement != null)
                    {
                        // if + if
                        if (moveUp)
                        {
                            _sourcePlcModule.MoveEntryBefore((ITxPlcModuleEntry)statementEntry.ModuleIfStatement, (ITxPlcModuleEntry)nextEntryStatement.ModuleIfStatement);
                            _sourcePlcModule.MoveEntryBefore((ITxPlcModuleEntry)statementEntry.ModuleElseStatement, (ITxPlcModuleEntry)nextEntryStatement.ModuleIfStatement);
                        }
                        else
                        {
                            _sourcePlcModule.MoveEntryAfter((ITxPlcModuleEntry)statementEntry.ModuleElseStatement, (ITxPlcModuleEntry)nextEntryStatement.ModuleElseStatement);
                            _sourcePlcModule.MoveEntryAfter((ITxPlcModuleEntry)statementEntry.ModuleIfStatement, (ITxPlcModuleEntry)nextEntryStatement.ModuleElseStatement);
                        }
                    }
                    else
                    {
                        // if + simple
                        if (moveUp)
                        {
                            _sourcePlcModule.MoveEntryBefore((ITxPlcModuleEntry)statementEntry.ModuleIfStatement, nextEntry.ModuleEntry);
                            _sourcePlcModule.MoveEntryBefore((ITxPlcModuleEntry)statementEntry.ModuleElseStatement, nextEntry.ModuleEntry);
                        }
                        else
                        {
                            _sourcePlcModule.MoveEntryAfter((ITxPlcModuleEntry)statementEntry.ModuleElseStatement, nextEntry.ModuleEntry);
                            _sourcePlcModule.MoveEntryAfter((ITxPlcModuleEntry)statementEntry.ModuleIfStatement, nextEntry.ModuleEntry);
                        }
                    }
                }
                else if (nextEntryStatement != null)
                {
                    // simple + if
                    if (moveUp)
                    {
                        _sourcePlcModule.MoveEntryBefore(entry.ModuleEntry, (ITxPlcModuleEntry)nextEntryStatement.ModuleIfStatement);
                    }
                    else
                    {
                        _sourcePlcModule.MoveEntryAfter(entry.ModuleEntry, (ITxPlcModuleEntry)nextEntryStatement.ModuleElseStatement);
                    }
                }
                else
                {
                    // simple + simple
                    if (moveUp)
                    {
                        _sourcePlcModule.MoveEntryBefore(entry.ModuleEntry, nextEntry.ModuleEntry);
                    }
                    else
                    {
                        _sourcePlcModule.MoveEntryAfter(entry.ModuleEntry, nextEntry.ModuleEntry);
                    }
                }

                // Rows are rebuilt after each move so that the next index refers to the current
                // order.
                LoadEntries();
            }
            _collecionView.Refresh();
       
            // Reselects by the stored indexes, because the rows are now new objects.
            foreach (int index in selectedIndexes)
            {
                _dataGrid.SelectedItems.Add(_entriesList.ElementAt(index));
            }

            if (_dataGrid.SelectedItems != null)
            {
                _dataGrid.ScrollIntoView(_dataGrid.SelectedItems[0]);
            }
            _dataGrid.Focus();
            // Marks the module as changed even if the edge check stopped every move.
            _isModuleChanged = true;
            UpdateToolBarButtons();
        }

        /// <summary>
        /// Hover highlight for bordered toolbar buttons; it is undone on mouse leave.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Border tempBorder = sender as Border;
            if (tempBorder != null)
            {
                tempBorder.Background = new SolidColorBrush(Color.FromRgb(192, 195, 198));
                tempBorder.BorderBrush = Brushes.Black;
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border tempBorder = sender as Border;
            if (tempBorder != null)
            {
                tempBorder.Background = Brushes.Transparent;
                tempBorder.BorderBrush = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Starts the signal monitoring command with the module and the ids of the selected
        /// expression rows.
        /// </summary>
        private void _buttonToolbarAddToWatchMonitor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TxCommandsManager commandsManager = TxApplication.CommandsManager;
            CoPlcSignalMonitoringCommandParams cmdParams = PrepareSignalMonitoringCmdParams();
            commandsManager.ExecuteCommand("SolroTor.SignalMonitoring", cmdParams);
        }

        #endregion

        #region Start cmd methods
        /// <summary>
        /// Each call creates its own editor command and tracks it in `_commandList`. `AddNewEntry`
        /// always goes to `AddNewModuleEntry`, while `Closed` goes to the add or update handler
        /// depending on the mode. In edit mode, the params are mapped to the selected row after
        /// `Execute`, and the button refresh then disables Edit for that row.
        /// </summary>
        private void OpenNewEditPlcExpressionCmd(Boolean newEntryMode)
        {
            CCoEditPlcExpressionCmd plcExpressionEditorCmd = new CCoEditPlcExpressionCmd();
            _commandList.Add(plcExpressionEditorCmd);
            plcExpressionEditorCmd.AddNewEntry += AddNewModuleEntry;
            if (newEntryMode)
            {
                plcExpressionEditorCmd.Closed += AddNewModuleEntry;
            }
            else
            {
                plcExpressionEditorCmd.Closed += UpdateModuleEntry;
            }

            CoPlcModuleCallEditorCommandParams newCmdParams = PrepareEditPlcExpressionParams(newEntryMode);
            plcExpressionEditorCmd.Execute(newCmdParams);
            if (!newEntryMode)
            {
                _editedParamsToEntriesMap.Add(newCmdParams, SelectedEntry);
            }
            UpdateToolBarButtons();
        }

        private CoPlcModuleCallEditorCommandParams PrepareEditPlcExpressionParams(Boolean newEntryMode)
        {
            CoPlcModuleCallEditorCommandParams newCmdParams = new CoPlcModuleCallEditorCommandParamsClass();
            // Each dialog gets a fresh GUID as its id.
            newCmdParams.SetDialogId(Guid.NewGuid().ToString());
            newCmdParams.SetDialogTitle(Title);
            CUiPlcModuleExpressionEntry expressionEntry = SelectedEntry as CUiPlcModuleExpressionEntry;
            if (newEntryMode)
            {
                // A new entry starts with an empty expression; an edit starts from the selected
                // row's expression as a persistent string.
                newCmdParams.SetExpressionText("");
            }
            else if (expressionEntry != null)
            {
                string expressionText = TxPlcExpressionEx.GetPersistentStringFromExpression(expressionEntry.ModuleExpression.Expression);
                newCmdParams.SetExpressionText(expressionText);
            }
            newCmdParams.SetIsPersistencyString(1);    //COO will PERS the expression
            ITApiObj apiObj;
            // An empty API object is passed when creating a new entry, when no expression row is
            // selected, or when the row has no result signal; otherwise the existing result signal
            // is converted.
            if (expressionEntry != null)
            {
                if (newEntryMode || expressionEntry.ModuleExpression.ResultSignal == null)
                {
                    apiObj = (ITApiObj)(object)new APIOBJLib.TApiObjClass();
                }
                else
                {
                    apiObj = TxObjectToTApiObj(expressionEntry.ModuleExpression.ResultSignal);
                }
            }
            else
            {
                apiObj = (ITApiObj)(object)new APIOBJLib.TApiObjClass();    //COO will create signal
            }
            newCmdParams.SetSignal(apiObj);
            return newCmdParams;
        }

        /// <summary>
        /// Reads the signal, expression text and exit status from the editor's params. Params of
        /// any other type are reported as canceled, so the callers change nothing.
        /// </summary>
        private void GetDataFromParams(ICoPlcExpressionEditorCommandParams expressionEditorCommandParams, out ITxPlcSignal signal, out string expressionText, out CoCommandExitStatus exitStatus)
        {
            ICoPlcModuleCallEditorCommandParams newCmdParams = expressionEditorCommandParams as ICoPlcModuleCallEditorCommandParams;
            if (newCmdParams != null)
            {
                ITApiObj apiObj;
                newCmdParams.GetSignal(out apiObj);
                signal = GetTxObjectFromApiObj(apiObj) as ITxPlcSignal;
                newCmdParams.GetExpressionText(out expressionText);
                exitStatus = default(CoCommandExitStatus);
                newCmdParams.GetExitStatus(ref exitStatus);
            }
            else
            {
                signal = null;
                expressionText = string.Empty;
                exitStatus = CoCommandExitStatus.coStsCanceled;
            }
        }
        #endregion

        #region Copy and Paste

        /// <summary>
        /// The context menu applies the same copy and paste rules as the toolbar, except that paste
        /// does not check whether the module was deleted.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            _menuItemCopy.IsEnabled = IsCopyEnabled;
            _menuItemPaste.IsEnabled = IsSingleOrEmptySelection && IsPasteDataAvailable;
        }

        private void MenuItem_Copy(object sender, RoutedEventArgs e)
        {
            CopyEntries();
        }

        private void CopyEntries()
        {
            // Rows are stored in grid order, not in the order they were selected, so that a paste
            // keeps their relative order.
            List<CUiPlcModuleEntry> entriesToCopy = SelectedEntries.OrderBy(x => _entriesList.IndexOf(x)).ToList();
            CApPasteData.StorePasteList(entriesToCopy);
            UpdateToolBarButtons();
        }

        private void PasteEntries()
        {
            // For a pair row, the paste goes after its Else so that it does not split the pair.
            ITxPlcModuleEntry insertAfter = null;
            if (SelectedEntry != null)
            {
                CUiPlcModuleStatementEntry statementEntry = SelectedEntry as CUiPlcModuleStatementEntry;
                if (statementEntry != null)
                {
                    insertAfter = statementEntry.ModuleElseStatement;
                }
                else
                {
                    insertAfter = SelectedEntry.ModuleEntry;
                }
            }
            IEnumerable<ITxPlcModuleEntry> pasteList = CApPasteData.CreatePasteEntries(_sourcePlcModule, insertAfter);
            LoadEntries();
            // The pasted rows are found by id, because `LoadEntries` has just recreated all row
            // objects.
            IEnumerable<CUiPlcModuleEntry> selectionEntries = _entriesList.Where(moduleEntry => pasteList.Any(n => n.UniqueId == moduleEntry.UniqueId));
            _collecionView.Refresh();
            if (pasteList.Count() > 0)
            {
                SetSelection(selectionEntries);
                _dataGrid.ScrollIntoView(SelectedEntries.Last());
            }
            
            _dataGrid.Focus();
            _isModuleChanged = true;
            UpdateToolBarButtons();
            UpdateWidthOfResultSignalColumn();
        }

        private void MenuItem_Paste(object sender, RoutedEventArgs e)
        {
            PasteEntries();
        }

        #endregion

        
        /// <summary>
        /// Get the width based on the longest width of the element in the first column only
        /// </summary>
        private void UpdateWidthOfResultSignalColumn()
        {
            _maxCol1Width = 0;

            if (_firstColHeader == null)
            {
                // this happens only first time
                _firstColHeader = _dataGrid.GetColumnHeaderFromColumn(0);
            }

            // Measure size
            Size size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

            // Get Width of header's text
            TextBlock col1HeaderTextBlock = new TextBlock();
            col1HeaderTextBlock.Text = _firstColHeader.Content.ToString();
            col1HeaderTextBlock.Measure(size);
            _maxCol1Width = col1HeaderTextBlock.DesiredSize.Width + 10;
          
            //Measure all cells and get the max width
            for (int i = 0; i < _dataGrid.Items.Count; i++)
            {
                DataGridCell cell = _dataGrid.GetCell(row: i, column: 0);
                if (cell != null)
                {
                    FrameworkElement element = cell.Content as FrameworkElement;
                    if (element != null)
                    {
                        element.Measure(size);
                        double eleSize = element.DesiredSize.Width;
                        eleSize += element.Margin.Left + element.Margin.Right;
                        TextBlock textBlock = element as TextBlock;
                        if (textBlock != null)
                        {
                            eleSize += textBlock.Padding.Right + textBlock.Padding.Left;
                        }

                        if (eleSize > _maxCol1Width)
                        {
                            _maxCol1Width = eleSize;
                        }
                    }
                }
            }

            // Set new Width to columm
            if (_maxCol1Width > 0)
            {
                // Setting `MaxWidth` as well as `Width` keeps the column from growing past the
                // measured width.
                _dataGrid.Columns[0].MaxWidth = _maxCol1Width;
                _dataGrid.Columns[0].Width = _maxCol1Width;
            }
        }

        #region Control utils

        /// <summary>
        /// Converts an API object to an engineering object through its string id; if no id is
        /// produced, it returns null.
        /// </summary>
        private static ITxObject GetTxObjectFromApiObj(ITApiObj apiObj)
        {
            string stringId = null;
            apiObj.DumpToString(ref stringId);
            ITxObject txObj = null;
            if (stringId != null)
            {
                txObj = (ITxObject)TxConvertor.tID2Object(stringId);
            }
            return txObj;
        }

        /// <summary>
        /// Converts through the object's string id; if loading that id throws, the error is
        /// swallowed and the new API object is returned without it.
        /// </summary>
        private ITApiObj TxObjectToTApiObj (ITxObject txObj)
        {
            string stringId = TxObjectToStringConvertor.GetStringId(txObj);

            ITApiObj apiObj = (ITApiObj)(object)new APIOBJLib.TApiObjClass();
            try
            {
                apiObj.LoadFromString(stringId);
            }
            catch (Exception)
            {

            }
            return apiObj;
        }

        /// <summary>
        /// Lists the module once as an API object, then adds each selected expression row that has
        /// an expression, keyed by its `UniqueId`.
        /// </summary>
        private CoPlcSignalMonitoringCommandParams PrepareSignalMonitoringCmdParams()
        {
            CoPlcSignalMonitoringCommandParams cmdParams = new CoPlcSignalMonitoringCommandParamsClass();
            ITApiObj apiObj = TxObjectToTApiObj(EditedModule);
            foreach (CUiPlcModuleEntry entry in SelectedEntries)
            {
                CUiPlcModuleExpressionEntry expressionEntry = entry as CUiPlcModuleExpressionEntry;
                if (expressionEntry != null)
                {
                    if (expressionEntry.ModuleExpression.Expression != null)
                    {
                        cmdParams.AddModuleEntry(apiObj, expressionEntry.UniqueId);
                    }                 
                }
            }
            return cmdParams;
        }

        private Boolean IsLineSimulationMode()
        {
            // Line simulation mode requires loaded platform data and a parts mode of `TX_SIM`.
            return (TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() &&
                        (TxEngineeringDataInternal.GlobalGetPartsMode() == TxTbmModeEnum.TX_SIM));
        }

        #endregion

        #region Events 

        private void _dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateToolBarButtons();
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element until it reaches a cell or a column
        /// header; a double click on a header or outside a cell does not open the editor.
        /// </summary>
        private void _dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;

            while (source != null && (!(source is DataGridCell) && !(source is DataGridColumnHeader)))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if (source != null && source is DataGridCell && IsSingleSelection && SelectedEntry is CUiPlcModuleExpressionEntry)
            {
                OpenNewEditPlcExpressionCmd(false);
            }
            
        }

        /// <summary>
        /// Each key test is independent, and the buttons are refreshed after any key. Escape
        /// cancels all changes and closes the window. Delete acts only on a single row, although
        /// the toolbar Delete accepts several. Ctrl is read from the keyboard state, so Ctrl+C and
        /// Ctrl+V follow the same checks as the toolbar.
        /// </summary>
        private void _dataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            Boolean control = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            if (e.Key == Key.Escape)
            {
                CancelChanges();
                Close();
                e.Handled = true;
            }

            if (e.Key == Key.Delete)
            {
                Boolean performDelete = IsSingleSelection && _sourcePlcModule.IsValid();
                if (performDelete)
                {
                    DeleteEntries();
                }
                e.Handled = true;
            }

            if (e.Key == Key.C && control)
            {
                Boolean performCopy = IsCopyEnabled;
                if (performCopy)
                {
                    CopyEntries();
                }
                e.Handled = true;
            }

            if (e.Key == Key.V && control)
            {
                Boolean performPaste = IsSingleOrEmptySelection && IsPasteDataAvailable && _sourcePlcModule.IsValid();
                if (performPaste)
                {
                    PasteEntries();
                }
                e.Handled = true;
            }

            UpdateToolBarButtons();
        }

        /// <summary>
        /// A deleted signal raises no more events, so both of its handlers are detached; the
        /// refresh makes rows show the change.
        /// </summary>
        private void Signal_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            ITxPlcSignal signal = sender as ITxPlcSignal;
            signal.Deleted -= Signal_Deleted;
            signal.NameChanged -= Signal_NameChanged;
            _collecionView.Refresh();
        }

        /// <summary>
        /// Rows show signal names, so a rename refreshes the view.
        /// </summary>
        private void Signal_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            _collecionView.Refresh();
        }

        /// <summary>
        /// Only expression entries have signals to watch; other entries and null are ignored.
        /// </summary>
        private void RegisterForSignalsEvents(ITxPlcModuleEntry plcEntry)
        {
            if (plcEntry != null)
            {
                ITxPlcModuleExpression expressionEntry = plcEntry as ITxPlcModuleExpression;
                if (expressionEntry != null)
                {
                    RegisterForSignalsEvents(expressionEntry.ResultSignal, expressionEntry.Expression);
                }
            }
        }

        /// <summary>
        /// Subscribes to the result signal and to every signal used in the expression. C# events do
        /// not deduplicate handlers, so each call adds another subscription that needs a matching
        /// unsubscribe.
        /// </summary>
        private void RegisterForSignalsEvents(ITxPlcSignal resultSignal, ITxExpression expression)
        {
            if (resultSignal != null)
            {
                resultSignal.NameChanged += Signal_NameChanged;
                resultSignal.Deleted += Signal_Deleted;
            }

            if (expression != null)
            {
                TxObjectList signalsList = TxPlcExpressionEx.GetSignalsFromExpression(expression);
                foreach (ITxPlcSignal signal in signalsList)
                {
                    if (signal != null)
                    {
                        signal.NameChanged += Signal_NameChanged;
                        signal.Deleted += Signal_Deleted;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors `RegisterForSignalsEvents(ITxPlcModuleEntry)`, removing one handler each from
        /// the result signal and the expression's signals.
        /// </summary>
        private void UnregisterForSignalsEvents(ITxPlcModuleEntry plcEntry)
        {
            if (plcEntry != null)
            {
                ITxPlcModuleExpression expressionEntry = plcEntry as ITxPlcModuleExpression;
                if (expressionEntry != null)
                {
                    ITxPlcSignal resultSignal = expressionEntry.ResultSignal;
                    if (resultSignal != null)
                    {
                        resultSignal.NameChanged -= Signal_NameChanged;
                        resultSignal.Deleted -= Signal_Deleted;
                    }

                    TxObjectList signalsList = TxPlcExpressionEx.GetSignalsFromExpression(expressionEntry.Expression);
                    foreach (ITxPlcSignal signal in signalsList)
                    {
                        if (signal != null)
                        {
                            signal.NameChanged -= Signal_NameChanged;
                            signal.Deleted -= Signal_Deleted;
                        }
                    }
                }
            }
        }

        #endregion


    }
}
