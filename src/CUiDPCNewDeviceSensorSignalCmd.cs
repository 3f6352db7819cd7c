/*
 * Button command that creates a device sensor signal and is built the same way as the conveyor
 * command. Execute shows the wait cursor, calls CreateDeviceSensorSignal on a new
 * CApDPCSignalUtilities and restores the saved cursor. Category, name, bitmap, tooltip and
 * description are looked up under NEW_DEVICE_SENSOR_SIGNAL keys in SolroTorResources, and
 * enablement comes from a CApDPCNewDeviceSensorSignalEnabler made in the constructor.
 */
using System.Text;
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class CUiDPCNewDeviceSensorSignalCmd : TxButtonCommand
    {
        /// <summary>
        /// The single enabler instance handed out by CommandEnabler for the life of the command.
        /// </summary>
        private CApDPCNewDeviceSensorSignalEnabler m_enabler;

        public CUiDPCNewDeviceSensorSignalCmd() : base()
        {
            m_enabler = new CApDPCNewDeviceSensorSignalEnabler();
        }

        public override void Execute(object cmdParams)
        {
            // The current cursor is kept so the wait cursor lasts only while the signal is
            // created.
            System.Windows.Forms.Cursor savedCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            CApDPCSignalUtilities apDPCSignalUtilities = new CApDPCSignalUtilities();
            apDPCSignalUtilities.CreateDeviceSensorSignal();

            System.Windows.Forms.Cursor.Current = savedCursor;
        }

        public override string Category
        {
            get
            {
                // A new resource manager is made on every read, so nothing is cached between
                // calls.
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_DEVICE_SENSOR_SIGNAL_CATEGORY");
            }
        }

        public override string Name
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_DEVICE_SENSOR_SIGNAL_NAME");
            }
        }

        public override string Bitmap
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_DEVICE_SENSOR_SIGNAL_BITMAP");
            }
        }

        public override string Tooltip
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_DEVICE_SENSOR_SIGNAL_TOOLTIP");
            }
        }

        public override string Description
        {
            get
            {
                System.Resources.ResourceManager resourceMng = new System.Resources.ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
                return resourceMng.GetString("NEW_DEVICE_SENSOR_SIGNAL_DESCRIPTION");
            }
        }

        /// <summary>
        /// Returns the constructor-built enabler rather than creating a new one for each query.
        /// </summary>
        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return m_enabler;
            }
        }
    }
}
