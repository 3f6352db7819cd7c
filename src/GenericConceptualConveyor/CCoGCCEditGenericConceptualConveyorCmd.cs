/*
 * Executable command that opens the generic conceptual conveyor window with constructor argument
 * true, where the define command passes false. Its enabler is built with true and Connect returns
 * true, so Execute is gated only by whether a window is already open. Like the define command, it
 * keeps one window: the Closed handler clears the field so the window can reopen, and the
 * application Exiting event closes a window still open.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;

namespace SolroTor.GenericConceptualConveyor
{
    class CCoGCCEditGenericConceptualConveyorCmd : ITxExecutableCommand
    {
        private TxCommandEnabler _enabler;
        private TxWindow _genericConceptualConveyorWindow = null;

        public CCoGCCEditGenericConceptualConveyorCmd()
        {
            // Built with true, so this command does not depend on the selection the way the define
            // command does.
            _enabler = new TxCommandEnabler(true);

            TxApplication.ApplicationEvents.Exiting += new TxApplication_ExitingEventHandler(ApplicationEvents_Exiting);
        }

        #region ITxExecutableCommand interface impl

        public ITxCommandEnabler CommandEnabler
        {
            get
            {
                return _enabler;
            }
        }

        public bool Connect()
        {
            return true;
        }


        public void Disconnect()
        {
        }

        public void Execute(object cmdParams)
        {
            // A second Execute while the window is open does nothing.
            if (_genericConceptualConveyorWindow == null)
            {
                _genericConceptualConveyorWindow = new CUiGCCGenericConceptualConveyorWindow(true);

                _genericConceptualConveyorWindow.Show();
                _genericConceptualConveyorWindow.Closed += _genericConceptualConveyorWindow_Closed;
            }
        }

        /// <summary>
        /// Clearing the field here is what allows Execute to open a new window later.
        /// </summary>
        private void _genericConceptualConveyorWindow_Closed(object sender, EventArgs e)
        {
            _genericConceptualConveyorWindow = null;
        }

        #endregion

        #region Event Handlers

        private void ApplicationEvents_Exiting(object sender, TxApplication_ExitingEventArgs args)
        {
            if (_genericConceptualConveyorWindow != null)
            {
                _genericConceptualConveyorWindow.Close();
            }
        }

        #endregion

        #region ITxCommand interface impl

        // Used for Automation
        public bool Expose
        {
            get
            {
                return true;
            }
        }

        // Unique Identifier
        public string Identifier
        {
            get
            {
                return "GenericConceptualConveyor.CCoGCCEditGenericConceptualConveyorCmd";
            }
        }

        #endregion
    }
}
