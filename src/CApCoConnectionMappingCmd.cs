/*
 * Runs connection mapping from an Excel workbook the user picks. Execute checks that Excel is
 * installed and offers a file dialog that starts in the last used folder. It then hands the chosen
 * file to CApConnectionMappingManager, which is initialized, asked to create and connect external
 * signals inside one undo transaction, asked to show its report, and finally uninitialized. The
 * report log gets the source file name and start and end times around the mapping call. The
 * enabler allows the command only while document data is loaded and the PLC aspect is active.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.ButtonCommandsPlugin;
using Tecnomatix.Engineering.Plc;
using System.Reflection;
using System.Resources;
using System.IO;

namespace SolroTor
{
    public sealed class CCoConnectionMappingCmd : TxButtonCommand
    {
        const string resFileName = "SolroTor.SolroTorResources";
        /// <summary>
        /// Key under which the command's private storage keeps the folder of the last chosen
        /// workbook.
        /// </summary>
        const string OpenFileDialogPathStringRegKey = "OpenFileDialogPath";
        /// <summary>
        /// Bound to this command in the constructor, so the remembered folder is kept between runs
        /// of the command.
        /// </summary>
        private TxCommandPrivateDataStorage m_storage;
        private CCoConnectionMappingCmdEnabler m_enabler;

        public CCoConnectionMappingCmd()
        {
            m_enabler = new CCoConnectionMappingCmdEnabler();
            m_storage = new TxCommandPrivateDataStorage(this);
        }


        /// <summary>
        /// Nothing happens when Excel is not installed or the user cancels the file dialog.
        /// </summary>
        public override void Execute(object cmdParams)
        {            
            // Check if Excel is installed
            if (EngineeringInternalExtension.TxAssemblyInfoEx.IsExcelInstalled(true, ""))
            {

                // Open "Select Template" - dialog
                OpenFileDialog openFileDialog = new OpenFileDialog();
                String dialogPath;
                // The stored folder is used only when it is present and still exists; otherwise
                // the PLC\MappingTemplates folder under the installation directory is used.
                if (m_storage.TryGetStringValue(OpenFileDialogPathStringRegKey, out dialogPath))
                {
                    if (!System.IO.Directory.Exists(dialogPath))
                    {
                        dialogPath = TxApplication.InstallationDirectory + @"\PLC\MappingTemplates";
                    }
                }
                else
                {
                    dialogPath = TxApplication.InstallationDirectory + @"\PLC\MappingTemplates";
                }
                openFileDialog.InitialDirectory = dialogPath;
                openFileDialog.DefaultExt = "xls";
                // The filter accepts .xls, .xlsx and .xlsm workbooks.
                openFileDialog.Filter = "Excel Files (*.xls;*.xlsx;*.xlsm)|*.xls;*.xlsx;*.xlsm";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Save the selected folder for the next time
                    string fileSourceForSaving = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                    // Only the folder is stored; e.g. choosing C:\Maps\line1.xlsx stores C:\Maps.
                    m_storage.SetStringValue(OpenFileDialogPathStringRegKey, fileSourceForSaving);

                    // Initialize Excel                   
                    CApConnectionMappingManager manager = new CApConnectionMappingManager(openFileDialog.FileName);
                    // The outer finally calls Uninitialize only after Initialize has returned, and
                    // it runs even when the mapping or the report throws.
                    manager.Initialize();
                    try
                    {
                        // Start executing command
                        TxApplication.ActiveUndoManager.StartTransaction();

                        // Changed the mouse to be an hour glass
                        Cursor original = Cursor.Current;
                        // The inner finally restores the cursor and ends the transaction even if
                        // the mapping throws, so the transaction is always closed.
                        Cursor.Current = Cursors.WaitCursor;
                        try
                        {
                            //report log: save the file name for reporting
                            CApReportLog.ExternalSource = openFileDialog.FileName;
                            // The start time is recorded as the current local time converted to
                            // text.
                            CApReportLog.StartTime = System.Convert.ToString(System.DateTime.Now);

                            //Create and connect executes operation and set signals values
                            manager.CreateAndConnectExternalSignals();
                        }
                        finally
                        {
                            // Return the mouse to normal
                            Cursor.Current = original;
                            TxApplication.ActiveUndoManager.EndTransaction();
                        }
                        // Reached only when the mapping returned normally; after an exception,
                        // EndTime and the report are skipped and the exception passes on once
                        // Uninitialize has run.
                        CApReportLog.EndTime = System.Convert.ToString(System.DateTime.Now);
                        manager.ShowReport();
                    }
                    finally
                    {
                        //Uninitialize Excel
                        manager.Uninitialize();
                    }
                }
            }
        }

        public override string Bitmap
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECTION_MAPPING_COMMAND_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECTION_MAPPING_COMMAND_CATEGORY");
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
                return resManager.GetString("CONNECTION_MAPPING_COMMAND_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECTION_MAPPING_COMMAND_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECTION_MAPPING_COMMAND_NAME");
            }
        }
        /// <summary>
        /// The resource key has a double underscore, and the resource set must contain that exact
        /// key.
        /// </summary>
        public override string LargeBitmap
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CONNECTION_MAPPING_COMMAND__LARGE_BITMAP");
            }
        }
        /// <summary>
        /// Availability follows the ConnectionMappingLicense flag.
        /// </summary>
        public override bool Licensed
        {
            get
            {
                return TxCommandLicenser.ConnectionMappingLicense;
            }
        }

        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, base.GetType().Assembly);
        }
    }

    public class CCoConnectionMappingCmdEnabler : ITxCommandEnabler
    {
        /// <summary>
        /// Holds the last computed result; Enable resets it to false and recomputes it on each
        /// query.
        /// </summary>
        bool m_enableCmd;

        // Constructor.
        public CCoConnectionMappingCmdEnabler()
        {
        }

        public virtual Boolean Enable
        {
            get
            {
                // Resetting first keeps a result from an earlier query from leaking into this one.
                EnableCmd = false;
                ShouldEnable();
                return EnableCmd;
            }
        }

        private void ShouldEnable()
        {
            bool bEnableCmd = false;            

            //Check if the document is loaded
            bEnableCmd = TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded();

            //Check if we are in plc aspect
            bEnableCmd = bEnableCmd && PLCAspectEnabler.ActivePLCAspect();

            // Both conditions must hold, and the && skips the PLC aspect check when no data is
            // loaded.
            EnableCmd = bEnableCmd;
        }

        private bool EnableCmd
        {
            get { return m_enableCmd; }
            set { m_enableCmd = value; }
        }
    }
}
