/*
 * Provides a button command that opens a non-modal module editor window for the PLC module carried
 * in the command parameters. Execute turns the parameters' signal object into a Tx object through
 * its id string. It then either activates the window already recorded for that module or creates,
 * records and shows a new one. When a window closes, its handler removes the module's record so a
 * later Execute opens a fresh window. The dictionary keyed by module instance is the only state
 * shared between these steps.
 */
using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using System.Windows;
using EngineeringInternalExtension;

namespace SolroTor.ModuleEditor
{
    using Tecnomatix.Engineering.PrivateImplementationDetails;

    /// <summary>
    /// CUiModuleEditorCmd - implement ICmd to create new Button to invoke 
    ///                      the command.
    /// </summary>
    public class CUiModuleEditorCmd : TxButtonCommand
    {
        #region Command

        public override string Category
        {
            get
            {
                return "A";
            }
        }

        public override string Name
        {
            get
            {
                return "Module Editor";
            }
        }

        public override string Tooltip
        {
            get
            {
                return "Module Editor";
            }
        }

        public override string Description
        {
            get
            {
                return "Module Editor";
            }
        }

        public override bool Licensed
        {
            get
            {
                // The command is available only when the module editor license flag is set.
                return TxCommandLicenser.ModuleEditorLicense;
            }
        }

        /// <summary>
        /// Maps each module to its open editor window; a record is added when a window opens and
        /// removed when it closes.
        /// </summary>
        private Dictionary<ITxPlcModule, CUiModuleEditorWindow> _moduleEditorByObjectDictionary;

        #endregion Command

        public CUiModuleEditorCmd()
        {
            _moduleEditorByObjectDictionary = new Dictionary<ITxPlcModule, CUiModuleEditorWindow>();
        }

        public override void Execute(object cmdParams)
        {
            // Null parameters do nothing.
            if (cmdParams != null)
            {
                var plcExpressionEditorCmdParams = cmdParams as COMMANDPARAMSLib.ICoPlcExpressionEditorCommandParams;

                COMMANDPARAMSLib.ITApiObj apiObj;
                ((plcExpressionEditorCmdParams as COMMANDPARAMSLib.ICoPlcModuleCallEditorCommandParams)).GetSignal(out apiObj);
                ITxObject txObject = GetTxObjectFromApiObj(apiObj);

                ITxPlcModule plcModule = txObject as ITxPlcModule;

                if (_moduleEditorByObjectDictionary.ContainsKey(plcModule))
                {
                    var dialog = _moduleEditorByObjectDictionary[plcModule];
                    // A null window recorded for the module is dropped and replaced by a new one.
                    if (dialog != null)
                    {
                        dialog.Activate();
                    }
                    else
                    {
                        _moduleEditorByObjectDictionary.Remove(plcModule);
                        CreateAndOpenNewDialog(plcModule, plcExpressionEditorCmdParams as COMMANDPARAMSLib.ICoPlcModuleCallEditorCommandParams);
                    }
                }
                else
                {
                    CreateAndOpenNewDialog(plcModule, plcExpressionEditorCmdParams as COMMANDPARAMSLib.ICoPlcModuleCallEditorCommandParams);
                }
            }
        }
        private void CreateAndOpenNewDialog(ITxPlcModule plcModule, COMMANDPARAMSLib.ICoPlcModuleCallEditorCommandParams cmdParams)
        {
            CUiModuleEditorWindow moudleEditorDlg = new CUiModuleEditorWindow(this, cmdParams, plcModule);
            // Subscribing before Show ties the map record to the window's lifetime, so closing it
            // frees the module for a new window.
            moudleEditorDlg.Closed += new EventHandler(moudleEditorDlg_Closed);
            _moduleEditorByObjectDictionary.Add(plcModule, moudleEditorDlg);
            moudleEditorDlg.Show();
        }

        private void moudleEditorDlg_Closed(object sender, EventArgs e)
        {
            var moduleDlg = sender as CUiModuleEditorWindow;
            // The record is removed by EditedModule, so that must be the same module instance used
            // as the key when the window was created.
            if (moduleDlg != null && moduleDlg.EditedModule != null)
            {
                moduleDlg.Closed -= new EventHandler(moudleEditorDlg_Closed);
                _moduleEditorByObjectDictionary.Remove(moduleDlg.EditedModule);
            }
        }

        /// <summary>
        /// DumpToString fills the id string, which TxConvertor.tID2Object maps to an object; null
        /// is returned when no id is produced.
        /// </summary>
        private static ITxObject GetTxObjectFromApiObj(COMMANDPARAMSLib.ITApiObj apiObj)
        {
            string triad = null;
            apiObj.DumpToString(ref triad);
            ITxObject txObject = null;
            if (triad != null)
            {
                txObject = TxConvertor.tID2Object(triad);
            }
            return txObject;
        }
    }
}
