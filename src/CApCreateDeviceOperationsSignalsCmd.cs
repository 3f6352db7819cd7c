/*
 * Creates operations and signals for the poses of selected devices. With one device selected it
 * opens a dialog for that device. With several it works in batch: the handler splits the devices
 * by their poses and generates signals and operations for each usable device from its poses other
 * than HOME. It then reports failures in an error box and set-aside devices in a warning window.
 * Everything runs inside one undo transaction, and any exception is shown in message boxes rather
 * than passed on. The enabler requires the PLC aspect and a selection made only of devices that
 * are not robots.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.ButtonCommandsPlugin;
using System.Resources;
using System.Reflection;
using Tecnomatix.Engineering.Utilities;

namespace SolroTor
{
    public sealed class CCCoCreateDeviceOperationsSignalsCmd : TxButtonCommand
    {
        const string resFileName = "SolroTor.SolroTorResources";
        private CCCoCreateDeviceOperationsSignalsCmdEnabler m_enabler;

        public CCCoCreateDeviceOperationsSignalsCmd()
        {
            m_enabler = new CCCoCreateDeviceOperationsSignalsCmdEnabler();
        }


        public override void Execute(object cmdParams)
        {
            try
            {
                TxObjectList selectedDeviceList = null;
                selectedDeviceList = TxApplication.ActiveSelection.GetItems();
                if (null != selectedDeviceList)
                {
                    // The transaction starts for any non-null selection and the finally ends it
                    // for every count, including zero, where nothing else is done.
                    TxApplication.ActiveUndoManager.StartTransaction();
                    try
                    {

                    // Batch path for two or more selected devices.
                    if (selectedDeviceList.Count > 1)
                    {
                        Cursor original = Cursor.Current;
                        Cursor.Current = Cursors.WaitCursor;
                        // SeparateDevicesByPoses fills deviceObjectList with the devices to
                        // process and deviceNoOperationsAdded with those reported in the warning
                        // window.
                        TxObjectList deviceObjectList = new TxObjectList();
                        TxObjectList deviceNoOperationsAdded = new TxObjectList();

                        //Separate devices by poses
                        CApCreateDeviceOperationsSignalsHandler.SeparateDevicesByPoses(selectedDeviceList, ref deviceObjectList, ref deviceNoOperationsAdded);

                        //Generate operations
                        TxObjectList deviceWithoutHOME;
                        // Stays true only while every GenerateSignalsAndOrOperations call returns
                        // true; one false result keeps it false. Example: three devices returning
                        // true, false, true leave it false, and one error box is shown.
                        bool bNoOperationsAdded = true;
                        // The foreach casts each element of deviceObjectList to ITxDevice.
                        foreach (ITxDevice device in deviceObjectList)
                        {
                            //Get all target positions without "HOME"
                            CApCreateDeviceOperationsSignalsHandler.GetPosesWithoutHOME(device.PoseList, out deviceWithoutHOME);

                            //Generate operations 
                            bool bResult = CApCreateDeviceOperationsSignalsHandler.GenerateSignalsAndOrOperations(device, deviceWithoutHOME, true);
                            //Checks whether any result failed
                            if (!bResult) { bNoOperationsAdded = bResult; }
                        }

                        // The cursor is restored before either message window opens.
                        Cursor.Current = original;
                        // If the operations of any of the selected devices were not created
                        if (bNoOperationsAdded == false)
                        {
                            // Create resource and retrieve values
                            ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                            string strMessage = resManager.GetString("CREATE_TARGET_OPERATION_MESSAGE");
                            string strTitle = resManager.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_NAME");

                            TxMessageBox.Show(strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // Generate warning message window with report
                        if (deviceNoOperationsAdded.Count > 0)
                        {
                            // The warning window lists the messages GenerateWarningMessage builds
                            // for the devices that were set aside.
                            string strLogMsgTitle = GetResourceManager().GetString("SIGNAL_MAPPING_LOG_MSG_WARNNING");
                            string strTitle = GetResourceManager().GetString("CREATE_DEVICE_OPERATION_SIGNALS_MESSAGE_TITLE");
                            string[] warningMessages = CApCreateDeviceOperationsSignalsHandler.GenerateWarningMessage(deviceNoOperationsAdded);

                            TxErrorWindow.Show(strLogMsgTitle, strTitle, warningMessages, true);
                        }
                    }
                    else if (selectedDeviceList.Count == 1)
                    {
                        // Show returns without waiting, so the finally ends the transaction right
                        // after the dialog opens.
                        CUiCreateDeviceOperationsSignalsDlg createOperationsDlg = new CUiCreateDeviceOperationsSignalsDlg((ITxDevice)selectedDeviceList[0]);
                        createOperationsDlg.Show();
                    }
                    }
                    finally
                    {
                        // Runs before the catch below, so the transaction is closed even when an
                        // exception is then shown.
                        TxApplication.ActiveUndoManager.EndTransaction();
                    }
                }
            }
            catch (Exception e)
            {
                // The message and the stack trace are shown in two separate boxes, and the
                // exception is not rethrown.
                System.Windows.Forms.MessageBox.Show(e.Message);
                System.Windows.Forms.MessageBox.Show(e.StackTrace);
            }
        }

        public override string Bitmap
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_BITMAP");
            }
        }

        public override string Category
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_CATEGORY");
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
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_DESCRIPTION");
            }
        }

        public override string Tooltip
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_TOOLTIP");
            }
        }

        public override string Name
        {
            get
            {
                ResourceManager resManager = new ResourceManager(resFileName, base.GetType().Assembly);
                return resManager.GetString("CREATE_DEVICE_OPERATIONS_SIGNALS_COMMAND_NAME");
            }
        }
        public override bool Licensed
        {
            get
            {
                // Availability follows the CreateDeviceOperationSignalsLicense flag.
                return TxCommandLicenser.CreateDeviceOperationSignalsLicense;
            }
        }

        private ResourceManager GetResourceManager()
        {
            return new ResourceManager(resFileName, base.GetType().Assembly);
        }
    }

    public class CCCoCreateDeviceOperationsSignalsCmdEnabler : ITxCommandEnabler
    {
        // Constructor.
        public CCCoCreateDeviceOperationsSignalsCmdEnabler()
        {
        }

        /// <summary>
        /// True only when the PLC aspect is active, at least one item is selected, and every item
        /// is a device that is not a robot. Example: two devices and one robot give false when the
        /// loop reaches the robot.
        /// </summary>
        public virtual Boolean Enable
        {
            get
            {
                bool bActivePLC = PLCAspectEnabler.ActivePLCAspect();
                bool bDeviceObject = false;
                if (bActivePLC)
                {
                    TxObjectList selectedObjectList = null;
                    selectedObjectList = TxApplication.ActiveSelection.GetItems();
                    if (null != selectedObjectList)
                    {
                        if (selectedObjectList.Count >= 1)
                        {
                            bDeviceObject = true;
                            foreach (ITxObject obj in selectedObjectList)
                            {
                                ITxDevice dev = obj as ITxDevice;
                                ITxRobot rob = obj as ITxRobot;
                                if ((null != rob) || (null == dev))
                                {
                                    bDeviceObject = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                return bDeviceObject;
            }
        }
    }
}
