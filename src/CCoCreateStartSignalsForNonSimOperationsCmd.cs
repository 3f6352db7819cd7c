/*
 * Creates start signals for the selected non-simulation operations and gathers any messages into
 * one warning window. Execute passes each selected TxNonSimOperation to
 * CApCreateStartSignalsForNonSimOperationsHandler.CreateStartSignalsForNonSimOperation together
 * with a shared ArrayList. Other objects are skipped. After the loop it shows the collected
 * strings through TxErrorWindow with a caption and title from the resources. Its enabler requires
 * the selection to consist solely of such operations.
 */
using System;
using System.Collections;
using System.Text;
using System.Resources;
using System.Drawing;
using Tecnomatix.Engineering;

using System.Windows.Forms;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Utilities;

namespace SolroTor
{
    public sealed class CCoCreateStartSignalsForNonSimOperationsCmd : TxButtonCommand
    {
        private const string resFileName = "SolroTor.SolroTorResources";
        /// <summary>
        /// The enabler instance returned by CommandEnabler, created once in the constructor.
        /// </summary>
        private CCoCreateStartSignalsForNonSimOperationsCmdEnabler m_enabler;

        public CCoCreateStartSignalsForNonSimOperationsCmd()
        {
            m_enabler = new CCoCreateStartSignalsForNonSimOperationsCmdEnabler();
        }

        public override void Execute(Object cmdParams)
        {
            TxObjectList txObjSelectedList = null;
            txObjSelectedList = TxApplication.ActiveSelection.GetItems();

            // A null or empty selection does nothing and shows no window.
            if (txObjSelectedList != null && txObjSelectedList.Count >= 1)
            {
                // Collects messages across all selected operations so that they can be shown
                // together once the loop ends.
                ArrayList invalidIdsMessage = new ArrayList();
                foreach (ITxObject item in txObjSelectedList)
                {
                    TxNonSimOperation operationItem = item as TxNonSimOperation;
                    // Objects that are not TxNonSimOperation are skipped without adding a message.
                    if (operationItem != null)
                    {
                        CApCreateStartSignalsForNonSimOperationsHandler.CreateStartSignalsForNonSimOperation(operationItem, invalidIdsMessage);
                    }
                }


                // The window appears only if at least one handler call added a message.
                if (invalidIdsMessage.Count > 0)
                {
                    string operationName = GetResourceManager().GetString("SIGNAL_MAPPING_LOG_MSG_WARNNING");
                    string strTitle = GetResourceManager().GetString("CREATE_NONSIM_OPERATIONS_START_SIGNALS_COMMAND_MESSAGE_TITLE");
                    // ToArray(typeof(string)) throws InvalidCastException if a handler stored an
                    // entry that is not a string.
                    string[] warnings = (string[])invalidIdsMessage.ToArray(typeof(string));

                    TxErrorWindow.Show(operationName, strTitle, warnings, true);
                }
            }
        }



        #region static resources

        /// <summary>
        /// Each getter constructs its own ResourceManager and returns the string for a fixed key,
        /// or null if the key is absent.
        /// </summary>
        public override string Bitmap
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_NONSIM_OPERATIONS_START_SIGNALS_COMMAND_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_NONSIM_OPERATIONS_START_SIGNALS_COMMAND_CATEGORY");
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
                return rm.GetString("CREATE_NONSIM_OPERATIONS_START_SIGNALS_COMMAND_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_NONSIM_OPERATIONS_START_SIGNALS_COMMAND_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_NONSIM_OPERATIONS_START_SIGNALS_COMMAND_NAME");
            }
        }

        public override bool Licensed
        {
            get { return TxCommandLicenser.CreateNonsimStartSignalLicense; }
        }



        #endregion

        /// <summary>
        /// Creates a new ResourceManager on each call, so Execute builds two of them for the
        /// caption and the title.
        /// </summary>
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, this.GetType().Assembly);
        }
    }
}
