using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// An error parameter of the logic behavior. The host keeps it; the editor only offers it as an operand.
    /// </summary>
    public class CApLBEditorErrorParameter : CApLBEditorLBElement
    {
        #region C'tor

        /// <summary>
        /// The error parameter of the model.
        /// </summary>
        public CApLBEditorErrorParameter(CApLBEditorLB lb, TxPlcLogicBehaviorErrorParameter parameter)
            : base(lb, parameter)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the element type.
        /// </summary>
        public override ElementTypes Type
        {
            get { return ElementTypes.ErrorParam; }
        }

        #endregion
    }
}
