using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;

using EngineeringInternalExtension;
using System.Reflection;
using DnCommandLicenser;


namespace SolroTor
{
    /**********************
     * Command - DnPlcSignalMappingCmd
     **********************/

    /// <summary>
    /// An implementation of TxCommand that opens a dialog box to select a mapping file and applies it to the active project.
    /// </summary>
    public class DnPlcSignalMappingCmd : TxButtonCommand
    {
        #region Constants

        /// <summary>
        /// The resource file name.
        /// </summary>
        private const string resFileName = "SolroTor.SolroTorResources";
        private const string OpenFileDialogPathStringRegKey = "OpenFileDialogPath";
        #endregion

        #region Member variables

        /// <summary>
        /// For Private Data. 
        ///1. Register and aceess the stored values in the Tx database of me.
        ///2. Only commands can write to storage. A regular .NET assembly can read the storage of a command, but not the other way around
        /// </summary>
        private TxCommandPrivateDataStorage m_storage = null;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DnPlcSignalMappingCmd()
        {
            // 1. Register myself to the Tx database.
            // 2. Only commands can write to storage. A regular .NET assembly can read the storage of a command, but not the other way around
            m_storage = new TxCommandPrivateDataStorage(this);
        }
        #endregion

        #region ITxButtonCommand interface
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="cmdParams"></param>
        public override void Execute(object cmdParams)
        {
            if (TxAssemblyInfoEx.IsExcelInstalled(true, ""))
            {
                System.Windows.Forms.Cursor currCursor = System.Windows.Forms.Cursor.Current;
                try
                {
                    // Open Dialog enabling the user to navigate to the MappingTemplate file.
                    using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                    {

                    // Set last retrieved directory as the initial directory.
                    string initialDirectory;

                    if (m_storage.TryGetStringValue(OpenFileDialogPathStringRegKey, out initialDirectory))
                    {
                        if (!System.IO.Directory.Exists(initialDirectory))
                            initialDirectory = Tecnomatix.Engineering.TxApplication.InstallationDirectory + "\\PLC\\MappingTemplates";
                    }
                    else
                    {
                        initialDirectory = Tecnomatix.Engineering.TxApplication.InstallationDirectory + "\\PLC\\MappingTemplates";
                    }

                    dialog.InitialDirectory = initialDirectory;

                    dialog.DefaultExt = "xls";
                    dialog.Filter = "Excel Files (*.xls;*.xlsx;*.xlsm)|*.xls;*.xlsx;*.xlsm";

                    // Modify signals mechanism.
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Cursor.Current = Cursors.WaitCursor;

                        string directory = System.IO.Path.GetDirectoryName(dialog.FileName);
                        m_storage.SetStringValue(OpenFileDialogPathStringRegKey, directory);

                        // Ready for the real deal commit functionality.
                        DnPlcSignalMappingApp cmd = new DnPlcSignalMappingApp();

                        cmd.Initialize();

                        // Make the writer an undoable command. Main use: Rollback at a specific level is available after the operation is committed.
                        TxApplication.ActiveUndoManager.StartTransaction();

                        try
                        {
                            // Apply the mapping changes to the active "Plc" project.
                            cmd.ApplyMapping(dialog.FileName, true);
                        }
                        finally
                        {
                            TxApplication.ActiveUndoManager.EndTransaction();

                            cmd.Uninitialize();
                        }

                        Cursor.Current = currCursor;
                    }
                    }
                }
                catch (Exception exp)
                {
                    Cursor.Current = currCursor;

                    // Get pre-defined error message.
                    ResourceManager resManager = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                    string message = resManager.GetString("SIGNAL_MAPPING_USER_MSG_FAILED_WRITE_LOG_GENERAL_ERROR")
                        + ": " + exp.Message;

                    string caption = resManager.GetString("SIGNAL_MAPPING_MESSAGE_BOX_CAPTION");

                    TxMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Gets the command category.
        /// </summary>
        public override string Category
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, this.GetType().Assembly);
                return resManager.GetString("SIGNAL_MAPPING_CATEGORY");
            }
        }

        /// <summary>
        /// Gets the command description.
        /// </summary>
        public override string Description
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, this.GetType().Assembly);
                return resManager.GetString("SIGNAL_MAPPING_DESCRIPTION_NEW");
            }
        }


        /// <summary>
        /// Gets the command UI name.
        /// </summary>
        public override string Name
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, this.GetType().Assembly);
                return resManager.GetString("SIGNAL_MAPPING_NAME");
            }
        }

        /// <summary>
        /// Gets the command icon file.
        /// </summary>
        public override string Bitmap
        {
            get
            {
                return "SignalMapping.bmp";
            }
        }

        /// <summary>
        /// Gets the command icon file.
        /// </summary>
        public override string LargeBitmap
        {
            get
            {
                return "SignalMapping_large.png";
            }
        }

        #endregion
    }

}
