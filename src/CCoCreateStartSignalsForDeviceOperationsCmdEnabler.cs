/*
 * Enables the device and gripper start-signal command when the PLC aspect is active and the
 * selection holds at least one gripper or device operation and nothing else. Each selected item
 * sets one of three flags, and the result is computed from those flags.
 */
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class CCoCreateStartSignalsForDeviceOperationsCmdEnabler : ITxCommandEnabler
    {
        public CCoCreateStartSignalsForDeviceOperationsCmdEnabler()
        {
        }

        #region ITxCommandEnabler Members



        public virtual bool Enable
        {
            get
            {
                bool isActive = PLCAspectEnabler.ActivePLCAspect();
                bool isEnable = false;

                if (isActive)
                {
                    TxObjectList txObjSelectedList = null;
                    txObjSelectedList = TxApplication.ActiveSelection.GetItems();

                    // A null or empty selection leaves the result false.
                    if (txObjSelectedList != null && txObjSelectedList.Count >= 1)
                    {
                        bool isDeviceOperationExsist = false;
                        bool isGripperOperationExsist = false;
                        bool isOtherOperationExsist = false;
                        foreach (ITxObject item in txObjSelectedList)
                        {
                            TxGripperOperation gripperOperationItem = item as TxGripperOperation;
                            TxDeviceOperation deviceOperationItem = item as TxDeviceOperation;

                            // The gripper test comes first, so an item that is a
                            // TxGripperOperation sets only the gripper flag even if it is also a
                            // TxDeviceOperation.
                            if (gripperOperationItem != null)
                            {
                                isGripperOperationExsist = true;

                            }
                            else if (deviceOperationItem != null)
                            {
                                isDeviceOperationExsist = true;
                            }
                            else
                            {
                                isOtherOperationExsist = true;
                            }
                        }
                        // For example, a device operation plus a robot gives false because the
                        // robot sets isOtherOperationExsist, while two gripper operations give
                        // true.
                        isEnable = (isDeviceOperationExsist || isGripperOperationExsist) && !isOtherOperationExsist;
                    }
                }
                return isEnable;
            }
        }



        #endregion
    }
}
