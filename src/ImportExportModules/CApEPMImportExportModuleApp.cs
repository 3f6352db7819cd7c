/*
 * Imports and exports PLC modules as XML files. The parameterless overloads ask for a path through
 * file dialogs and then call the path overloads. Those call CApImportExportModulesManager under a
 * wait cursor and report through message boxes and the log. The chosen folder is stored in the
 * private data of both the export and import commands, so either dialog opens where the other left
 * off, or in the system root directory when nothing is stored. Imports that fail or throw are
 * reverted.
 */
using System;
using System.Linq;

using Tecnomatix.Engineering;
using System.Windows.Forms;

namespace SolroTor.ImportExportModules
{
    class CApEPMImportExportModuleApp
    {
        /// <summary>
        /// Tied to the command given to the constructor; used only to read the initial folder.
        /// </summary>
        private TxCommandPrivateDataStorage _privateCommandStorage;
        private CApImportExportModulesManager _importExportManager;

        private const string _COMMAND_DATA_INITIAL_FOLDER = "InitialFolder";
        /// <summary>
        /// The extension has no dot. It is used in the filter text and appended by hand when
        /// missing.
        /// </summary>
        private const string _PLC_MODULE_FILE_EXTENSION = "xml";

        /// <summary>
        /// Initializes a new instance of the <see cref="CApEPMImportExportModuleApp"/> class.
        /// </summary>
        /// <param name="cmd">The command.</param>
        public CApEPMImportExportModuleApp(ITxCommand cmd)
        {            
            _privateCommandStorage = new TxCommandPrivateDataStorage(cmd);
            _importExportManager = new CApImportExportModulesManager();
        }

        private string GetExportFilePathFromUser()
        {
            string filepath = null;
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.InitialDirectory = GetInitialFolderPath();
            // This produces a filter such as "Description (*.xml) |*.xml", where the description
            // comes from resources.
            dlg.Filter = string.Format("{0} (*.{1}) |*.{2}",
                                        SolroTorResources.EXPORT_IMPORT_MODULE_FILE_DESCRIPTION, _PLC_MODULE_FILE_EXTENSION, _PLC_MODULE_FILE_EXTENSION);

            dlg.DefaultExt = _PLC_MODULE_FILE_EXTENSION;
            dlg.AddExtension = true;
            dlg.FilterIndex = 0;
            dlg.CheckPathExists = true;
            dlg.Title = SolroTorResources.EXPORT_MODULE_CHOOSE_FILE_TITLE;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                filepath = dlg.FileName;

                // Add Extension manually because FilterIndex is not working
                if (!filepath.EndsWith("." + dlg.DefaultExt))
                {
                    filepath = filepath + "." + dlg.DefaultExt;
                }

                // save folder as initial folder
                System.IO.FileInfo file = new System.IO.FileInfo(filepath);                
                SetInitialFolderPath(file.DirectoryName);
            }

            return filepath;
        }

        private string GetImportFilePathFromUser()
        {
            string filepath = null;
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.InitialDirectory = GetInitialFolderPath();
            dlg.Filter = string.Format("{0} (*.{1}) |*.{2}",
                                        SolroTorResources.EXPORT_IMPORT_MODULE_FILE_DESCRIPTION, _PLC_MODULE_FILE_EXTENSION, _PLC_MODULE_FILE_EXTENSION);

            dlg.FilterIndex = 0;
            dlg.CheckPathExists = true;
            dlg.CheckFileExists = true;
            dlg.Title = SolroTorResources.IMPORT_MODULE_CHOOSE_FILE_TITLE;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                filepath = dlg.FileName;

                // save folder as initial folder
                System.IO.FileInfo file = new System.IO.FileInfo(filepath);                
                SetInitialFolderPath(file.DirectoryName);
            }

