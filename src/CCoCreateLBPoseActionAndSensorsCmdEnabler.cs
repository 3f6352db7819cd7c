/*
 * Decides whether the pose action and sensors command is enabled, based on the current selection.
 * Enable returns false unless the PLC aspect is active. It then runs IsEnabled on each selected
 * object. For a selection of more than one object it also requires
 * CApCreateLBPoseActionAndSensorsHandler.DoesDevicesHaveSamePoseNames to accept the devices.
 * IsEnabled accepts a resource instance inside a component that is open for modeling, and rejects
 * conveyors, skids, sensors, cables and logic resources that already have a logic behavior.
 */
using Tecnomatix.Engineering;
using EngineeringInternalExtension;
using Tecnomatix.Engineering.Plc;
namespace SolroTor
{
    public class CCoCreateLBPoseActionAndSensorsCmdEnabler : ITxCommandEnabler
    {
        public CCoCreateLBPoseActionAndSensorsCmdEnabler()
        {
        }

        #region ITxCommandEnabler Members

        /// <summary>
        /// The result is true only when none of the rejecting conditions holds. For example, a
        /// resource instance in a component open for modeling that is also a sensor still gives
        /// false.
        /// </summary>
        private bool IsEnabled(ITxObject item)
        {
            bool isEnable = true;
            ///1.Check active document is EING document
            ITxComponent componentDocument = item as ITxComponent;
            // An item that is not an ITxComponent makes this false, so the combined test below
            // rejects any non-component.
            bool isComponentDocument = (componentDocument != null) && componentDocument.IsOpenForModeling;
            ///2.Check object is resource instance
            bool isResourceInstance = item.ObjectIsResourceInstance();
            /// three. Check that object is not Sensor
            bool isConveyorDevice = item.ObjectIsConceptualConveyor();
            bool isSkid = item.ObjectIsConceptualSkid();
            bool isSensor = item.ObjectIsSensor();
            bool isCable = item is ITxCable;
            /// four. Check that object is not logic resource instance and has logic behaviors
            ITxPlcLogicResource Obj = item as ITxPlcLogicResource;
            // Rejects the item if either of the first two checks fails or any exclusion holds. A
            // logic resource whose LogicBehavior is null still passes.
            if ((!isResourceInstance || !isComponentDocument) ||  isConveyorDevice || isSkid || isSensor || isCable || (Obj != null && Obj.LogicBehavior != null))
            {
                isEnable = false;
            }

            return isEnable;
        }

        #endregion

        #region ITxCommandEnabler Members


        public virtual bool Enable
        {
            get
            {
                // When no PLC aspect is active, the result stays false and the selection is never
                // read.
                bool isActive = PLCAspectEnabler.ActivePLCAspect();
                bool isEnable = false;

                if (isActive)
                {
                    TxObjectList txObjSelectedList = null;
                    txObjSelectedList = TxApplication.ActiveSelection.GetItems();

                    if (txObjSelectedList != null)
                    {
                        // An empty selection, with Count 0, falls through both branches and leaves
                        // isEnable false.
                        if (txObjSelectedList.Count == 1)
                        {
                            isEnable = IsEnabled(txObjSelectedList[0]);
                        }
                        else if (txObjSelectedList.Count > 1)
                        {
                            // we must check if all devices have the same Pose names.
                            isEnable = true;
                            foreach (var item in txObjSelectedList)
                            {
                                // Because && short-circuits, IsEnabled is no longer called for the
                                // remaining items once one item has failed.
                                isEnable = isEnable && IsEnabled(item);
                            }
                            // The pose-name comparison runs only for multi-item selections in
                            // which every item passed IsEnabled.
                            if (isEnable)
                            {
                                ITxDevice[] aryDevices = new ITxDevice[txObjSelectedList.Count];
                                for (int i = 0; i < txObjSelectedList.Count; i++)
                                {
                                    // This is a direct cast, so an item that is not an ITxDevice
                                    // throws InvalidCastException here.
                                    aryDevices[i] = (ITxDevice)txObjSelectedList[i];
                                }

                                // check Pose name;
                                isEnable = CApCreateLBPoseActionAndSensorsHandler.DoesDevicesHaveSamePoseNames(aryDevices);

                            }
                        }

                    }

                }
                return isEnable;
            }
        }



        #endregion
    }
}
