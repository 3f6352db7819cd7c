/*
 * Removes the logic behavior from the first selected component after the user confirms. Execute
 * takes the first item of the full selection and passes it to DeleteLogicBehavior, which acts only
 * on an ITxPlcLogicResource that has a LogicBehavior. If the user answers Yes and the behavior
 * reports CanBeDeleted, it deletes the behavior's XML files from the component's 3D data folder
 * and then deletes the behavior object. An exception restores the cursor and is shown in an error
 * box. Display strings come from SolroTorResources properties, and the bitmaps are fixed file
 * names.
 */
using System;
using System.Resources;
using Tecnomatix.Engineering;
using EngineeringInternalExtension;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Utilities;
using System.Drawing;
using System.Windows.Forms;


using System.IO;
using Tecnomatix.Engineering.Plc;
namespace SolroTor
{
    public sealed class CCoDeleteLBFromResourceCmd : TxButtonCommand
    {
        /// <summary>
        /// The enabler instance returned by CommandEnabler, created once in the constructor.
        /// </summary>
        private CCoDeleteLBFromResourceCmdEnabler m_enabler;

        public CCoDeleteLBFromResourceCmd()
        {
            m_enabler = new CCoDeleteLBFromResourceCmdEnabler();
        }

        /// <summary>
        /// Appends the file name directly to the path, so componentPath must already end with a
        /// backslash. DeleteLBFilesFromPath adds one before calling this.
        /// </summary>
        private string GetGmPlcPath(string componentPath)
        {
            string gmplcPath = componentPath + "gmPlc.xml";
            return gmplcPath;
        }

        private string GetGmPlcEqPath(string componentPath)
        {
            string gmplcEqPath = componentPath + "gmPlcEq.xml";
            return gmplcEqPath;
        }

        private string GetPortTablePath(string componentPath)
        {
            string portTablePath = componentPath + "PortTable.xml";
            return portTablePath;
        }


        /// <summary>
        /// A missing file is not treated as an error and is simply skipped. Exceptions from
        /// File.Delete, such as for a locked file, propagate to the caller.
        /// </summary>
        private bool DeleteLBFile(string lbFile)
        {
            bool isDeleted = true;
            if (File.Exists(lbFile))
            {
                File.Delete(lbFile);
            }
            return isDeleted;
        }
        /// <summary>
        /// A null or empty path skips all deletion. For example, a path ending in Dev becomes Dev\
        /// and then Dev\gmPlcEq.xml for equipment or Dev\gmPlc.xml otherwise. Dev\PortTable.xml is
        /// removed in both cases.
        /// </summary>
        private void DeleteLBFilesFromPath(string componentPath, ITxComponent component)
        {
            if (!string.IsNullOrEmpty(componentPath))
            {
                if (!componentPath.EndsWith("\\"))
                {
                    componentPath = componentPath + "\\";
                }
                // Equipment components use the gmPlcEq.xml name and other components use
                // gmPlc.xml, so each call removes only one of the two.
                if (component.IsEquipment)
                {
                    DeleteLBFile(GetGmPlcEqPath(componentPath));
                }
                else
                {
                    DeleteLBFile(GetGmPlcPath(componentPath));
                }
                DeleteLBFile(GetPortTablePath(componentPath));
            }
        }

        private void DeleteLBFilesFromTemporaryFolder(ITxComponent component)
        {
            string componentPath = (component as ITxStorable).Get3DDataFullPath();
            DeleteLBFilesFromPath(componentPath, component);
        }

        public void DeleteLogicBehavior(ITxComponent component)
        {
            if (component != null &&
                component is ITxPlcLogicResource)
            {
                TxPlcLogicBehavior logicBehavior = (component as ITxPlcLogicResource).LogicBehavior;

                if (logicBehavior != null)
                {
                    DialogResult dialogResult = TxMessageBox.ShowModal(SolroTorResources.DELETE_LB_FROM_RESOURCE_INFO,
                        Name, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                    // Both the user's Yes and CanBeDeleted are required. If either is missing, the
                    // files and the behavior are left untouched and no further message appears.
                    bool IsDeleted = (dialogResult == DialogResult.Yes) && logicBehavior.CanBeDeleted;
                    if (IsDeleted)
                    {

                        // oldCursor is written back on both the success path and the exception
                        // path.
                        Cursor oldCursor = Cursor.Current;
                        try
                        {
                            // Files are deleted first and the behavior object second. An exception
                            // from either step lands in the catch, and anything already deleted
                            // stays deleted.
                            DeleteLBFilesFromTemporaryFolder(component);
                            logicBehavior.Delete();
                            logicBehavior = null;
                           
                            Cursor.Current = oldCursor;
                        }
                        catch (Exception ex)
                        {
                            Cursor.Current = oldCursor;
                            // Shows the exception message modally, with the command name as the
                            // caption. The exception is not rethrown.
                            TxMessageBox.ShowModal(ex.Message, Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }
                }
            }
        }
        public override void Execute(Object cmdParams)
        {
            TxObjectList objSelectedItems = TxApplication.ActiveSelection.GetAllItems();
            // Only the first selected item is processed. An item that is not an ITxComponent
            // becomes null, which DeleteLogicBehavior ignores.
            ITxComponent component = objSelectedItems[0] as ITxComponent;
            DeleteLogicBehavior(component);
        }

        #region static resources

        public override string Name
        {
            get { return SolroTorResources.DELETE_LB_FROM_RESOURCE_NAME; }
        }

        public override string Description
        {
            get { return SolroTorResources.DELETE_LB_FROM_RESOURCE_DESCRIPTION; }
        }
        public override string Tooltip
        {
            get { return SolroTorResources.DELETE_LB_FROM_RESOURCE_TOOLTIP; }
        }
        /// <summary>
        /// Bitmap and LargeBitmap return fixed file names, not resource strings.
        /// </summary>
        public override string Bitmap
        {
            get { return "DeleteLBFromResource.bmp"; }
        }

        public override string LargeBitmap
        {
            get { return "DeleteLBFromResourceLarge.png"; }
        }
        public override string Category
        {
            get { return SolroTorResources.DELETE_LB_FROM_RESOURCE_CATEGORY; }
        }
        public override ITxCommandEnabler CommandEnabler
        {
            get { return m_enabler; }
        }

        public override bool Licensed
        {
            get { return TxCommandLicenser.AddLBToResourceLicense; }
        }

        #endregion
    }
}
