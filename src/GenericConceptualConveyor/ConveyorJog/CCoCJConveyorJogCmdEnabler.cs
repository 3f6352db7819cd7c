/*
 * Decides whether the jog command is available: data must be loaded, and exactly one generic
 * conveyor must be selected that has no jog window open yet. It also provides a check for the line
 * simulation parts mode.
 */
using EngineeringInternalExtension;

using Tecnomatix.Engineering;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public class CCoCJConveyorJogCmdEnabler : ITxCommandEnabler
    {
        public bool Enable
        {
            get { return TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() && ShouldEnable(); }
        }

        private bool ShouldEnable()
        {
            var enable = false;
            var selection = TxApplication.ActiveSelection;

            if (selection.Count == 1)
            {
                var conveyor = selection.GetItems()[0] as ITxPlcGenericConveyor;
				
                // Checking Contains keeps each conveyor to a single jog window.
                if (conveyor != null 
					&& !CApConveyorJogManager.Contains(conveyor))
                {
                    enable = true;
                }
            }

            return enable;
        }

        internal static bool IsLineSimulationMode()
        {
            return TxEngineeringDataInternal.GlobalGetPartsMode() == TxTbmModeEnum.TX_TBM_PARTS_MODE_LINE_SIMULATIONS ? true : false;
        }
    }
}
