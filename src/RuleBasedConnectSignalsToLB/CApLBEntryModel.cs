/*
 * Represents one entry of a logic behavior as a pin, keeping the entry, its name and its data
 * type. ConnectedObjects is filled with models of what the entry is wired to: its signals, plus
 * its internal exits when the logic behavior's resource is sub-equipment.
 */
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApLBEntryModel : CApLBPinModel
    {
        public CApLBEntryModel(CApLBModel lb, ITxPlcLogicBehaviorEntry entry)
        {
            this.LB = lb;
            this.Entry = entry;
            this.Name = this.Entry.Name;
            this.DataType = CApRBCUtils.ToSignalDataType(Entry.HardwareType);
            // Needs LB and Entry assigned first, because the lookups read both.
            InitializeConnectedObjects();
        }
        public ITxPlcLogicBehaviorEntry Entry { get; private set; }

        public override void Reset()
        {
            base.Reset();
            // Refills the connections from the entry's current wiring once the base reset has run.
            InitializeConnectedObjects();
        }

        private void InitializeConnectedObjects()
        {
            CApRBCUtils.AddRange<IConnectionModel>(ConnectedObjects, 
                this.Entry.ConnectedSignals.Select(x => LB.ViewModel.SignalsApp.CreateUniqueSignalModel(x)));
            if (CApRBCUtils.IsLBSubEquipment(LB.LB.Resource))
            {
                CApRBCUtils.AddRange<IConnectionModel>(ConnectedObjects, 
                    this.Entry.ConnectedInternalExits.Select(x => LB.ViewModel.InternalsApp.CreateUniqueInternalPinModel_ByConnectedInternal(LB.LB, x)));
            }
        }

        public override SignalType DefaultSignalType
        {
            get
            {
                return SignalType.Output;
            }
        }
    }
}
