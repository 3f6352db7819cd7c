/*
 * Copies a user-chosen XML file to "gmPlc.xml" in the folder of the first selected object's 3D
 * data, but only after it passes schema validation. Browsing fills the path text box. The OK
 * handler then checks that the file exists, resolves the target folder and asks before
 * overwriting. Resolving the folder takes the selection's internal id and the eMS session id, and
 * with them looks up the 3D representation's file name through the EMPMODELLib COM objects. Every
 * user-facing string comes from the one resource manager made in the constructor.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Planning;
using System.Reflection;
using System.Xml.Schema;
using EMPTYPELIBRARYLib;
using EMPMODELLib;
using COMMANDPARAMSLib;
using APIOBJLib;


namespace SolroTor
{
    public partial class CUiImportContentForm : Form
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Created in the constructor and read by every handler and message box, so it must exist
        /// before any button is clicked.
        /// </summary>
        System.Resources.ResourceManager m_ResourceManager = null;
        public CUiImportContentForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            //Init RM
            //
            m_ResourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
            // The dialog title uses the same resource key as every message box caption.
            this.Text = m_ResourceManager.GetString("IMPORT_CONTENT_CMD_NAME");
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void browse_xml_btn_Click(object sender, System.EventArgs e)
        {
            string mCurrentDirectory = System.IO.Directory.GetCurrentDirectory();
            CApImportContentBrowseForFile browse = new CApImportContentBrowseForFile();
            string strFileName = browse.BrowseForFile(m_ResourceManager.GetString("IMPORT_CONTENT_SELECT_XML_FILE"));
            // An empty result, as when the browse is cancelled, leaves any earlier path in the
            // text box.
            if (strFileName.Length > 0)
            {
                textBoxXMLFile.Text = strFileName;
            }
        }

        private void ok_btn_Click(object sender, System.EventArgs e)
        {
            if (System.IO.File.Exists(textBoxXMLFile.Text))
            {
                string stmCojtDirectory = getCojtDirectory();
                // An empty string is how the folder lookup reports any failure, so a single error
                // message covers all of them.
                if (stmCojtDirectory == "")
                {
                    ShowErrorMessage(m_ResourceManager.GetString("IMPORT_CONTENT_DIRECTORY_NOT_VALID"));
                    return;
                }
                String strPath = stmCojtDirectory + "\\" + "gmPlc.xml";
                if (File.Exists(strPath) == true)
                {
                    // Button2 (Cancel) is the default, so pressing Enter keeps the existing file.
                    DialogResult DialogResult = MessageBox.Show(m_ResourceManager.GetString("IMPORT_CONTENT_OVERWRITE"), m_ResourceManager.GetString("IMPORT_CONTENT_CMD_NAME"),
                        MessageBoxButtons.OKCancel,
                         MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2);
                    if (DialogResult == DialogResult.OK)
                    {
                        CopyXMLFile(strPath);
                    }
                }
                else
                {
                    CopyXMLFile(strPath);
                }
            }
            else
            {
                ShowErrorMessage(m_ResourceManager.GetString("IMPORT_CONTENT_XML_NOT_EXIST"));
            }
        }
        private void cancel_btn_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Validates the chosen file against "gmPlc.xsd" before copying. On success it overwrites
        /// the target, reports success, closes the dialog and returns true. On failure it shows an
        /// error and leaves the dialog open so another file can be picked.
        /// </summary>
        private bool CopyXMLFile(string strXMLPath)
        {
            string XSDFilePath = "gmPlc.xsd";
            CApXMLValidator objApXMLValidator = new CApXMLValidator(XSDFilePath);
            if (objApXMLValidator.CheckXML(textBoxXMLFile.Text) == true)
            {
                // Overwrite is allowed because the caller has either confirmed the overwrite or
                // found no existing file.
                File.Copy(textBoxXMLFile.Text, strXMLPath, true);
                MessageBox.Show(m_ResourceManager.GetString("IMPORT_CONTENT_SUCCEEDED"), m_ResourceManager.GetString("IMPORT_CONTENT_CMD_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);
                Close();
                return true;
            }
            else
            {
                ShowErrorMessage(m_ResourceManager.GetString("IMPORT_CONTENT_XML_NOT_VALID"));
            }
            return false;
        }

        private void ShowErrorMessage(String strError)
        {
            MessageBox.Show(strError, m_ResourceManager.GetString("IMPORT_CONTENT_CMD_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
       }
        /// <summary>
        /// Resolves the target folder from only the first planning representation of the current
        /// selection, so something must be selected. The engineering object's platform services
        /// provider supplies the internal id that the eMS lookup needs.
        /// </summary>
        private string getCojtDirectory()
        {
            TxObjectList optionalSelection = null;
            optionalSelection = TxApplication.ActiveDocument.Selection.GetAllItems();
            if (optionalSelection.PlanningRepresentations.Count == 0)
            {
                return "";
            }

            TxPlanningObject firstSelectedItem = optionalSelection.PlanningRepresentations[0] as TxPlanningObject;
            Tecnomatix.Engineering.ITxPlatformServicesProvider iTxPlatformServicesProvider = firstSelectedItem.PlatformServicesProvider as Tecnomatix.Engineering.ITxPlatformServicesProvider;
            Tecnomatix.Engineering.ITxEmsServicesProvider emsServicesProvider = (Tecnomatix.Engineering.ITxEmsServicesProvider)iTxPlatformServicesProvider;
            int iId = emsServicesProvider.InternalId;
            int iEmsSessionId = TxApplication.ActiveDocument.eMSSessionId;

            string ResourceFileName = getCompNameDirFromEms(iId, iEmsSessionId);
            return ResourceFileName;
        }

        /// <summary>
        /// Asks the tool prototype for the object's 3D representation key, then asks that
        /// representation for its stored file name. Any exception while reading the name, or a name
        /// that is not "#"-prefixed and ".cojt"-suffixed, gives "".
        /// </summary>
        private string getCompNameDirFromEms(int internalId, int sessionId)
        {
            string retPath = "";
            EMPMODELLib.EmpToolPrototype aSearchObjStructure = new EMPMODELLib.EmpToolPrototypeClass();
            if (null != aSearchObjStructure)
            {
                EMPTYPELIBRARYLib.EmpObjectKey obj1 = new EMPTYPELIBRARYLib.EmpObjectKey();
                EMPTYPELIBRARYLib.EmpObjectKey obj2 = new EMPTYPELIBRARYLib.EmpObjectKey();
                EMPTYPELIBRARYLib.EmpContext empContext = new EMPTYPELIBRARYLib.EmpContext();
                empContext.sessionId = sessionId;
                obj1.objectId = internalId;
                obj2 = aSearchObjStructure.GetThreeDRep(ref empContext, ref obj1);

                EMPMODELLib.EmpThreeDRep empThreeDRep = new EMPMODELLib.EmpThreeDRepClass();
                if (null != empThreeDRep)
                {
                    EMPTYPELIBRARYLib.EmpObjectKey myobj = new EMPTYPELIBRARYLib.EmpObjectKey();
                    myobj.objectId = obj2.objectId;
                    try
                    {
                        retPath = empThreeDRep.get_Filename(ref empContext, ref myobj);
                    }
                    catch (System.Exception)
                    {
                        return "";
                    }
                    if (retPath.StartsWith("#") && retPath.EndsWith(".cojt"))
                    {
                        // Every "#" becomes a backslash and the system root is prepended, so
                        // "#Lib#A.cojt" becomes root + "\Lib\A.cojt".
                        retPath = retPath.Replace("#", "\\");
                        retPath = retPath.Insert(0, TxApplication.SystemRootDirectory);
                    }
                    else
                    {
                        retPath = "";
                    }

                }


            }
            return retPath;
        }
    }
}
