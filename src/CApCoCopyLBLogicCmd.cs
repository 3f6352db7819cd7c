/*
 * Opens the dialog for copying logic behavior logic. It passes along a preselected logic resource
 * when exactly one suitable item is selected. Execute filters the selection by type, and the
 * enabler makes the command available whenever the PLC aspect is active, whatever the selection.
 * Button texts come from the SolroTor resource set.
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
    public sealed class CCoCopyLBLogicCmd : TxButtonCommand
    {
        const string resFileName = "SolroTor.SolroTorResources";
        private CCoCopyLBLogicCmdEnabler m_enabler;

        public CCoCopyLBLogicCmd()
        {
            m_enabler = new CCoCopyLBLogicCmdEnabler();
        }


        public override void Execute(object cmdParams) 
        {
            // Retrieve selected items
            TxTypeFilter filter = new TxTypeFilter(new Type[] { typeof(Tecnomatix.Engineering.Plc.ITxPlcLogicResource), typeof(Tecnomatix.Engineering.TxPlcConveyor) });
            // The filter keeps only logic resources and PLC conveyors, so other selected items do
            // not count toward the single-item check.
            TxObjectList selectedObjectList = TxApplication.ActiveSelection.GetFilteredItems(filter);

            // Retrieve selected LB
            Tecnomatix.Engineering.Plc.ITxPlcLogicResource logicResource = null;
            // With zero or several matching items, logicResource stays null and the dialog opens
            // without a preselected resource; e.g. selecting two logic resources passes null.
            if (selectedObjectList.Count == 1)
            {
                logicResource = (Tecnomatix.Engineering.Plc.ITxPlcLogicResource)selectedObjectList[0];
            }

            // Open dialog
            CUiCopyLBLogicDlg dlg = new CUiCopyLBLogicDlg(logicResource); 
            // The dialog is modeless, and no undo transaction is opened here.
            dlg.Show();
        }

        public override string Bitmap
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("COPY_LB_LOGIC_COMMAND_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("COPY_LB_LOGIC_COMMAND_CATEGORY");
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
                return resManager.GetString("COPY_LB_LOGIC_COMMAND_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("COPY_LB_LOGIC_COMMAND_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("COPY_LB_LOGIC_COMMAND_NAME");
            }
        }
        public override bool Licensed
        {
            get
            {
                // Availability follows the CopyLBLogicLicense flag.
                return TxCommandLicenser.CopyLBLogicLicense;
            }
        }
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, base.GetType().Assembly);
        }
    }

    public class CCoCopyLBLogicCmdEnabler : ITxCommandEnabler
    {
        // Constructor.
        public CCoCopyLBLogicCmdEnabler()
        {
        }

        /// <summary>
        /// True exactly when the PLC aspect is active; the selection is ignored, so the dialog may
        /// open with no resource.
        /// </summary>
        public virtual Boolean Enable
        {
            get
            {
                bool bActivePLC = PLCAspectEnabler.ActivePLCAspect();
                bool bEnableCommand = false;
                if (bActivePLC)
                {
                    bEnableCommand = true;
                }

                return bEnableCommand;
            }
        }
    }
}
