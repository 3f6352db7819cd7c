/*
 * Applies pending connection changes to the pins of a set of logic blocks and then reports the
 * outcome. Execute first opens for modeling the blocks whose internal pins take part in matched or
 * disconnected objects. Then, inside one undo transaction under undo-manager performance mode, it
 * disconnects each pin's DisconnectedObjects before creating signals and connecting each pin's
 * MatchedObjects. Every attempt appends a Result whose Params hold the block name, pin name,
 * connection name and block model, and IsChanged and the reset of blocks with failed disconnects
 * read that list. Notify only has something to show after an Execute that produced results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApRBCConnectAlgorithm
    {
        #region Constructor
        /// <summary>
        /// A null messageUtils is replaced by a default CApRBCMessageUtils, so the notification
        /// handler always receives one. The lbs sequence is stored as given and enumerated several
        /// times during Execute (open, disconnect, connect, reset), so it should yield the same
        /// blocks on each pass.
        /// </summary>
        public CApRBCConnectAlgorithm(IEnumerable<CApLBModel> lbs, IApRBCMessageUtils messageUtils)
        {
            _lbs = lbs;
            _results = new List<CApRBCNotificationHandler.Result>();

            _messageUtils = messageUtils == null ? new CApRBCMessageUtils() : messageUtils;
        }
        #endregion

        #region Public API
        /// <summary>
        /// Disconnections run before connections, so a signal being moved from one exit to another
        /// is already detached when ConnectToExit checks IsConnectedToLBExit.
        /// </summary>
        public void Execute()
        {
            // Blocks are opened before the transaction starts; until a block no longer needs
            // opening, IsAllowed_ToConnectOrDisconnectInternal rejects changes to its internal
            // pins and they are recorded as failures.
            OpenLBsForModeling_ToConnectOrDisconnectInternals();

            TxPerformanceModeEx performanceMode = new TxPerformanceModeEx(TxPerformanceModeType.UndoManager);
            TxApplicationEx.PerformanceModeManager().BeginMode(performanceMode);

            // All connect and disconnect edits share this single undo transaction. The finally
            // block ends both the transaction and the performance mode even if an exception
            // escapes the loops, which the per-connection catch blocks mostly prevent.
            TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
                DisconnectsLBs();

                foreach (CApLBModel lb in _lbs)
                {
                    foreach (CApLBEntryModel entry in lb.Entries)
                        ProcessPin(lb, entry);

                    foreach (CApLBExitModel exit in lb.Exits)
                        ProcessPin(lb, exit);
                }
            }
            finally
            {
                TxApplication.ActiveUndoManager.EndTransaction();
                TxApplicationEx.PerformanceModeManager().EndMode(performanceMode);
            }

            // Runs only after every disconnect attempt has been recorded, because it decides from
            // _results which blocks to reset.
            ReloadFailedLBs();

            PrepareNotification();
        }

        /// <summary>
        /// Shows the prepared notification once; clearing and nulling the handler turns later calls
        /// into no-ops until another Execute prepares a new one.
        /// </summary>
        public void Notify()
        {
            if (_notificationHandler != null)
            {
                _notificationHandler.Notify();
                _notificationHandler.Clear();
                _notificationHandler = null;
            }
        }

        /// <summary>
        /// True when any recorded result, success or failure, concerns the given resource. Results
        /// are matched through Params[3], the block model that AddResult stores, and entries of any
        /// other shape are skipped. Because failures count too, a block whose attempts all failed
        /// is still reported as changed.
        /// </summary>
        public bool IsChanged(ITxPlcLogicResource lb)
        {
            foreach (CApRBCNotificationHandler.Result item in _results)
            {
                if (item.Params == null || item.Params.Length != 4) continue;
                CApLBModel lbModel = item.Params[3] as CApLBModel;
                if (lbModel == null) continue;
                if (lbModel.LB.Resource == lb) return true;
            }

            return false;
        }
        #endregion

        #region Implementation
        private void ProcessPin(CApLBModel lb, CApLBPinModel pin)
        {
            // Runs first because CreateSignals adds each new signal model to MatchedObjects, so
            // the connect loop below connects it in the same pass.
            CreateSignals(lb, pin);

            if (pin.MatchedObjects.Count == 0) return;

            // Only successful connections are kept; afterwards MatchedObjects is emptied, failed
            // ones included, and the successes are moved to ConnectedObjects.
            List<IConnectionModel> connected = new List<IConnectionModel>(pin.MatchedObjects.Count);
            foreach (IConnectionModel connection in pin.MatchedObjects)
            {
                if (Connect(lb, pin, connection))
                    connected.Add(connection);
            }
            
            CApRBCUtils.ClearEx(pin.MatchedObjects);
            CApRBCUtils.AddRange(pin.ConnectedObjects, connected);
        }

        /// <summary>
        /// Creates a PLC signal in the current PLC program for each CApCreatedSignalModel in
        /// CreatedObjects, using the requested name, the pin's data type and IsNameUnique set to
        /// false. Entries of other types are skipped without a result. CreatedObjects is cleared at
        /// the end whatever the outcomes, so a failed creation is not retried.
        /// </summary>
        private void CreateSignals(CApLBModel lb, CApLBPinModel pin)
        {
            if (pin.CreatedObjects.Count == 0) return;

            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
            foreach (IConnectionModel connection in pin.CreatedObjects)
            {
                CApCreatedSignalModel csModel = connection as CApCreatedSignalModel;
                if (csModel == null) continue;

                TxPlcSignalBase signal = null;
                // An input signal's outcome is recorded under the CreateExitSignal statuses, while
                // an output signal's outcome uses the CreateEntrySignal statuses.
                if (csModel.Type == SignalType.Input)
                {
                    try
                    {
                        TxPlcInputSignalCreationData inputSignalData = new TxPlcInputSignalCreationData(csModel.Name)
                        {
                            DataType = pin.DataType,
                            IsNameUnique = false
                        };
                        signal = program.CreatePlcInputSignal(inputSignalData);

                        if (signal != null)
                        {
                            // The new signal is wrapped as a CApSignalModel, which is the type
                            // ConnectToEntry and ConnectToExit recognise when connecting it.
                            CApSignalModel model = lb.ViewModel.SignalsApp.CreateUniqueSignalModel(signal);
                            pin.MatchedObjects.Add(model);

                            AddResult(CApRBCNotificationHandler.Result.eStatus.CreateExitSignalSuccess, lb, pin, model);
                        }
                        else
                        {
                            // A null return and an exception are both recorded against the
                            // requested csModel, so the result carries the requested signal's
                            // name.
                            AddResult(CApRBCNotificationHandler.Result.eStatus.CreateExitSignalFailiure, lb, pin, csModel);
                        }
                    }
                    catch
                    {
                        AddResult(CApRBCNotificationHandler.Result.eStatus.CreateExitSignalFailiure, lb, pin, csModel);
                    }
                }
                else if (csModel.Type == SignalType.Output)
                {
                    try
                    {
                        TxPlcOutputSignalCreationData outputSignalData = new TxPlcOutputSignalCreationData(csModel.Name)
                        {
                            DataType = pin.DataType,
                            IsNameUnique = false
                        };
                        signal = program.CreatePlcOutputSignal(outputSignalData);

                        if (signal != null)
                        {
                            CApSignalModel model = lb.ViewModel.SignalsApp.CreateUniqueSignalModel(signal);
                            pin.MatchedObjects.Add(model);

                            AddResult(CApRBCNotificationHandler.Result.eStatus.CreateEntrySignalSuccess, lb, pin, model);
                        }
                        else
                        {
                            AddResult(CApRBCNotificationHandler.Result.eStatus.CreateEntrySignalFailiure, lb, pin, csModel);
                        }
                    }
                    catch
                    {
                        AddResult(CApRBCNotificationHandler.Result.eStatus.CreateEntrySignalFailiure, lb, pin, csModel);
                    }
                }
            }
            pin.CreatedObjects.Clear();
        }

        /// <summary>
        /// Dispatches on the pin's runtime type; a pin that is neither an entry nor an exit is
        /// reported as not connected and records no result.
        /// </summary>
        private bool Connect(CApLBModel lb, CApLBPinModel pin, IConnectionModel connection)
        {
            if (pin is CApLBEntryModel)
                return ConnectToEntry(lb, pin as CApLBEntryModel, connection);
            else if (pin is CApLBExitModel)
                return ConnectToExit(lb, pin as CApLBExitModel, connection);
            return false;
        }

        /// <summary>
        /// An entry accepts either a signal model or an internal exit of a block, and only when the
        /// data types are equal. Internal exits are connected only once no block still needs
        /// opening for them. Every other path, including an exception from the connect call,
        /// records ConnectToEntryFailiure and returns false.
        /// </summary>
        private bool ConnectToEntry(CApLBModel lb, CApLBEntryModel entry, IConnectionModel connection)
        {
            try
            {
                if (entry.DataType == connection.DataType)
                {
                    CApSignalModel signalModel = connection as CApSignalModel;
                    CApLBInternalExitModel ieModel = connection as CApLBInternalExitModel;

                    if (signalModel != null)
                    {
                        entry.Entry.ConnectSignal(signalModel.Signal);
                        signalModel.UpdateResources();

                        AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToEntrySuccess, lb, entry, connection);

                        return true;
                    }
                    else if (ieModel != null)
                    {
                        if (IsAllowed_ToConnectOrDisconnectInternal(ieModel))
                        {
                            entry.Entry.ConnectInternalExit(ieModel.InternalExit);

                            AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToEntrySuccess, lb, entry, connection);

                            return true;
                        }
                        else
                        {
                            AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToEntryFailiure, lb, entry, connection);
                        }
                    }
                    else
                    {
                        AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToEntryFailiure, lb, entry, connection);
                    }
                }
                else
                {
                    AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToEntryFailiure, lb, entry, connection);
                }
            }
            catch
            {
                AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToEntryFailiure, lb, entry, connection);
            }
            return false;
        }

        /// <summary>
        /// Like entries, but a signal already connected to some block exit is refused with
        /// AlreadyConnectedToExit rather than a generic failure. On success the signal model's
        /// connected exit is refreshed before its resources.
        /// </summary>
        private bool ConnectToExit(CApLBModel lb, CApLBExitModel exit, IConnectionModel connection)
        {
            try
            {
                if (exit.DataType == connection.DataType)
                {
                    CApSignalModel signalModel = connection as CApSignalModel;
                    CApLBInternalEntryModel ieModel = connection as CApLBInternalEntryModel;

                    if (signalModel != null)
                    {
                        if (!signalModel.Signal.IsConnectedToLBExit)
                        {
                            exit.Exit.ConnectSignal(signalModel.Signal);
                            signalModel.UpdateConnectedExit();
                            signalModel.UpdateResources();

                            AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToExitSuccess, lb, exit, connection);

                            return true;
                        }
                        else
                        {
                            AddResult(CApRBCNotificationHandler.Result.eStatus.AlreadyConnectedToExit, lb, exit, connection);
                        }
                    }
                    else if (ieModel != null)
                    {
                        if (IsAllowed_ToConnectOrDisconnectInternal(ieModel))
                        {
                            exit.Exit.ConnectInternalEntry(ieModel.InternalEntry);

                            AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToExitSuccess, lb, exit, connection);

                            return true;
                        }
                        else
                        {
                            AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToExitFailiure, lb, exit, connection);
                        }
                    }
                    else
                    {
                        AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToExitFailiure, lb, exit, connection);
                    }
                }
                else
                {
                    AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToExitFailiure, lb, exit, connection);
                }
            }
            catch
            {
                AddResult(CApRBCNotificationHandler.Result.eStatus.ConnectToExitFailiure, lb, exit, connection);
            }
            return false;
        }

        /// <summary>
        /// Visits every pin of every block; failures are not returned but left in _results for
        /// ReloadFailedLBs.
        /// </summary>
        private void DisconnectsLBs()
        {
            foreach (CApLBModel lb in _lbs)
            {
                foreach (CApLBEntryModel entry in lb.Entries)
                    DisconnectPin(lb, entry);

                foreach (CApLBExitModel exit in lb.Exits)
                    DisconnectPin(lb, exit);
            }
        }

        /// <summary>
        /// DisconnectedObjects is cleared after all attempts, failed ones included; a block with
        /// failures is instead reset afterwards by ReloadFailedLBs.
        /// </summary>
        private void DisconnectPin(CApLBModel lb, CApLBPinModel pin)
        {
            if (pin.DisconnectedObjects.Count == 0) return;

            foreach (IConnectionModel connection in pin.DisconnectedObjects)
                Disconnect(lb, pin, connection);

            CApRBCUtils.ClearEx(pin.DisconnectedObjects);
        }

        private bool Disconnect(CApLBModel lb, CApLBPinModel pin, IConnectionModel connection)
        {
            if (pin is CApLBEntryModel)
                return DisconnectFromEntry(lb, pin as CApLBEntryModel, connection);
            else if (pin is CApLBExitModel)
                return DisconnectFromExit(lb, pin as CApLBExitModel, connection);
            return false;
        }

        /// <summary>
        /// Unlike the connect path there is no data type check: a signal or internal exit is
        /// disconnected whatever its type, with internal exits subject to the same opening rule as
        /// when connecting.
        /// </summary>
        private bool DisconnectFromEntry(CApLBModel lb, CApLBEntryModel entry, IConnectionModel connection)
        {
            try
            {
                CApSignalModel signalModel = connection as CApSignalModel;
                CApLBInternalExitModel ieModel = connection as CApLBInternalExitModel;

                if (signalModel != null)
                {
                    entry.Entry.DisconnectSignal(signalModel.Signal);
                    signalModel.UpdateResources();

                    AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntrySuccess, lb, entry, connection);

                    return true;
                }
                else if (ieModel != null)
                {
                    if (IsAllowed_ToConnectOrDisconnectInternal(ieModel))
                    {
                        entry.Entry.DisconnectInternalExit(ieModel.InternalExit);

                        AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntrySuccess, lb, entry, connection);

                        return true;
                    }
                    else
                    {
                        AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntryFailiure, lb, entry, connection);
                    }
                }
                else
                {
                    AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntryFailiure, lb, entry, connection);
                }
            }
            catch
            {
                AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntryFailiure, lb, entry, connection);
            }
            return false;
        }

        /// <summary>
        /// For a signal the model's connected exit is cleared, the counterpart of
        /// UpdateConnectedExit in ConnectToExit.
        /// </summary>
        private bool DisconnectFromExit(CApLBModel lb, CApLBExitModel exit, IConnectionModel connection)
        {
            try
            {
                CApSignalModel signalModel = connection as CApSignalModel;
                CApLBInternalEntryModel ieModel = connection as CApLBInternalEntryModel;

                if (signalModel != null)
                {
                    exit.Exit.DisconnectSignal(signalModel.Signal);
                    signalModel.ClearConnectedExit();
                    signalModel.UpdateResources();

                    AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitSuccess, lb, exit, connection);

                    return true;
                }
                else if (ieModel != null)
                {
                    if (IsAllowed_ToConnectOrDisconnectInternal(ieModel))
                    {
                        exit.Exit.DisconnectInternalEntry(ieModel.InternalEntry);

                        AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitSuccess, lb, exit, connection);

                        return true;
                    }
                    else
                    {
                        AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitFailiure, lb, exit, connection);
                    }
                }
                else
                {
                    AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitFailiure, lb, exit, connection);
                }
            }
            catch
            {
                AddResult(CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitFailiure, lb, exit, connection);
            }
            return false;
        }

        /// <summary>
        /// With no results no handler is created, so Notify stays silent. The log is saved before
        /// the notification is prepared.
        /// </summary>
        private void PrepareNotification()
        {
            if (_results.Count > 0)
            {
                _notificationHandler = new CApRBCNotificationHandler(CApRBCNotificationHandler.eScenario.ConnectSignals, _results, _messageUtils);
                _notificationHandler.SaveLog();
                _notificationHandler.PrepareNotification();
            }
        }

        /// <summary>
        /// Params always has four items in this order: block name, pin name, connection name, block
        /// model. IsChanged and HasDisconnectFailiures depend on that length and on index 3.
        /// </summary>
        private void AddResult(CApRBCNotificationHandler.Result.eStatus status, CApLBModel lb, CApLBPinModel pin, IConnectionModel connection)
        {
            CApRBCNotificationHandler.Result result = new CApRBCNotificationHandler.Result(status, new object[] { lb.Name, pin.Name, connection.Name, lb });
            _results.Add(result);
        }

        private void OpenLBsForModeling_ToConnectOrDisconnectInternals()
        {
            // Each block appears once because the gathered list is made distinct, so each is
            // passed to CApRBCUtils.OpenLBForModeling a single time.
            IEnumerable<ITxPlcLogicResource> lbs = GetLBsToOpenForModeling_ToConnectOrDisconnecInternals();
            foreach (ITxPlcLogicResource lb in lbs)
            {
               bool changedToModeling = CApRBCUtils.OpenLBForModeling(lb);
            }
        }

        /// <summary>
        /// Gathers, for every entry and exit, the blocks that must be opened to connect matched
        /// internal pins and to disconnect removed ones. Distinct uses default equality, so if two
        /// entries both match internal exits of block B, B is listed twice and returned once.
        /// Created signals are not in MatchedObjects yet at this point.
        /// </summary>
        private IEnumerable<ITxPlcLogicResource> GetLBsToOpenForModeling_ToConnectOrDisconnecInternals()
        {
            List<ITxPlcLogicResource> connectedLBsToChange = new List<ITxPlcLogicResource>();
            foreach (CApLBModel lb in _lbs)
            {
                foreach (CApLBEntryModel entry in lb.Entries)
                {
                    IEnumerable<ITxPlcLogicResource> connectedLBs = GetLBsToOpenForModeling_ToConnectMatchedInternals(entry);
                    connectedLBsToChange.AddRange(connectedLBs);

                    IEnumerable<ITxPlcLogicResource> disconnectedLBs = GetLBsToOpenForModeling_ToDisconnectRemovedInternals(entry);
                    connectedLBsToChange.AddRange(disconnectedLBs);
                }

                foreach (CApLBExitModel exit in lb.Exits)
                {
                    IEnumerable<ITxPlcLogicResource> connectedLBs = GetLBsToOpenForModeling_ToConnectMatchedInternals(exit);
                    connectedLBsToChange.AddRange(connectedLBs);

                    IEnumerable<ITxPlcLogicResource> disconnectedLBs = GetLBsToOpenForModeling_ToDisconnectRemovedInternals(exit);
                    connectedLBsToChange.AddRange(disconnectedLBs);
                }
            }

            return connectedLBsToChange.Distinct();
        }

        private IEnumerable<ITxPlcLogicResource> GetLBsToOpenForModeling_ToConnectMatchedInternals(CApLBPinModel pin)
        {
            return CApRBCUtils.GetLBsForModeling_ToConnectOrDisconnectInternals(pin.MatchedObjects);
        }

        private IEnumerable<ITxPlcLogicResource> GetLBsToOpenForModeling_ToDisconnectRemovedInternals(CApLBPinModel pin)
        {
            return CApRBCUtils.GetLBsForModeling_ToConnectOrDisconnectInternals(pin.DisconnectedObjects);
        }

        /// <summary>
        /// An internal pin may be changed only when CApRBCUtils reports no block left to open for
        /// it; a null and an empty list both mean allowed.
        /// </summary>
        private bool IsAllowed_ToConnectOrDisconnectInternal(CApLBInternalPinModel internalPin)
        {
            IEnumerable<ITxPlcLogicResource> lbs = CApRBCUtils.GetLBsForModeling_ToConnectOrDisconnectInternal(internalPin);
            return lbs == null || lbs.Count() == 0;
        }

        /// <summary>
        /// Only disconnect failures cause a Reset; failed connections do not.
        /// </summary>
        private void ReloadFailedLBs()
        {
            foreach (CApLBModel lb in _lbs)
            {
                if (HasDisconnectFailiures(lb))
                    lb.Reset();
            }
        }

        /// <summary>
        /// Compares Params[3] to this very block model object and counts only the two disconnect
        /// failure statuses.
        /// </summary>
        private bool HasDisconnectFailiures(CApLBModel lb)
        {
            foreach (CApRBCNotificationHandler.Result result in _results)
            {
                if (result.Params.Length != 4) continue;
                if (result.Params[3] != lb) continue;

                CApRBCNotificationHandler.Result.eStatus status = result.Status;
                if (status == CApRBCNotificationHandler.Result.eStatus.DisconnectFromEntryFailiure ||
                    status == CApRBCNotificationHandler.Result.eStatus.DisconnectFromExitFailiure)
                    return true;
            }

            return false;
        }
        #endregion

        #region Fields
        private IEnumerable<CApLBModel> _lbs;
        /// <summary>
        /// Results accumulate here for the lifetime of the instance and this same list is handed to
        /// the notification handler.
        /// </summary>
        private List<CApRBCNotificationHandler.Result> _results;
        /// <summary>
        /// Set by PrepareNotification and released by Notify.
        /// </summary>
        private CApRBCNotificationHandler _notificationHandler;
        private IApRBCMessageUtils _messageUtils;
        #endregion
    }
}
