namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// A signal as the signal list shows it: an existing controller signal or one planned for creation.
    /// </summary>
    public interface ISignalModel : IConnectionModel
    {
        /// <summary>
        /// Whether the controller reads (input) or writes (output) the signal.
        /// </summary>
        SignalType Type { get; }

        /// <summary>
        /// The address as shown, "No Address" when it has none.
        /// </summary>
        string AddressString { get; }
    }
}
