/*
 * Exposes the PLCSIM signal export as a button command. Each Execute builds a new export dialog
 * and shows it. The enabler held by the command decides when the command is available, and
 * Licensed reports the advanced-signals license flag.
 */
using System.Windows;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using SolroTor.ExportPLCSIMSignals;
using EngineeringApp.VisualApp;
using EngineeringApp;
using SolroTor;

namespace SolroTor.ExportPLCSIMSignals
{
    public class CCoExportPlcSimSignalsCmd : TxButtonCommand
    {
        /// <summary>
        /// Created once per command object, so CommandEnabler returns the same enabler on every
        /// call.
        /// </summary>
        private ITxCommandEnabler m_enabler = new CCoExportPlcSimSignalsCmdEnabler();

        public override ITxCommandEnabler CommandEnabler
        {
            get { return m_enabler; }
        }

        public override string Category
        {
            get { return SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_CATEGORY; }
        }

        public override void Execute(object cmdParams)
        {
            // A fresh dialog is made on each run, so nothing carries over from an earlier export.
            CUiExportPlcSimSignals uiExportPlcSimSignals = new CUiExportPlcSimSignals();
            uiExportPlcSimSignals.ShowDlg();
        }

        public override string Name
        {
            get { return SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_NAME; }
        }

        public override string Bitmap
        {
            get { return SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_BITMAP; }
        }

        public override string Description
        {
            get { return SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_DESCRIPTION; }
        }

        public override bool Licensed
        {
            get
            {
                return ( TxCommandLicenser.ExportPlcSimAdvancedSignalsLicense );
            }
        }
    }
}
