using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui;
using SolroTor.RuleBasedConnectSignalsToLB.Resources;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Accepts the logic resources, whose signals and internals the resource filter shows.
    /// </summary>
    public class CApRBCResourceFilterValidator : ITxValidator
    {
        /// <summary>
        /// The first logic resource of that name; null when there is none.
        /// </summary>
        public ITxObject GetObject(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            foreach (ITxObject obj in TxApplication.ActiveDocument.GetObjectsByName(text))
            {
                string errorMessage;
                if (IsValidObject(obj, out errorMessage))
                {
                    return obj;
                }
            }
            return null;
        }

        public string GetText(ITxObject obj)
        {
            return obj != null ? obj.Name : string.Empty;
        }

        public bool IsValidObject(ITxObject obj, out string errorMessage)
        {
            bool isValid = obj is ITxPlcLogicResource;
            errorMessage = isValid ? null : StringTable.ResourceFilterInvalidObject;
            return isValid;
        }

        public bool IsValidText(string text, out string errorMessage)
        {
            return IsValidObject(GetObject(text), out errorMessage);
        }
    }
}
