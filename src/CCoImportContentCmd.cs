/*
 * Adds a button command that opens the import-content dialog as a modal window. The host reads its
 * name, category, bitmap, tooltip and description from the assembly's string resources. It asks
 * the enabler held in m_enabler when the button may be pressed, and checks the ImportToLBLicense
 * flag to decide whether it is licensed. Execute itself changes no document data and opens no undo
 * transaction; whatever the dialog does happens before Execute returns.
 */
using System.Linq;
using System.Text;
using Tecnomatix.Engineering;
using EngineeringInternalExtension;

namespace SolroTor
{
    /// <summary>
    /// A class implementing the functionality of a "Import" command.
    /// </summary>
    public sealed class CCoImportContentCmd : TxButtonCommand
    {
        /// <summary>
        /// Created once with the command, so every CommandEnabler query returns the same enabler
        /// instance.
        /// </summary>
        private CCoImportContentCmdEnabler m_enabler = new  CCoImportContentCmdEnabler();
        
        /// <summary>
        /// Constructor of the command.
        /// </summary>
        public CCoImportContentCmd()
        {
        }

        /// <summary>
        /// Gets the command's name - as it should appear 
        /// in menus or buttons.
        /// </summary>
        /// <value>The command's name.</value>
        public override string Name
        {
            get
            {
                // A fresh ResourceManager is made on every read; ResourceManager.GetString returns
                // null when the key is absent, so a missing IMPORT_CONTENT_CMD_NAME entry gives a
                // null name rather than an exception.
                return this.GetResourceManager().GetString("IMPORT_CONTENT_CMD_NAME");
                
            }
        }

        /// <summary>
        /// Gets the name of the group to which the command 
        /// belongs - as it should be displayed in the GUI.
        /// </summary>
        /// <value>The commands category.</value>
        public override string Category
        {
            get
            {
                return this.GetResourceManager().GetString("IMPORT_CONTENT_CMD_CATEGORY");
                
            }
        }

        /// <summary>
        /// Gets the name of the BMP file that contains the 
        /// command's 16X16 icon image.
        /// If None, leave blank.
        /// </summary>
        /// <value>The commands bitmap.</value>
        public override string Bitmap
        {
            get
            {
                // The value is the bitmap file name stored under this key, not the image itself.
                return this.GetResourceManager().GetString("IMPORT_CONTENT_CMD_BITMAP");
                
            }
        }

        /// <summary>
        /// Gets the command's description in the ToolTip along 
        /// with the keyboard shortcut.
        /// </summary>
        /// <value>The commands tooltip.</value>
        public override string Tooltip
        {
            get
            {
                return this.GetResourceManager().GetString("IMPORT_CONTENT_CMD_TOOLTIP");
                
            }
        }

        /// <summary>
        /// Gets the command's "help line" describing the command.
        /// This description appears in the StatusBar when 
        /// hovering with the mouse over the command's button 
        /// in the GUI.
        /// </summary>
        /// <value>The commands description.</value>
        public override string Description
        {
            get
            {
                return this.GetResourceManager().GetString("IMPORT_CONTENT_CMD_DESCRIPTION");
                
            }
        }
        
        /// <summary>
        /// Gets the associated <see cref="ITxCommandEnabler"/> object
        /// that determines when the command button should be enabled.
        /// If null, the command is always enabled.
        /// </summary>
        /// <value>The command enabler.</value>
        public override ITxCommandEnabler CommandEnabler
        {
            // Never null here, so the button's state always comes from CCoImportContentCmdEnabler
            // rather than being always enabled.
            get
            {
                //return ImportContent Command Enabler object
                return this.m_enabler;                
            }
        }

        /// <summary>
        /// This method implements the specific functionality
        /// that this command performs. 
        /// </summary>
        /// <param name="cmdParams">cmdParams is a command specific value.
        /// More information can be found in the command's
        /// documentation.
        /// <remarks>
        /// <para><pre>
        /// A command creates an undo operation segment
        /// by calling:
        /// TxApplication.ActiveDocument.StartUndoOperation()
        /// when the command starts, and by calling:
        /// TxApplication.ActiveDocument.EndUndoOperation() 
        /// when the command finishes, before returning control 
        /// back to the user.
        /// </pre></para>
        /// <para>
        /// Note: if a command does not make any changes
        /// (add/change/delete) to the document, it must 
        /// not call StartUndoOperation or EndUndoOperation.
        /// </para>
        /// </remarks>
        /// </param>
        public override void Execute(object cmdParams)
        {
            //DnPlc command execute
            CUiImportContentForm importDialog = new CUiImportContentForm();
            // ShowDialog blocks until the user closes the form, so the command does not return
            // while the import dialog is open.
            importDialog.ShowDialog();
        }

        /// <summary>
        /// Gets if the user is licensed to use the functionality of this command.
        /// </summary>
        /// <value><c>true</c> if licensed; otherwise, <c>false</c>.</value>
        public override bool Licensed
        {
            // The license flag is read on every query rather than cached in the command.
            get
            {
                // return if this command is unlocked
                return TxCommandLicenser.ImportToLBLicense;
            }
        }

        /// <summary>
        /// Gets the ResourceManager with which to load
        /// strings from the assemblies resources.
        /// This assumes the resource file is named
        /// "SolroTorResources.resx".
        /// </summary>
        /// <returns></returns>
        private System.Resources.ResourceManager GetResourceManager()
        {
            // The base name must match the namespace-qualified name of the embedded resources in
            // the assembly that holds this class; if no such resource set exists, GetString throws
            // MissingManifestResourceException.
            return new System.Resources.ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
        }
    }
}
