namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// The direction of a signal seen from the controller: an exit writes an input signal, an entry reads
    /// an output signal.
    /// </summary>
    public enum SignalType
    {
        Input,
        Output
    }
}
