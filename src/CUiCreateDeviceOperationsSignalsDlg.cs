/*
 * Lists a device's poses with checkboxes and generates signals, and optionally operations, for the
 * checked ones. Load fills the list, tags each item with its TxPose, leaves HOME unchecked and
 * checks the rest, then calls UiEnabler. UiEnabler sets the radio buttons and OK from the number
 * of checked items. A double click toggles the row under the cursor and jumps the device to the
 * selected pose. The isDblClick flag makes the ItemChecked handler skip UiEnabler for that toggle.
 * OK gathers the checked poses into a TxObjectList and calls the generation handler inside an undo
 * transaction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;

namespace SolroTor
{
	public class CUiCreateDeviceOperationsSignalsDlg : TxForm
	{
		/// <summary>
		/// Device whose poses are listed; the constructor reads its name for the title, so it is
		/// expected to be non-null.
		/// </summary>
		private ITxDevice m_device;
        private System.Windows.Forms.RadioButton m_signalsAndOperationradioButton;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_jumpButton;
        private System.Windows.Forms.RadioButton m_onlySignalsradioButton;
        private Label m_devicePoselabel;
        private Label m_marketPoseslabel;
        private Button m_cancelButton;
        private ListView m_deviceListView;
        private ColumnHeader m_checkBoxcolumnHeader;
        /// <summary>
        /// Set by MouseDown when a double click hits a row, and read and cleared by the ItemChecked
        /// event that the toggle raises.
        /// </summary>
        private bool isDblClick;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        #region Constructor
        /*! DnDoc
*   <MetodGroup RSSInit>
*       <Title>Jump</Title>
*       <Describe>
*           jump to the selected device
*       </Describe>
*   </MetodGroup>
*/
        private void Jump()
        {
            // Acts only on the first selected item; MultiSelect is false, so there is at most one.
            if (m_deviceListView.SelectedItems.Count > 0)
            {
                DataListViewItem item = (DataListViewItem)m_deviceListView.SelectedItems[0];

                if (item != null)
                {
                    // The Tag holds the TxPose stored by FillDevicePoses.
                    CApCreateDeviceOperationsSignalsHandler.JumpToPose(m_device, (TxPose)(item.Tag));
                }

                // Focus goes back to the list after the jump.
                m_deviceListView.Focus();
            }
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>FillDevicePoses</Title>
        *       <Describe>
        *           The function fill the device poses in the Listview control.
        *       </Describe>
        *   </MetodGroup>
        */
        private void FillDevicePoses()
        {
            // With no device, the list stays empty; UiEnabler then finds no checked items and
            // disables OK.
            if (m_device != null)                           
            {
                foreach (TxPose pose in m_device.PoseList)
                {
                    DataListViewItem lvItem = new DataListViewItem(pose.Name);
                    // Only a pose named exactly HOME (case-sensitive) starts unchecked; every
                    // other pose starts checked.
                    if (pose.Name == "HOME")
                    {
                        m_deviceListView.Items.Add(lvItem).Checked = false;
                    }
                    else
                    {
                        m_deviceListView.Items.Add(lvItem).Checked = true;
                    }
                    // Jump, OK and the selection handler all read the pose back from this Tag.
                    lvItem.Tag = pose; 
                }
            }
        }
        #endregion
        #region UIenabler
        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>UiEnabler</Title>
        *       <Describe>
        *           The function enable or disable the different radio buttons and OK button
        *       </Describe>
        *   </MetodGroup>
        */
        private void UiEnabler(bool itemChecked)
        {
            // Counts the checked rows: 0 forces only-signals and disables everything; 1 forces
            // only-signals but enables OK; more than 1 enables both radio buttons and OK.
            int checkedCount = 0;
            foreach (ListViewItem item in m_deviceListView.Items)
            {
                if (item.Checked)
                {
                    checkedCount++;
                }
            }
            if (checkedCount == 0)
            {
                m_onlySignalsradioButton.Checked = true;
                m_onlySignalsradioButton.Enabled = false;
                m_okButton.Enabled = false;
                m_signalsAndOperationradioButton.Enabled = false;
            }

            if (checkedCount == 1)
            {
                m_onlySignalsradioButton.Checked = true;
                m_onlySignalsradioButton.Enabled = false;
                m_okButton.Enabled = true;
                m_signalsAndOperationradioButton.Enabled = false;
            }
            if (checkedCount > 1)
            {
                m_onlySignalsradioButton.Enabled = true;
                m_okButton.Enabled = true;
                m_signalsAndOperationradioButton.Enabled = true;
                // From Load (itemChecked false), signals-and-operations is selected; from
                // ItemChecked (true), the user's current choice is kept. Example: poses HOME, A
                // and B give two checked rows at load, so signals-and-operations is chosen.
                if (!itemChecked)
                {
                    m_signalsAndOperationradioButton.Checked = true;
                }
            }
        }
        #endregion

        public CUiCreateDeviceOperationsSignalsDlg(ITxDevice device)
		{
			m_device = device;
	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Appends " - " and the device name to the designer title.
            this.Text = this.Text + " - "+ m_device.Name;
		}         

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CUiCreateDeviceOperationsSignalsDlg));
            this.m_onlySignalsradioButton = new System.Windows.Forms.RadioButton();
            this.m_signalsAndOperationradioButton = new System.Windows.Forms.RadioButton();
            this.m_devicePoselabel = new System.Windows.Forms.Label();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_jumpButton = new System.Windows.Forms.Button();
            this.m_marketPoseslabel = new System.Windows.Forms.Label();
            this.m_deviceListView = new System.Windows.Forms.ListView();
            this.m_checkBoxcolumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_onlySignalsradioButton
            // 
            resources.ApplyResources(this.m_onlySignalsradioButton, "m_onlySignalsradioButton");
            this.m_onlySignalsradioButton.Name = "m_onlySignalsradioButton";
            // 
            // m_signalsAndOperationradioButton
            // 
            resources.ApplyResources(this.m_signalsAndOperationradioButton, "m_signalsAndOperationradioButton");
            this.m_signalsAndOperationradioButton.Checked = true;
            this.m_signalsAndOperationradioButton.Name = "m_signalsAndOperationradioButton";
            this.m_signalsAndOperationradioButton.TabStop = true;
            // 
            // m_devicePoselabel
            // 
            resources.ApplyResources(this.m_devicePoselabel, "m_devicePoselabel");
            this.m_devicePoselabel.Name = "m_devicePoselabel";
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // m_jumpButton
            // 
            resources.ApplyResources(this.m_jumpButton, "m_jumpButton");
            this.m_jumpButton.Name = "m_jumpButton";
            this.m_jumpButton.Click += new System.EventHandler(this.JumpButton_Click);
            // 
            // m_marketPoseslabel
            // 
            resources.ApplyResources(this.m_marketPoseslabel, "m_marketPoseslabel");
            this.m_marketPoseslabel.Name = "m_marketPoseslabel";
            // 
            // m_deviceListView
            // 
            this.m_deviceListView.CheckBoxes = true;
            this.m_deviceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_checkBoxcolumnHeader});
            this.m_deviceListView.FullRowSelect = true;
            this.m_deviceListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            resources.ApplyResources(this.m_deviceListView, "m_deviceListView");
            this.m_deviceListView.MultiSelect = false;
            this.m_deviceListView.Name = "m_deviceListView";
            this.m_deviceListView.UseCompatibleStateImageBehavior = false;
            this.m_deviceListView.View = System.Windows.Forms.View.Details;
            this.m_deviceListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.m_deviceListView_ItemChecked);
            this.m_deviceListView.SelectedIndexChanged += new System.EventHandler(this.DeviceListView_SelectedIndexChanged);
            this.m_deviceListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_deviceListView_MouseDown);
            // 
            // m_checkBoxcolumnHeader
            // 
            resources.ApplyResources(this.m_checkBoxcolumnHeader, "m_checkBoxcolumnHeader");
            // 
            // CUiCreateDeviceOperationsSignalsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_deviceListView);
            this.Controls.Add(this.m_onlySignalsradioButton);
            this.Controls.Add(this.m_signalsAndOperationradioButton);
            this.Controls.Add(this.m_devicePoselabel);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_jumpButton);
            this.Controls.Add(this.m_marketPoseslabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CUiCreateDeviceOperationsSignalsDlg";
            this.Deactivate += new System.EventHandler(this.CUiCreateDeviceOperationsSignalsDlg_Deactivate);
            this.Load += new System.EventHandler(this.CUiCreateDeviceOperationsSignalsDlg_Load);
            this.ResumeLayout(false);

		}
		#endregion
        #region Event handling

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>JumpButton_Click</Title>
        *       <Describe>
        *           On Jump button is clicked event
        *       </Describe>
        *   </MetodGroup>
        */
        private void JumpButton_Click(object sender, System.EventArgs e)
        {
            Jump();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>OkButton_Click</Title>
        *       <Describe>
        *           This function generates signals, and optionally operations, for the device.
        *           The generation is done for a TxObjectList of all the checked poses.
        *           If the generation fails a meassage box is displayed, otherwise the dialog will be closed.
        *       </Describe>
        *   </MetodGroup>
        */
        private void OkButton_Click(object sender, System.EventArgs e)
        {
            // Collects the checked poses in list order; unchecked poses, including HOME by
            // default, are left out.
            TxObjectList objectList = new TxObjectList();
            foreach (DataListViewItem item in m_deviceListView.CheckedItems)
            {
                objectList.Add((TxPose)(item.Tag));
            }
            TxApplication.ActiveUndoManager.StartTransaction();
            // The third argument is true when signals-and-operations is chosen, so operations are
            // generated along with the signals.
            if (CApCreateDeviceOperationsSignalsHandler.GenerateSignalsAndOrOperations(m_device, objectList, m_signalsAndOperationradioButton.Checked))
            {
                // On success the transaction is ended and the dialog closes.
                TxApplication.ActiveUndoManager.EndTransaction();
                this.Close();
            }
            else
            {
                // On failure an error box is shown, the transaction is still ended and the dialog
                // stays open.
                ResourceManager resources = new ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                string message = resources.GetString("CREATE_TARGET_OPERATION_MESSAGE");
                string caption = resources.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_NAME");
                TxMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                TxApplication.ActiveUndoManager.EndTransaction();
            }
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>CancelButton_Click</Title>
        *       <Describe>
        *           Closes the dialog.
        *       </Describe>
        *   </MetodGroup>
        */
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>DeviceListView_SelectedIndexChanged</Title>
        *       <Describe>
        *           Selected Index Changed event
        *       </Describe>
        *   </MetodGroup>
        */
        private void DeviceListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_deviceListView.SelectedItems.Count > 0)
            {
                DataListViewItem item = (DataListViewItem)m_deviceListView.SelectedItems[0];

                // Jump is enabled only when the selected item's pose is still in the device's pose
                // list; otherwise the button keeps its previous state.
                if (item != null && m_device.PoseList.Contains(item.Tag as TxPose))
                {
                    m_jumpButton.Enabled = true;
                }
            }
            else
            {
                // No selection disables Jump.
                m_jumpButton.Enabled = false;
            }
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_device_DeviceCompiled</Title>
        *       <Describe>
        *           DeviceCompiled event handler.
        *           Closes the dialog in case of a TxException being thrown.
        *       </Describe>
        *   </MetodGroup>
        */
        private void m_device_DeviceCompiled(object sender, TxDevice_DeviceCompiledEventArgs args)
        {
            // Closes the dialog when the compiled device has no links, or when reading its links
            // raises a TxException.
            ITxDevice txDevice = (ITxDevice)sender;
            try
            {
                if (txDevice != null && txDevice.Links.Count == 0)
                {
                    this.Close();
                }
            }
            catch(TxException)
            {
                this.Close();
            }
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>CUiCreateDeviceOperationsSignalsDlg_Deactivate</Title>
        *       <Describe>
        *          UiDeactivate event handler.
        *          Clears the poses selection.
        *       </Describe>
        *   </MetodGroup>
        */
        private void CUiCreateDeviceOperationsSignalsDlg_Deactivate(object sender, EventArgs e)
        {
            // Losing activation clears the selection, so Jump has no item to act on.
            m_deviceListView.SelectedItems.Clear();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_deviceListView_MouseDown</Title>
        *       <Describe>
        *           Handles a double click.
        *           Toggles the check state of the pose under the cursor and calles Jump().
        *       </Describe>
        *   </MetodGroup>
        */
        private void m_deviceListView_MouseDown(object sender, MouseEventArgs e)
        {
            // Only presses with more than one click are handled here; single clicks keep the
            // list's normal checkbox behavior.
            if (e.Clicks > 1)
            {
                isDblClick = true;
                // Hit-tests the press position to find the row under the cursor.
                ListViewHitTestInfo hitInfo = m_deviceListView.HitTest(e.X, e.Y);
                ListViewItem item = hitInfo.Item;
                if (item != null)
                {
                    // Toggling raises ItemChecked, which sees isDblClick set, clears it and skips
                    // UiEnabler.
                    item.Checked = !item.Checked;
                    isDblClick = true;
                }
                else
                {
                    // No row was hit, so no toggle follows and the flag is cleared at once.
                    isDblClick = false;
                }

                // Jump runs whether or not a row was hit and acts on the selected item, if any.
                Jump();
            }
        }
        #endregion
        #region CUiCreateDeviceOperationsSignalsDlg_Load
        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>CUiCreateDeviceOperationsSignalsDlg_Load</Title>
        *       <Describe>
        *          Load event handler.
        *          Fills in the poses list in the dialog and initializes the window.
        *       </Describe>
        *   </MetodGroup>
        */
        private void CUiCreateDeviceOperationsSignalsDlg_Load(object sender, EventArgs e)
        {
            // The list must be filled first, because UiEnabler counts its checked items.
            FillDevicePoses();
            UiEnabler(false);
        }
	    #endregion

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_deviceListView_ItemChecked</Title>
        *       <Describe>
        *           ItemChecked event handler.
        *           Enables/disables buttons depending on items checked.
        *       </Describe>
        *   </MetodGroup>
        */
        private void m_deviceListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // The flag is true only for the toggle made by a double click; it is reset so the next
            // check change runs UiEnabler again.
            if (!isDblClick)
            {
                UiEnabler(true);
            }
            else
            {
                isDblClick = false;
            }
        }
	}
}
