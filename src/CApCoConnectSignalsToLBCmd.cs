/*
 * Opens the dialog for connecting signals to a logic behavior. The command does no model work
 * itself and is available whenever the PLC aspect is active. The other properties read its button
 * texts from the SolroTor resource set, building a new ResourceManager on each read.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.ButtonCommandsPlugin;
using System.Resources;
using System.Reflection;

namespace SolroTor
{
    /// <summary>
    /// Button command that only opens CUiConnectSignalsToLBDlg; it does not read the selection.
    /// </summary>
    public sealed class CCoConnectSignalsToLBCmd : TxButtonCommand
    {
        const string resFileName = "SolroTor.SolroTorResources";
        /// <summary>
        /// Created once in the constructor and returned by CommandEnabler on every query.
        /// </summary>
        private CCoConnectSignalsToLBCmdEnabler m_enabler;

        public CCoConnectSignalsToLBCmd()
        {
            m_enabler = new CCoConnectSignalsToLBCmdEnabler();
        }


        /// <summary>
        /// cmdParams is ignored and no undo transaction is opened. The dialog is modeless, so
        /// Execute returns at once, and each click opens a new dialog.
        /// </summary>
        public override void Execute(object cmdParams)
        {
            CUiConnectSignalsToLBDlg dlg = new CUiConnectSignalsToLBDlg();
            dlg.Show();
        }

        public override string Bitmap
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECT_SIGNALS_TO_LB_CMD_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECT_SIGNALS_TO_LB_CMD_CATEGORY");
            }
        }

        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return m_enabler;
            }
        }

        public override string Description
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECT_SIGNALS_TO_LB_CMD_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECT_SIGNALS_TO_LB_CMD_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECT_SIGNALS_TO_LB_CMD_NAME");
            }
        }
        /// <summary>
        /// Availability follows the AutomaticConnectSignalsToLBLicense flag.
        /// </summary>
        public override bool Licensed
        {
            get
            {
                return TxCommandLicenser.AutomaticConnectSignalsToLBLicense;
            }
        }
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, base.GetType().Assembly);
        }
    }

    public class CCoConnectSignalsToLBCmdEnabler : ITxCommandEnabler
    {
        // Constructor.
        public CCoConnectSignalsToLBCmdEnabler()
        {
        }

        /// <summary>
        /// Depends only on the PLC aspect, not on the selection or on whether document data is
        /// loaded.
        /// </summary>
        public virtual Boolean Enable
        {
            get
            {
                bool bActivePLC = PLCAspectEnabler.ActivePLCAspect();
                if (bActivePLC)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
