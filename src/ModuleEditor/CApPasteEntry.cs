/*
 * Holds one copied expression entry in a form XAML can write and read back: the expression as its
 * persistent string and the result signal's id, which stays null when the expression has no result
 * signal.
 */
using System;

namespace SolroTor.ModuleEditor
{
    using Tecnomatix.Engineering;
    using EngineeringInternalExtension;

    [Serializable()]
    public class CApPasteEntry
    {
        public string PersistentString { get; set; }
        public string SignalId { get; set; }

        public CApPasteEntry()
        {
        }

        public CApPasteEntry(CUiPlcModuleExpressionEntry moduleEntry)
        {
            PersistentString = TxPlcExpressionEx.GetPersistentStringFromExpression(moduleEntry.ModuleExpression.Expression);
            if (moduleEntry.ModuleExpression.ResultSignal != null)
            {
                SignalId = moduleEntry.ModuleExpression.ResultSignal.Id;
            }
        }
    }
}
