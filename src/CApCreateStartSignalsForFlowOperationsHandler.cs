/*
 * If the flow operation has no starting signal, creates a PLC display signal "<operation>_start"
 * in the current PLC program and assigns it, inside one undo transaction. Otherwise nothing is
 * changed, and the operation's name is added to the message list.
 */
using Tecnomatix.Engineering;
using System.Collections;

namespace SolroTor
{
    internal sealed class CApCreateStartSignalsForFlowOperationsHandler
    {
        private CApCreateStartSignalsForFlowOperationsHandler()
        {
        }

        public static void CreateStartSignalsForFlowOperation(TxObjectFlowOperation flowOp, ArrayList messageList)
        {
            if (flowOp.StartingSignal == null)
            {
                // Creation and assignment form a single undo step.
                TxApplication.ActiveUndoManager.StartTransaction();

                TxPlcDisplaySignalCreationData startSignalCreationData = new TxPlcDisplaySignalCreationData(flowOp.Name + "_start");
                TxPlcProgram plcProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
                TxPlcDisplaySignal startSignal = plcProgram.CreatePlcDisplaySignal(startSignalCreationData);
                flowOp.StartingSignal = startSignal;

                TxApplication.ActiveUndoManager.EndTransaction();
            }
            else
            {
                messageList.Add(flowOp.Name);
            }
        }

    }
}
