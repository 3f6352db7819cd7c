/*
 * Decides whether a command that acts on one logic resource's logic behavior may be enabled.
 * Enable delegates to ShouldEnable, which first runs the selection check in
 * IsValidSelectionAndMode. Only once document data is loaded does it also turn the command off
 * while a simulation runs. The selection check needs exactly one selected object that is a
 * component open for modeling, is a resource instance, and is a PLC logic resource whose
 * LogicBehavior is set.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace SolroTor
{
    public class CCoDeleteLBFromResourceCmdEnabler : ITxCommandEnabler
    {
        public virtual bool Enable
        {
            get
            {
                return ShouldEnable();
            }
        }

        public bool IsValidSelectionAndMode()
        {
            bool bRes = false;
            // TotalCount and the list from GetItems must both hold exactly one item; zero or
            // several selected objects leave the result false.
            if (TxApplication.ActiveSelection.TotalCount == 1)
            {
                // check single object & open mode
                TxObjectList activeList = TxApplication.ActiveSelection.GetItems();
                if (activeList != null && activeList.Count == 1)
                {
                    ITxComponent component = activeList[0] as ITxComponent;
                    bRes = (component != null) && component.IsOpenForModeling;
                    if (bRes)
                    {
                        bRes = TxEngineeringDataInternal.ObjectIsResourceInstance(activeList[0]);
                    }

                    if (bRes)
                    {
                        // Finally check if there is a logic behavior 
                        ITxPlcLogicResource plcLogicResource = activeList[0] as ITxPlcLogicResource;
                        bRes = (plcLogicResource != null) && (plcLogicResource.LogicBehavior != null);
                    }
                }
            }
            return bRes;            
        }

        private bool ShouldEnable()
        {
            bool bRes = IsValidSelectionAndMode();

            // If data is not loaded, the selection result is returned without asking the
            // simulation player.
            if (bRes && TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded())
            {
                // While simulation is running the command is disabled
                bRes = !TxApplication.ActiveDocument.SimulationPlayer.IsSimulationRunning();
            }

            return bRes;
        }
    }
}
