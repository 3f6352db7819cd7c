namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// What a context-menu command of the main window acts on.
    /// </summary>
    public interface IApRBCommandParams
    {
    }

    /// <summary>
    /// A command on one pin.
    /// </summary>
    public class CApRBPinCommandParams : IApRBCommandParams
    {
        public CApRBPinCommandParams(CApLBPinModel pin)
        {
            Pin = pin;
        }

        public CApLBPinModel Pin { get; private set; }
    }

    /// <summary>
    /// A command on one connection of a pin.
    /// </summary>
    public class CApRBPinConnectionCommandParams : IApRBCommandParams
    {
        public CApRBPinConnectionCommandParams(CApLBPinModel pin, IConnectionModel connection)
        {
            Pin = pin;
            Connection = connection;
        }

        public CApLBPinModel Pin { get; private set; }

        public IConnectionModel Connection { get; private set; }
    }
}
