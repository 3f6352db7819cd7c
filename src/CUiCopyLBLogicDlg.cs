/*
 * Copies the logic behavior of one source resource onto a list of target resources. The
 * constructor stores the source and builds two validators over one type filter, one for the source
 * edit box and one for the target grid. The target validator is tied to the current source, and
 * InitializeComponent attaches both validators to their controls, so they must exist before it
 * runs. Every edit-box and grid event ends in EnableOKButton or disables OK directly. OK warns if
 * any target already has logic, then copies inside one undo transaction while collecting messages
 * for targets that fail. It then closes the dialog and reports either success or the collected
 * errors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Utilities;
using System.Resources;

namespace SolroTor
{
    public class CUiCopyLBLogicDlg : TxForm
    {
        private System.Windows.Forms.Label fromResourcelabel;
        private System.Windows.Forms.Label toResourceslabel;
        private System.Windows.Forms.Button ok_button;
        private System.Windows.Forms.Button cancel_button;
        /// <summary>
        /// Source resource passed to the constructor; Load puts it into the edit box only when it
        /// has a logic behavior.
        /// </summary>
        private ITxPlcLogicResource m_fromResource;
        private TxObjGridCtrl m_resourceGridCtrl;
        private TxObjEditBoxCtrl m_resourceEditCtrl;
        /// <summary>
        /// Validator for the target grid; its FromResource is reassigned on every edit-box pick, so
        /// compatibility checks follow the source currently shown.
        /// </summary>
        private CApToResourceLogicValidator   m_typeToResourcesFilterValidator;
        /// <summary>
        /// Validator for the source edit box, built from the same type filter but with no source
        /// bound.
        /// </summary>
        private CApFromResourceLogicValidator m_typeFromResourcesFilterValidator;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>CUiCopyLBLogicDlg Constructor</Title>
        *       <Describe>
        *           CUiCopyLBLogicDlg Constructor.
        *       </Describe>
        *       <Param name="sourceResource">Copy source device</Param>
        *   </MetodGroup>
        */
        public CUiCopyLBLogicDlg(ITxPlcLogicResource sourceResource)
        {
            // Must be assigned before the target validator is built, since that validator receives
            // it.
            m_fromResource = sourceResource;
            
            // Filter shared by both validators, accepting objects of the ITxPlcLogicResource or
            // TxPlcConveyor types.
            TxTypeFilter toResourcesTypeFilter = new TxTypeFilter(new Type[] { typeof(ITxPlcLogicResource), typeof(TxPlcConveyor) });
            m_typeToResourcesFilterValidator   = new CApToResourceLogicValidator   (toResourcesTypeFilter, m_fromResource);
            m_typeFromResourcesFilterValidator = new CApFromResourceLogicValidator (toResourcesTypeFilter);
            
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent because it reads the controls created there; with an
            // empty edit box and an empty grid, OK starts disabled.
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>EnableOKButton</Title>
        *       <Describe>
        *           This function enables the OK button when an object is choosen and the grid list isn't empty.
        *       </Describe>
        *   </MetodGroup>
        */
        private void EnableOKButton()
        {
            // All three conditions are required: an object in the edit box, that object judged
            // valid by the edit box, and at least one grid row.
            if ((m_resourceEditCtrl.Object != null)      &&
                (m_resourceEditCtrl.IsValid()) && 
                (m_resourceGridCtrl.Count > 0))
            {
                ok_button.Enabled = true;
            }
            else
            {
                ok_button.Enabled = false;
            }
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceEditCtrl_Picked</Title>
        *       <Describe>
        *           Picked event handler.
        *           Deletes objects from the object list if they are not compatible with the from object.
        *       </Describe>
        *       <Param name="sender">The picked object</Param>
        *       <Param name="args">The picked event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceEditCtrl_Picked(object sender, TxObjEditBoxCtrl_PickedEventArgs args)
        {            
            // A pick that leaves the edit box empty skips the filtering but still refreshes OK
            // below.
            if (args.Object != null)
            {
                // Later grid entries are checked against the new source through this validator.
                m_typeToResourcesFilterValidator.FromResource = args.Object;  // To update the validator

                // Scans the rows and removes each target that is not compatible with the newly
                // picked source.
                for (int i = 0; i < m_resourceGridCtrl.Count; i++)
                {
                    if (!m_typeToResourcesFilterValidator.IsToResourceCompatibleWithFromResource(args.Object, m_resourceGridCtrl.GetObject(i)))
                    {
                        m_resourceGridCtrl.DeleteRow(i);
                        // Steps back because deleting row i shifts the next row into index i; with
                        // rows A, B, C and A removed, B is now at 0 and is checked next instead of
                        // being skipped.
                        i--;
                    }
                }
            }
            
            // Deleted rows or a cleared source can change whether OK is allowed.
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceGridCtrl_Picked</Title>
        *       <Describe>
        *           TxObjGridCtrl_Picked event handler.
        *       </Describe>
        *       <Param name="sender">The picked object</Param>
        *       <Param name="args">The picked event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceGridCtrl_Picked(object sender, TxObjGridCtrl_PickedEventArgs args)
        {
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>ok_button_Click</Title>
        *       <Describe>
        *           Click event handler.
        *           Copies logic behavior from the source resource to all the resource object in the list.
        *           If the object list copy limitation apply, displays an error window. Any other error is also displayed in the error window.
        *       </Describe>
        *       <Param name="sender">The clicked object</Param>
        *       <Param name="args">The clicked event arguments</Param>
        *   </MetodGroup>
        */
        private void ok_button_Click(object sender, System.EventArgs e)
        {
            // Holds one message per failed target; an empty list at the end selects the success
            // message.
            ArrayList errorArray = new ArrayList();
            ResourceManager resources = new ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);

            // Nothing is copied unless the edit box holds an object it considers valid; otherwise
            // an invalid-object error box is shown.
            if ((m_resourceEditCtrl.Object != null) && (m_resourceEditCtrl.IsValid()))
            {
                bool showMsgBox = false;

                //Check if logic behavior exist inside object list
                for (int i = 0; i < m_resourceGridCtrl.Count; i++)
                {
                    // Rows that are not ITxPlcLogicResource are skipped both here and in the copy
                    // loop.
                    ITxPlcLogicResource resource = m_resourceGridCtrl.GetObject(i) as ITxPlcLogicResource;

                    if (resource != null && resource.LogicBehavior != null)
                    {
                        // A target counts as already having logic when its behavior has at least
                        // one entry, parameter, exit, constant or action; the first such target
                        // ends the scan.
                        if (resource.LogicBehavior.Entries.Length > 0 || resource.LogicBehavior.Parameters.Length > 0 ||
                            resource.LogicBehavior.Exits.Length > 0 || resource.LogicBehavior.Constants.Length > 0 || 
                            resource.LogicBehavior.Actions.Length > 0 )
                        {
                            showMsgBox = true;
                            break;
                        }
                    }

                }

                if (showMsgBox)
                {
                    // The warning is shown once, however many targets already have logic.
                    DialogResult result = MessageBox.Show(resources.GetString("COPY_LB_CONFIRM_MESSAGE"), resources.GetString("WARNING"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                
                    if (result == DialogResult.No)
                    {
                        // Answering No returns before any change and leaves the dialog open; Yes
                        // goes on to overwrite.
                        return;
                    }
                }
 
                // All copies share one undo transaction, which is closed only after every target
                // has been tried.
                TxApplication.ActiveUndoManager.StartTransaction();
                for (int i = 0; i < m_resourceGridCtrl.Count; i++)
                {
                    // Each target has its own try, so one failure adds a message and the loop goes
                    // on to the next target.
                    try
                    {
                        ITxPlcLogicResource resource = m_resourceGridCtrl.GetObject(i) as ITxPlcLogicResource;

                        // The source is read from the edit box rather than from m_fromResource, so
                        // the object the user picked is the one copied.
                        if (resource != null)
                        {         
                            (m_resourceEditCtrl.Object as ITxPlcLogicResource).CopySelfLogicToOtherLogicResource(resource);
                        }
                    }
                    catch (TxCopyLogicResourceTargetNotDeviceException)
                    {
                        // This message does not name the target.
                        errorArray.Add(resources.GetString("TARGET_NOT_DEVICE_ERROR"));
                    }

                    catch (TxEmptyLogicBehaviorFailedException)
                    {
                        errorArray.Add(resources.GetString("EMPTY_LOGIC_BEHAVIOR_FAILED_ERROR"));
                        // After an empty-logic failure, the target is looked up again so that its
                        // storage can be reloaded.
                        ITxPlcLogicResource resource = m_resourceGridCtrl.GetObject(i) as ITxPlcLogicResource;

                        if (resource != null)
                        {
                            ITxStorable resourceStorable = resource as ITxStorable;

                            // Only storage objects that are TxLocalStorage are reloaded from the
                            // library; other kinds are left as they are.
                            TxLocalStorage resourceStorage = resourceStorable.StorageObject as TxLocalStorage;

                            if (resourceStorage != null)
                            {
                                resourceStorage.ReloadFromLibrary();
                            }

                        }
                    }

                    catch (TxJointsDoNotMatchException ex)
                    {
                         // The mismatch message is formatted with the source and target names; if
                         // either is not a logic resource, no message is added.
                         ITxPlcLogicResource source = ex.SourceObject as ITxPlcLogicResource;
                         ITxPlcLogicResource target = ex.TargetObject as ITxPlcLogicResource;

                         if (source != null && target != null)
                         {
                            string errorString = String.Format(resources.GetString("JOINTS_DO_NOT_MATCH_ERROR"), source.Name, target.Name); 
                            errorArray.Add(errorString);
                         }
                    }
                    catch (TxPosesDoNotMatchException ex)
                    {
                         // Same handling as the joints case, using the poses message.
                         ITxPlcLogicResource source = ex.SourceObject as ITxPlcLogicResource;
                         ITxPlcLogicResource target = ex.TargetObject as ITxPlcLogicResource;

                         if(source != null && target != null)
                         {
                            string errorString = String.Format(resources.GetString("POSES_DO_NOT_MATCH_ERROR"), source.Name, target.Name);
                            errorArray.Add(errorString);
                         }
                    }

                    catch (Exception ex)
                    {
                        // Any other failure contributes its raw exception message.
                        errorArray.Add(ex.Message);
                    }
                }
                // Closes the transaction on every path that reached the copy loop, including when
                // some targets failed.
                TxApplication.ActiveUndoManager.EndTransaction();
            }
            else
            {
                MessageBox.Show(resources.GetString("INVALID_OBJECT"), resources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The dialog closes before the result is shown, so the success box or error window
            // appears without it.
            this.Close();
            if (errorArray.Count == 0)
            {
                MessageBox.Show(resources.GetString("COPY_LOGIC_SUCCEEDED"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // Converts the collected messages to string[] for the error window; only strings
                // are ever added to errorArray.
                string [] errorStrings = (string [])(errorArray.ToArray(Type.GetType("System.String")));
                TxErrorWindow.Show(resources.GetString("Error"), resources.GetString("COPY_LB_RESOURCE_ERROR"), errorStrings, true);
            }                   
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>cancel_button_Click</Title>
        *       <Describe>
        *           Click event handler.
        *           Closes the dialog.
        *       </Describe>
        *       <Param name="sender">The clicked object</Param>
        *       <Param name="args">The clicked event arguments</Param>
        *   </MetodGroup>
        */
        private void cancel_button_Click(object sender, System.EventArgs e)
        {
            // Closes without copying anything.
            this.Close();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>CUiCopyLBLogicDlg_Load</Title>
        *       <Describe>
        *           Load event handler.
        *           Initialize the grid control data and sets the object and focus if the source resource is a logic resource and has logic behavior. 
        *           On error, does nothing.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void CUiCopyLBLogicDlg_Load(object sender, System.EventArgs e)
        {
            // Any exception during setup is swallowed, leaving the dialog with whatever had been
            // initialized before the failure.
            try
            {
                ResourceManager resources = new ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);

                TxGridColumnData objectColData = new TxGridColumnData();
                // The grid has a single object column whose header is the localized OBJECTS
                // string.
                objectColData.Init(resources.GetString("OBJECTS"), TxGridColumnType.TG_COLUMN_OBJECT);
                TxGridColumnDataCollection objectColDataCollection = new TxGridColumnDataCollection();
                objectColDataCollection.AddItem(objectColData);

                TxGridDescription description = new TxGridDescription();
                description.SetData(objectColDataCollection, 0);

                // The grid must be initialized with its description before any object can be
                // placed in it.
                m_resourceGridCtrl.Init(description);

                // Without a logic behavior the source is not prefilled, so OK stays disabled until
                // the user picks one.
                if (m_fromResource != null && m_fromResource.LogicBehavior != null)
                {
                    // Setting the edit box object here is what shows the constructor's source to
                    // the user.
                    m_resourceEditCtrl.Object = m_fromResource;
                    // Focus moves to the grid so the user can start adding targets.
                    m_resourceGridCtrl.Focus();
                }
            }
            catch (System.Exception)
            {
                
            }
        }
 
        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceGridCtrl_RowDeleted</Title>
        *       <Describe>
        *           TxObjGridCtrl_RowDeleted event handler.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceGridCtrl_RowDeleted(object sender, TxObjGridCtrl_RowDeletedEventArgs args)
        {
            // Removing a row may empty the grid, which disables OK.
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceEditCtrl_TypeValid</Title>
        *       <Describe>
        *           TypeValid event handler.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceEditCtrl_TypeValid(object sender, EventArgs e)
        {
            // Valid edit-box text still needs a non-empty grid for OK to be enabled.
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceEditCtrl_TypeInvalid</Title>
        *       <Describe>
        *           TypeInvalid event handler.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceEditCtrl_TypeInvalid(object sender, EventArgs e)
        {
            // Invalid edit-box text disables OK directly, without checking the grid.
            ok_button.Enabled = false;
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceGridCtrl_InvalidObjectTyped</Title>
        *       <Describe>
        *           TxObjGridCtrl_InvalidObjectTyped event handler.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceGridCtrl_InvalidObjectTyped(object sender, TxObjGridCtrl_InvalidObjectTypedEventArgs args)
        {
            // Invalid text typed into the grid disables OK regardless of the source.
            ok_button.Enabled = false;
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceGridCtrl_ValidObjectTyped</Title>
        *       <Describe>
        *           TxObjGridCtrl_ValidObjectTyped event handler.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceGridCtrl_ValidObjectTyped(object sender, TxObjGridCtrl_ValidObjectTypedEventArgs args)
        {
            // A valid grid entry re-runs the full check, so the source must still be present and
            // valid.
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>m_resourceGridCtrl_ObjectInserted</Title>
        *       <Describe>
        *           ObjectInserted event handler.
        *       </Describe>
        *       <Param name="sender">The object</Param>
        *       <Param name="args">The event arguments</Param>
        *   </MetodGroup>
        */
        private void m_resourceGridCtrl_ObjectInserted(object sender, TxObjGridCtrl_ObjectInsertedEventArgs args)
        {
            // The first inserted target can enable OK once a valid source is present.
            EnableOKButton();
        }

        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>Dispose</Title>
        *       <Describe>
        *           Clean up any resources being used.
        *       </Describe>
        *       <Param name="disposing">Disposing the object</Param>
        *   </MetodGroup>
        */
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only on an explicit dispose, not from the finalizer
            // path.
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
        /*! DnDoc
        *   <MetodGroup RSSInit>
        *       <Title>InitializeComponent</Title>
        *       <Describe>
        *           Required method for Designer support - do not modify
        *           the contents of this method with the code editor.
        *       </Describe>
        *   </MetodGroup>
        */
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CUiCopyLBLogicDlg));
            this.fromResourcelabel = new System.Windows.Forms.Label();
            this.toResourceslabel = new System.Windows.Forms.Label();
            this.ok_button = new System.Windows.Forms.Button();
            this.cancel_button = new System.Windows.Forms.Button();
            this.m_resourceGridCtrl = new Tecnomatix.Engineering.Ui.TxObjGridCtrl();
            this.m_resourceEditCtrl = new Tecnomatix.Engineering.Ui.TxObjEditBoxCtrl();
            this.SuspendLayout();
            // 
            // fromResourcelabel
            // 
            resources.ApplyResources(this.fromResourcelabel, "fromResourcelabel");
            this.fromResourcelabel.Name = "fromResourcelabel";
            // 
            // toResourceslabel
            // 
            resources.ApplyResources(this.toResourceslabel, "toResourceslabel");
            this.toResourceslabel.Name = "toResourceslabel";
            // 
            // ok_button
            // 
            resources.ApplyResources(this.ok_button, "ok_button");
            this.ok_button.Name = "ok_button";
            this.ok_button.UseVisualStyleBackColor = true;
            this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
            // 
            // cancel_button
            // 
            this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancel_button, "cancel_button");
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // m_resourceGridCtrl
            // 
            resources.ApplyResources(this.m_resourceGridCtrl, "m_resourceGridCtrl");
            this.m_resourceGridCtrl.EnableMultipleSelection = true;
            this.m_resourceGridCtrl.EnableRecurringObjects = false;
            this.m_resourceGridCtrl.ListenToPick = true;
            this.m_resourceGridCtrl.Name = "m_resourceGridCtrl";
            this.m_resourceGridCtrl.PickLevel = Tecnomatix.Engineering.Ui.TxPickLevel.PL_ITEM;
            this.m_resourceGridCtrl.ValidatorType = Tecnomatix.Engineering.Ui.TxValidatorType.VT_NONE;
            this.m_resourceGridCtrl.SetValidator(m_typeToResourcesFilterValidator);
            this.m_resourceGridCtrl.Picked += new Tecnomatix.Engineering.Ui.TxObjGridCtrl_PickedEventHandler(this.m_resourceGridCtrl_Picked);
            this.m_resourceGridCtrl.RowDeleted += new Tecnomatix.Engineering.Ui.TxObjGridCtrl_RowDeletedEventHandler(this.m_resourceGridCtrl_RowDeleted);
            this.m_resourceGridCtrl.InvalidObjectTyped += new Tecnomatix.Engineering.Ui.TxObjGridCtrl_InvalidObjectTypedEventHandler(this.m_resourceGridCtrl_InvalidObjectTyped);
            this.m_resourceGridCtrl.ValidObjectTyped += new Tecnomatix.Engineering.Ui.TxObjGridCtrl_ValidObjectTypedEventHandler(this.m_resourceGridCtrl_ValidObjectTyped);
            this.m_resourceGridCtrl.ObjectInserted += new Tecnomatix.Engineering.Ui.TxObjGridCtrl_ObjectInsertedEventHandler(this.m_resourceGridCtrl_ObjectInserted);
            // 
            // m_resourceEditCtrl
            // 
            resources.ApplyResources(this.m_resourceEditCtrl, "m_resourceEditCtrl");
            this.m_resourceEditCtrl.ListenToPick = true;
            this.m_resourceEditCtrl.Name = "m_resourceEditCtrl";
            this.m_resourceEditCtrl.Object = null;
            this.m_resourceEditCtrl.PickLevel = Tecnomatix.Engineering.Ui.TxPickLevel.PL_ITEM;
            this.m_resourceEditCtrl.ReadOnly = false;
            this.m_resourceEditCtrl.ValidatorType = Tecnomatix.Engineering.Ui.TxValidatorType.VT_NONE;
            this.m_resourceEditCtrl.Picked += new Tecnomatix.Engineering.Ui.TxObjEditBoxCtrl_PickedEventHandler(this.m_resourceEditCtrl_Picked);
            this.m_resourceEditCtrl.SetValidator(m_typeFromResourcesFilterValidator);
            this.m_resourceEditCtrl.TypeInvalid += new System.EventHandler(this.m_resourceEditCtrl_TypeInvalid);
            this.m_resourceEditCtrl.TypeValid += new System.EventHandler(this.m_resourceEditCtrl_TypeValid);
            // 
            // CUiCopyLBLogicDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cancel_button);
            this.Controls.Add(this.ok_button);
            this.Controls.Add(this.toResourceslabel);
            this.Controls.Add(this.fromResourcelabel);
            this.Controls.Add(this.m_resourceEditCtrl);
            this.Controls.Add(this.m_resourceGridCtrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CUiCopyLBLogicDlg";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.CUiCopyLBLogicDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
