/*
 * Drives the logic behavior commands through their dialogs and then checks what they changed in
 * the study. Each test builds its objects with the helpers and selects a resource. It then
 * executes the command and gets the dialog the command put up. It sets that dialog's controls by
 * field name and clicks OK, usually inside a ModalAnswers scope, which collects the texts of any
 * message boxes raised. The asserts read back the names of signals connected to each pin, the
 * copied entries, actions and poses, the error window messages, and the count of open undo
 * transactions.
 */
using System.Linq;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Utilities;
using Xunit;

namespace SolroTor.Tests
{
    public class LogicBehaviorDialogsTests
    {
        /// <summary>
        /// Builds a component with entries Close and Open and exit Closed. The connect tests expect
        /// signal names made of the resource name, an underscore and the pin name, so Press gives
        /// Press_Close and Press_Closed.
        /// </summary>
        private static TxComponent AddPress(string name)
        {
            TxComponent press = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent(name));
            TxPlcLogicBehavior logic = press.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            logic.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("Close"));
            logic.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("Open"));
            logic.CreateExit(new TxPlcLogicBehaviorExitCreationData { Name = "Closed" });
            return press;
        }

        private static string[] Connected(ITxPlcLogicBehaviorElement element)
        {
            // Casts to the concrete element to reach ConnectedSignals and keeps their order, so
            // the array asserts check both the names and their order.
            return ((TxPlcLogicBehaviorElement)element).ConnectedSignals.Select(s => s.Name).ToArray();
        }

        [Fact]
        public void SignalsConnectToEntriesAndExitsByNameAndMissingOnesAreReported()
        {
            TxPlcProgram program = Study.Open();
            TxComponent press = AddPress("Press");
            // Only Close and Closed get signals, so Open is left without a match and is expected
            // to appear in the warning.
            program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("Press_Close"));
            program.CreatePlcInputSignal(new TxPlcInputSignalCreationData("Press_Closed"));
            Study.Select(press);

            new CCoConnectSignalsToLBCmd().Execute(null);
            CUiConnectSignalsToLBDlg dialog = Dialogs.Open<CUiConnectSignalsToLBDlg>();
            // The selected Press is expected to be the only row in the resource grid.
            Assert.Equal(1, Dialogs.Find<TxObjGridCtrl>(dialog, "m_resourceGridCtrl").Count);
            using (ModalAnswers boxes = new ModalAnswers())
            {
                Dialogs.Click(dialog, "m_okButton");
                // Exactly one message is expected, and it should name the pin that found no
                // signal.
                string warning = Assert.Single(boxes.Texts);
                Assert.Contains("Open", warning);
                // The trailing quote keeps this check from tripping on a quoted Closed, because
                // Close" is not a substring of Closed".
                Assert.DoesNotContain("Close\"", warning);
            }

            TxPlcLogicBehavior logic = press.LogicBehavior;
            // Entries keep creation order, so index 0 is Close and index 1 is Open.
            Assert.Equal(new[] { "Press_Close" }, Connected(logic.Entries[0]));
            Assert.Empty(Connected(logic.Entries[1]));
            Assert.Equal(new[] { "Press_Closed" }, Connected(logic.Exits[0]));
            // The command must not leave an undo transaction open once it finishes.
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
        }

        [Fact]
        public void TranslationTableGivesThePlcNameOfAnEntry()
        {
            TxPlcProgram program = Study.Open();
            TxComponent press = AddPress("Press");
            // The translation maps the pin name Open to OPN, so with the checkbox on the expected
            // signal is Press_OPN rather than Press_Open.
            program.SetTranslation("Open", "OPN");
            program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("Press_OPN"));
            program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("Press2_OPN"));
            // Press2 is created after its signal and is never selected. It reaches the dialog only
            // through the name typed into the grid.
            TxComponent press2 = AddPress("Press2");
            Study.Select(press);

            new CCoConnectSignalsToLBCmd().Execute(null);
            CUiConnectSignalsToLBDlg dialog = Dialogs.Open<CUiConnectSignalsToLBDlg>();
            Dialogs.Type(Dialogs.Find<TxObjGridCtrl>(dialog, "m_resourceGridCtrl"), "Press2");
            Dialogs.Find<CheckBox>(dialog, "m_translationTableCheckBox").Checked = true;
            using (new ModalAnswers())
            {
                Dialogs.Click(dialog, "m_okButton");
            }

            // Each press gets only the signal with its own prefix, so Press_OPN does not go to
            // Press2 and Press2_OPN does not go to Press.
            Assert.Equal(new[] { "Press_OPN" }, Connected(press.LogicBehavior.Entries[1]));
            Assert.Equal(new[] { "Press2_OPN" }, Connected(press2.LogicBehavior.Entries[1]));
        }

        /// <summary>A device with joint j1 and poses OPEN and CLOSE.</summary>
        private static TxDevice AddClamp(string name)
        {
            TxDevice clamp = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxDevice(name));
            clamp.AddObject(new TxJoint("j1", TxJoint.TxJointType.Revolute));
            // Poses are added in this order, so PoseList[0] is OPEN. The copy test relies on that
            // index when it compares poses.
            clamp.AddPose("OPEN");
            clamp.AddPose("CLOSE");
            clamp.IsOpenForModeling = true;
            return clamp;
        }

        [Fact]
        public void LogicIsCopiedOntoPickedTargetsAfterConfirmation()
        {
            TxPlcProgram program = Study.Open();
            TxDevice source = AddClamp("Clamp1");
            TxPlcLogicBehavior logic = source.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            TxPose open = (TxPose)source.PoseList[0];
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();
            // The action's expression is a single operand, the entry go, which is why the copied
            // expression prints as go.
            builder.Add(logic.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("go")));
            logic.CreateAction(new TxPlcLogicBehaviorMoveToPoseActionCreationData { Name = "move", Pose = open, Expression = builder.Expression });
            TxDevice target = AddClamp("Clamp2");
            // The target already holds a logic behavior with entry old. After the copy only go is
            // expected.
            target.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData()).CreateEntry(new TxPlcLogicBehaviorEntryCreationData("old"));
            Study.Select(source);

            new CCoCopyLBLogicCmd().Execute(null);
            CUiCopyLBLogicDlg dialog = Dialogs.Open<CUiCopyLBLogicDlg>();
            TxObjGridCtrl targets = Dialogs.Find<TxObjGridCtrl>(dialog, "m_resourceGridCtrl");
            // Picking the source itself is expected to be refused, which leaves one row in the
            // grid.
            targets.Pick(source);
            targets.Pick(target);
            Assert.Equal(1, targets.Count);
            // Every message box is answered Yes, and exactly two are expected during the copy.
            using (ModalAnswers boxes = new ModalAnswers(DialogResult.Yes))
            {
                Dialogs.Click(dialog, "ok_button");
                Assert.Equal(2, boxes.Texts.Count);
            }

            TxPlcLogicBehavior copy = target.LogicBehavior;
            Assert.Equal(new[] { "go" }, copy.Entries.Select(e => e.Name));
            TxPlcLogicBehaviorMoveToPoseAction move = (TxPlcLogicBehaviorMoveToPoseAction)Assert.Single(copy.Actions);
            // The copied action must point to the target's own first pose, not to the source's
            // OPEN pose.
            Assert.Same(target.PoseList[0], move.Pose);
            Assert.Equal("go", move.Expression.ToString());
        }

        [Fact]
        public void CopyToAResourceThatIsNotADeviceIsReported()
        {
            Study.Open();
            TxDevice source = AddClamp("Clamp1");
            TxPlcLogicBehavior logic = source.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            logic.CreateAction(new TxPlcLogicBehaviorMoveToPoseActionCreationData { Name = "move", Pose = (TxPose)source.PoseList[0] });
            // This is a plain component rather than a device, although it is open for modeling
            // like the clamps.
            TxComponent table = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Table") { IsOpenForModeling = true });
            Study.Select(source);

            new CCoCopyLBLogicCmd().Execute(null);
            CUiCopyLBLogicDlg dialog = Dialogs.Open<CUiCopyLBLogicDlg>();
            Dialogs.Find<TxObjGridCtrl>(dialog, "m_resourceGridCtrl").Pick(table);
            // No ModalAnswers scope is used here, because the refusal is expected in the error
            // window rather than in a message box.
            Dialogs.Click(dialog, "ok_button");

            Assert.Null(table.LogicBehavior);
            Assert.Equal(new[] { SolroTorResources.TARGET_NOT_DEVICE_ERROR }, TxErrorWindow.LastMessages);
        }
    }
}
