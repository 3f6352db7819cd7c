/*
 * Creates a new logic resource and lets the user edit its logic behavior. Execute opens an undo
 * transaction and creates a tool resource, either inside a selected object collection when
 * IsTcAnyPlatform is true or through the ComponentOperations.NewResource command. It then connects
 * the resource to the database, converts it to a logic resource, gives it a logic behavior whose
 * units follow the application's unit options, and shows the editor window without blocking. The
 * transaction is closed in lbDlg_Closed, so creation and editing form one undo step (or at once
 * when no resource was created).
 * m_logicResource carries the created object between the two methods, so closing without OK or
 * Apply deletes it.
 */
using System;
using Tecnomatix.Engineering; 
using System.Resources;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Planning;
using EngineeringInternalExtension;
using EngineeringInternalExtension.DataTypes;
using EngineeringInternalExtension.CommandParameters;

namespace SolroTor
{
    /// <summary>
    /// Creates a new Logic Resource, a Logic Behavior, and opens the Logic Editor Window.
    /// Logic Resource is a Pm TOOL topology that can include the Logic model.
    /// </summary>
    public sealed class CCoNewLogicResourceCmd : TxButtonCommand
    {
        // 
        // SolroTorResources.resx resource file defines the strings used in 
        // this command. It contains command caption, tooltip and description.
        //
        private const string RESOURCE_BASE = "SolroTor.SolroTorResources";


        private CCoNewLogicResourceCmdEnabler m_enabler;
        /// <summary>
        /// Set by Execute and read by lbDlg_Closed; cleared there after the resource is deleted.
        /// </summary>
        private ITxObject m_logicResource;

        /// <summary>
        /// Initializes a new instance of the <see cref="CCoNewLogicResourceCmd"/> class.
        /// </summary>
        public CCoNewLogicResourceCmd()
        {
            m_enabler = new CCoNewLogicResourceCmdEnabler();
        }

