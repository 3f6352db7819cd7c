// The PLCopen data types are the host's hardware types (the code hands one to the other as it is).
global using CApLBDataTypeEnum = Tecnomatix.Engineering.TxPlcHardwareType;

namespace SolroTor.ImportAML
{
    /// <summary>
    /// The language of a POU body, named as its PLCopen element; only ST is imported.
    /// </summary>
    public enum CApLBBodyLanguageTypeEnum
    {
        Undefined,
        IL,
        ST,
        FBD,
        LD,
        SFC
    }

    /// <summary>
    /// Where the import of a body stands.
    /// </summary>
    public enum CApLBImportBodyStatusEnum
    {
        NotImported,
        Pending = NotImported,
        Success,
        LanguageNotSupported,
        ParsingFailed,
        ValidationFailed,
        SetExpressionFailed,
        SetIndexFailed
    }

    /// <summary>
    /// Where the import of a variable stands.
    /// </summary>
    public enum CApLBImportVariableStatusEnum
    {
        NotImported,
        Pending = NotImported,
        Duplicate,
        Success,
        TypeNotSupported,
        Failed,
        ValueNotSpecified,
        ValueNotConverted,
        SetValueFailed,
        ExpressionNotValid,
        SetExpressionFailed,
        SetIndexFailed
    }

    /// <summary>
    /// Where the import of a logic behavior stands.
    /// </summary>
    public enum CApLBImportStatusEnum
    {
        Pending,
        Duplicate,
        Created,
        Overwritten,
        Skipped,
        Failed
    }

    /// <summary>
    /// What the import does with a logic resource that already has the name.
    /// </summary>
    public enum CApLBImportToExistingLBAction
    {
        AskUser,
        OverwriteExistingLB
    }

    /// <summary>
    /// The kind of logic behavior element that a variable becomes.
    /// </summary>
    public enum CApLBVariableTypeEnum
    {
        Entry,
        Exit,
        Parameter,
        Constant
    }
}
