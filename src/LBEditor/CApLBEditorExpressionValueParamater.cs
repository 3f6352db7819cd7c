using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// A parameter whose value is computed by an expression.
    /// </summary>
    public class CApLBEditorExpressionValueParamater : CApLBEditorParameter
    {
        #region C'tor

        /// <summary>
        /// A new parameter, not yet in the model.
        /// </summary>
        public CApLBEditorExpressionValueParamater(CApLBEditorLB lb, string name, int index, TxPlcHardwareType hwType)
            : base(lb, name, index, hwType)
        {
            ValueExpression = new CApLBEditorExpression();
        }

        /// <summary>
        /// A parameter of the model.
        /// </summary>
        public CApLBEditorExpressionValueParamater(CApLBEditorLB lb, TxPlcLogicBehaviorExpressionValueParameter parameter, int index)
            : base(lb, parameter, index)
        {
            try
            {
                ValueExpression = new CApLBEditorExpression(parameter.Expression);
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
                ValueExpression = new CApLBEditorExpression();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the expression that computes the value.
        /// </summary>
        public CApLBEditorExpression ValueExpression { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The parameter is valid when its expression is.
        /// </summary>
        public override void UpdateValidity()
        {
            IsValid = ValueExpression.IsValid;
        }

        /// <summary>
        /// Renames an operand in the expression text.
        /// </summary>
        /// <param name="oldText">The old name</param>
        /// <param name="newText">The new name</param>
        public override void UpdateAllExpressions(string oldText, string newText)
        {
            ValueExpression.Text = CApLBEditorServices.Replace(ValueExpression.Text, oldText, newText);
        }

        /// <summary>
        /// Writes the parameter and its expression into the model.
        /// </summary>
        public override void UpdateModel()
        {
            TxPlcLogicBehaviorExpressionValueParameter modelParameter = ModelElement as TxPlcLogicBehaviorExpressionValueParameter;
            base.UpdateModel();
            try
            {
                if (!CApLBEditorServices.AreExpressionsIdentical(modelParameter.Expression, ValueExpression.Expression))
                {
                    RebuildExpression(ValueExpression);
                    if (ValueExpression.Expression != null)
                    {
                        modelParameter.Expression = ValueExpression.Expression;
                    }
                }
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }
        }

        /// <summary>
        /// Gets whether the parameter or its expression differs from the model.
        /// </summary>
        public override bool NeedUpdateModel
        {
            get
            {
                bool result = base.NeedUpdateModel;
                if (result == false && LB.IsInModeling)
                {
                    TxPlcLogicBehaviorExpressionValueParameter modelParameter = ModelElement as TxPlcLogicBehaviorExpressionValueParameter;
                    if (modelParameter != null)
                    {
                        try
                        {
                            if (!CApLBEditorServices.AreTextOrExpressionsIdentical(modelParameter.Expression, ValueExpression.Expression))
                            {
                                result = true;
                            }
                        }
                        catch (TxLogicBehaviorLockedWithPasswordException)
                        {
                        }
                    }
                }
                return result;
            }
        }

        #endregion
    }
}
