/*
 * Wraps an internal entry parameter as an internal pin, copying its name, data type and
 * description into display fields.
 */
using Tecnomatix.Engineering.Plc;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class CApLBInternalEntryModel : CApLBInternalPinModel
    {
        public CApLBInternalEntryModel(TxPlcLogicBehaviorInternalEntryParameter internalEntry, TxPlcLogicBehavior ownerLB = null)
        {
            this.InternalEntry = internalEntry;
            this.Name = InternalEntry.Name;
            this.DataType = CApRBCUtils.ToSignalDataType(InternalEntry.HardwareType);
            // Derived from the converted signal data type, not from the raw hardware type.
            this.DataTypeString = CApRBCUtils.ToString(this.DataType);
            // When no owner is passed, Resource and ResourceName stay unset.
            if (ownerLB != null)
            {
                this.Resource = ownerLB.Resource;
                this.ResourceName = Resource.Name;
            }
            this.Comment = InternalEntry.Description;
        }

        public TxPlcLogicBehaviorInternalEntryParameter InternalEntry { get; private set; }
    }
}
