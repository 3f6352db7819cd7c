/*
 * Wraps one logic block as a bindable view model and keeps block-level flags in step with its
 * pins. The constructor builds one entry or exit pin model per pin of the block and hooks their
 * property changes. PinPropertyChanged then recomputes the matching block flag, which is true when
 * at least one pin has that flag. Only a real change raises PropertyChanged, so the block model
 * reports a state change once, not once per pin. Initialize, Uninitialize, Reset and
 * RemoveDeletedSignals pass straight through to every entry and then every exit.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApLBModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Construction order matters: the pin collections must exist before the flags are
        /// aggregated, and ParentNames must be filled before FullPath joins it.
        /// </summary>
        public CApLBModel(CApRBCMainViewModel vm, TxPlcLogicBehavior lb)
        {
            ViewModel = vm;
            LB = lb;

            UpdateLBName();

            IsConnected = false;
            IsDisconnected = false;

            Entries = new ExtendedObservableCollection<CApLBEntryModel>();
            Entries.ItemPropertyChanged += PinPropertyChanged;
            CApRBCUtils.AddRange(Entries, LB.Entries.Select(x => new CApLBEntryModel(this, x)));

            Exits = new ExtendedObservableCollection<CApLBExitModel>();
            Exits.ItemPropertyChanged += PinPropertyChanged;
            CApRBCUtils.AddRange(Exits, LB.Exits.Select(x => new CApLBExitModel(this, x)));

            UpdateParentNames();
            // ParentNames has to be set first, because joining a null list would throw. FullPath
            // is only derived here, so a later UpdateParentNames call leaves it unchanged.
            UpdateFullPath();

            MatchRulesInfo = null;

            // Only the connected and can-create flags are computed from the pins' starting state.
            // IsMatched, IsDisconnected and HasCreatedSignal stay false until a pin reports a
            // change of that property.
            SetIsConnected();
            SetCanCreateSignal();
        }

        /// <summary>
        /// Routes each pin property change by name to the one block flag it affects. Other property
        /// names are ignored.
        /// </summary>
        private void PinPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMatched")
                SetIsMatched();
            else if (e.PropertyName == "IsConnected")
                SetIsConnected();
            else if (e.PropertyName == "IsDisconnected")
                SetIsDisconnected();
            else if (e.PropertyName == "CanCreateSignal")
                SetCanCreateSignal();
            else if (e.PropertyName == "HasCreatedSignal")
                SetHasCreatedSignal();
        }

        public CApRBCMainViewModel ViewModel { get; private set; }
        public TxPlcLogicBehavior LB { get; private set; }
        public string Name { get; private set; }
        public List<string> ParentNames { get; private set; }
        public string FullPath { get; private set; }
        public CApLBMatchRulesInfo MatchRulesInfo { get; set; }
        public ExtendedObservableCollection<CApLBEntryModel> Entries { get; private set; }
        public ExtendedObservableCollection<CApLBExitModel> Exits { get; private set; }

        public bool IsMatched { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsDisconnected { get; private set; }
        public bool CanCreateSignal { get; private set; }
        public bool HasCreatedSignal { get; private set; }

        /// <summary>
        /// True when the block has something to commit: a rule match, a pending disconnection or a
        /// newly created signal. A block that is only already connected cannot be applied.
        /// </summary>
        public bool CanApply
        {
            get
            {
                bool result = IsMatched || IsDisconnected || HasCreatedSignal;
                return result;
            }
        }

        /// <summary>
        /// Unlike CanApply, this counts existing connections but not pending disconnections.
        /// </summary>
        public bool CanDisconnect
        {
            get
            {
                bool result = IsConnected || IsMatched || HasCreatedSignal;
                return result;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UpdateLBName()
        {
            Name = LB.Resource.Name;
        }

        public void UpdateParentNames()
        {
            ParentNames = GetParentNames();
        }

        private void UpdateFullPath()
        {
            // Example: if the walk up from the resource yields "Line1" and then "Station",
            // FullPath is "Line1\Station". A resource directly under the root gets an empty
            // string.
            FullPath = string.Join("\\", ParentNames);
        }

        public void Initialize()
        {
            foreach (CApLBEntryModel entryModel in Entries)
                entryModel.Initialize();

            foreach (CApLBExitModel exitModel in Exits)
                exitModel.Initialize();
        }

        public void Uninitialize()
        {
            foreach (CApLBEntryModel entryModel in Entries)
                entryModel.Uninitialize();

            foreach (CApLBExitModel exitModel in Exits)
                exitModel.Uninitialize();
        }

        public void Reset()
        {
            foreach (CApLBEntryModel entryModel in Entries)
                entryModel.Reset();

            foreach (CApLBExitModel exitModel in Exits)
                exitModel.Reset();
        }

        public void RemoveDeletedSignals(IEnumerable<CApSignalModel> deletedSignals)
        {
            foreach (CApLBEntryModel entryModel in Entries)
                entryModel.RemoveDeletedSignals(deletedSignals);

            foreach (CApLBExitModel exitModel in Exits)
                exitModel.RemoveDeletedSignals(deletedSignals);
        }

        /// <summary>
        /// Walks up the Collection chain from the block's resource and stops at the first null
        /// parent or at the root. The root is never included. Each name is inserted at the front,
        /// so the list runs from the outermost ancestor to the direct parent.
        /// </summary>
        private List<string> GetParentNames()
        {
            List<string> parentNames = new List<string>();

            ITxObjectCollection parent = GetParent(LB.Resource);
            while (parent != null && !(parent is ITxObjectRoot))
            {
                parentNames.Insert(0, parent.Name);
                parent = GetParent(parent);
            }

            return parentNames;
        }

        /// <summary>
        /// Any exception from reading Collection is swallowed and treated as having no parent,
        /// which ends the walk in GetParentNames.
        /// </summary>
        private ITxObjectCollection GetParent(ITxObject obj)
        {
            try
            {
                return obj.Collection;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// In effect an "any pin" test over entries and then exits. Example: with no matched
        /// entries and one matched exit, firstMatched is that exit and the result is true. With no
        /// pins at all, the result is false.
        /// </summary>
        private void SetIsMatched()
        {
            CApLBPinModel firstMatched =
                Enumerable.Empty<CApLBPinModel>()
                .Concat(Entries)
                .Concat(Exits)
                .FirstOrDefault(x => x.IsMatched);

            bool newIsMatched = firstMatched?.IsMatched ?? false;
            if (IsMatched != newIsMatched)
            {
                IsMatched = newIsMatched;
                NotifyPropertyChanged("IsMatched");
            }
        }

        private void SetIsConnected()
        {
            CApLBPinModel firstConnected =
                Enumerable.Empty<CApLBPinModel>()
                .Concat(Entries)
                .Concat(Exits)
                .FirstOrDefault(x => x.IsConnected);

            bool newIsConnected = firstConnected?.IsConnected ?? false;
            if (IsConnected != newIsConnected)
            {
                IsConnected = newIsConnected;
                NotifyPropertyChanged("IsConnected");
            }
        }

        private void SetIsDisconnected()
        {
            CApLBPinModel firstDisconnected =
                Enumerable.Empty<CApLBPinModel>()
                .Concat(Entries)
                .Concat(Exits)
                .FirstOrDefault(x => x.IsDisconnected);

            bool newIsDisconnected = firstDisconnected?.IsDisconnected ?? false;
            if (IsDisconnected != newIsDisconnected)
            {
                IsDisconnected = newIsDisconnected;
                NotifyPropertyChanged("IsDisconnected");
            }
        }

        private void SetCanCreateSignal()
        {
            CApLBPinModel first =
                Enumerable.Empty<CApLBPinModel>()
                .Concat(Entries)
                .Concat(Exits)
                .FirstOrDefault(x => x.CanCreateSignal);

            bool newValue = first?.CanCreateSignal ?? false;
            if (CanCreateSignal != newValue)
            {
                CanCreateSignal = newValue;
                NotifyPropertyChanged("CanCreateSignal");
            }
        }

        private void SetHasCreatedSignal()
        {
            CApLBPinModel first =
                Enumerable.Empty<CApLBPinModel>()
                .Concat(Entries)
                .Concat(Exits)
                .FirstOrDefault(x => x.HasCreatedSignal);

            bool newValue = first?.HasCreatedSignal ?? false;
            if (HasCreatedSignal != newValue)
            {
                HasCreatedSignal = newValue;
                NotifyPropertyChanged("HasCreatedSignal");
            }
        }
    }
}