            return filepath;
        }

        private void SetInitialFolderPath(string folderPath)
        {
            // Save folder as initial folder for both the export and the import command
            TxCommandPrivateDataStorage exportPrivateCommandStorage = new TxCommandPrivateDataStorage(new CCoExportPlcModuleCmd());
            TxCommandPrivateDataStorage importPrivateCommandStorage = new TxCommandPrivateDataStorage(new CCoImportPlcModuleCmd());

            exportPrivateCommandStorage.SetStringValue(_COMMAND_DATA_INITIAL_FOLDER, folderPath);
            importPrivateCommandStorage.SetStringValue(_COMMAND_DATA_INITIAL_FOLDER, folderPath);
        }

        private string GetInitialFolderPath()
        {
            // Default value is Engineering installation folder
            string folderPath = null;

            try
            {
                // If no value is stored, the storage throws, and that exception selects the
                // default folder.
                folderPath = _privateCommandStorage.GetStringValue(_COMMAND_DATA_INITIAL_FOLDER);
            }
            catch (TxCommandPrivateDataValueNotStoredException)
            {
                folderPath = TxApplication.SystemRootDirectory;
            }
            
            return folderPath;
        }

        /// <summary>
        /// A null filepath (a cancelled dialog) does nothing. The success box respects
        /// executeWithUi, but the error box is shown even when it is false. Every exception is
        /// caught, so the cursor is always restored.
        /// </summary>
        public void ExportModules(TxObjectList<ITxPlcModule> modules, string filepath, bool executeWithUi = true)
        {            
            if (filepath != null)
            {
                var oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    _importExportManager.ExportModules(modules.ToList(), filepath);

                    if (executeWithUi)
                    {
                        TxMessageBox.Show(string.Format(SolroTorResources.EXPORT_MODULE_SUCCESS_STATUS_BAR_MESSAGE, filepath),
                                            SolroTorResources.EXPORT_MODULE_CMD_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception e)
                {
                    TxApplication.LogWriter.WriteErrorLine("Exporting PLC modules failed.");
                    TxApplication.LogWriter.WriteExceptionLine(e);
                    
                    TxMessageBox.Show(string.Format(SolroTorResources.EXPORT_MODULE_FAILED_STATUS_BAR_MESSAGE, filepath),
                                        SolroTorResources.EXPORT_MODULE_CMD_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Cursor.Current = oldCursor;
            }
        }

        public void ExportModules(TxObjectList<ITxPlcModule> modules)
        {            
            string filepath = GetExportFilePathFromUser();
            ExportModules(modules, filepath);
        }

        public bool ImportModules(string filepath, bool executeWithUi = true)
        {
            bool success = false;

            if (filepath != null)
            {
                var oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // Returns true only when the manager reports success and nothing throws. A
                    // false result is reverted at once.
                    success = _importExportManager.ImportModules(filepath);

                    if (!success)
                    {                        
                        _importExportManager.RevertImport();
                    }

                    if (executeWithUi) 
                    {
                        string statusBarMesssage = success ? SolroTorResources.IMPORT_MODULE_SUCCESS : SolroTorResources.IMPORT_MODULE_FAIL;                        
                        MessageBoxIcon messageBoxIcon = success ? MessageBoxIcon.Information : MessageBoxIcon.Error;
                        // On success the user picks Yes/No to see the report. On failure only OK
                        // is offered, and the report is shown anyway.
                        MessageBoxButtons messageBoxButtons = success ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;

                        // Show message to user - success + ShowReport / error
                        var showReport = TxMessageBox.Show(string.Format(statusBarMesssage, filepath),
                            SolroTorResources.IMPORT_MODULE_CMD_NAME, messageBoxButtons, messageBoxIcon);

                        if (!success || showReport == System.Windows.Forms.DialogResult.Yes)
                        {
                            _importExportManager.ShowReport();
                        }                        
                    }                    
                }
                catch (InvalidOperationException e)
                {
                    TxApplication.LogWriter.WriteErrorLine("Importing PLC modules failed - invalid xml.");
                    TxApplication.LogWriter.WriteExceptionLine(e);
                    
                    // Revert the import (xml was invalid)
                    _importExportManager.RevertImport();

                    if (executeWithUi)
                    {
                        TxMessageBox.Show(string.Format(SolroTorResources.IMPORT_MODULE_FAIL_XML_ERROR, filepath),
                                        SolroTorResources.IMPORT_MODULE_CMD_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }                    
                }
                catch (Exception e)
                {
                    TxApplication.LogWriter.WriteErrorLine("Importing PLC modules failed.");
                    TxApplication.LogWriter.WriteExceptionLine(e);
                    
                    // Revert operation
                    _importExportManager.RevertImport();

                    if (executeWithUi)
                    {
                        TxMessageBox.Show(string.Format(SolroTorResources.IMPORT_MODULE_FAILED_STATUS_BAR_MESSAGE, filepath),
                                            SolroTorResources.IMPORT_MODULE_CMD_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }                    
                }
                Cursor.Current = oldCursor;
            }

            return success;
        }

        /// <summary>
        /// Does nothing when the dialog is cancelled. Otherwise it always imports with UI messages.
        /// </summary>
        public void ImportModules()
        {
            string filepath = GetImportFilePathFromUser();

            if (filepath != null)
            {
                ImportModules(filepath);
            }
        }

        public string SaveReport()
        {
            return _importExportManager.SaveReport();
        }
    }
}
