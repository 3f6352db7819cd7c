using Tecnomatix.Engineering;

namespace SolroTor
{    
    #region Command_New_Conveyor_Signal_Enabler
    /// <summary>
    /// Command enabler that enables a command to appear on a menu/ribbon/toolbar only when:
    /// parts mode is on and ONE conceptual conveyor is selected that does not belong to a component
    /// </summary>
    public class CApDPCNewConveyorSignalEnabler : ITxCommandEnabler
    {
        public CApDPCNewConveyorSignalEnabler()
        {
        }

        /// <summary>
        /// Determines if the command is enabled in the UI.
        /// </summary>
        /// <value>True if enabled, False otherwise.</value>
        public virtual bool Enable
        {
            get
            {
                EngineeringInternalExtension.TxTbmModeEnum currTbmMode = EngineeringInternalExtension.TxEngineeringDataInternal.GlobalGetPartsMode();
                bool enable = (currTbmMode == EngineeringInternalExtension.TxTbmModeEnum.eTxTbmModeParts);
                TxObjectList selectedObjects = null;
                if (enable == true)
                {
                    enable = false;
                    selectedObjects = TxApplication.ActiveSelection.GetItems();
                    if (selectedObjects.Count == 1 && (EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsConceptualConveyor(selectedObjects[0]) == true))
                    {
                        enable = true;
                    }
                }

                if (enable == true && selectedObjects!=null)
                {
                    ITxComponent itxComp = selectedObjects[0].Collection as ITxComponent;
                    if (itxComp != null)
                    {
                        enable = false;
                    }
                }
                return enable;
            }
        }
    }
    #endregion

}
