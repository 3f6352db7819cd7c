/*
 * Wraps one internal exit parameter of a logic behavior as a pin model, copying its name, data
 * type and description, and taking the resource from the owning logic behavior when one is given.
 */
using Tecnomatix.Engineering.Plc;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApLBInternalExitModel : CApLBInternalPinModel
    {
        public CApLBInternalExitModel(TxPlcLogicBehaviorInternalExitParameter internalExit, TxPlcLogicBehavior ownerLB = null)
        {
            this.InternalExit = internalExit;
            this.Name = InternalExit.Name;
            this.DataType = CApRBCUtils.ToSignalDataType(InternalExit.HardwareType);
            // Must follow the DataType assignment, since the string is built from it.
            this.DataTypeString = CApRBCUtils.ToString(this.DataType);
            // Without an owner, Resource and ResourceName stay unset.
            if (ownerLB != null)
            {
                this.Resource = ownerLB.Resource;
                this.ResourceName = Resource.Name;
            }
            this.Comment = InternalExit.Description;
        }

        public TxPlcLogicBehaviorInternalExitParameter InternalExit { get; private set; }
    }
}
