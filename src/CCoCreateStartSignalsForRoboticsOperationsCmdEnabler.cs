/*
 * Enables the robotic start-signal command when the PLC aspect is active, the selection contains
 * only robots, and at least one of those robots has a non-empty SimulatingOperations list.
 */
using EngineeringInternalExtension;
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class CCoCreateStartSignalsForRoboticsOperationsCmdEnabler : ITxCommandEnabler
    {
        public CCoCreateStartSignalsForRoboticsOperationsCmdEnabler()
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
                    if (txObjSelectedList != null  && txObjSelectedList.Count >= 1)
                    {
                        bool isRobotWithRoboticsOperation = false;
                        bool isOtherOperationExsist = false;
                        foreach (ITxObject item in txObjSelectedList)
                        {
                            TxRobot robot = item as TxRobot;
                            if (robot != null)
                            {
                                // A robot with no simulating operations neither enables nor blocks
                                // the command on its own.
                                if ( robot.SimulatingOperations != null && robot.SimulatingOperations.Count > 0)
                                {
                                    isRobotWithRoboticsOperation = true;
                                }
                            }
                            else
                            {
                                isOtherOperationExsist = true;
                            }
                        }
                        // For example, robot A with two operations plus robot B with none gives
                        // true, while robot A plus any object that is not a robot gives false.
                        isEnable = isRobotWithRoboticsOperation && !isOtherOperationExsist;
                    }
                }
                return isEnable;
            }
        }



        #endregion
    }
}
