/*
 * Holds the editor's copy of a logic behavior entry: the signals and internal exits the user
 * connects to it, a comma-joined display string of them, and the code that writes them back to the
 * model entry. The constructors seed the lists either empty or copied from a model entry, and they
 * set the ConnectedObjectsType flags that decide which kinds of connection are shown and written.
 * NeedUpdateModel compares the editor state with the model, and UpdateModel pushes the name and
 * then the connections, possibly asking the user to open the parent component for modeling. Every
 * assignment to ConnectedSignals moves event subscriptions from the old list to the new one. A
 * signal rename or deletion reassigns the list so bound views refresh, and Uninitialize drops the
 * remaining subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering;
using System.Collections.ObjectModel;
using System.Resources;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Windows.Controls;

namespace SolroTor.LBEditor
{
    public class CApLBEditorEntry : CApLBEditorLBElement
    {
        /// <summary>
        /// Records every signal subscribed to, once per subscription, so a signal listed twice
        /// appears twice here; Uninitialize and signal_Deleted use it to unsubscribe.
        /// </summary>
        List<TxPlcSignalBase> m_registeredSignals = new List<TxPlcSignalBase>(1);

        /// <summary>
        /// Flags choosing which kinds of connection are displayed by ConnectedSignalsString and
        /// written by UpdateConnectedSiganls.
        /// </summary>
        ConnectedObjectsTypes m_connectedObjectsType;

        List<TxPlcSignalBase> m_connectedSiganls;

        // connected signals of the element
        public List<TxPlcSignalBase> ConnectedSignals
        {
            get
            {
                return m_connectedSiganls;
            }
            // Unsubscribing the old list before storing the new one keeps one subscription per
            // list entry; assigning the same list object unsubscribes and resubscribes it. Both
            // notifications are raised because the string is derived from the list.
            set
            {
                // unregister from signal events
                UnregisterFromSignalEvents(m_connectedSiganls);

                m_connectedSiganls = value;

                // register to signal events
                RegisterToSignalEvents(m_connectedSiganls);

                NotifyPropertyChanged("ConnectedSignals");
                NotifyPropertyChanged("ConnectedSignalsString");
            }
        }

        /// <summary>
        /// The constructors create this only when the LB is sub-equipment, so for other LBs it
        /// stays null unless a caller assigns it.
        /// </summary>
        public ObservableCollection<TxPlcLogicBehaviorInternalExitParameter> ConnectedInternals { get; set; }

        public ConnectedObjectsTypes ConnectedObjectsType
        {
            get
            {
                return m_connectedObjectsType;
            }
            // Only the string changes here, since the lists themselves are untouched; the flags
            // decide which of them the string includes.
            set
            {
                m_connectedObjectsType = value;

                NotifyPropertyChanged("ConnectedSignalsString");
            }
        }

        /// <summary>
        /// Joins signal names and then internal exit names with ", ", each group only when its flag
        /// is set; for example, signals A and B plus internal X with both flags give "A, B, X".
        /// Returns null when nothing is included.
        /// </summary>
        public string ConnectedSignalsString
        {
            get
            {
                string value = null;
                // Shared by both loops, so when no signal precedes the first internal exit no
                // leading separator is written.
                bool firstSignal = true;

                if ((ConnectedObjectsType & ConnectedObjectsTypes.Signals) == ConnectedObjectsTypes.Signals)
                {
                    foreach (TxPlcSignalBase signal in ConnectedSignals)
                    {
                        if (firstSignal)
                        {
                            value = signal.Name;
                            firstSignal = false;
                        }
                        else
                        {
                            value = value + ", " + signal.Name;
                        }
                    }
                }

                if ((ConnectedObjectsType & ConnectedObjectsTypes.InternalLBElements) == ConnectedObjectsTypes.InternalLBElements)
                {
                    foreach (TxPlcLogicBehaviorInternalExitParameter internalExit in ConnectedInternals)
                    {
                        if (firstSignal)
                        {
                            value = internalExit.Name;
                            firstSignal = false;
                        }
                        else
                        {
                            value = value + ", " + internalExit.Name;
                        }
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// A new entry starts with no signals and the Signals flag. A sub-equipment LB also gets an
        /// observed internals collection, and software entries may hold both kinds of connection.
        /// </summary>
        public CApLBEditorEntry(CApLBEditorLB lb, string name, TxPlcHardwareType hwType) : base(lb, name, hwType)
        {
            // Assigning through the property subscribes to the (empty) list and raises change
            // notifications.
            ConnectedSignals = new List<TxPlcSignalBase>();
            ConnectedObjectsType = ConnectedObjectsTypes.Signals;
            if (lb.IsSubEquipment)
            {
                ConnectedInternals = new ObservableCollection<TxPlcLogicBehaviorInternalExitParameter>();
                ConnectedInternals.CollectionChanged += new NotifyCollectionChangedEventHandler(ConnectedInternal_OnCollectionChanged);
                if (this.HWType == TxPlcHardwareType.Software)
                {
                    ConnectedObjectsType |= ConnectedObjectsTypes.InternalLBElements;
                }
            }
        }

        /// <summary>
        /// A loaded entry copies the model's lists, so edits stay in the editor until UpdateModel.
        /// A non-software sub-equipment entry that already has internal exits shows only those,
        /// matching the rule in ConnectedInternal_OnCollectionChanged.
        /// </summary>
        public CApLBEditorEntry(CApLBEditorLB lb, ITxPlcLogicBehaviorEntry entry) : base(lb, entry)
        {
            ConnectedSignals = new List<TxPlcSignalBase>(entry.ConnectedSignals);
            ConnectedObjectsType = ConnectedObjectsTypes.Signals;
            if (lb.IsSubEquipment)
            {
                ConnectedInternals = new ObservableCollection<TxPlcLogicBehaviorInternalExitParameter>(entry.ConnectedInternalExits);
                ConnectedInternals.CollectionChanged += new NotifyCollectionChangedEventHandler(ConnectedInternal_OnCollectionChanged);
                if (this.HWType == TxPlcHardwareType.Software)
                {
                    ConnectedObjectsType |= ConnectedObjectsTypes.InternalLBElements;
                }
                else
                {
                    if (ConnectedInternals.Count > 0)
                    {
                        ConnectedObjectsType = ConnectedObjectsTypes.InternalLBElements;
                    }
                }
            }
        }

        /// <summary>
        /// The base writes description and highlight, the name is written only when it differs, and
        /// the connections are written last.
        /// </summary>
        public override void UpdateModel()
        {
            ITxPlcLogicBehaviorEntry modelEntry = ModelElement as ITxPlcLogicBehaviorEntry;

            base.UpdateModel();

            if (modelEntry.Name != Name)
            {
                modelEntry.Name = Name;
            }

            UpdateConnectedSiganls();
        }

        /// <summary>
        /// Description and highlight are checked by the base and the name only while the LB is in
        /// modeling, but the connection check runs in any mode once those find nothing.
        /// </summary>
        public override bool NeedUpdateModel
        {
            get
            {
                bool needUpdate = base.NeedUpdateModel;
                if (!needUpdate && LB.IsInModeling)
                {
                    ITxPlcLogicBehaviorEntry modelEntry = ModelElement as ITxPlcLogicBehaviorEntry;
                    if (modelEntry != null && modelEntry.Name != Name)
                    {
                        needUpdate = true;
                    }
                }

                if (!needUpdate)
                {
                    if (NeedUpdateConnectedSignals)
                    {
                        needUpdate = true;
                    }
                }

                return needUpdate;
            }
        }

        public override void Uninitialize()
        {
            UnregisterAllFromSignalEvents();
            base.Uninitialize();
        }

        public override ElementTypes Type
        {
            get
            {
                return ElementTypes.Entry;
            }
        }

        /// <summary>
        /// Builds the desired lists, leaving a kind empty when its flag is off, which clears that
        /// kind in the model. Internal exits are rewritten only for sub-equipment when they differ,
        /// and only if the parent component is open for modeling or gets opened. The order is:
        /// disconnect internals, disconnect signals, connect internals, connect signals, so the
        /// signal step sees the model's new internal exits.
        /// </summary>
        void UpdateConnectedSiganls()
        {
            ITxPlcLogicBehaviorEntry modelEntry = ModelElement as ITxPlcLogicBehaviorEntry;

            List<TxPlcSignalBase> newSignals = new List<TxPlcSignalBase>();
            if (ConnectedSignals != null && (ConnectedObjectsType & ConnectedObjectsTypes.Signals) == ConnectedObjectsTypes.Signals)
            {
                newSignals.AddRange(ConnectedSignals);
            }

            List<TxPlcLogicBehaviorInternalExitParameter> newInternals = new List<TxPlcLogicBehaviorInternalExitParameter>();
            if (ConnectedInternals != null && (ConnectedObjectsType & ConnectedObjectsTypes.InternalLBElements) == ConnectedObjectsTypes.InternalLBElements)
            {
                newInternals.AddRange(ConnectedInternals);
            }

            bool allowInternalChanges = false;
            if (LB.IsSubEquipment)
            {
                // Ensure the LB is located under the modeling scope
                if (!newInternals.SequenceEqual(modelEntry.ConnectedInternalExits))
                {
                    allowInternalChanges = true;

                    // The parent is the collection owning the LB's resource. If it is not a
                    // component, or is already open for modeling, the change goes ahead without a
                    // prompt.
                    ITxComponent component = LB.ModelElement.Resource.Collection as ITxComponent;
                    if (component != null && !component.IsOpenForModeling)
                    {
                        ResourceManager resourceManager = CApLBEditorServices.GetResourceManager();
                        string messageFormat = resourceManager.GetString("OPEN_PARENT_FOR_MODELING");
                        string message = string.Format(messageFormat, component.Name);

                        // Yes makes the change depend on whether the modeling scope could be set;
                        // No leaves the model's internal exits as they are.
                        if (System.Windows.MessageBox.Show(message, resourceManager.GetString("WARNING"), System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        {
                            allowInternalChanges = CApLBEditorServices.TrySetModelingScope(component);
                        }
                        else
                        {
                            allowInternalChanges = false;
                        }
                    }
                }
            }

            if (allowInternalChanges)
            {
                // Every existing internal exit is disconnected so that the reconnection below
                // reproduces the editor's list in its order.
                foreach (TxPlcLogicBehaviorInternalExitParameter existingInternal in modelEntry.ConnectedInternalExits)
                {
                    modelEntry.DisconnectInternalExit(existingInternal);
                }
            }

            // SequenceEqual is order-sensitive, so the same signals in a different order also
            // cause a full disconnect.
            if (!newSignals.SequenceEqual(modelEntry.ConnectedSignals))
            {
                foreach (TxPlcSignalBase existingSignal in modelEntry.ConnectedSignals)
                {
                    modelEntry.DisconnectSignal(existingSignal);
                }
            }

            if (allowInternalChanges)
            {
                foreach (TxPlcLogicBehaviorInternalExitParameter newInternal in newInternals)
                {
                    modelEntry.ConnectInternalExit(newInternal);
                }
            }

            // Compared again because the steps above can change the model's lists.
            if (!newSignals.SequenceEqual(modelEntry.ConnectedSignals))
            {
                // Signals are connected only outside sub-equipment, for software entries, or when
                // the model holds no internal exits, so a non-software sub-equipment entry ends up
                // with one kind of connection.
                if (!LB.IsSubEquipment || modelEntry.HardwareType == TxPlcHardwareType.Software || modelEntry.ConnectedInternalExits.Count() <= 0)
                {
                    // Each signal is checked by the validator, and one that fails is skipped
                    // without showing its message.
                    CApConnectedSignalsValidator signalsValidator = new CApConnectedSignalsValidator(this);
                    foreach (TxPlcSignalBase newSignal in newSignals)
                    {
                        string message;
                        if (signalsValidator.IsValidObject(newSignal, out message))
                        {
                            modelEntry.ConnectSignal(newSignal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same flag-filtered lists as UpdateConnectedSiganls. For sub-equipment an
        /// internal exit difference decides first, otherwise the signal lists are compared. Returns
        /// false when there is no model entry.
        /// </summary>
        bool NeedUpdateConnectedSignals
        {
            get
            {
                bool needUpdate = false;
                ITxPlcLogicBehaviorEntry modelEntry = ModelElement as ITxPlcLogicBehaviorEntry;
                if (modelEntry != null)
                {
                    List<TxPlcSignalBase> newSignals = new List<TxPlcSignalBase>();
                    if (ConnectedSignals != null && (ConnectedObjectsType & ConnectedObjectsTypes.Signals) == ConnectedObjectsTypes.Signals)
                    {
                        newSignals.AddRange(ConnectedSignals);
                    }

                    List<TxPlcLogicBehaviorInternalExitParameter> newInternals = new List<TxPlcLogicBehaviorInternalExitParameter>();
                    if (ConnectedInternals != null && (ConnectedObjectsType & ConnectedObjectsTypes.InternalLBElements) == ConnectedObjectsTypes.InternalLBElements)
                    {
                        newInternals.AddRange(ConnectedInternals);
                    }

                    if (LB.IsSubEquipment && !newInternals.SequenceEqual(modelEntry.ConnectedInternalExits))
                    {
                            needUpdate = true;
                    }
                    else if (!newSignals.SequenceEqual(modelEntry.ConnectedSignals))
                    {
                            needUpdate = true;
                    }
                }

                return needUpdate;
            }
        }

        #region TxPlcSignalBase events
        /// <summary>
        /// Removes one registry entry per list item, which mirrors the one added per item in
        /// RegisterToSignalEvents.
        /// </summary>
        void UnregisterFromSignalEvents(List<TxPlcSignalBase> signals)
        {
            if (signals != null)
            {
                foreach (TxPlcSignalBase signal in signals)
                {
                    UnregisterFromSignalEvents(signal);
                    m_registeredSignals.Remove(signal);
                }
            }
        }

        void RegisterToSignalEvents(List<TxPlcSignalBase> signals)
        {
            if (signals != null)
            {
                foreach(TxPlcSignalBase signal in signals)
                {
                    RegisterToSignalEvents(signal);
                    m_registeredSignals.Add(signal);
                }
            }
        }

        /// <summary>
        /// Each call adds another handler, so a signal subscribed twice fires the handlers twice.
        /// </summary>
        void RegisterToSignalEvents(TxPlcSignalBase signal)
        {
            signal.Deleted += signal_Deleted;
            signal.NameChanged += signal_NameChanged;
        }

        void UnregisterFromSignalEvents(TxPlcSignalBase signal)
        {
            signal.Deleted -= signal_Deleted;
            signal.NameChanged -= signal_NameChanged;
        }

        /// <summary>
        /// Called by Uninitialize so that deleted or renamed signals no longer call back into a
        /// discarded element.
        /// </summary>
        void UnregisterAllFromSignalEvents()
        {
            foreach (TxPlcSignalBase signal in m_registeredSignals)
            {
                UnregisterFromSignalEvents(signal);
            }
            m_registeredSignals.Clear();
        }

        /// <summary>
        /// Reassigns a copy of the list, so the setter resubscribes and raises notifications and
        /// the display string shows the new name.
        /// </summary>
        void signal_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            if (ConnectedSignals != null)
            {
                List<TxPlcSignalBase> newSignals = new List<TxPlcSignalBase>(ConnectedSignals);
                ConnectedSignals = newSignals;
            }
        }

        void signal_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            TxPlcSignalBase signal = sender as TxPlcSignalBase;

            // A signal listed several times is registered once per occurrence, so the loop runs
            // until every registry entry for it is gone.
            while (m_registeredSignals.Contains(signal))
            {
                UnregisterFromSignalEvents(signal);
                m_registeredSignals.Remove(signal);
            }
            
            if (ConnectedSignals != null)
            {
                // The signal is removed and then a copy is assigned, so the setter moves
                // subscriptions and notifies bindings of the change.
                ConnectedSignals.Remove(signal);
                List<TxPlcSignalBase> newSignals = new List<TxPlcSignalBase>(ConnectedSignals);
                ConnectedSignals = newSignals;
            }
        }

        void ConnectedInternal_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // as for an entry loaded with internal exits: a non software entry reads them while any is connected
            if (this.HWType != TxPlcHardwareType.Software)
            {
                // For example, adding the first internal exit to a hardware entry switches it to
                // InternalLBElements only, and removing the last one switches it back to Signals;
                // software entries keep their flags.
                ConnectedObjectsType = ConnectedInternals.Count > 0 ? ConnectedObjectsTypes.InternalLBElements : ConnectedObjectsTypes.Signals;
            }

            NotifyPropertyChanged("ConnectedSignalsString");
        }
        #endregion
    }
}
