/*
 * Opens a logic behavior editor window for the single selected PLC logic resource and allows at
 * most one open editor per behavior. Execute records the behavior in the static LBsInEditing list
 * before showing the window. CCoLBEditorCmdEnabler reads the same list and disables the command
 * while the selected behavior is listed. The command also stays enabled in semi-modal mode while
 * that list is non-empty. Display texts come from the SolroTor.SolroTorResources resource set in
 * this command's assembly.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

using COMMANDPARAMSLib;

using Resources = System.Resources;

using SolroTor.LBEditor;

namespace SolroTor
{
    public class CCopLBEditorCmd : TxButtonCommand, ITxSemiModalCommandBehavior
    {
        private const string resFileName = "SolroTor.SolroTorResources";
       
        /// <summary>
        /// Opens the logic behavior editor for the selected logic resource.
        /// </summary>
        public override void Execute(object cmdParams)
        {
            TxObjectList objs = TxApplication.ActiveSelection.GetItems();

            // Any other selection leaves the command doing nothing: several objects, a non-logic
            // object, or a resource whose LogicBehavior is null.
            if (objs.Count == 1 && objs[0] is ITxPlcLogicResource)
            {
                TxPlcLogicBehavior behavior = (objs[0] as ITxPlcLogicResource).LogicBehavior;

                // Invoke the LB editor
                if (behavior != null)
                {
                    // The behavior is added before the window opens, so the enabler turns the
                    // command off for this behavior from then on.
                    LBsInEditing.Add(behavior);

                    CUiLBEditorWindow editor = new CUiLBEditorWindow(behavior);
                    // When cmdParams is of another type, the as cast passes null here.
                    editor.Initialize(this, cmdParams as ICoDialogCommandParams);
                    editor.Show();
                }
            }
        }

        public override string Bitmap
        {
            get
            {
                // A new ResourceManager is built on every read, and the other text properties
                // below do the same.
                Resources.ResourceManager manager = new Resources.ResourceManager(resFileName, this.GetType().Assembly);
                return manager.GetString("LB_EDITOR_COMMAND_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                Resources.ResourceManager manager = new Resources.ResourceManager(resFileName, this.GetType().Assembly);
                return manager.GetString("LB_EDITOR_COMMAND_CATEGORY");
            }
        }

        private CCoLBEditorCmdEnabler m_enabler = new CCoLBEditorCmdEnabler();

        public override ITxCommandEnabler CommandEnabler
        {
            get { return m_enabler; }
        }

        public override string Description
        {
            get
            {
                Resources.ResourceManager manager = new Resources.ResourceManager(resFileName, this.GetType().Assembly);
                return manager.GetString("LB_EDITOR_COMMAND_CATEGORY_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                Resources.ResourceManager manager = new Resources.ResourceManager(resFileName, this.GetType().Assembly);
                return manager.GetString("LB_EDITOR_COMMAND_CATEGORY_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                Resources.ResourceManager manager = new Resources.ResourceManager(resFileName, this.GetType().Assembly);
                return manager.GetString("LB_EDITOR_COMMAND_CATEGORY_NAME");
            }
        }

        public override bool Licensed
        {
            get { return TxCommandLicenser.LBEditorLicense; }
        }
		
		
        private Resources.ResourceManager GetResourceManager()
        {
            return new Resources.ResourceManager(resFileName, this.GetType().Assembly);
        }

        /// <summary>
        /// True while any behavior is listed, so the command stays usable in semi-modal mode even
        /// while an editor is open.
        /// </summary>
        bool ITxSemiModalCommandBehavior.StayEnabledInSemiModalMode
        {
            get
            {
                return LBsInEditing.Count > 0;
            }
        }
        
        /// <summary>
        /// The list is static, so every instance of the command and the enabler share it.
        /// </summary>
        private static List<TxPlcLogicBehavior> m_LBsInEditing = new List<TxPlcLogicBehavior>();

        public static List<TxPlcLogicBehavior> LBsInEditing
        {
            get { return m_LBsInEditing; }
            private set { m_LBsInEditing = value; }
        }
    }

    /// <summary>
    /// Enables the editor command only for the selection Execute accepts: exactly one logic
    /// resource with a non-null behavior that is not already in LBsInEditing. The membership test
    /// uses List.Contains, so it relies on TxPlcLogicBehavior's Equals.
    /// </summary>
    public class CCoLBEditorCmdEnabler : ITxCommandEnabler
    {
        #region ITxCommandEnabler Members

        public bool Enable
        {
            get
            {
                TxObjectList objs = TxApplication.ActiveSelection.GetItems();

                if (objs.Count == 1 && objs[0] is ITxPlcLogicResource)
                {
                    TxPlcLogicBehavior behavior = (objs[0] as ITxPlcLogicResource).LogicBehavior;

                    if (behavior != null && !CCopLBEditorCmd.LBsInEditing.Contains( behavior ) )
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion
    }
}
