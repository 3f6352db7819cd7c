/*
 * Defines a toolbar button command that opens CUiCreateLBPoseActionAndSensorsDlg for the devices
 * currently selected. The enabler created in the constructor decides when the button is active.
 * Execute reads the selection, casts each item to ITxDevice and passes the array to the dialog.
 * Display name, category, tooltip, description and bitmap name are looked up by key in the
 * SolroTor.SolroTorResources resource set of this assembly.
 */
using System;
using System.Text;
using System.Resources;
using System.Drawing;
using Tecnomatix.Engineering;

using System.Windows.Forms;
using Tecnomatix.Engineering.Ui;

namespace SolroTor
{
    public sealed class CCoCreateLBPoseActionAndSensorsCmd : TxButtonCommand
    {
        private const string resFileName = "SolroTor.SolroTorResources";
        /// <summary>
        /// The single enabler instance that CommandEnabler hands back; it is created once in the
        /// constructor and reused on every query.
        /// </summary>
        private CCoCreateLBPoseActionAndSensorsCmdEnabler m_enabler;

        public CCoCreateLBPoseActionAndSensorsCmd()
        {
            m_enabler = new CCoCreateLBPoseActionAndSensorsCmdEnabler();
        }

        public override void Execute(Object cmdParams)
        {
            TxObjectList txObjSelectedList = null;
            txObjSelectedList = TxApplication.ActiveSelection.GetItems();
            ITxDevice[] aryDevices = new ITxDevice[txObjSelectedList.Count];
            if (txObjSelectedList != null)
            {
                for (int i = 0; i < txObjSelectedList.Count; i++)
                {
                    // This is a direct cast, so every selected item must implement ITxDevice or
                    // the cast throws InvalidCastException.
                    aryDevices[i] = (ITxDevice)txObjSelectedList[i];
                }
                CUiCreateLBPoseActionAndSensorsDlg frm = new CUiCreateLBPoseActionAndSensorsDlg(aryDevices);

                // Show opens the dialog without blocking, so Execute returns at once while the
                // dialog stays open.
                frm.Show();
            }
        }

        #region static resources

        /// <summary>
        /// Each resource getter builds a new ResourceManager over this assembly and looks up a
        /// fixed key. GetString returns null if the key is not in the resource set.
        /// </summary>
        public override string Bitmap
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_CMD_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_CMD_CATEGORY");
            }
        }

        public override ITxCommandEnabler CommandEnabler
        {
            get { return m_enabler; }
        }

        public override string Description
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_CMD_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_CMD_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager rm = new ResourceManager(resFileName, this.GetType().Assembly);
                return rm.GetString("CREATE_LB_POSE_ACTION_AND_SENSORS_CMD_NAME");
            }
        }

        /// <summary>
        /// The license flag is read from TxCommandLicenser on every access rather than cached.
        /// </summary>
        public override bool Licensed
        {
            get { return TxCommandLicenser.CreateLBPoseActionSensorsLicense; }
        }



        #endregion

        /// <summary>
        /// Builds a ResourceManager for the same resource set that the property getters create
        /// inline.
        /// </summary>
        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, this.GetType().Assembly);
        }
    }

}
