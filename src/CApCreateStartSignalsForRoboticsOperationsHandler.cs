/*
 * Gives each weld, generic robotic and continuous operation assigned to a robot a PLC display
 * signal named "<operation>_start", if it has none. The public entry point opens one undo
 * transaction. For each of the three operation types in turn, it collects the matching operations
 * from the whole operation tree and runs that type's loop. Names of operations that already had a
 * starting signal are collected in the message list, and the transaction is closed in a finally
 * block so it ends even if a step throws.
 */
using System;
using Tecnomatix.Engineering;
using System.Collections;

namespace SolroTor
{
    internal sealed class CApCreateStartSignalsForRoboticsOperationsHandler
    {
        private CApCreateStartSignalsForRoboticsOperationsHandler()
        {
        }

        /// <summary>
        /// Searches every descendant of the operation root that passes the type filter. It keeps
        /// those that are robotic ordered compound operations whose robot Id equals the given
        /// robot's Id, and skips operations with no robot.
        /// </summary>
        private static TxObjectList GetRobotOperations(ITxRobot robot, Type typeFilterOperation)
        {
            TxObjectList operations = new TxObjectList();
            TxOperationRoot operationRoot = TxApplication.ActiveDocument.OperationRoot;
            TxTypeFilter filter = new TxTypeFilter(typeFilterOperation);

            TxObjectList allOperations = operationRoot.GetAllDescendants(filter);

            foreach (ITxObject operationObj in allOperations)
            {
                ITxRoboticOrderedCompoundOperation roboticOperation = operationObj as ITxRoboticOrderedCompoundOperation;
                if (roboticOperation != null &&
                    roboticOperation.Robot != null &&
                    roboticOperation.Robot.Id == robot.Id)
                {
                    operations.Add(roboticOperation);
                }
            }

            return operations;
        }

        private static void CreateStartSignalsForWeldOperations(TxObjectList operations, ref ArrayList messageList)
        {
            // The foreach casts each item to ITxWeldOperation, which holds because the caller
            // builds this list with that type filter.
            foreach (ITxWeldOperation weldOperation in operations)
            {
                // There is no transaction here, because the caller's single transaction covers
                // every signal created in all three loops.
                if (weldOperation.StartingSignal == null)
                {
                    TxPlcDisplaySignalCreationData startSignalCreationData = 
                        new TxPlcDisplaySignalCreationData(weldOperation.Name + "_start");
                    TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
                    TxPlcDisplaySignal startSignal = plcProgram.CreatePlcDisplaySignal(startSignalCreationData);
                    weldOperation.StartingSignal = startSignal;
                }
                else
                {
                    messageList.Add(weldOperation.Name);
                }
            }
        }

        private static void CreateStartSignalsForPickAndPlaceOperations(TxObjectList operations, ref ArrayList messageList)
        {
            foreach (ITxObject operationObj in operations)
            {
                // This direct cast holds because the list comes from the TxGenericRoboticOperation
                // filter.
                TxGenericRoboticOperation pickAndPlaceOperation = (TxGenericRoboticOperation)operationObj;

                if (pickAndPlaceOperation.StartingSignal == null)
                {
                    TxPlcDisplaySignalCreationData startSignalCreationData = new TxPlcDisplaySignalCreationData(pickAndPlaceOperation.Name + "_start");
                    TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
                    TxPlcDisplaySignal startSignal = plcProgram.CreatePlcDisplaySignal(startSignalCreationData);
                    pickAndPlaceOperation.StartingSignal = startSignal;
                }
                else
                {
                    messageList.Add(pickAndPlaceOperation.Name);
                }
            }
        }

        private static void CreateStartSignalsForContinuousRoboticOperation(TxObjectList operations, ref ArrayList messageList)
        {
            // The foreach cast holds because the list comes from the ITxContinuousOperation
            // filter.
            foreach (ITxContinuousOperation continuousOperation in operations)
            {
                if (continuousOperation.StartingSignal == null)
                {
                    TxPlcDisplaySignalCreationData startSignalCreationData =
                        new TxPlcDisplaySignalCreationData(continuousOperation.Name + "_start");
                    TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
                    TxPlcDisplaySignal startSignal = plcProgram.CreatePlcDisplaySignal(startSignalCreationData);
                    continuousOperation.StartingSignal = startSignal;
                }
                else
                {
                    messageList.Add(continuousOperation.Name);
                }
            }
        }


        /// <summary>
        /// An operation that matches more than one of the type filters is visited again in a later
        /// pass. By then it already has a starting signal, so its name goes to the message list.
        /// </summary>
        public static void CreateStartSignalsForRoboticsOperations(ITxRobot robot, ref ArrayList messageList)
        {
            TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
                TxObjectList weldOperations = GetRobotOperations(robot, typeof(ITxWeldOperation));
                CreateStartSignalsForWeldOperations(weldOperations, ref messageList);

                TxObjectList pickAndPlaceOperations = GetRobotOperations(robot, typeof(TxGenericRoboticOperation));
                CreateStartSignalsForPickAndPlaceOperations(pickAndPlaceOperations, ref messageList);

                TxObjectList continuousRoboticOperations = GetRobotOperations(robot, typeof(ITxContinuousOperation));
                CreateStartSignalsForContinuousRoboticOperation(continuousRoboticOperations, ref messageList);
            }
            finally
            {
                TxApplication.ActiveUndoManager.EndTransaction();
            }
        }

    }
}
