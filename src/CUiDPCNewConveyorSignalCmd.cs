/*
 * Button command that creates a conveyor signal. Execute swaps in the wait cursor, asks a fresh
 * CApDPCSignalUtilities to create the signal, then restores the cursor it saved. The text
 * properties shown by the host all come from the SolroTorResources table, and availability is
 * decided by one CApDPCNewConveyorSignalEnabler built with the command.
 */
using System.Text;
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class CUiDPCNewConveyorSignalCmd : TxButtonCommand
    {
        /// <summary>
        /// Created once in the constructor and returned by CommandEnabler, so every query sees the
        /// same instance.
        /// </summary>
        private CApDPCNewConveyorSignalEnabler m_enabler;

        public CUiDPCNewConveyorSignalCmd() : base()
        {
            m_enabler = new CApDPCNewConveyorSignalEnabler();
        }

        public override void Execute(object cmdParams)
        {
            // The previous cursor is saved so that whatever cursor was showing is put back after
            // the signal is created.
            System.Windows.Forms.Cursor savedCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            CApDPCSignalUtilities apDPCSignalUtilities = new CApDPCSignalUtilities();
            apDPCSignalUtilities.CreateConveyorSignal();

            System.Windows.Forms.Cursor.Current = savedCursor;
        }

        public override string Category
        {
            get
            {
                // Each access builds a new ResourceManager over this assembly's
                // SolroTorResources and returns the keyed string; the other text properties
                // follow the same pattern with their own keys.
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_CONVEYOR_SIGNAL_CATEGORY");
            }
        }

        public override string Name
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_CONVEYOR_SIGNAL_NAME");
            }
        }

        /// <summary>
        /// Bitmap is also a resource string rather than an image, and it is returned to the host as
        /// text.
        /// </summary>
        public override string Bitmap
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_CONVEYOR_SIGNAL_BITMAP");
            }
        }

        public override string Tooltip
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_CONVEYOR_SIGNAL_TOOLTIP");
            }
        }

        public override string Description
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_CONVEYOR_SIGNAL_DESCRIPTION");
            }
        }

        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return m_enabler;
            }
        }
    }
}
