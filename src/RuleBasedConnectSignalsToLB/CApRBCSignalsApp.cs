/*
 * Keeps a map from signal Id to model, and an observable list of the same models, in step with the
 * signals of the current PLC program. Initialize loads every signal and subscribes to
 * program-level, per-signal and performance-mode events. Uninitialize detaches them and drops both
 * collections, so the next GetAllSignals call reloads. Creations, deletions, renames and data-type
 * changes are merged into a CApRBCSignalsChange batch and handed to the view model. While the
 * signal-creation performance mode is active the batch grows until the mode ends; outside it, each
 * change is delivered at once. Address and comment changes only refresh the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApRBCSignalsApp
    {
        #region Fields
        // Contains all signals models including those that are currently being created (in signal table).
        private Dictionary<string, CApSignalModel> _signalIdToModelMap;
        /// <summary>
        /// Exposed through GetAllSignals. It stays null until LoadAllSignals or the first
        /// CreateSignalModel call.
        /// </summary>
        private ObservableCollection<CApSignalModel> _signalModels;

        /// <summary>
        /// Receives each finished batch of changes. When it is null, batches are discarded.
        /// </summary>
        private CApRBCMainViewModel _vm;

        // Used when in signal creation mode
        private CApRBCSignalsChange _signalsChange;
        #endregion //Fields

        #region Init
        public CApRBCSignalsApp(CApRBCMainViewModel vm)
        {
            _vm = vm;
        }

        /// <summary>
        /// Reuses the model already mapped to the signal's Id and builds a new one only when none
        /// exists. Calling it twice for one signal therefore returns the same instance and never
        /// reaches the duplicate-key Add in CreateSignalModel.
        /// </summary>
        public CApSignalModel CreateUniqueSignalModel(TxPlcSignalBase signal)
        {
            CApSignalModel result = GetSignalModel(signal.Id);
            if (result == null)
            {
                result = CreateSignalModel(signal);
            }

            return result;
        }

        public void Initialize()
        {
            // Guards against a second load and against adding each handler again, which += would
            // do on a repeated call.
            if (_signalModels == null || _signalIdToModelMap == null)
            {
                LoadAllSignals();

                TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram.SignalAdded += CurrentPlcProgram_SignalAdded;
                TxApplicationEx.PerformanceModeManager().ModeBegin += CApRBCSignalsApp_ModeBegin;
                TxApplicationEx.PerformanceModeManager().ModeEnd += CApRBCSignalsApp_ModeEnd;
            }
        }


        /// <summary>
        /// Leaves the object ready for a fresh Initialize: with both collections null,
        /// GetAllSignals will reload and resubscribe.
        /// </summary>
        public void Uninitialize()
        {
            TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram.SignalAdded -= CurrentPlcProgram_SignalAdded;
            TxApplicationEx.PerformanceModeManager().ModeBegin -= CApRBCSignalsApp_ModeBegin;
            TxApplicationEx.PerformanceModeManager().ModeEnd -= CApRBCSignalsApp_ModeEnd;

            // Must run before the map is nulled below, since it finds the signals to detach by
            // walking the map.
            UnRegisterToSignalEvents();

            _signalIdToModelMap = null;
            _signalModels = null;
        }

        #endregion //Init

        #region Accessors

        /// <summary>
        /// Lazy entry point: the first caller triggers the full load and event subscription.
        /// </summary>
        public ObservableCollection<CApSignalModel> GetAllSignals()
        {
            if (_signalModels == null)
            {
                Initialize();
            }
            return _signalModels;
        }

        /// <summary>
        /// Returns null both when the map was never built and when the Id is unknown.
        /// </summary>
        private CApSignalModel GetSignalModel(string key)
        {
            if (_signalIdToModelMap != null && _signalIdToModelMap.ContainsKey(key))
            {
                return _signalIdToModelMap[key];
            }

            return null;
        }

        /// <summary>
        /// Used by event handlers whose sender is an object. A sender that is not a TxPlcSignalBase
        /// yields null.
        /// </summary>
        private CApSignalModel GetSignalModel(object signalObject)
        {
            TxPlcSignalBase signal = signalObject as TxPlcSignalBase;
            if (signal != null)
            {
                return GetSignalModel(signal.Id);
            }

            return null;
        }


        /// <summary>
        /// Precondition: the Id must not be mapped yet, because Dictionary.Add throws on a
        /// duplicate key. Both collections are created on demand, so this also works before any
        /// load.
        /// </summary>
        private CApSignalModel CreateSignalModel(TxPlcSignalBase signal)
        {
            CApSignalModel signalModel = new CApSignalModel(signal);

            if (_signalIdToModelMap == null)
            {
                _signalIdToModelMap = new Dictionary<string, CApSignalModel>();
            }
            if (_signalModels == null)
            {
                _signalModels = new ObservableCollection<CApSignalModel>();
            }

            _signalIdToModelMap.Add(signal.Id, signalModel);
            _signalModels.Add(signalModel);

            // Without this subscription, later deletes and renames of this signal would not reach
            // the model.
            RegisterToSignalEvents(signal);

            return signalModel;
        }


        private void LoadAllSignals()
        {
            TxObjectList sigs = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram.GetSignals(new TxTypeFilter(typeof(TxPlcSignalBase)));

            _signalModels = new ObservableCollection<CApSignalModel>();
            // Sized to the signal count so the map does not regrow while loading.
            _signalIdToModelMap = new Dictionary<string, CApSignalModel>(sigs.Count);
            foreach (TxPlcSignalBase sig in sigs)
            {
                CreateSignalModel(sig);
            }
        }

        #endregion //Accessors

        #region Events

        /// <summary>
        /// AddressSet and AddressCleared share one handler, since both only refresh the model's
        /// address text.
        /// </summary>
        private void RegisterToSignalEvents(TxPlcSignalBase signal)
        {
            signal.Deleted += Signal_Deleted;
            signal.NameChanged += Signal_NameChanged;
            signal.DataTypeSet += Signal_DataTypeSet;
            signal.CommentSet += Signal_CommentSet;
            signal.AddressSet += Signal_AddressChanged;
            signal.AddressCleared += Signal_AddressChanged;
        }

        private void UnRegisterToSignalEvents(TxPlcSignalBase signal)
        {
            signal.Deleted -= Signal_Deleted;
            signal.NameChanged -= Signal_NameChanged;
            signal.DataTypeSet -= Signal_DataTypeSet;
            signal.CommentSet -= Signal_CommentSet; ;
            signal.AddressSet -= Signal_AddressChanged;
            signal.AddressCleared -= Signal_AddressChanged;
        }

        private void UnRegisterToSignalEvents()
        {
            if (_signalIdToModelMap != null)
            {
                foreach (var keyValue in _signalIdToModelMap)
                {
                    UnRegisterToSignalEvents(keyValue.Value.Signal);
                }
            }
        }

        /// <summary>
        /// Non-signal additions are ignored. A new model is built and then reported as Created.
        /// </summary>
        private void CurrentPlcProgram_SignalAdded(object sender, TxPlcProgram_SignalAddedEventArgs args)
        {
            TxPlcSignalBase signal = args.AddedSignal as TxPlcSignalBase;
            if (signal != null)
            {
                var signalModel = CreateSignalModel(signal);

                OnSignalChanged(signalModel, SignalChangeType.Created);
            }
        }


        /// <summary>
        /// Detaches first, then removes the model from both collections. Deleted is reported even
        /// when no model was found, in which case a null model is passed on.
        /// </summary>
        private void Signal_Deleted(object sender, Tecnomatix.Engineering.TxObject_DeletedEventArgs args)
        {
            TxPlcSignalBase signal = sender as TxPlcSignalBase;
            UnRegisterToSignalEvents(signal);

            CApSignalModel signalModel = GetSignalModel(signal.Id);
            if (signalModel != null)
            {
                _signalIdToModelMap.Remove(signal.Id);
                _signalModels.Remove(signalModel);
            }

            OnSignalChanged(signalModel, SignalChangeType.Deleted);
        }

        /// <summary>
        /// The refresh is skipped for an unknown signal, but the NameChanged report is still made.
        /// </summary>
        private void Signal_NameChanged(object sender, Tecnomatix.Engineering.TxObject_NameChangedEventArgs args)
        {
            var signalModel = GetSignalModel(sender);
            signalModel?.UpdateName();

            OnSignalChanged(signalModel, SignalChangeType.NameChanged);
        }

        private void Signal_DataTypeSet (object sender, Tecnomatix.Engineering.TxPlcSignal_DataTypeSetEventArgs args)
        {
            var signalModel = GetSignalModel(sender);
            signalModel?.UpdateDataType();

            OnSignalChanged(signalModel, SignalChangeType.DataTypeChanged);
        }


        /// <summary>
        /// Only refreshes the displayed address. It is not recorded in any batch.
        /// </summary>
        private void Signal_AddressChanged(object sender, EventArgs args)
        {
            var signalModel = GetSignalModel(sender);
            signalModel?.UpdateAddresString();
        }

        /// <summary>
        /// Like address changes, comment edits only refresh the model and are never reported.
        /// </summary>
        private void Signal_CommentSet(object sender, Tecnomatix.Engineering.TxPlcSignal_CommentSetEventArgs args)
        {
            var signalModel = GetSignalModel(sender);
            signalModel?.UpdateComment();
        }

        #endregion //Events

        #region Signal Changing

        /// <summary>
        /// Created and Deleted go to the batch's signal lists. The other two become
        /// CApRBCChangedSignal entries.
        /// </summary>
        private enum SignalChangeType
        {
            Created,
            Deleted,
            NameChanged,
            DataTypeChanged
        }


        /// <summary>
        /// Asks the performance mode manager on every read rather than caching, so it reflects the
        /// mode at the moment of the change.
        /// </summary>
        private bool IsInSignalCreationMode
        {
            get
            {
                var mode = new TxPerformanceModeEx(TxPerformanceModeType.CreationOfSignals);
                return TxApplicationEx.PerformanceModeManager().InMode(mode);
            }
        }


        /// <summary>
        /// Starts an empty batch for the coming burst of changes. Other modes are ignored.
        /// </summary>
        private void CApRBCSignalsApp_ModeBegin(object sender, TxPerformanceModeManagerEx_ModeEventArgs args)
        {
            if (args.Mode.Mode == TxPerformanceModeType.CreationOfSignals)
            {
                _signalsChange = new CApRBCSignalsChange();
            }
        }

        /// <summary>
        /// Flushes everything gathered since the matching ModeBegin, or since the first change if
        /// ModeBegin was missed.
        /// </summary>
        private void CApRBCSignalsApp_ModeEnd(object sender, TxPerformanceModeManagerEx_ModeEventArgs args)
        {
            if (args.Mode.Mode == TxPerformanceModeType.CreationOfSignals)
            {
                PerformActionsOnSignificantSignalChange();
            }
        }


        /// <summary>
        /// Merges one change into the current batch. Example: within one creation mode, if a signal
        /// is created and then renamed, the rename is dropped, so the view model sees only Created.
        /// If it is created and then deleted, it leaves CreatedSignals and ends in DeletedSignals
        /// only.
        /// </summary>
        private void OnSignalChanged(CApSignalModel signalModel, SignalChangeType change)
        {
            var isInSignalCreationMode = IsInSignalCreationMode;

            if (isInSignalCreationMode)
            {
                if (_signalsChange == null)
                { // CApRBCSignalsApp_ModeBegin was missed because this app was opened during the signal creation mode.
                    _signalsChange = new CApRBCSignalsChange();
                }
            }
            else
            {
                // Should not happen.
                _signalsChange = new CApRBCSignalsChange();
            }

            switch (change)
            {
                case SignalChangeType.Created:
                    _signalsChange.CreatedSignals.Add(signalModel);
                    break;

                case SignalChangeType.Deleted:
                    _signalsChange.DeletedSignals.Add(signalModel);

                    // No need to track creation or change for a deleted signal
                    _signalsChange.CreatedSignals.Remove(signalModel);
                    // Removes every tracked change for this model, whatever its type.
                    _signalsChange.RemoveChangedSignal(signalModel);
                    break;

                case SignalChangeType.NameChanged:
                    // No need to track name change for a created signal
                    // No need to track a new name change if the change was already tracked
                    if (!_signalsChange.CreatedSignals.Contains(signalModel) &&
                        !_signalsChange.ContainsChangedSignal(signalModel, CApRBCChangedSignal.ChangeType.NameChanged))
                    {
                        _signalsChange.ChangedSignals.Add(new CApRBCChangedSignal(signalModel, CApRBCChangedSignal.ChangeType.NameChanged));
                    }
                    break;

                case SignalChangeType.DataTypeChanged:

                    // No need to track data type change for a created signal
                    // No need to track a new data type change if the change was already tracked
                    if (!_signalsChange.CreatedSignals.Contains(signalModel) &&
                        !_signalsChange.ContainsChangedSignal(signalModel, CApRBCChangedSignal.ChangeType.DataTypeChanged))
                    {
                        _signalsChange.ChangedSignals.Add(new CApRBCChangedSignal(signalModel, CApRBCChangedSignal.ChangeType.DataTypeChanged));
                    }
                    break;
            }

            // Outside the mode, each change travels alone in its own fresh batch.
            if (!isInSignalCreationMode)
            {
                PerformActionsOnSignificantSignalChange();
            }
        }


        /// <summary>
        /// The batch is cleared even when there is no view model, so a stale batch is never merged
        /// with later changes.
        /// </summary>
        private void PerformActionsOnSignificantSignalChange()
        {
            if (_vm != null && _signalsChange != null)
            {
                _vm.PerformActionsOnSignalsChanged(_signalsChange);
            }
            _signalsChange = null;
        }

        #endregion Signal Changing
    }


    // Tracks signal that were created, deleted, or changed in name or data type
    public class CApRBCSignalsChange
    {
        /// <summary>
        /// The readonly fields fix the list references only; the lists themselves are filled and
        /// pruned by CApRBCSignalsApp.
        /// </summary>
        public readonly List<CApSignalModel> CreatedSignals;
        public readonly List<CApSignalModel> DeletedSignals;
        public readonly List<CApRBCChangedSignal> ChangedSignals;

        // Insert initial size for none of the collections, because these collections
        // may be created for each signal change
        public CApRBCSignalsChange()
        {
            CreatedSignals = new List<CApSignalModel>(0);
            DeletedSignals = new List<CApSignalModel>(0);
            ChangedSignals = new List<CApRBCChangedSignal>(0);
        }

        /// <summary>
        /// True if any entry has this change type, whichever signal it belongs to.
        /// </summary>
        public bool ContainsChangedSignal(CApRBCChangedSignal.ChangeType changeType)
        {
            foreach (var changedSignal in ChangedSignals)
            {
                if (changedSignal.Change == changeType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches entries for the given model using ==. A null changeType matches every change
        /// type of that model.
        /// </summary>
        public bool ContainsChangedSignal(CApSignalModel signal, CApRBCChangedSignal.ChangeType? changeType = null)
        {
            foreach (var changedSignal in ChangedSignals)
            {
                if (changedSignal.Signal == signal)
                {
                    if (!changeType.HasValue || changedSignal.Change == changeType.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Walks backward so that RemoveAt does not shift entries still to be visited. It removes
        /// all matches, not just the first.
        /// </summary>
        public void RemoveChangedSignal(CApSignalModel signal, CApRBCChangedSignal.ChangeType? changeType = null)
        {
            for (int i = ChangedSignals.Count - 1; i >= 0; --i)
            {
                var changedSignal = ChangedSignals[i];
                if (changedSignal.Signal == signal)
                {
                    if (!changeType.HasValue || changedSignal.Change == changeType.Value)
                    {
                        ChangedSignals.RemoveAt(i);
                    }
                }
            }
        }
    }


    // Tracks a signal that was changed by name or data type
    public class CApRBCChangedSignal
    {
        public enum ChangeType
        {
            NameChanged,
            DataTypeChanged
        }

        /// <summary>
        /// Both values are set once in the constructor.
        /// </summary>
        public readonly CApSignalModel Signal;
        public readonly ChangeType Change;

        public CApRBCChangedSignal(CApSignalModel signal, ChangeType changeType)
        {
            Signal = signal;
            Change = changeType;
        }
    }
}
