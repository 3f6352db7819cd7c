/*
 * Button command that opens the generic conceptual conveyor window with constructor argument
 * false, where the edit command passes true. It keeps at most one window: Execute opens one only
 * when the enabler allows and none is open, the Closed handler clears the field so a later Execute
 * can open a new one, and the application Exiting event closes any window still open. Texts and
 * the icon come from the string table, and availability also depends on a license flag.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;
using SolroTor.GenericConceptualConveyor.Resources;

namespace SolroTor.GenericConceptualConveyor
{
    public class CCoGCCDefineAsGenericConceptualConveyorCmd : TxButtonCommand
    {
        private CCoGCCDefineAsGenericConceptualConveyorCmdEnabler _enabler;
        private TxWindow _genericConceptualConveyorWindow = null;

        public CCoGCCDefineAsGenericConceptualConveyorCmd()
        {
            _enabler = new CCoGCCDefineAsGenericConceptualConveyorCmdEnabler();

            // Lets a window that is still open be closed when the application exits.
            TxApplication.ApplicationEvents.Exiting += new TxApplication_ExitingEventHandler(ApplicationEvents_Exiting);
        }

        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return _enabler;
            }
        }

        public override string Bitmap
        {
            get
            {
                return StringTable.DEFINE_AS_GENERIC_CONCEPTUAL_CONVEYOR_CMD_BITMAP;
            }
        }

        public override string Name
        {
            get
            {
                return StringTable.DEFINE_AS_GENERIC_CONCEPTUAL_CONVEYOR_CMD_NAME;
            }
        }

        public override string Category
        {
            get
            {
                return StringTable.DEFINE_AS_GENERIC_CONCEPTUAL_CONVEYOR_CMD_CATEGORY;
            }
        }

        public override string Description
        {
            get
            {
                return StringTable.DEFINE_AS_GENERIC_CONCEPTUAL_CONVEYOR_CMD_DESCRIPTION;
            }
        }

        public override string Tooltip
        {
            get
            {
                return StringTable.DEFINE_AS_GENERIC_CONCEPTUAL_CONVEYOR_CMD_TOOLTIP;
            }
        }

        /// <summary>
        /// Sealed, so derived commands cannot replace the license check.
        /// </summary>
        public sealed override bool Licensed
        {
            get
            {
                return TxCommandLicenser.DefineAsGenericConceptualConveyorLicense;
            }
        }

        public override void Execute(object cmdParams)
        {
            // Enablement is checked again here, and a second Execute while the window is open does
            // nothing.
            if (_enabler.Enable && _genericConceptualConveyorWindow == null)
            {
                _genericConceptualConveyorWindow = new CUiGCCGenericConceptualConveyorWindow(false);

                _genericConceptualConveyorWindow.Show();
                // Clearing the field on close is what allows the window to be opened again.
                _genericConceptualConveyorWindow.Closed += _genericConceptualConveyorWindow_Closed;
            }
        }

        #region Event Handlers

        private void ApplicationEvents_Exiting(object sender, TxApplication_ExitingEventArgs args)
        {
            if (_genericConceptualConveyorWindow != null)
            {
                _genericConceptualConveyorWindow.Close();
            }
        }

        private void _genericConceptualConveyorWindow_Closed(object sender, EventArgs e)
        {
            _genericConceptualConveyorWindow = null;
        }

        #endregion
    }
}
