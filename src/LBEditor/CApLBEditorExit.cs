/*
 * Holds the editor-side copy of a logic behavior exit. It has three expressions (if, value, stop),
 * an optional time delay, and the signals it connects to, plus internal entries for sub-equipment.
 * It is built either blank or from a model exit and edited in the editor; NeedUpdateModel then
 * compares it with the model exit so that UpdateModel writes back only what differs. Connected
 * signals are watched through their Deleted and NameChanged events, and each list registration is
 * recorded in m_registeredSignals so Uninitialize can detach every handler. A
 * TxLogicBehaviorLockedWithPasswordException raised while reading or writing the expressions and
 * delay is swallowed, leaving those parts as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows;

namespace SolroTor.LBEditor
{
    class CApLBEditorExit : CApLBEditorLBElement
    {
        /// <summary>
        /// Creates a blank exit with empty expressions and no connected signals. The internal-entry
        /// collection exists only when the owning logic behavior is sub-equipment, so
        /// ConnectedInternals stays null otherwise and code that reads it checks for null first.
        /// </summary>
        public CApLBEditorExit(CApLBEditorLB lb, string name, TxPlcHardwareType hwType)
            : base(lb, name, hwType)
        {
            IfCondition = new CApLBEditorExpression();
            ValueExpression = new CApLBEditorExpression();
            StopCondition = new CApLBEditorExpression();
            ConnectedSignals = new List<TxPlcSignalBase>();

            if (lb.IsSubEquipment)
            {
                ConnectedInternals = new ObservableCollection<TxPlcLogicBehaviorInternalEntryParameter>();
                ConnectedInternals.CollectionChanged += ConnectedInternal_OnCollectionChanged;
            }
        }

        /// <summary>
        /// Copies the model exit's expressions and delay. DelayedTriggering is true only for a
        /// positive delay: 0.5 gives true, 0 gives false.
        /// </summary>
        public CApLBEditorExit(CApLBEditorLB lb, ITxPlcLogicBehaviorExit exit)
            : base(lb, exit)
        {
            try
            {
                IfCondition = new CApLBEditorExpression(exit.IfCondition);
                ValueExpression = new CApLBEditorExpression(exit.Expression);
                StopCondition = new CApLBEditorExpression(exit.StopCondition);
                TimeDelay = exit.TimeDelay;
                DelayedTriggering = TimeDelay > 0 ? true : false;
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
                // A locked behavior can throw partway through, so any expression not yet assigned
                // is replaced by an empty one. This keeps all three non-null for UpdateModel and
                // NeedUpdateModel, which dereference them; TimeDelay stays 0 and DelayedTriggering
                // false.
                IfCondition = IfCondition ?? new CApLBEditorExpression();
                ValueExpression = ValueExpression ?? new CApLBEditorExpression();
                StopCondition = StopCondition ?? new CApLBEditorExpression();
            }
            // Assigning through the ConnectedSignals setter attaches the Deleted and NameChanged
            // handlers to each copied signal.
            ConnectedSignals = new List<TxPlcSignalBase>(exit.ConnectedSignals);            

            if (lb.IsSubEquipment)
            {
                ConnectedInternals = new ObservableCollection<TxPlcLogicBehaviorInternalEntryParameter>(exit.ConnectedInternalEntries);
                ConnectedInternals.CollectionChanged += ConnectedInternal_OnCollectionChanged;
            }
        }

        #region Properties

        public override ElementTypes Type
        {
            get { return ElementTypes.Exit; }
        }

        /// <summary>
        /// Only assigning a list moves handlers from the old list's signals to the new one's and
        /// raises notifications. Adding to the returned list in place registers nothing and updates
        /// no column, which is why the handlers below assign a fresh copy.
        /// </summary>
        public List<TxPlcSignalBase> ConnectedSignals
        {
            get
            {
                return m_connectedSiganls;
            }
            set
            {
                UnregisterFromSignalEvents(m_connectedSiganls);
                m_connectedSiganls = value;
                RegisterToSignalEvents(m_connectedSiganls);
                NotifyPropertyChanged("ConnectedSignals");
                NotifyPropertyChanged("ConnectedSignalsString");    //update the different columns
            }
        }
        public ObservableCollection<TxPlcLogicBehaviorInternalEntryParameter> ConnectedInternals { get; set; }

        /// <summary>
        /// Joins signal names, then internal entry names, with ", ". For example, signals A and B
        /// plus internal entry C give "A, B, C". The result is null, not an empty string, when both
        /// lists are empty.
        /// </summary>
        public string ConnectedSignalsString
        {
            get
            {
                string result = null;
                // The first flag is shared by both loops, so internal entries continue the same
                // separator sequence after the signals.
                bool first = true;
                foreach (TxPlcSignalBase signal in ConnectedSignals)
                {
                    if (first)
                    {
                        result = signal.Name;
                        first = false;
                    }
                    else
                    {
                        result = result + ", " + signal.Name;
                    }
                }
                if (ConnectedInternals != null)
                {
                    foreach (TxPlcLogicBehaviorInternalEntryParameter internalEntry in ConnectedInternals)
                    {
                        if (first)
                        {
                            result = internalEntry.Name;
                            first = false;
                        }
                        else
                        {
                            result = result + ", " + internalEntry.Name;
                        }
                    }
                }

                return result;
            }
        }

        public CApLBEditorExpression IfCondition { get; set; }

        public CApLBEditorExpression ValueExpression { get; set; }

        public CApLBEditorExpression StopCondition { get; set; }

        public double TimeDelay { get; set; }
        /// <summary>
        /// When false, UpdateModel writes a zero delay whatever TimeDelay holds.
        /// </summary>
        public bool DelayedTriggering { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// A null expression counts as valid; the element is valid only if every non-null
        /// expression is.
        /// </summary>
        public override void UpdateValidity()
        {
            IsValid = (IfCondition == null || IfCondition.IsValid) &&
                      (ValueExpression == null || ValueExpression.IsValid) &&
                      (StopCondition == null || StopCondition.IsValid);
        }

        /// <summary>
        /// Writes editor state to the model exit in this order: name, each differing expression,
        /// the delay, then connected signals and internal entries. The cast result is used without
        /// a null check, so ModelElement must be an exit here.
        /// </summary>
        public override void UpdateModel()
        {
            ITxPlcLogicBehaviorExit modelExit = ModelElement as ITxPlcLogicBehaviorExit;

            base.UpdateModel();
            if (modelExit.Name != this.Name)
            {
                modelExit.Name = this.Name;
            }
            // A locked behavior skips the remaining expression and delay writes, but the signal
            // update after the try still runs.
            try
            {
                // An expression is rebuilt and written only when it differs from the model's. If
                // rebuilding leaves it null, the model keeps its old expression.
                if (!CApLBEditorServices.AreExpressionsIdentical(modelExit.IfCondition, IfCondition.Expression))
                {
                    RebuildExpression(IfCondition);
                    if (IfCondition.Expression != null)
                    {
                        modelExit.IfCondition = IfCondition.Expression;
                    }
                }
                if (!CApLBEditorServices.AreExpressionsIdentical(modelExit.Expression, ValueExpression.Expression))
                {
                    RebuildExpression(ValueExpression);
                    if (ValueExpression.Expression != null)
                    {
                        modelExit.Expression = ValueExpression.Expression;
                    }
                }
                if (!CApLBEditorServices.AreExpressionsIdentical(modelExit.StopCondition, StopCondition.Expression))
                {
                    RebuildExpression(StopCondition);
                    if (StopCondition.Expression != null)
                    {
                        modelExit.StopCondition = StopCondition.Expression;
                    }
                }
                // With delayed triggering off the model delay is forced to 0; a TimeDelay of 2
                // left in the editor is then not written.
                if (DelayedTriggering)
                {
                    if (modelExit.TimeDelay != TimeDelay)
                    {
                        modelExit.TimeDelay = TimeDelay;
                    }
                }
                else
                {
                    modelExit.TimeDelay = 0;
                }
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }

            //Update connected signals
            UpdateConnectedSiganls();
        }

        /// <summary>
        /// True if the base reports changes. While the logic behavior is in modeling, it is also
        /// true if the name, any expression or the effective delay differs from the model exit.
        /// Connected signals and internals are compared even outside modeling.
        /// </summary>
        public override bool NeedUpdateModel
        {
            get
            {
                bool result = base.NeedUpdateModel;
                if (result == false && LB.IsInModeling)
                {
                    ITxPlcLogicBehaviorExit exit = ModelElement as ITxPlcLogicBehaviorExit;
                    if (exit != null)
                    {
                        if (exit.Name != this.Name)
                        {
                            result = true;
                        }
                        else
                        {
                            try
                            {
                                // The delay test mirrors UpdateModel: with DelayedTriggering the
                                // model must hold TimeDelay, without it the model must hold 0. If
                                // the behavior is locked, the exception leaves result unchanged.
                                if (!CApLBEditorServices.AreTextOrExpressionsIdentical(exit.IfCondition, IfCondition.Expression) ||
                                    !CApLBEditorServices.AreTextOrExpressionsIdentical(exit.Expression, ValueExpression.Expression) ||
                                    !CApLBEditorServices.AreTextOrExpressionsIdentical(exit.StopCondition, StopCondition.Expression) ||
                                    (DelayedTriggering && exit.TimeDelay != TimeDelay) ||
                                    (!DelayedTriggering && exit.TimeDelay != 0))
                                {
                                    result = true;
                                }
                            }
                            catch (TxLogicBehaviorLockedWithPasswordException)
                            {

                            }
                        }
                    }
                }
                if (result == false && NeedUpdateConnectedSignals)
                {
                    result = true;
                }
                return result;
            }
        }
        /// <summary>
        /// Only the Text of each expression changes here; nothing is written to the model by this
        /// method.
        /// </summary>
        public override void UpdateAllExpressions(string oldText, string newText)
        {
            IfCondition.Text = CApLBEditorServices.Replace(IfCondition.Text, oldText, newText);
            ValueExpression.Text = CApLBEditorServices.Replace(ValueExpression.Text, oldText, newText);
            StopCondition.Text = CApLBEditorServices.Replace(StopCondition.Text, oldText, newText);
        }

        /// <summary>
        /// Detaches every recorded signal handler before the base teardown runs.
        /// </summary>
        public override void Uninitialize()
        {
            UnregisterAllFromSignalEvents();

            base.Uninitialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the model exit's connections from the editor lists. Every editor signal that
        /// CApConnectedSignalsValidator accepts is connected after the model's signals are
        /// disconnected, so rejected signals end up disconnected from the model.
        /// </summary>
        private void UpdateConnectedSiganls()
        {
            ITxPlcLogicBehaviorExit modelExit = ModelElement as ITxPlcLogicBehaviorExit;

            //first delete all existing signals - must be the first command since otherwise a open for modeling messages are executed in the middle of other commands
            foreach (TxPlcSignalBase signal in modelExit.ConnectedSignals)
            {
                modelExit.DisconnectSignal(signal);
            }
            CApConnectedSignalsValidator signalsValidator = new CApConnectedSignalsValidator(this);
            foreach (TxPlcSignalBase signal in ConnectedSignals)
            {
                string message;
                if (signalsValidator.IsValidObject(signal, out message))
                {
                    modelExit.ConnectSignal(signal);
                }
            }

            // Internal entries are rewritten only for sub-equipment and only when the lists
            // differ. SequenceEqual compares order as well as content, so a mere reordering also
            // triggers the rewrite.
            if (ConnectedInternals != null && !ConnectedInternals.SequenceEqual(modelExit.ConnectedInternalEntries))
            {
                bool cancel = false;
                // The parent component is the collection of the logic behavior's resource. If it
                // is not open for modeling the user is asked; declining, or a failed
                // TrySetModelingScope, leaves the model entries untouched.
                ITxComponent parent = (LB.ModelElement.Resource as ITxObject).Collection as ITxComponent;
                if (parent != null && !parent.IsOpenForModeling)
                {
                    ResourceManager res = CApLBEditorServices.GetResourceManager();
                    string str = res.GetString("OPEN_PARENT_FOR_MODELING");
                    str = string.Format(str, parent.Name);
                    if (MessageBox.Show(str,
                                res.GetString("WARNING"),
                                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        cancel = !CApLBEditorServices.TrySetModelingScope(parent);
                    }
                    else
                    {
                        cancel = true;
                    }
                }
                // Entries are replaced wholesale: all model entries are disconnected, then the
                // editor's are connected in their order.
                if (!cancel)
                {
                    foreach (TxPlcLogicBehaviorInternalEntryParameter connectedInternalEntry in modelExit.ConnectedInternalEntries)
                    {
                        modelExit.DisconnectInternalEntry(connectedInternalEntry);
                    }
                    foreach (TxPlcLogicBehaviorInternalEntryParameter internalEntry in ConnectedInternals)
                    {
                        modelExit.ConnectInternalEntry(internalEntry);
                    }
                }
            }
        }

        /// <summary>
        /// True when the model exit's connected internals (checked only for sub-equipment) or
        /// connected signals differ from the editor lists in content or order. A null editor list
        /// compares as empty, and the result is false when ModelElement is not an exit.
        /// </summary>
        private bool NeedUpdateConnectedSignals
        {
            get
            {
                bool result = false;
                ITxPlcLogicBehaviorExit modelExit = ModelElement as ITxPlcLogicBehaviorExit;
                if (modelExit != null)
                {
                    List<TxPlcSignalBase> connectedSignalsWithoutNulls = new List<TxPlcSignalBase>();
                    if (ConnectedSignals != null)
                    {
                        connectedSignalsWithoutNulls.AddRange(ConnectedSignals);
                    }
                    List<TxPlcLogicBehaviorInternalEntryParameter> connectedInternalsWithoutNulls = new List<TxPlcLogicBehaviorInternalEntryParameter>();
                    if (ConnectedInternals != null)
                    {
                        connectedInternalsWithoutNulls.AddRange(ConnectedInternals);
                    }

                    if (LB.IsSubEquipment && !connectedInternalsWithoutNulls.SequenceEqual(modelExit.ConnectedInternalEntries))
                    {
                        result = true;
                    }
                    else if (!connectedSignalsWithoutNulls.SequenceEqual(modelExit.ConnectedSignals))
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// List.Remove drops one occurrence per call, matching the one Add made for each
        /// registration.
        /// </summary>
        private void UnregisterFromSignalEvents(List<TxPlcSignalBase> signals)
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

        private void RegisterToSignalEvents(List<TxPlcSignalBase> signals)
        {
            if (signals != null)
            {
                foreach (TxPlcSignalBase signal in signals)
                {
                    RegisterToSignalEvents(signal);
                    m_registeredSignals.Add(signal);
                }
            }
        }

        private void RegisterToSignalEvents(TxPlcSignalBase signal)
        {
            signal.Deleted += signal_Deleted;
            signal.NameChanged += signal_NameChanged;
        }

        private void UnregisterFromSignalEvents(TxPlcSignalBase signal)
        {
            signal.Deleted -= signal_Deleted;
            signal.NameChanged -= signal_NameChanged;
        }

        /// <summary>
        /// Clears the registry afterwards, so a second call does nothing.
        /// </summary>
        private void UnregisterAllFromSignalEvents()
        {
            foreach (TxPlcSignalBase signal in m_registeredSignals)
            {
                UnregisterFromSignalEvents(signal);
            }
            m_registeredSignals.Clear();
        }

        #endregion

        #region Event Handlers

        void signal_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            //NOTE: this is done in order to force the UI of ConnectedSignals to update the changes of signals names.
            //The UI should be not editable (can see but not change), so the loss of focus caused by recreating ConnectedSignals
            //from the editor is not important.
            if (ConnectedSignals != null)
            {
                // The copy goes through the setter, which re-registers the handlers and raises
                // notifications for both ConnectedSignals and ConnectedSignalsString.
                ConnectedSignals = new List<TxPlcSignalBase>(ConnectedSignals);
            }
        }

        /// <summary>
        /// The while loop removes every registration of the signal, since a signal listed twice is
        /// registered twice.
        /// </summary>
        void signal_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            TxPlcSignalBase signal = sender as TxPlcSignalBase;
            while (m_registeredSignals.Contains(signal))
            {
                UnregisterFromSignalEvents(signal);
                m_registeredSignals.Remove(signal);
            }

            if (ConnectedSignals != null)
            {
                // The deleted signal is removed first, so when the copy is assigned, the setter
                // does not re-register handlers on that signal.
                ConnectedSignals.Remove(signal);
                ConnectedSignals = new List<TxPlcSignalBase>(ConnectedSignals);
            }
        }

        /// <summary>
        /// Keeps the joined names column current when internal entries are added or removed.
        /// </summary>
        void ConnectedInternal_OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ConnectedSignalsString");
        }

        #endregion

        #region Members

        /// <summary>
        /// Backing list for ConnectedSignals; it is null until a constructor assigns it through the
        /// setter.
        /// </summary>
        List<TxPlcSignalBase> m_connectedSiganls;
        /// <summary>
        /// Every signal with attached handlers, one entry per registration, so duplicates are
        /// possible. Uninitialize and signal_Deleted use it to detach handlers.
        /// </summary>
        List<TxPlcSignalBase> m_registeredSignals = new List<TxPlcSignalBase>(1);
        #endregion
    }
}
