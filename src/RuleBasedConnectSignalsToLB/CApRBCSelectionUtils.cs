using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Reads the logic behaviors out of the application's selection.
    /// </summary>
    public static class CApRBCSelectionUtils
    {
        /// <summary>
        /// The logic behavior of each selected logic resource that has one, and each selected logic
        /// behavior, in selection order and each once.
        /// </summary>
        public static IEnumerable<TxPlcLogicBehavior> GetSelectedLogicBehaviors()
        {
            List<TxPlcLogicBehavior> logicBehaviors = new List<TxPlcLogicBehavior>();
            foreach (ITxObject selected in TxApplication.ActiveSelection.GetItems())
            {
                TxPlcLogicBehavior lb = selected as TxPlcLogicBehavior;
                if (lb == null && selected is ITxPlcLogicResource resource)
                {
                    lb = resource.LogicBehavior;
                }

                if (lb != null && !logicBehaviors.Contains(lb))
                {
                    logicBehaviors.Add(lb);
                }
            }
            return logicBehaviors;
        }
    }
}
