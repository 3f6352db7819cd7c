/*
 * Base pin model for one entry or exit of a logic block. It tracks the pin's connection objects in
 * four observable lists: currently connected, matched by rules, pending disconnection and newly
 * created. Each list's CollectionChanged handler recomputes the boolean flags derived from it and
 * raises PropertyChanged only when a flag actually flips. The owning block model listens for those
 * notifications. For exit pins only, the matched and disconnected handlers also update the
 * affected signal models, so the signal view shows the pending state.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public abstract class CApLBPinModel : INotifyPropertyChanged
    {
        public abstract SignalType DefaultSignalType { get; }

        /// <summary>
        /// The collections are created and subscribed before the flags are computed. That way every
        /// later list edit flows through the handlers.
        /// </summary>
        public CApLBPinModel()
        {
            MatchRulesInfo = null;

            IsConnected = false;
            ConnectedObjects = new ObservableCollection<IConnectionModel>();
            ConnectedObjects.CollectionChanged += ConnectedSignals_CollectionChanged;

            MatchedObjects = new ObservableCollection<IConnectionModel>();
            MatchedObjects.CollectionChanged += MatchedSignals_CollectionChanged;

            IsDisconnected = false;
            DisconnectedObjects = new ObservableCollection<IConnectionModel>();
            DisconnectedObjects.CollectionChanged += DisconnectedSignals_CollectionChanged;

            CreatedObjects = new ObservableCollection<IConnectionModel>();
            CreatedObjects.CollectionChanged += CreatedSignals_CollectionChanged;
            HasCreatedSignal = false;

            // All lists are still empty here, so CanCreateSignal becomes true and IsConnected
            // stays false.
            SetIsConnected();
            SetCanCreateSignal();
        }

        public CApLBModel LB { get; protected set; }
        public string Name { get; protected set; }
        private TxPlcSignalDataType _dataType;
        /// <summary>
        /// Setting the data type always refreshes DataTypeString, so the two never disagree.
        /// </summary>
        public TxPlcSignalDataType DataType
        {
            get
            {
                return _dataType;
            }

            protected set
            {
                _dataType = value;
                DataTypeString = CApRBCUtils.ToString(DataType);
            }
        }
        public string DataTypeString { get; private set; }
        public ObservableCollection<IConnectionModel> ConnectedObjects { get; private set; }
        public ObservableCollection<IConnectionModel> MatchedObjects { get; private set; }
        public ObservableCollection<IConnectionModel> DisconnectedObjects { get; private set; }
        public ObservableCollection<IConnectionModel> CreatedObjects { get; private set; }

        public bool HasCreatedSignal { get; private set; }
        public bool CanCreateSignal { get; private set; }
        private void CreatedSignals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetCanCreateSignal();
            SetHasCreatedSignal();
        }

        private void SetHasCreatedSignal()
        {
            bool newValue = CreatedObjects.Count > 0;
            if(HasCreatedSignal != newValue)
            {
                HasCreatedSignal = newValue;
                NotifyPropertyChanged("HasCreatedSignal");
            }
        }

        /// <summary>
        /// A new signal may be created only when the pin has no connected, matched or created
        /// object. Pending disconnections do not count. Example: one connected signal gives 1 + 0 +
        /// 0, which yields false. After that signal moves only to DisconnectedObjects, the sum is 0
        /// again and the value becomes true.
        /// </summary>
        private void SetCanCreateSignal()
        {
            bool newValue = ConnectedObjects.Count + MatchedObjects.Count + CreatedObjects.Count == 0;
            if(CanCreateSignal != newValue)
            {
                CanCreateSignal = newValue;
                NotifyPropertyChanged("CanCreateSignal");
            }
        }

        public bool IsMatched { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsDisconnected { get; private set; }
        /// <summary>
        /// Same rule as CApLBModel.CanDisconnect, applied to this single pin.
        /// </summary>
        public bool CanDisconnect { get { return IsConnected || IsMatched || HasCreatedSignal; } }

        /// <summary>
        /// Removes each deleted signal from every list that holds it. The Count checks skip empty
        /// lists. A removal raises CollectionChanged only when the item is found, which updates the
        /// flags and, on exits, the signal's state.
        /// </summary>
        public void RemoveDeletedSignals(IEnumerable<CApSignalModel> deletedSignals)
        {
            foreach(CApSignalModel signalModel in deletedSignals)
            {
                if (ConnectedObjects.Count > 0)
                    ConnectedObjects.Remove(signalModel);

                if (MatchedObjects.Count > 0)
                    MatchedObjects.Remove(signalModel);

                if (DisconnectedObjects.Count > 0)
                    DisconnectedObjects.Remove(signalModel);

                if (CreatedObjects.Count > 0)
                    CreatedObjects.Remove(signalModel);
            }
        }

        public CApMatchRulesInfo MatchRulesInfo { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Initialize()
        {

        }

        /// <summary>
        /// For exits, undoes the pin's effect on signals: matched signals lose their
        /// matched-to-exit mark, and pending disconnected signals re-read their real connected
        /// exit. Entries need no such step.
        /// </summary>
        public void Uninitialize()
        {
            if (this is CApLBExitModel)
            {
                foreach (IConnectionModel connectionModel in MatchedObjects)
                {
                    if (connectionModel is CApSignalModel signalModel)
                        signalModel.IsMatchedToExit = false;
                }

                foreach (IConnectionModel connectionModel in DisconnectedObjects)
                {
                    if (connectionModel is CApSignalModel signalModel)
                        signalModel.UpdateConnectedExit();
                }
            }
        }

        public virtual void Reset()
        {
            // Uninitialize must run before the lists are cleared. A clear can arrive as a Reset
            // event without OldItems, and the exit handlers then return early, leaving the
            // signals' marks behind.
            Uninitialize();

            if (ConnectedObjects.Count > 0)
                ConnectedObjects.Clear();

            if (MatchedObjects.Count > 0)
                CApRBCUtils.ClearEx(MatchedObjects);

            if (DisconnectedObjects.Count > 0)
                CApRBCUtils.ClearEx(DisconnectedObjects);

            if (CreatedObjects.Count > 0)
                CreatedObjects.Clear();
        }

        /// <summary>
        /// The signal side effects run first, then the flags. This order lets observers of
        /// IsMatched see signals that are already updated.
        /// </summary>
        private void MatchedSignals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MatchedSignals_UpdateOnCollectionChanged(e);

            SetIsMatched();
            SetCanCreateSignal();
        }

        private void SetIsMatched()
        {
            bool newIsMatched = MatchedObjects.Count > 0;
            if(IsMatched != newIsMatched)
            {
                IsMatched = newIsMatched;
                NotifyPropertyChanged("IsMatched");
            }
        }

        /// <summary>
        /// Only exits mark signals. For Replace, Move or Reset the old items are unmarked before
        /// the new ones are marked. Example: a Move lists the same signal as both old and new, so
        /// it ends marked true.
        /// </summary>
        private void MatchedSignals_UpdateOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this is CApLBExitModel exitModel)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        MatchedSignals_AddedToExit(e);
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        MatchedSignals_RemovedFromExit(e);
                        break;

                    default:
                        MatchedSignals_RemovedFromExit(e);
                        MatchedSignals_AddedToExit(e);
                        break;
                }
            }
        }

        /// <summary>
        /// NewItems is null for events such as Reset, which leave the signals untouched.
        /// </summary>
        private void MatchedSignals_AddedToExit(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;

            foreach (IConnectionModel connectionModel in e.NewItems)
            {
                if (connectionModel is CApSignalModel signalModel)
                    signalModel.IsMatchedToExit = true;
            }
        }

        /// <summary>
        /// Items that are not CApSignalModel, such as internal pins, are skipped.
        /// </summary>
        private void MatchedSignals_RemovedFromExit(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems == null)
                return;

            foreach (IConnectionModel connectionModel in e.OldItems)
            {
                if (connectionModel is CApSignalModel signalModel)
                    signalModel.IsMatchedToExit = false;
            }
        }

        private void ConnectedSignals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetIsConnected();
            SetCanCreateSignal();
        }

        private void SetIsConnected()
        {
            bool newIsConnected = ConnectedObjects.Count > 0;
            if (IsConnected != newIsConnected)
            {
                IsConnected = newIsConnected;
                NotifyPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// Disconnections do not change CanCreateSignal, so only IsDisconnected is recomputed here.
        /// </summary>
        private void DisconnectedSignals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DisconnectedSignals_UpdateOnCollectionChanged(e);

            SetIsDisconnected();
        }

        private void SetIsDisconnected()
        {
            bool newIsDisconnected = DisconnectedObjects.Count > 0;
            if (IsDisconnected != newIsDisconnected)
            {
                IsDisconnected = newIsDisconnected;
                NotifyPropertyChanged("IsDisconnected");
            }
        }

        /// <summary>
        /// Same action handling as the matched list. Adding a signal clears its shown exit, and
        /// removing it restores the exit from the live signal.
        /// </summary>
        private void DisconnectedSignals_UpdateOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this is CApLBExitModel exitModel)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        DisconnectedSignals_AddedToExit(e);
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        DisconnectedSignals_RemovedFromExit(e);
                        break;

                    default:
                        DisconnectedSignals_RemovedFromExit(e);
                        DisconnectedSignals_AddedToExit(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Only the model's view is cleared. The underlying signal keeps its connection until
        /// changes are applied.
        /// </summary>
        private void DisconnectedSignals_AddedToExit(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;

            foreach (IConnectionModel connectionModel in e.NewItems)
            {
                if (connectionModel is CApSignalModel signalModel)
                    signalModel.ClearConnectedExit();
            }
        }

        /// <summary>
        /// Re-reads the exit from the signal itself, so cancelling a pending disconnection shows
        /// the real current connection again.
        /// </summary>
        private void DisconnectedSignals_RemovedFromExit(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems == null)
                return;

            foreach (IConnectionModel connectionModel in e.OldItems)
            {
                if (connectionModel is CApSignalModel signalModel)
                    signalModel.UpdateConnectedExit();
            }
        }
    }
}