        /// <summary>
        /// This method implements the specific functionality
        /// that this command performs. In this command, a logic
        /// resource with a logic behavior is created and the
        /// logic editor is opened.
        /// </summary>
        /// <param name="cmdParams">cmd parameter not in use</param>
        public override void Execute(object cmdParams)
        {
            // The matching EndTransaction is in lbDlg_Closed, which runs only after the editor
            // window closes, or at the end when no resource was created.
            TxApplication.ActiveUndoManager.StartTransaction();
            m_logicResource = null;

            // check for TCx platform
            if (Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform)
            {
                TxObjectList docSelection = TxApplication.ActiveSelection.GetItems();
                // This path needs exactly one selected object that is an object collection; the
                // new resource is created inside it.
                if (docSelection.Count == 1 &&
                    docSelection[0] is ITxObjectCollection)
                {
                    ITxObjectCollection targetCollection = docSelection[0] as ITxObjectCollection;
                    // Same type name and revision type that CCoNewLogicResourceCmdEnabler passes
                    // to CanCreateTcResource.
                    var tcCreationData = new TxTcResourceCreationDataEx("LB", "Cps0MELBResourceRevision");
                    // Any exception thrown while creating the resource is caught and ignored here.
                    try
                    {
                        m_logicResource = EngineeringInternalExtension.TxTcUtilities.CreateTcResource(targetCollection, tcCreationData);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
            else
            {
                // Parameters for the NewResource command: the resource is created as a
                // PmToolPrototype with the nice name "LB", and the command writes the new object
                // back into CreatedObject.
                var newLogicResource = new TxNewPartResourceParametersEx();
                newLogicResource.Type = "PmToolPrototype";
                newLogicResource.TypeNiceName = "LB";

                // execute the new resource command
                TxApplication.CommandsManager.ExecuteCommand("ComponentOperations.NewResource", newLogicResource);
                // Read after ExecuteCommand returns; when it is null the rest of Execute only ends
                // the undo transaction.
                m_logicResource = newLogicResource.CreatedObject;
            }

            // The steps below run in a fixed order: the resource gets an instance in the layout,
            // is converted to a logic resource, and only then receives its logic behavior.
            if (m_logicResource != null)
            {
                // Create resource instance in the active layout
                TxComponentEx.ConnectComponentToDatabase(m_logicResource);

                // Convert the TOOL prototype to a Logic Resource
                TxLogicResourceEx.ConnectLogicResource(m_logicResource);

                // Create the logic model
                TxPlcLogicBehaviorCreationData lbc = new TxPlcLogicBehaviorCreationData();
                // The created resource is cast to TxComponent so CreateLogicBehavior can be called
                // with default creation data.
                TxComponent cmp = m_logicResource as TxComponent;
                TxPlcLogicBehavior lbh = cmp.CreateLogicBehavior(lbc);

                // Set the logic resource units to be the same as the application units
                TxLinearUnitEnumEx linear = TxLinearUnitEnumEx.TxLinearUnitEnum_Meters;
                TxAngularUnitEnumEx angular = TxAngularUnitEnumEx.TxAngularUnitEnum_Degrees;
                TxUnitsOptions.TxLinearUnit appLinear = TxApplication.Options.Units.LinearUnit;
                TxUnitsOptions.TxAngularUnit appAngular = TxApplication.Options.Units.AngularUnit;

                // Maps each application linear unit to the logic behavior's enum; for example, an
                // application set to Millimeter gives TxLinearUnitEnum_Millimeters.
                switch (appLinear)
                {
                    case TxUnitsOptions.TxLinearUnit.Meter:
                        linear = TxLinearUnitEnumEx.TxLinearUnitEnum_Meters;
                        break;
                    case TxUnitsOptions.TxLinearUnit.Decimeter:
                        linear = TxLinearUnitEnumEx.TxLinearUnitEnum_Decimeters;
                        break;
                    case TxUnitsOptions.TxLinearUnit.Centimeter:
                        linear = TxLinearUnitEnumEx.TxLinearUnitEnum_Centimeters;
                        break;
                    case TxUnitsOptions.TxLinearUnit.Millimeter:
                        linear = TxLinearUnitEnumEx.TxLinearUnitEnum_Millimeters;
                        break;
                    case TxUnitsOptions.TxLinearUnit.Micron:
                        linear = TxLinearUnitEnumEx.TxLinearUnitEnum_Microns; 
                        break;
                }

                // Only Degree and Radian are mapped; any other angular unit leaves the default
                // degrees.
                switch (appAngular)
                {
                    case TxUnitsOptions.TxAngularUnit.Degree:
                        angular = TxAngularUnitEnumEx.TxAngularUnitEnum_Degrees;
                        break;
                    case TxUnitsOptions.TxAngularUnit.Radian:
                        angular = TxAngularUnitEnumEx.TxAngularUnitEnum_Radians;
                        break;
                }

                // Units are set on the new behavior before the editor window is created for it.
                TxLogicBehaviorEx.SetLogicBehaviorUnits(lbh, linear, angular);

                // open logic resource editor
                SolroTor.LBEditor.CUiLBEditorWindow lbDlg = new SolroTor.LBEditor.CUiLBEditorWindow(lbh);
                // The handler is attached before Show; Show returns at once, so Execute ends with
                // the undo transaction still open while the editor stays up.
                lbDlg.Closed += new EventHandler(lbDlg_Closed);
                lbDlg.Show();
            }
            else
            {
                // No resource was created, so no editor will end the transaction.
                TxApplication.ActiveUndoManager.EndTransaction();
            }
        }

        /// <summary>
        /// Closing without a true WindowResult counts as cancel, and the resource is deleted only
        /// if Apply was also never pressed. For example, Apply then Cancel keeps the resource,
        /// while Cancel alone deletes it. EndTransaction runs in every case.
        /// </summary>
        void lbDlg_Closed(object sender, EventArgs e)
        {
            // sender is the editor window this command subscribed to in Execute.
            SolroTor.LBEditor.CUiLBEditorWindow dlg = sender as SolroTor.LBEditor.CUiLBEditorWindow;
            if (!dlg.WindowResult.HasValue || dlg.WindowResult.Value == false)
            {
                // User clicked the Cancel button, not the OK button
                if (dlg.ApplyButtonPressed == false && m_logicResource != null)
                {
                    // we do not need the created Logic Resource anymore
                    m_logicResource.Delete();
                    // Cleared so a later close cannot delete the same object again.
                    m_logicResource = null;                    
                }
            }

            // End current undo operation in the active document
            TxApplication.ActiveUndoManager.EndTransaction();
        }

        /// <summary>
        /// Gets the name of the BMP file that contains the 
        /// command's 16X16 icon image.
        /// If None, leave blank.
        /// </summary>
        /// <value>The name of the bitmap file.</value>
        public override string Bitmap
        {
            get
            {
                // Each of these properties builds its own ResourceManager on RESOURCE_BASE and
                // reads one key from it.
                System.Resources.ResourceManager tmp = new System.Resources.ResourceManager(CCoNewLogicResourceCmd.RESOURCE_BASE,
                    this.GetType().Assembly);
                return tmp.GetString("NEW_LOGIC_RESOURCE_BITMAP");
            }
        }

        /// <summary>
        /// Gets the name of the group to which the command 
        /// belongs - as it should be displayed in the GUI.
        /// </summary>
        /// <value>The group name.</value>
        public override string Category
        {
            get
            {
                System.Resources.ResourceManager tmp = new System.Resources.ResourceManager(CCoNewLogicResourceCmd.RESOURCE_BASE,
                    this.GetType().Assembly);
                return tmp.GetString("NEW_LOGIC_RESOURCE_CATEGORY");
            }
        }

        /// <summary>
        /// Gets the associated <see cref="ITxCommandEnabler"/> object
        /// that determines when the command button should be enabled.
        /// If null, the command is always enabled.
        /// </summary>
        /// <value>The command enabler object.</value>
        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                // Created in the constructor, so this is never null and the button state always
                // comes from CCoNewLogicResourceCmdEnabler.
                return m_enabler;
            }
        }

        /// <summary>
        /// Gets the command's "help line" describing the command.
        /// This description appears in the StatusBar when 
        /// hovering with the mouse over the command's button 
        /// in the GUI.
        /// </summary>
        /// <value>The command description.</value>
        public override string Description
        {
            get
            {
                System.Resources.ResourceManager tmp = new System.Resources.ResourceManager(CCoNewLogicResourceCmd.RESOURCE_BASE,
                    this.GetType().Assembly);
                return tmp.GetString("NEW_LOGIC_RESOURCE_DESCRIPTION");
            }
        }

        /// <summary>
        /// Gets the command's description in the ToolTip along 
        /// with the keyboard shortcut.
        /// </summary>
        /// <value>The command tooltip.</value>
        public override string Tooltip
        {
            get
            {
                System.Resources.ResourceManager tmp = new System.Resources.ResourceManager(CCoNewLogicResourceCmd.RESOURCE_BASE,
                    this.GetType().Assembly);
                return tmp.GetString("NEW_LOGIC_RESOURCE_TOOLTIP");
            }
        }

        /// <summary>
        /// Gets the command's name - as it should appear 
        /// in menus or buttons.
        /// </summary>
        /// <value>The command name.</value>
        public override string Name
        {
            get
            {
                System.Resources.ResourceManager tmp = new System.Resources.ResourceManager(CCoNewLogicResourceCmd.RESOURCE_BASE,
                    this.GetType().Assembly);
                return tmp.GetString("NEW_LOGIC_RESOURCE_NAME");
            }
        }


        /// <summary>
        /// Gets if the user is licensed to use the functionality of this command.
        /// </summary>
        /// <value><c>true</c> if licensed; otherwise, <c>false</c>.</value>
        public override bool Licensed
        {
            get
            {
                // Licensing is read from the NewLogicResourceLicense flag on every query.
                return TxCommandLicenser.NewLogicResourceLicense;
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
            // Builds a ResourceManager over the same base name the properties use.
            return new System.Resources.ResourceManager(CCoNewLogicResourceCmd.RESOURCE_BASE,
                this.GetType().Assembly);
        }
    }
}
