/*
 * Decides whether the device sensor signal command is available. It is enabled only when the parts
 * mode is PlcMes and exactly one object is selected. That object must cast to ITxDevice but not to
 * ITxRobot, and its parent collection must not be an ITxComponent.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.DataSource;
using Tecnomatix.Engineering.Ui.Grids;

using EngineeringInternalExtension;
using System.Collections.ObjectModel;


namespace SolroTor
{
    public class CApDPCNewDeviceSensorSignalEnabler : ITxCommandEnabler
    {
        //--------------------------------------------------
        // Constructor
        //--------------------------------------------------
        public CApDPCNewDeviceSensorSignalEnabler()
        {

        }



        public virtual bool Enable
        {
            get
            {
                TxTbmModeEnum mode = TxEngineeringDataInternal.GlobalGetPartsMode();
                bool enabled = (mode == TxTbmModeEnum.PlcMes);
                TxObjectList selitems = null;
                if (enabled)
                {
                    // Being in the right mode only allows the selection checks to run; the flag
                    // starts over as false and only those checks can turn it back on.
                    enabled = false;
                    selitems = TxApplication.ActiveSelection.GetItems();
                    if (selitems.Count == 1)
                    {
                        ITxDevice device = (selitems[0] as ITxDevice);
                        ITxRobot robot = (selitems[0] as ITxRobot);
                        // A robot that also casts to ITxDevice has both casts non-null, so it
                        // leaves the command disabled.
                        if (robot == null && device != null)
                        {
                            enabled = true;
                        }
                    }
                }
                // if characteristic of type component then signals cannot be assigned 
                if (enabled && selitems != null)
                {
                    // This line is only reached after exactly one item passed the checks above, so
                    // index 0 always exists. A device held directly inside a component turns the
                    // command off.
                    ITxComponent tc = (selitems[0].Collection) as ITxComponent;
                    if (tc != null)
                    {
                        enabled = false;
                    }
                }


                return enabled;
            }
        }
    }

}
