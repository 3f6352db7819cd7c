/*
 * Represents an internal entry of a logic behavior in the editor: an unnumbered parameter that
 * only overrides the element type. Both constructors pass -1 as the index, which the base stores
 * as 0, so the base UpdateModel never writes an index.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    class CApLBEditorInternalEntryParameter : CApLBEditorParameter
    {
        public CApLBEditorInternalEntryParameter(CApLBEditorLB lb, string name, TxPlcHardwareType hwType) 
            : base(lb, name, -1, hwType)
        {

        }
        public CApLBEditorInternalEntryParameter(CApLBEditorLB lb, TxPlcLogicBehaviorInternalEntryParameter internalEntry)
            : base(lb, internalEntry, -1)
        {
        }

        #region Properties
        public override ElementTypes Type
        {
            get { return ElementTypes.InternalEntry; }
        }
        #endregion
    }
}
