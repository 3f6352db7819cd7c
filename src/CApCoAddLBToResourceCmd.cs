/*
 * Adds a logic behavior to one selected logic resource and lets the user edit it in a modeless
 * editor window. Execute opens an undo transaction, copies the application's linear and angular
 * units onto the new behavior, and shows the editor. lbDlg_Closed ends that same transaction when
 * the window closes, deleting the behavior if nothing was kept. The two methods share
 * m_logicBehavior, so Execute must run before the close handler. The enabler gates the button on
 * the current selection, and the other properties read the button texts from the SolroTor resource
 * set.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.ButtonCommandsPlugin;
using System.Resources;
using System.Reflection;
using Microsoft.Win32.SafeHandles;
using EngineeringInternalExtension;

namespace SolroTor
{
    /// <summary>
    /// Button command whose undo transaction stays open across two calls: it starts in Execute and
    /// ends either there, when no behavior is created, or in lbDlg_Closed.
    /// </summary>
    public sealed class CCoAddLBToResourceCmd : TxButtonCommand
    {
        /// <summary>
        /// Base name of the embedded resource set that supplies the button's strings.
        /// </summary>
        private const string RESOURCE_BASE = "SolroTor.SolroTorResources";
        /// <summary>
        /// Created once in the constructor and returned by CommandEnabler on every query.
        /// </summary>
        private CCoAddLBToResourceCmdEnabler m_enabler;
        /// <summary>
        /// Behavior created by the latest Execute; lbDlg_Closed reads it to decide whether to
        /// delete it, and clears it after deleting.
        /// </summary>
        TxPlcLogicBehavior m_logicBehavior;

        public CCoAddLBToResourceCmd()
        {
            m_enabler = new CCoAddLBToResourceCmdEnabler();
        }

        /// <summary>
        /// Uses the first item of the whole selection; the enabler allows the command only when
        /// exactly one item is selected.
        /// </summary>
        public override void Execute(object cmdParams)
        {
            // Each path below must end this transaction exactly once: the early return ends it
            // directly, and otherwise the editor's Closed handler does.
            TxApplication.ActiveUndoManager.StartTransaction();
            m_logicBehavior = null;

            // Set units
            TxLinearUnitEnumEx linearUnitOption = TxLinearUnitEnumEx.TxGeneralLinearUnit_Millimeters;
            // Millimeters and degrees are the defaults kept when the application option matches
            // none of the cases below.
            TxAngularUnitEnumEx angularUnitOption = TxAngularUnitEnumEx.TxGeneralAngularUnit_Degrees;
            TxUnitsOptions.TxLinearUnit generalLinearUnit = TxApplication.Options.Units.LinearUnit;
            TxUnitsOptions.TxAngularUnit angularUnit = TxApplication.Options.Units.AngularUnit;

            // Translates the application's linear unit into the extension enum, e.g. Inches
            // becomes TxGeneralLinearUnit_Inches; any unlisted value leaves millimeters.
            switch (generalLinearUnit)
            { 
                case TxUnitsOptions.TxLinearUnit.Millimeters:
                    linearUnitOption = TxLinearUnitEnumEx.TxGeneralLinearUnit_Millimeters;
                    break;
                case TxUnitsOptions.TxLinearUnit.Meters:
                    linearUnitOption = TxLinearUnitEnumEx.TxGeneralLinearUnit_Meters;
                    break;
                case TxUnitsOptions.TxLinearUnit.Inches:
                    linearUnitOption = TxLinearUnitEnumEx.TxGeneralLinearUnit_Inches;
                    break;
                case TxUnitsOptions.TxLinearUnit.Feet:
                    linearUnitOption = TxLinearUnitEnumEx.TxGeneralLinearUnit_Feet;
                    break;
                case TxUnitsOptions.TxLinearUnit.Yard:
                    linearUnitOption = TxLinearUnitEnumEx.TxGeneralLinearUnit_Yard;
                    break;
            }

            // Only degrees and radians are mapped; any other value leaves degrees.
            switch (angularUnit)
            {
                case TxUnitsOptions.TxAngularUnit.Degrees:
                    angularUnitOption = TxAngularUnitEnumEx.TxGeneralAngularUnit_Degrees;
                    break;
                case TxUnitsOptions.TxAngularUnit.Radians:
                    angularUnitOption = TxAngularUnitEnumEx.TxGeneralAngularUnit_Radians;
                    break;
            }

            // Get the component "logic resource"
            TxObjectList allSelectedItems = TxApplication.ActiveSelection.GetAllItems();
            // Both casts give null rather than throwing when the item lacks the interface, and the
            // null checks below rely on that.
            ITxComponent lrComponent = allSelectedItems[0] as ITxComponent;
            ITxPlcLogicBehaviorCreation lrLogic = allSelectedItems[0] as ITxPlcLogicBehaviorCreation;

            // The item must offer both behavior creation and logic resource creation; otherwise
            // m_logicBehavior stays null, and the method ends the transaction and returns.
            if (null != lrLogic && null != lrLogic as ITxPlcLogicResourceCreation)
            {
                //Connect a logic resource
                EngineeringInternalExtension.TxLogicResourceEx.ConnectLogicResource(lrComponent);
                // Every behavior created here gets the name "Logic Behavior".
                TxPlcLogicBehaviorCreationData lbCreatationData = new TxPlcLogicBehaviorCreationData("Logic Behavior");
                m_logicBehavior = lrLogic.CreateLogicBehavior(lbCreatationData);
            }
            if (m_logicBehavior == null)
            {
                // No logic behavior was created, so no editor will end the transaction.
                TxApplication.ActiveUndoManager.EndTransaction();
                return;
            }

            // Set logic behavior units
            EngineeringInternalExtension.TxLogicBehaviorEx.SetLogicBehaviorUnits(m_logicBehavior, linearUnitOption, angularUnitOption);

            // Open the GUI dialog for LB editor
            SolroTor.LBEditor.CUiLBEditorWindow lbDlg = new SolroTor.LBEditor.CUiLBEditorWindow(m_logicBehavior);
            // The window is modeless, so Execute returns at once and this handler closes the
            // transaction later.
            lbDlg.Closed += new EventHandler(lbDlg_Closed);
            lbDlg.Show();
        }

        /// <summary>
        /// Runs when the editor window closes and ends the transaction that Execute opened.
        /// </summary>
        private void lbDlg_Closed(Object sender, System.EventArgs e)
        {
            SolroTor.LBEditor.CUiLBEditorWindow senderDialog = sender as SolroTor.LBEditor.CUiLBEditorWindow;

            // A null WindowResult counts the same as false, so only an explicit true result skips
            // the deletion check.
            if (!senderDialog.WindowResult.HasValue || !senderDialog.WindowResult.Value)
            {
                //Check if there was any changes. If not, delete the logic behavior.
                if (!senderDialog.ApplyButtonPressed)
                {
                    if (m_logicBehavior != null)
                    {
                        // Deleting inside the still-open transaction leaves the model as it was
                        // before Execute when the user closes without confirming or applying.
                        m_logicBehavior.Delete();
                        m_logicBehavior = null;
                    }
                }
            }
            // Reached on every close, whether the behavior was kept or deleted.
            TxApplication.ActiveUndoManager.EndTransaction();
        }
        public override string Bitmap
        {
            get
            {
                // Builds a new ResourceManager on each read, as the other text properties do.
                ResourceManager resManager = new ResourceManager("SolroTor.SolroTorResources", base.GetType().Assembly);
                return resManager.GetString("ADD_LB_TO_RESOURCE_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager resManager = new ResourceManager(RESOURCE_BASE, base.GetType().Assembly);
                return resManager.GetString("ADD_LB_TO_RESOURCE_CATEGORY");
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
                ResourceManager resManager = new ResourceManager(RESOURCE_BASE, base.GetType().Assembly);
                return resManager.GetString("ADD_LB_TO_RESOURCE_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager resManager = new ResourceManager(RESOURCE_BASE, base.GetType().Assembly);
                return resManager.GetString("ADD_LB_TO_RESOURCE_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager resManager = new ResourceManager(RESOURCE_BASE, base.GetType().Assembly);
                return resManager.GetString("ADD_LB_TO_RESOURCE_NAME");
            }
        }
        /// <summary>
        /// Availability follows the AddLBToResourceLicense flag.
        /// </summary>
        public override bool Licensed
        {
            get
            {
                return TxCommandLicenser.AddLBToResourceLicense;
            }
        }
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(RESOURCE_BASE, base.GetType().Assembly);
        }
    }

    /// <summary>
    /// Decides whether the button is clickable, from the PLC aspect and the current selection.
    /// </summary>
    internal class CCoAddLBToResourceCmdEnabler : ITxCommandEnabler
    {
        // Constructor.
        public CCoAddLBToResourceCmdEnabler()
        {
        }

        /// <summary>
        /// True only when the PLC aspect is active, exactly one item is selected, and that item is
        /// a resource instance and a component open for modeling. It must also not be a conveyor,
        /// skid, sensor or cable, and, if it is a logic resource, must have no logic behavior yet.
        /// Example: a sensor resource instance open for modeling fails on isSensor and gives false.
        /// </summary>
        public virtual Boolean Enable
        {
            get
            {
                bool bActivePLC = PLCAspectEnabler.ActivePLCAspect();
                bool bEnableCommand = false;
                if (bActivePLC)
                {
                    TxObjectList selectedObjectList = null;
                    selectedObjectList = TxApplication.ActiveSelection.GetItems();
                    if (null != selectedObjectList)
                    {
                        if (selectedObjectList.Count == 1)
                        {
                            // Set to true here and cleared below when any check fails.
                            bEnableCommand = true;
                            // Check if the selected object resource instance (LR must be connected to LBE)
                            ITxComponent topElem = selectedObjectList[0] as ITxComponent;
                            // An item that is not a component counts as not open for modeling,
                            // which disables the command.
                            bool isOpenForModelingElem = topElem != null && topElem.IsOpenForModeling;
                            bool isLRI = EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsResourceInstance(selectedObjectList[0]);
                            bool isConveyor = EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsConceptualConveyor(selectedObjectList[0]);
                            bool isConveyorSKID = EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsConceptualSkid(selectedObjectList[0]);
                            bool isSensor = EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsSensor(selectedObjectList[0]);
                            bool isCable = selectedObjectList[0] is ITxCable;
                            ITxPlcLogicResource resource = selectedObjectList[0] as ITxPlcLogicResource;

                            // resource is null for items that are not logic resources, and then
                            // only the other conditions apply.
                            if (!isLRI || !isOpenForModelingElem || isConveyor || isConveyorSKID || isSensor || isCable || (resource != null && (null != resource.LogicBehavior)))
                            {
                                bEnableCommand = false;
                            }
                        }
                    }
                }

                return bEnableCommand;
            }
        }
    }
}
