/*
 * Gives a device operation or a gripper operation a PLC display signal named "<operation>_start"
 * in the current PLC program, if it has no starting signal yet. Each creation and assignment runs
 * in its own undo transaction. An operation that already has a starting signal is left unchanged,
 * and its name is appended to the caller's message list.
 */
using Tecnomatix.Engineering;
using System.Collections;

namespace SolroTor
{
    internal sealed class CApCreateStartSignalsForDeviceOperationsHandler
    {
        private CApCreateStartSignalsForDeviceOperationsHandler()
        {
        }

        public static void CreateStartSignalsForDeviceOperations(TxDeviceOperation deviceOp, ArrayList messageList)
        {
            if(deviceOp.StartingSignal == null)
            {
                // Creating the signal and assigning it happen inside one transaction, so they undo
                // as a single step.
                TxApplication.ActiveUndoManager.StartTransaction();

                // The signal name is used as it is, with no check against existing signal names.
                TxPlcDisplaySignalCreationData startSignalCreationData = new TxPlcDisplaySignalCreationData(deviceOp.Name + "_start");
                TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
                TxPlcDisplaySignal startSignal = plcProgram.CreatePlcDisplaySignal(startSignalCreationData);
                deviceOp.StartingSignal = startSignal;

                TxApplication.ActiveUndoManager.EndTransaction(); 
            }
            else
            {
                messageList.Add(deviceOp.Name);
            }
        }
        
        /// <summary>
        /// Follows the same steps as the device case, for a gripper operation.
        /// </summary>
        public static void CreateStartSignalsForGripperOperations(TxGripperOperation gripperOp, ArrayList messageList)
        {
            if(gripperOp.StartingSignal == null)
            {
                TxApplication.ActiveUndoManager.StartTransaction();

                TxPlcDisplaySignalCreationData startSignalCreationData = new TxPlcDisplaySignalCreationData(gripperOp.Name + "_start");
                TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
                TxPlcDisplaySignal startSignal = plcProgram.CreatePlcDisplaySignal(startSignalCreationData);
                gripperOp.StartingSignal = startSignal;

                TxApplication.ActiveUndoManager.EndTransaction(); 
            }
            else
            {
                messageList.Add(gripperOp.Name);
            }
        }

    }
}
