/*
 * Represents an internal exit parameter, which adds one value expression to a numbered parameter.
 * Validity, text replacement, change detection and model writes follow the same pattern as the
 * exit element, applied to this single expression.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    public class CApLBEditorInternalExitParameter : CApLBEditorParameter
    {
        public CApLBEditorInternalExitParameter(CApLBEditorLB lb, string name, int index, TxPlcHardwareType hwType)
            : base(lb, name, index, hwType)
        {
            ValueExpression = new CApLBEditorExpression();
        }
        public CApLBEditorInternalExitParameter(CApLBEditorLB lb, TxPlcLogicBehaviorInternalExitParameter internalExit, int index)
            : base(lb, internalExit, index)
        {
            ValueExpression = new CApLBEditorExpression(internalExit.Expression);
        }

        #region Properties
        public override ElementTypes Type
        {
            get { return ElementTypes.InternalExit; }
        }

        public CApLBEditorExpression ValueExpression { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// ValueExpression is dereferenced directly here; both constructors assign it.
        /// </summary>
        public override void UpdateValidity()
        {
            IsValid = ValueExpression.IsValid;
        }

        public override void UpdateAllExpressions(string oldText, string newText)
        {
            ValueExpression.Text = CApLBEditorServices.Replace(ValueExpression.Text, oldText, newText);
        }

        /// <summary>
        /// The base update runs first and writes the index. The expression is then rebuilt and
        /// written only if it differs from the model's, and a rebuild that yields null leaves the
        /// model expression unchanged.
        /// </summary>
        public override void UpdateModel()
        {
            TxPlcLogicBehaviorInternalExitParameter modelInternalExit = ModelElement as TxPlcLogicBehaviorInternalExitParameter;
            base.UpdateModel();
            if (!CApLBEditorServices.AreExpressionsIdentical(modelInternalExit.Expression, ValueExpression.Expression))
            {
                RebuildExpression(ValueExpression);
                if (ValueExpression.Expression != null)
                {
                    modelInternalExit.Expression = ValueExpression.Expression;
                }
            }
        }

        /// <summary>
        /// Outside modeling, or when ModelElement is not an internal exit, only the base result
        /// counts.
        /// </summary>
        public override bool NeedUpdateModel
        {
            get
            {
                bool result = base.NeedUpdateModel;
                if (result == false && LB.IsInModeling)
                {
                    TxPlcLogicBehaviorInternalExitParameter internalExit = ModelElement as TxPlcLogicBehaviorInternalExitParameter;
                    if (internalExit != null)
                    {
                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(internalExit.Expression, ValueExpression.Expression))
                        {
                            result = true;
                        }
                    }
                }
                return result;
            }
        }
        #endregion
    }
}
