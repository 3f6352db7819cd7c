/*
 * Lists the signals of the active document's current PLC program and starts the registered device
 * sensor and conveyor signal creation commands. Both commands go through one TxCommandManager,
 * built in the constructor, and are looked up by their COM prog IDs. The create methods pass a
 * null selection and false, so the command itself does all the work.
 */
using Tecnomatix.Engineering;
using System.Windows.Forms;


using Excel = Microsoft.Office.Interop.Excel;
using EngineeringInternalExtension;

namespace SolroTor
{
    public class CApDPCSignalUtilities
    {
        /// <summary>
        /// Shared by both create methods; one instance is made per utilities object.
        /// </summary>
        private TxCommandManager m_executer;

        //------------------------------------------
        // COM Device signals constants
        private const string DEVICE_SIGNAL_PROG_ID = "PlcCOpSignals.CCoPlcDeviceSensorSigna.1";
        private const string CONVEYOR_SIGNAL_PROG_ID = "PlcCOpSignals.ConveyorSignals.1";


        // Constructor //---------------------
        public CApDPCSignalUtilities()
        {
            m_executer = new TxCommandManager();
        }


        // Methods //---------------------
        public TxObjectList GetAllSignals()
        {
            // Reads whichever PLC program is current at the time of the call, so the result
            // follows later changes to the active program.
            TxPlcProgram plcProg = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

            // Filtering by the ITxPlcSignal interface returns every object of that type in the
            // program, not a subset chosen by name.
            TxTypeFilter tf = new TxTypeFilter(typeof(ITxPlcSignal));
            TxObjectList signals = plcProg.GetSignals(tf);
            return signals;
        }

        public void CreateDeviceSensorSignal()
        {
            TxObjectList selected = null;
            m_executer.ExecuteCommandByCommandProgId(DEVICE_SIGNAL_PROG_ID, selected, false);

        }

        public void CreateConveyorSignal()
        {
            TxObjectList selected = null;
            m_executer.ExecuteCommandByCommandProgId(CONVEYOR_SIGNAL_PROG_ID, selected, false);

        }


    }
}
