/*
 * Dialog that lists the poses of the first given device with checkboxes. On OK it makes sure every
 * device has a logic behavior, then for each checked pose name it updates or creates the matching
 * move-to-pose action and at-pose sensor on every device that has a pose of that name. Pose names
 * are the only link between the list and the devices, so on load several devices must share the
 * same pose names. The Jump button moves devices to the selected pose, and a running count of
 * checked items enables OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using SolroTor;
using Tecnomatix.Engineering.Plc;

namespace SolroTor
{
    /// <summary>
    /// Expects a non-empty device array: the first device supplies the listed poses, and every
    /// device is matched to the list by pose name.
    /// </summary>
    public class CUiCreateLBPoseActionAndSensorsDlg : TxForm
    {
        private ListView m_deviceListView;
        private Label m_devicePoseLabel;
        private CheckBox m_createConnectSignalsCheckBox;
        private Button m_jumpButton;
        private Button m_okButton;
        private Button m_cancelButton;
        /// <summary>
        /// Running count of checked list items, kept by DeviceListView_ItemCheck; OK is enabled
        /// only while it is above zero.
        /// </summary>
        private int m_checkedItems;
        private System.Resources.ResourceManager m_ResourceManager;
        private ITxDevice[] m_devices;
        /// <summary>
        /// Collects one line per existing action or sensor found during OK, each line prefixed by a
        /// newline; it is shown once and then cleared.
        /// </summary>
        private String m_warningMessage;
        private System.ComponentModel.Container components = null;

        public CUiCreateLBPoseActionAndSensorsDlg(ITxDevice[] devices)
        {
            InitializeComponent();
            m_devices = devices;
            m_warningMessage = "";
            // Reads the dialog's warning texts and the message box caption from the
            // SolroTorResources string table in this assembly.
            m_ResourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CUiCreateLBPoseActionAndSensorsDlg));
            this.m_deviceListView = new System.Windows.Forms.ListView();
            this.m_devicePoseLabel = new System.Windows.Forms.Label();
            this.m_createConnectSignalsCheckBox = new System.Windows.Forms.CheckBox();
            this.m_jumpButton = new System.Windows.Forms.Button();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_deviceListView
            // 
            this.m_deviceListView.CheckBoxes = true;
            this.m_deviceListView.FullRowSelect = true;
            this.m_deviceListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            resources.ApplyResources(this.m_deviceListView, "m_deviceListView");
            this.m_deviceListView.MultiSelect = false;
            this.m_deviceListView.Name = "m_deviceListView";
            this.m_deviceListView.UseCompatibleStateImageBehavior = false;
            this.m_deviceListView.View = System.Windows.Forms.View.List;
            this.m_deviceListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.DeviceListView_ItemCheck);
            this.m_deviceListView.SelectedIndexChanged += new System.EventHandler(this.DeviceListView_SelectedIndexChanged);
            // 
            // m_devicePoseLabel
            // 
            resources.ApplyResources(this.m_devicePoseLabel, "m_devicePoseLabel");
            this.m_devicePoseLabel.Name = "m_devicePoseLabel";
            // 
            // m_createConnectSignalsCheckBox
            // 
            resources.ApplyResources(this.m_createConnectSignalsCheckBox, "m_createConnectSignalsCheckBox");
            this.m_createConnectSignalsCheckBox.Name = "m_createConnectSignalsCheckBox";
            // 
            // m_jumpButton
            // 
            resources.ApplyResources(this.m_jumpButton, "m_jumpButton");
            this.m_jumpButton.Name = "m_jumpButton";
            this.m_jumpButton.Click += new System.EventHandler(this.m_jumpButton_Click);
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // CUiCreateLBPoseActionAndSensorsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_jumpButton);
            this.Controls.Add(this.m_createConnectSignalsCheckBox);
            this.Controls.Add(this.m_devicePoseLabel);
            this.Controls.Add(this.m_deviceListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CUiCreateLBPoseActionAndSensorsDlg";
            this.Load += new System.EventHandler(this.CUiCreateLBPoseActionAndSensorsDlg_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region CreateAndConnect
        /// <summary>
        /// Runs all changes inside one undo transaction and closes the dialog afterwards. Example:
        /// two devices with checked poses A and B give four find-or-create passes for the action
        /// and four for the sensor, with a warning line for each one that already existed.
        /// </summary>
        private void m_okButton_Click(object sender, System.EventArgs e)
        {
            TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
            for (int j = 0; j < m_devices.Length; j++)
            {
                ITxPlcLogicResource logicResource = m_devices[j] as ITxPlcLogicResource;
                // A device without a logic behavior gets one created from default creation data
                // before its poses are processed.
                if (logicResource.LogicBehavior == null)
                {
                    ITxPlcLogicBehaviorCreation logicCreation = m_devices[j] as ITxPlcLogicBehaviorCreation;
                    TxPlcLogicBehaviorCreationData data = new TxPlcLogicBehaviorCreationData();
                    logicCreation.CreateLogicBehavior(data);
                }

                // Each checked item is matched to this device's poses by name; a device that lacks
                // that name is skipped for that item without any message.
                foreach (DataListViewItem item in m_deviceListView.CheckedItems)
                {
                    TxObjectList poses = m_devices[j].PoseList;
                    foreach (TxPose pose in poses)
                    {
                        if (item.Text.Equals(pose.Name))
                        {
                            // An existing move-to-pose action is updated rather than duplicated,
                            // and a warning line naming the device, the action and the pose is
                            // queued.
                            TxPlcLogicBehaviorMoveToPoseAction moveAction = CApCreateLBPoseActionAndSensorsHandler.FindMoveToActionForPose(logicResource, pose);
                            if (moveAction != null)
                            {
                                CApCreateLBPoseActionAndSensorsHandler.UpdateMoveToPoseAction(logicResource, moveAction);
                                String deviceHasMoveToPoseActionWarningMessage = 
                                      logicResource.Name                  + " : \"" 
                                    + moveAction.Name                     + "\"" 
                                    + m_ResourceManager.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_DEVICE_HAS_MOVE_TO_POSE_ACTION")
                                    + pose.Name   
                                    + m_ResourceManager.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_POSE");
                                m_warningMessage = m_warningMessage + "\n" + deviceHasMoveToPoseActionWarningMessage;
                            }
                            else
                            {
                                // The checkbox decides whether connect signals are requested with
                                // the new action; the same flag is passed when the sensor is
                                // created below.
                                CApCreateLBPoseActionAndSensorsHandler.CreateMoveToPoseAction(logicResource, pose, m_createConnectSignalsCheckBox.Checked);
                            }

                            TxPlcLogicBehaviorAtPoseSensorParameter atPoseSensor = CApCreateLBPoseActionAndSensorsHandler.FindAtPoseSensorForPose(logicResource, pose);
                            if (atPoseSensor != null)
                            {
                                CApCreateLBPoseActionAndSensorsHandler.UpdateAtPoseSensorParameter(logicResource, atPoseSensor);
                                String deviceHasAtPoseSensorWarningMessage = 
                                     logicResource.Name                    + " : \"" 
                                    + atPoseSensor.Name                    + "\"" 
                                    + m_ResourceManager.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_DEVICE_HAS_AT_POSE_SENSOR")
                                    + pose.Name   
                                    + m_ResourceManager.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_POSE");
                                m_warningMessage = m_warningMessage + "\n" + deviceHasAtPoseSensorWarningMessage;
                            }
                            else
                            {
                                CApCreateLBPoseActionAndSensorsHandler.CreateAtPoseSensorParameter(logicResource, pose, m_createConnectSignalsCheckBox.Checked);
                            }
                            // Stops at the first pose with this name, so a device with duplicate
                            // pose names is handled only once per checked item.
                            break;
                        }
                    }
                }
            }
            // Warnings from all devices appear in a single message box; the text is then cleared
            // so a later OK starts empty.
            if (m_warningMessage != "")
            {
                ShowWarningMessage(m_warningMessage); 
                m_warningMessage = "";
            }
            }
            finally
            {
                TxApplication.ActiveUndoManager.EndTransaction();
            }
            this.Close();
        }
        #endregion

        #region Cancellation
        private void m_cancelButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Jump
        /// <summary>
        /// Moves every device that has a pose named like the selected item to that pose's data and
        /// refreshes the display, all inside an undo transaction.
        /// </summary>
        private void m_jumpButton_Click(object sender, System.EventArgs e)
        {
            TxApplication.ActiveUndoManager.StartTransaction();
            if (m_deviceListView.SelectedItems.Count > 0)
            {
                DataListViewItem item = (DataListViewItem)m_deviceListView.SelectedItems[0];
                if (item != null)
                {
                    for (int j = 0; j < m_devices.Length; j++)
                    {
                        TxObjectList poses = m_devices[j].PoseList;
                        foreach (TxPose pose in poses)
                        {
                            if (item.Text.Equals(pose.Name))
                            {
                                m_devices[j].CurrentPose = pose.PoseData;
                                TxApplication.RefreshDisplay();
                                // Leaves only the pose loop, so the outer loop still moves the
                                // remaining devices.
                                break;
                            }
                        }
                    }
                }
                m_deviceListView.Focus();
            }
            TxApplication.ActiveUndoManager.EndTransaction();
        }
        #endregion

        private void CUiCreateLBPoseActionAndSensorsDlg_Load(object sender, System.EventArgs e)
        {
            // With more than one device, differing pose names would make list items miss on some
            // devices, so the dialog warns and closes.
            if (m_devices.Length > 1 && !CApCreateLBPoseActionAndSensorsHandler.DoesDevicesHaveSamePoseNames(m_devices))
            {
                ShowWarningMessage(m_ResourceManager.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_DEVICES_NOT_HAVE_SAME_POSES"));
    
                Close();
            }
            FillDevicePoses();
        }

        /// <summary>
        /// Jump needs a selection, so its enabled state follows whether any item is selected.
        /// </summary>
        private void DeviceListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_deviceListView.SelectedItems.Count > 0)
            {
                DataListViewItem item = (DataListViewItem)m_deviceListView.SelectedItems[0];
                if (item != null)
                {
                    m_jumpButton.Enabled = true;
                }
            }
            else
            {
                m_jumpButton.Enabled = false;
            }
        }
 
        private void DeviceListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck reports the new state before Checked changes, so the count is adjusted
            // from NewValue; an Indeterminate value leaves the count unchanged.
            if ((int)e.NewValue == (int)CheckState.Unchecked)
            {
                m_checkedItems--;
            }
            else if (e.NewValue == CheckState.Checked)
            {
                m_checkedItems++;
            }
            if (m_checkedItems > 0)
            {
                m_okButton.Enabled = true;
            }
            else
            {
                m_okButton.Enabled = false;
            }
      }

        /// <summary>
        /// Lists only the poses whose Collection is the first device itself and uses their names as
        /// item text; every item starts unchecked.
        /// </summary>
        private void FillDevicePoses()
        {
            if (m_devices[0] != null)
            {
                foreach (TxPose compPose in m_devices[0].PoseList)
                {
                    if (compPose.Collection.Equals(m_devices[0]))
                    {
                        DataListViewItem listItem = new DataListViewItem(compPose.Name);
                        listItem = (DataListViewItem)m_deviceListView.Items.Add(listItem);
                        listItem.Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a warning box with the command name as its caption and a single OK button.
        /// </summary>
        private void ShowWarningMessage(string strWarning)
        {
			MessageBox.Show(strWarning,
							m_ResourceManager.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_CMD_NAME"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button2);

        }
    }
}
