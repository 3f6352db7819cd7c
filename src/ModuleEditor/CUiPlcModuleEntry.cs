/*
 * Wraps module entries for display as name and value pairs. The abstract base stores the entry and
 * its unique id when built, while Name and Value are recomputed by the subclass on each read.
 * Expression entries show the result signal's name, or a resource text when the signal is missing,
 * plus the expression text. If/else statement and simple-call entries have an empty name and show
 * their trimmed content.
 */
using System;

namespace SolroTor.ModuleEditor
{
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.PrivateImplementationDetails;
    
    public abstract class CUiPlcModuleEntry
    {
        public ITxPlcModuleEntry ModuleEntry { get; private set; }
        public string Name { get { return GetEntryName(); } }
        public string Value { get { return GetEntryValue(); } }
        /// <summary>
        /// Captured once at construction and not re-read from the entry.
        /// </summary>
        public string UniqueId { get; private set; }

        public CUiPlcModuleEntry(ITxPlcModuleEntry entry)
        {
            ModuleEntry = entry;
            UniqueId = entry.UniqueId;
        }

        public abstract string GetEntryName();
        public abstract string GetEntryValue();
    }

    public class CUiPlcModuleExpressionEntry : CUiPlcModuleEntry
    {
        public ITxPlcModuleExpression ModuleExpression { get; private set; }

        public CUiPlcModuleExpressionEntry(ITxPlcModuleExpression entry) : base(entry)
        {
            ModuleExpression = entry;
        }

        public override string GetEntryName()
        {
            // A missing result signal shows the deleted-signal resource text instead of a name.
            if (ModuleExpression.ResultSignal != null)
            {
                return ModuleExpression.ResultSignal.Name;
            }
            return SolroTorResources.DELETED_SIGNAL;
        }

        public override string GetEntryValue()
        {
            return ModuleExpression.Expression.ToString();
        }
    }

    public class CUiPlcModuleStatementEntry : CUiPlcModuleEntry
    {
        public TxPlcModuleIfStatement ModuleIfStatement { get; private set; }
        public TxPlcModuleElseStatement ModuleElseStatement { get; private set; }

        /// <summary>
        /// Only the if statement is passed to the base, so ModuleEntry and UniqueId come from it;
        /// the else statement is stored alongside but does not affect Name or Value.
        /// </summary>
        public CUiPlcModuleStatementEntry(TxPlcModuleIfStatement ifStatement, TxPlcModuleElseStatement elseStatement)
            : base(ifStatement)
        {
            ModuleIfStatement = ifStatement;
            ModuleElseStatement = elseStatement;
        }

        public override string GetEntryName()
        {
            return string.Empty;
        }

        public override string GetEntryValue()
        {
            return ModuleIfStatement.Content.Trim();
        }
    }

    public class CUiPlcModuleSimpleCallEntry : CUiPlcModuleEntry
    {
        public TxPlcModuleSimpleCall ModuleSimpleCall { get; private set; }

        public CUiPlcModuleSimpleCallEntry(TxPlcModuleSimpleCall simpleCall)
            : base(simpleCall)
        {
            ModuleSimpleCall = simpleCall;
        }

        public override string GetEntryName()
        {
            return string.Empty;
        }

        public override string GetEntryValue()
        {
            return ModuleSimpleCall.Content.Trim();
        }
    }
}
