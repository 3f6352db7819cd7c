/*
 * Dialog that lists the selected logic resources that have a logic behavior and connects their
 * signals. On Load it fills the grid from the current selection. OK wraps all connections in one
 * undo transaction and runs CApConnectSignalsToLBHandler on every listed resource, either through
 * the translation table or directly depending on the checkbox. It then shows any returned warnings
 * and closes, while Cancel just closes.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using SolroTor.LBEditor;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;

namespace SolroTor
{
    /// <summary>
    /// This is the dialog box that mange the "Connect Signals to LB" command.
    /// The dialog displays the Logic Resources in the selection.
    /// If there is a Logic model then the user can connect the signals to the 
    /// Logic model. using the checkbox, you can select connection by means of 
    /// the translation table
    /// </summary>
    public class CUiConnectSignalsToLBDlg : TxForm
    {
        // UI 
        private System.Windows.Forms.Label m_resourcesLabel;
        /// <summary>
        /// When checked, OK uses the translation-table variants of the entry and exit connection
        /// methods.
        /// </summary>
        private System.Windows.Forms.CheckBox m_translationTableCheckBox;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        /// <summary>
        /// Holds the resources to process; OK iterates over every row, not only the rows the user
        /// has selected.
        /// </summary>
        private Tecnomatix.Engineering.Ui.TxObjGridCtrl m_resourceGridCtrl;
        /// <summary>
        /// Used only for the warning box title, read from CONNECT_SIGNALS_TO_LB_CMD_NAME.
        /// </summary>
        private ResourceManager m_ResourceManager;
        // Validators
        private CApLogicBehaviourValidator m_logicBehaviourValidator;
        private TxTypeFilterValidator m_typeFilterValidator;
        // Designer variable
        private System.ComponentModel.Container components = null;
        #region Constuctors
        /// <summary>
        /// Default ctor
        /// </summary>
        public CUiConnectSignalsToLBDlg()
        {
            // The filter accepts only ITxPlcLogicResource objects and is shared by both validators
            // built here.
            TxTypeFilter typeFilter = new TxTypeFilter(
                typeof(Tecnomatix.Engineering.Plc.ITxPlcLogicResource)
            );
            m_typeFilterValidator = new TxTypeFilterValidator(typeFilter);
            m_logicBehaviourValidator = new CApLogicBehaviourValidator(typeFilter);
            InitializeComponent();
            // Load resources
            m_ResourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources",
                this.GetType().Assembly);
        }

        #endregion

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Intializes the UI
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CUiConnectSignalsToLBDlg));
            m_resourcesLabel = new System.Windows.Forms.Label();
            m_translationTableCheckBox = new System.Windows.Forms.CheckBox();
            m_okButton = new System.Windows.Forms.Button();
            m_cancelButton = new System.Windows.Forms.Button();
            m_resourceGridCtrl = new TxObjGridCtrl();
            SuspendLayout();
            // 
            // m_resourcesLabel
            // 
            resources.ApplyResources(m_resourcesLabel, "m_resourcesLabel");
            m_resourcesLabel.Name = "m_resourcesLabel";
            // 
            // m_translationTableCheckBox
            // 
            resources.ApplyResources(m_translationTableCheckBox, "m_translationTableCheckBox");
            m_translationTableCheckBox.Name = "m_translationTableCheckBox";
            // 
            // m_okButton
            // 
            resources.ApplyResources(m_okButton, "m_okButton");
            m_okButton.Name = "m_okButton";
            m_okButton.Click += new System.EventHandler(m_okButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(m_cancelButton, "m_cancelButton");
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Click += new System.EventHandler(m_cancelButton_Click);
            // 
            // m_resourceGridCtrl
            // 
            resources.ApplyResources(m_resourceGridCtrl, "m_resourceGridCtrl");
            m_resourceGridCtrl.BorderStyle = BorderStyle.FixedSingle;
            m_resourceGridCtrl.ChangeGeneralSelection = false;
            m_resourceGridCtrl.CurrentRow = -1;
            m_resourceGridCtrl.EnableMultipleSelection = true;
            m_resourceGridCtrl.EnableRecurringObjects = false;
            m_resourceGridCtrl.ListenToPick = false;
            m_resourceGridCtrl.Name = "m_resourceGridCtrl";
            m_resourceGridCtrl.PickLevel = TxPickLevel.All;
            m_resourceGridCtrl.ReadOnly = false;
            m_resourceGridCtrl.ValidatorType = TxValidatorType.NoValidation;
            m_resourceGridCtrl.SetValidator(m_logicBehaviourValidator);
            // 
            // CUiConnectSignalsToLBDlg
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(m_resourceGridCtrl);
            Controls.Add(m_cancelButton);
            Controls.Add(m_okButton);
            Controls.Add(m_translationTableCheckBox);
            Controls.Add(m_resourcesLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CUiConnectSignalsToLBDlg";
            Load += new EventHandler(CUiConnectSignalsToLBDlg_Load);
            ResumeLayout(false);
        }

        /// <summary>
        /// Fills the resources in the Control according to selection
        /// </summary>
        private void FillResources()
        {
            // Reads the selection once, at Load; later changes to the selection are not reflected
            // in the grid.
            TxObjectList selectedObjects = null;
            selectedObjects = TxApplication.ActiveSelection.GetItems();
            if (selectedObjects != null)
            {
                foreach (ITxObject obj in selectedObjects)
                {
                    // Objects that are not logic resources, or that have no logic behavior, are
                    // left out of the grid.
                    ITxPlcLogicResource plcLogicResource = obj as ITxPlcLogicResource;
                    if (plcLogicResource != null)
                    {
                        try
                        {
                            if ((plcLogicResource.LogicBehavior) != null)
                            {
                                m_resourceGridCtrl.AppendObject(obj);
                            }
                        }
                        catch (TxInvalidObjectException ex)
                        {
                            // A resource whose logic behavior cannot be read is logged and skipped
                            // so the rest of the selection still loads; other exception types are
                            // not caught.
                            TxEngineeringDataInternal.WriteErrorMessageToLog("Error getting Logic behavior from \"" + obj.Name + "\", exception: " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows warning message to the user.
        /// </summary>
        private void ShowWarningMessage(string strWarning)
        {
            MessageBox.Show(strWarning, m_ResourceManager.GetString("CONNECT_SIGNALS_TO_LB_CMD_NAME"),
                 MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
        }

        #region Event Handling Functions
        /// <summary>
        /// Handles the ok button. All the signals are connected to the 
        /// entries of the selected resources
        /// </summary>
        private void m_okButton_Click(object sender, EventArgs e)
        {
            // All connections for all rows form one undo step, ended just before the dialog
            // closes.
            TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
            // One handler instance is used for every row, and its warnings are read only after all
            // rows are processed.
            CApConnectSignalsToLBHandler signalHandler = new CApConnectSignalsToLBHandler();
            if (m_translationTableCheckBox.Checked)
            {
                for (int i = 0; i < m_resourceGridCtrl.Count; i++)
                {
                    // The cast relies on FillResources having put only logic resources into the
                    // grid.
                    ITxPlcLogicResource plcLogicResource = (ITxPlcLogicResource)m_resourceGridCtrl.GetObject(i);
                    // Entries are connected before exits for each resource.
                    signalHandler.ConnectResourceEntriesTranslationTable(plcLogicResource);
                    signalHandler.ConnectResourceExitsTranslationTable(plcLogicResource);
                }
            }
            else
            {
                for (int i = 0; i < m_resourceGridCtrl.Count; i++)
                {
                    ITxPlcLogicResource plcLogicResource = (ITxPlcLogicResource)m_resourceGridCtrl.GetObject(i);
                    signalHandler.ConnectResourceEntries(plcLogicResource);
                    signalHandler.ConnectResourceExits(plcLogicResource);
                }
            }
            // An empty string means no warnings; otherwise the warning text appears in one message
            // box before the transaction ends.
            if (signalHandler.GetWarningMessages() != "")
            {
                ShowWarningMessage(signalHandler.GetWarningMessages());
            }

            }
            finally
            {
                TxApplication.ActiveUndoManager.EndTransaction();
            }
            // The dialog closes only after the transaction has ended.
            Close();
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        private void m_cancelButton_Click(object sender, EventArgs e)
        {
            // Closes without starting an undo transaction.
            Close();
        }

        /// <summary>
        /// When the dialog is loaded, resources are filled.
        /// </summary>
        private void CUiConnectSignalsToLBDlg_Load(object sender, EventArgs e)
        {
            FillResources();
            // Focus goes to the grid once it is filled.
            m_resourceGridCtrl.Focus();
        }

        #endregion
    }
}
