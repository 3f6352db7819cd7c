/*
 * Exports the PLC modules passed in as command parameters, after a warning when any of them holds
 * statement entries. Execute resolves the parameter objects to modules through
 * GetModulesFromParams and scans the modules for entries of the TxPlcModuleStatement type. Unless
 * the user declines the Yes/No warning, it hands the whole list to
 * CApEPMImportExportModuleApp.ExportModules. When no module is resolved, nothing is shown or
 * exported.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;

using Tecnomatix.Engineering;
using COMMANDPARAMSLib;

using SolroTor.ImportExportModules;

namespace SolroTor
{
    public class CCoExportPlcModuleCmd : TxButtonCommand
    {
        public override string Category
        {
            get { return SolroTorResources.EXPORT_IMPORT_MODULE_CMD_CATEGORY; }
        }

        public override void Execute(object cmdParams)
        {
            TxObjectList<ITxPlcModule> resoruces = GetModulesFromParams(cmdParams);

            // An empty list, such as when no parameter resolves to a module, ends the command
            // silently.
            if (resoruces.Count > 0)
            {
                bool containsCommentedCode = false;
                // One TxPlcModuleStatement entry in any module is enough to raise the warning, so
                // the scan stops at the first one found.
                foreach (ITxPlcModule module in resoruces)
                {
                    ITxPlcModuleEntry commentedCode = module.PlcEntries.FirstOrDefault(entry => entry is Tecnomatix.Engineering.PrivateImplementationDetails.TxPlcModuleStatement);
                    if (commentedCode != null)
                    {
                        containsCommentedCode = true;
                        break;
                    }
                }
                // Defaults to Yes so the export runs without a prompt when no such entry exists.
                // Answering No cancels the export for every module, not only for the ones with
                // such entries.
                DialogResult commentedCodeResult = DialogResult.Yes;
                if (containsCommentedCode)
                {
                    commentedCodeResult = TxMessageBox.Show(SolroTorResources.EXPORT_MODULES_WARNING, this.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                }
                if (commentedCodeResult == DialogResult.Yes)
                {
                    CApEPMImportExportModuleApp exportApp = new CApEPMImportExportModuleApp(this);
                    exportApp.ExportModules(resoruces);
                }
            }
        }

        /// <summary>
        /// Each parameter object is dumped to its id string and resolved with
        /// TxConvertor.tID2Object. Objects that give no id, don't resolve, or aren't ITxPlcModule
        /// are dropped. Parameters that aren't ICoMultipleObjectParams give an empty list, as does
        /// a null collection.
        /// </summary>
        private TxObjectList<ITxPlcModule> GetModulesFromParams(object cmdParams)
        {
            ICoMultipleObjectParams multipleObjParams = cmdParams as ICoMultipleObjectParams;

            TxObjectList<ITxPlcModule> txObjModules = new TxObjectList<ITxPlcModule>();

            if (multipleObjParams != null)
            {
                ITApiObjCollection paramsColl = null;
                multipleObjParams.GetObjList(ref paramsColl);

                if (paramsColl != null)
                {
                    // The collection count is read once into i before the loop starts.
                    for (int i = paramsColl.Count, j = 0; j < i; j++)
                    {
                        ITApiObj comApiObj = paramsColl[j];
                        string tid = null;
                        comApiObj.DumpToString(ref tid);

                        if (tid != null)
                        {
                            ITxObject txObj = EngineeringInternalExtension.TxConvertor.tID2Object(tid);
                            if( txObj != null && txObj is ITxPlcModule )
                            {
                                txObjModules.Add( txObj as ITxPlcModule );
                            }
                        }
                    }
                }
            }

            return txObjModules;
        }

        public override string Name
        {
            get { return SolroTorResources.EXPORT_MODULE_CMD_NAME; }
        }

        public override bool Licensed
        {
            get { return TxCommandLicenser.ImportExportModuleLicense; }
        }
    }

}
