/*
 * Creates start signals for the selected gripper and device operations and reports any problems in
 * one warning window. Execute walks the selection and hands each TxGripperOperation to
 * CApCreateStartSignalsForDeviceOperationsHandler.CreateStartSignalsForGripperOperations. It hands
 * each TxDeviceOperation to CreateStartSignalsForDeviceOperations. Both calls share an ArrayList
 * that the handlers fill with message strings. After the loop, any collected entries are shown
 * through TxErrorWindow with a caption and title from the SolroTor resources.
 */
using System;
using System.Text;
using System.Resources;
using System.Collections;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Utilities;

namespace SolroTor
{
    public sealed class CCoCreateStartSignalsForDeviceOperationsCmd : TxButtonCommand
    {
        private const string resFileName = "SolroTor.SolroTorResources";
        /// <summary>
        /// The enabler instance returned by CommandEnabler, created once in the constructor.
        /// </summary>
        private CCoCreateStartSignalsForDeviceOperationsCmdEnabler m_enabler;

        public CCoCreateStartSignalsForDeviceOperationsCmd()
        {
            m_enabler = new CCoCreateStartSignalsForDeviceOperationsCmdEnabler();
        }

        public override void Execute(Object cmdParams)
        {
            TxObjectList txObjSelectedList = null;
            txObjSelectedList = TxApplication.ActiveSelection.GetItems();

            // A null or empty selection does nothing and shows no window.
            if (txObjSelectedList != null && txObjSelectedList.Count >= 1)
            {
                // Collects the message strings from every handler call so that all warnings appear
                // together after the loop, not in one window per operation.
                ArrayList invalidIdsMessage = new ArrayList();
                foreach (ITxObject item in txObjSelectedList)
                {
                    TxGripperOperation gripperOperationItem = item as TxGripperOperation;
                    TxDeviceOperation deviceOperationItem = item as TxDeviceOperation;

                    // These are two independent ifs rather than else-if, so an object that casts
                    // to both types is passed to both handlers. Objects of neither type are
                    // skipped without a message.
                    if (gripperOperationItem != null)
                    {
                        CApCreateStartSignalsForDeviceOperationsHandler.CreateStartSignalsForGripperOperations(gripperOperationItem, invalidIdsMessage);
                    }
                    if (deviceOperationItem != null)
                    {
                        CApCreateStartSignalsForDeviceOperationsHandler.CreateStartSignalsForDeviceOperations(deviceOperationItem, invalidIdsMessage);

                    }
                }

                if (invalidIdsMessage.Count > 0)
                {

                    string operationName = GetResourceManager().GetString("SIGNAL_MAPPING_LOG_MSG_WARNNING");
                    string strTitle = GetResourceManager().GetString("CREATE_DEVICE_OPERATIONS_START_SIGNALS_COMMAND_MESSAGE_TITLE");

                    // ToArray(typeof(string)) throws InvalidCastException if a handler added any
                    // entry that is not a string.
                    string[] warnings = (string[])invalidIdsMessage.ToArray(typeof(string));

                    TxErrorWindow.Show(operationName, strTitle, warnings, true);
                }
            }
        }



        #region static resources

        /// <summary>
        /// Each getter builds a new ResourceManager and looks up a fixed key. A missing key yields
        /// null.
        /// </summary>
        public override string Bitmap
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_DEVICE_OPERATIONS_START_SIGNALS_COMMAND_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_DEVICE_OPERATIONS_START_SIGNALS_COMMAND_CATEGORY");
            }
        }

        public override ITxCommandEnabler CommandEnabler
        {
            get { return m_enabler; }
        }

        public override string Description
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_DEVICE_OPERATIONS_START_SIGNALS_COMMAND_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_DEVICE_OPERATIONS_START_SIGNALS_COMMAND_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_DEVICE_OPERATIONS_START_SIGNALS_COMMAND_NAME");
            }
        }

        public override bool Licensed
        {
            get { return TxCommandLicenser.CreateDeviceStartSignalLicense; }
        }



        #endregion

        /// <summary>
        /// Returns a fresh ResourceManager on each call, so Execute builds two of them for the
        /// caption and the title.
        /// </summary>
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, this.GetType().Assembly);
        }
    }
}
