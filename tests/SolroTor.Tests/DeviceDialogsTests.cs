/*
 * Runs the plug-in's device commands on a study and checks what they build: PLC signals, pose
 * sensors, generated operations, logic behaviour actions, exits and entries, deleted behaviour
 * files and imported XML content. Each test opens a study through Study.Open, adds devices with
 * AddDevice, selects them and calls Execute. Where a command shows a form, the test drives it
 * through Dialogs by control name. Message boxes are answered from TxMessageBox.Answers or by a
 * ModalAnswers instance, which also fills the import dialog and records the box texts that
 * ImportContent returns.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Utilities;
using Tecnomatix.Planning;
using Xunit;

namespace SolroTor.Tests
{
    public class DeviceDialogsTests
    {
        /// <summary>
        /// Builds a device under the physical root with one prismatic joint named j1 and adds the
        /// poses in argument order, so pose indexes in the tests match argument positions; with
        /// "HOME" first, index 0 is the home pose.
        /// </summary>
        private static TxDevice AddDevice(string name, params string[] poses)
        {
            TxDevice device = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxDevice(name));
            device.AddObject(new TxJoint("j1", TxJoint.TxJointType.Prismatic));
            foreach (string pose in poses)
            {
                device.AddPose(pose);
            }
            device.IsOpenForModeling = true;
            return device;
        }

        /// <summary>
        /// Returns the objects' names in list order, so a whole collection can be compared with an
        /// expected array.
        /// </summary>
        private static string[] Names(TxObjectList objects)
        {
            return objects.Select(o => o.Name).ToArray();
        }

        [Fact]
        public void DevicesWithTwoPosesBesideHomeGetSignalsSensorsAndOperationsOthersAreListed()
        {
            TxPlcProgram program = Study.Open();
            TxDevice clamp = AddDevice("Clamp", "HOME", "OPEN", "CLOSE");
            TxDevice turntable = AddDevice("Table", "A", "B", "C", "D");
            Study.Select(clamp, turntable);

            // The assertions follow Execute directly, so with two devices selected the command is
            // expected to build everything without any dialog interaction.
            new CCCoCreateDeviceOperationsSignalsCmd().Execute(null);

            // HOME is skipped, so only Clamp's two other poses get a to-signal, and Table gets
            // none.
            Assert.Equal(new[] { "Clamp_to_OPEN", "Clamp_to_CLOSE" }, Study.SignalNames(program));
            Assert.Equal(new[] { "Clamp_at_OPEN", "Clamp_at_CLOSE" }, Names(clamp.Sensors));
            // The test fixes the first sensor's high range at 2.0.
            Assert.Equal(2.0, ((TxPlcDevicePoseSensor)clamp.Sensors[0]).HighRange);
            // Assert.Single checks that exactly one operation sits under the root and returns it
            // for the cast.
            TxCompoundOperation generated = (TxCompoundOperation)Assert.Single(TxApplication.ActiveDocument.OperationRoot);
            Assert.Equal(SolroTorResources.GENERATEDOPS, generated.Name);
            // There is one operation for each ordered pair of non-home poses: OPEN to CLOSE and
            // CLOSE to OPEN.
            Assert.Equal(new[] { "Clamp_from_OPEN_to_CLOSE", "Clamp_from_CLOSE_to_OPEN" }, generated.Select(o => o.Name));
            // Table has four poses and no HOME, so it is reported instead of built; the expected
            // text pairs its name with a count that matches those four poses.
            Assert.Equal(new[] { "Table - 4" }, TxErrorWindow.LastMessages);
            // No undo transaction may be left open once the command returns.
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
        }

        [Fact]
        public void OneDeviceGetsSignalsForTheCheckedPosesAndJumps()
        {
            TxPlcProgram program = Study.Open();
            TxDevice clamp = AddDevice("Clamp", "HOME", "OPEN", "CLOSE");
            Study.Select(clamp);

            // With one device selected, the command opens a dialog instead of building directly.
            new CCCoCreateDeviceOperationsSignalsCmd().Execute(null);
            CUiCreateDeviceOperationsSignalsDlg dialog = Dialogs.Open<CUiCreateDeviceOperationsSignalsDlg>();
            ListView poses = Dialogs.Find<ListView>(dialog, "m_deviceListView");
            // Pose rows follow pose order; HOME starts unchecked and the other two start checked.
            Assert.Equal(new[] { false, true, true }, poses.Items.Cast<ListViewItem>().Select(i => i.Checked));
            // Selecting the HOME row and clicking jump must move the device to that pose, which
            // the next assertion checks by the identity of the pose data.
            poses.Items[0].Selected = true;
            Dialogs.Click(dialog, "m_jumpButton");
            Assert.Same(((TxPose)clamp.PoseList[0]).PoseData, clamp.CurrentPose);
            // Choosing only signals must leave the operation root empty, as asserted below.
            Dialogs.Find<RadioButton>(dialog, "m_onlySignalsradioButton").Checked = true;
            Dialogs.Click(dialog, "m_okButton");

            Assert.Equal(new[] { "Clamp_to_OPEN", "Clamp_to_CLOSE" }, Study.SignalNames(program));
            Assert.Empty(TxApplication.ActiveDocument.OperationRoot);
            Assert.False(dialog.Visible);
        }

        [Fact]
        public void CheckedPosesGetMoveActionsAndAtPoseSensorsWithTheirSignals()
        {
            TxPlcProgram program = Study.Open();
            TxDevice clamp = AddDevice("Clamp", "OPEN", "CLOSE");
            Study.Select(clamp);
            CCoCreateLBPoseActionAndSensorsCmd command = new CCoCreateLBPoseActionAndSensorsCmd();
            // The command is enabled while the selected device has no logic behaviour; the last
            // assertion shows it turns off once one exists.
            Assert.True(command.CommandEnabler.Enable);

            command.Execute(null);
            CUiCreateLBPoseActionAndSensorsDlg dialog = Dialogs.Open<CUiCreateLBPoseActionAndSensorsDlg>();
            // OK stays disabled until a pose row is checked.
            Assert.False(Dialogs.Find<Button>(dialog, "m_okButton").Enabled);
            // Row 1 is CLOSE, because AddDevice kept the order OPEN, CLOSE.
            Dialogs.Find<ListView>(dialog, "m_deviceListView").Items[1].Checked = true;
            Dialogs.Find<CheckBox>(dialog, "m_createConnectSignalsCheckBox").Checked = true;
            Dialogs.Click(dialog, "m_okButton");

            TxPlcLogicBehavior logic = clamp.LogicBehavior;
            // Only the checked pose gets a move action, named after the pose with an rmtp_ prefix.
            TxPlcLogicBehaviorMoveToPoseAction move = (TxPlcLogicBehaviorMoveToPoseAction)Assert.Single(logic.Actions);
            Assert.Equal("rmtp_CLOSE_action", move.Name);
            Assert.Equal("rmtp_CLOSE", move.Expression.ToString());
            TxPlcLogicBehaviorExit atClose = (TxPlcLogicBehaviorExit)Assert.Single(logic.Exits);
            Assert.Equal("at_CLOSE_sensor", atClose.Expression.ToString());
            // The test fixes the first parameter's low tolerance at -2.0.
            Assert.Equal(-2.0, ((TxPlcLogicBehaviorAtPoseSensorParameter)logic.Parameters[0]).SensorData.LowTolerance);
            // With the connect-signals option set, both the entry and the exit are wired to
            // signals named after the device and the pose.
            Assert.Equal("Clamp_mtp_CLOSE", ((TxPlcLogicBehaviorEntry)logic.Entries[0]).ConnectedSignals.Single().Name);
            Assert.Equal("Clamp_at_CLOSE", atClose.ConnectedSignals.Single().Name);
            Assert.False(command.CommandEnabler.Enable);
        }

        [Fact]
        public void LogicBehaviorIsDeletedWithItsFilesAfterConfirmation()
        {
            Study.Open();
            TxDevice clamp = AddDevice("Clamp", "OPEN");
            // A logic behaviour is created directly so the delete command has something to remove;
            // the two XML files written next go into the device's 3D data folder so their removal
            // can be checked.
            clamp.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            string folder = clamp.Get3DDataFullPath();
            File.WriteAllText(Path.Combine(folder, "gmPlc.xml"), "<gmPlc />");
            File.WriteAllText(Path.Combine(folder, "PortTable.xml"), "<ports />");
            Study.Select(clamp);
            CCoDeleteLBFromResourceCmd command = new CCoDeleteLBFromResourceCmd();
            Assert.True(command.CommandEnabler.Enable);

            // The first confirmation is answered No, so the behaviour must survive the first
            // Execute.
            TxMessageBox.Answers.Enqueue(DialogResult.No);
            command.Execute(null);
            Assert.NotNull(clamp.LogicBehavior);

            // The answer queue is now empty, and the host's default answer is expected to confirm
            // the deletion.
            command.Execute(null);
            Assert.Null(clamp.LogicBehavior);
            // Both XML files must be gone from the folder as well.
            Assert.Empty(Directory.GetFiles(folder));
        }

        /// <summary>
        /// Writes the XML to a fixed temp file, runs the import command on the gripper and returns
        /// the single message box text it raised. ModalAnswers has no queued answers, so each
        /// message box gets OK, and OnDialog types the file path into the import form, clicks its
        /// OK button and then closes the form.
        /// </summary>
        private static string ImportContent(TxComponent gripper, string xml)
        {
            string file = Path.Combine(Path.GetTempPath(), "SolroTorImport.xml");
            File.WriteAllText(file, xml);
            Study.Select(gripper);
            CCoImportContentCmd command = new CCoImportContentCmd();
            Assert.True(command.CommandEnabler.Enable);
            using (ModalAnswers boxes = new ModalAnswers())
            {
                boxes.OnDialog = form =>
                {
                    Dialogs.Find<TextBox>(form, "textBoxXMLFile").Text = file;
                    Dialogs.Click(form, "ok_btn");
                    form.Close();
                };
                command.Execute(null);
                // Assert.Single fails the test if the import showed no message box or more than
                // one.
                return Assert.Single(boxes.Texts);
            }
        }

        [Fact]
        public void ContentThatFitsTheSchemaIsCopiedIntoTheToolPrototypeOthersAreRefused()
        {
            Study.Open();
            TxComponent gripper = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Gripper"));
            // Attaches a planning object of type PmToolPrototype, so the gripper is the tool
            // prototype that the import writes into.
            new TxPlanningObject(gripper, "PmToolPrototype", TxPlanningObjectType.Prototype);
            string target = Path.Combine(gripper.Get3DDataFullPath(), "gmPlc.xml");
            // Starts with no gmPlc.xml in the gripper's 3D data folder; File.Delete does nothing
            // if the file is absent.
            File.Delete(target);

            // A root element other than gmPlc fails the schema check, and no file is written.
            Assert.Equal(SolroTorResources.IMPORT_CONTENT_XML_NOT_VALID, ImportContent(gripper, "<other />"));
            Assert.False(File.Exists(target));

            Assert.Equal(SolroTorResources.IMPORT_CONTENT_SUCCEEDED, ImportContent(gripper, "<gmPlc><Entry /></gmPlc>"));
            // Accepted content is copied unchanged.
            Assert.Equal("<gmPlc><Entry /></gmPlc>", File.ReadAllText(target));
        }
    }
}
