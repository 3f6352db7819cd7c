/*
 * Mirrors the entry pin for a logic behavior exit. It gathers models of the exit's connected
 * signals into ConnectedObjects, and also of its connected internal entries when the resource is
 * sub-equipment.
 */
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApLBExitModel : CApLBPinModel
    {
        public CApLBExitModel(CApLBModel lb, ITxPlcLogicBehaviorExit exit)
        {
            this.LB = lb;
            this.Exit = exit;
            this.Name = this.Exit.Name;
            this.DataType = CApRBCUtils.ToSignalDataType(Exit.HardwareType);
            // Must run after LB and Exit are assigned, because the lambdas read both.
            InitializeConnectedObjects();
        }
        public ITxPlcLogicBehaviorExit Exit { get; private set; }

        public override void Reset()
        {
            base.Reset();
            // Rebuilds the list from the exit's present connections once the base reset has run.
            InitializeConnectedObjects();
        }

        private void InitializeConnectedObjects()
        {
            CApRBCUtils.AddRange<IConnectionModel>(ConnectedObjects,
                this.Exit.ConnectedSignals.Select(x => LB.ViewModel.SignalsApp.CreateUniqueSignalModel(x)));
            if (CApRBCUtils.IsLBSubEquipment(LB.LB.Resource))
            {
                CApRBCUtils.AddRange<IConnectionModel>(ConnectedObjects,
                    this.Exit.ConnectedInternalEntries.Select(x => LB.ViewModel.InternalsApp.CreateUniqueInternalPinModel_ByConnectedInternal(LB.LB, x)));
            }
        }

        /// <summary>
        /// Defaults to Input, where the entry pin defaults to Output.
        /// </summary>
        public override SignalType DefaultSignalType
        {
            get
            {
                return SignalType.Input;
            }
        }
    }
}
