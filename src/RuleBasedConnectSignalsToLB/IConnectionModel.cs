using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Something that can be connected to a pin of a logic behavior: a signal, a planned signal or an
    /// internal entry or exit of the parent equipment.
    /// </summary>
    public interface IConnectionModel
    {
        /// <summary>
        /// The name shown in the pin's connections and written in the log.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The data type, which must equal the pin's data type for a connection.
        /// </summary>
        TxPlcSignalDataType DataType { get; }
    }
}
