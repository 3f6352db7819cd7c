/*
 * Command enabler for the Simulation Panel command that always returns true.
 */
namespace SolroTor
{
    using Tecnomatix.Engineering;

    public class CCoSimulationPanelCmdEnabler : ITxCommandEnabler
    {
        public bool Enable
        {
            get
            {
                return true;
            }
        }
    }
}
