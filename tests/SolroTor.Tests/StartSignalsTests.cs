/*
 * Exercises the commands that create display start signals for operations: device and gripper,
 * flow, non-sim and robotic. Each test opens a fresh study, adds operations, sets the selection
 * with Study.Select and runs Execute. It then checks each operation's StartingSignal, the signal
 * names in the program, the error window messages or the undo manager. New signals are named after
 * their operation with "_start" appended, so "Grip" gets "Grip_start". The last test checks the
 * enablers on their own, without executing any command.
 */
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Utilities;
using Xunit;

namespace SolroTor.Tests
{
    public class StartSignalsTests
    {
        [Fact]
        public void DeviceAndGripperOperationsGetDisplayStartSignals()
        {
            TxPlcProgram program = Study.Open();
            TxOperationRoot root = TxApplication.ActiveDocument.OperationRoot;
            TxDeviceOperation deviceOp = root.AddObject(new TxDeviceOperation("Clamp_open"));
            TxGripperOperation gripperOp = root.AddObject(new TxGripperOperation("Grip"));
            // Both operation kinds are selected together, because one command handles device and
            // gripper operations alike.
            Study.Select(deviceOp, gripperOp);

            new CCoCreateStartSignalsForDeviceOperationsCmd().Execute(null);

            // The created start signal is a display signal, not an input or output signal.
            Assert.IsType<TxPlcDisplaySignal>(deviceOp.StartingSignal);
            Assert.Equal("Clamp_open_start", deviceOp.StartingSignal.Name);
            Assert.Equal("Grip_start", gripperOp.StartingSignal.Name);
            // The new signals are created in the program that Study.Open returned and are its only
            // signals.
            Assert.Equal(new[] { "Clamp_open_start", "Grip_start" }, Study.SignalNames(program));
            // The command leaves no undo transaction open when it finishes.
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
        }

        [Fact]
        public void OperationThatHasAStartSignalIsListedAndKeepsIt()
        {
            TxPlcProgram program = Study.Open();
            TxDeviceOperation deviceOp = TxApplication.ActiveDocument.OperationRoot.AddObject(new TxDeviceOperation("Clamp_open"));
            TxPlcDisplaySignal existing = program.CreatePlcDisplaySignal(new TxPlcDisplaySignalCreationData("mine"));
            deviceOp.StartingSignal = existing;
            Study.Select(deviceOp);

            new CCoCreateStartSignalsForDeviceOperationsCmd().Execute(null);

            Assert.Same(existing, deviceOp.StartingSignal);
            // An operation that already has a start signal is reported by name in the error window
            // instead of getting a second signal.
            Assert.Equal(new[] { "Clamp_open" }, TxErrorWindow.LastMessages);
            // The program still holds only the existing signal "mine"; nothing new is created.
            Assert.Equal(new[] { "mine" }, Study.SignalNames(program));
        }

        [Fact]
        public void EveryFlowOperationGetsAStartSignalWithoutSelection()
        {
            Study.Open();
            TxCompoundOperation line = TxApplication.ActiveDocument.OperationRoot.AddObject(new TxCompoundOperation("Line"));
            TxObjectFlowOperation flow = line.AddObject(new TxObjectFlowOperation("Part_Flow"));
            TxNonSimOperation other = line.AddObject(new TxNonSimOperation("Manual"));
            // With an empty selection the flow command is still enabled and reaches the flow
            // operation nested under a compound operation. The non-sim operation beside it is left
            // without a start signal.
            Study.Select();

            CCoCreateStartSignalsForFlowOperationsCmd command = new CCoCreateStartSignalsForFlowOperationsCmd();
            Assert.True(command.CommandEnabler.Enable);
            command.Execute(null);

            Assert.Equal("Part_Flow_start", flow.StartingSignal.Name);
            Assert.Null(other.StartingSignal);
        }

        [Fact]
        public void SelectedNonSimOperationsGetStartSignals()
        {
            Study.Open();
            TxNonSimOperation manual = TxApplication.ActiveDocument.OperationRoot.AddObject(new TxNonSimOperation("Manual"));
            Study.Select(manual);

            new CCoCreateStartSignalsForNonSimOperationsCmd().Execute(null);

            Assert.Equal("Manual_start", manual.StartingSignal.Name);
        }

        [Fact]
        public void OnlyTheSelectedRobotsOperationsGetStartSignals()
        {
            Study.Open();
            TxDocument document = TxApplication.ActiveDocument;
            TxRobot robot = document.PhysicalRoot.AddObject(new TxRobot("R1"));
            TxRobot other = document.PhysicalRoot.AddObject(new TxRobot("R2"));
            TxGenericRoboticOperation weld = document.OperationRoot.AddObject(new TxGenericRoboticOperation("R1_Weld", robot));
            TxGenericRoboticOperation otherWeld = document.OperationRoot.AddObject(new TxGenericRoboticOperation("R2_Weld", other));
            // Selecting a robot limits the robotics command to that robot's operations, so R2_Weld
            // is skipped.
            Study.Select(robot);

            CCoCreateStartSignalsForRoboticsOperationsCmd command = new CCoCreateStartSignalsForRoboticsOperationsCmd();
            Assert.True(command.CommandEnabler.Enable);
            command.Execute(null);

            Assert.Equal("R1_Weld_start", weld.StartingSignal.Name);
            Assert.Null(otherWeld.StartingSignal);
            // The whole run is recorded as a single completed undo transaction.
            Assert.Equal(1, TxApplication.ActiveUndoManager.CompletedTransactions);
        }

        [Fact]
        public void EnablersRefuseMixedSelectionsAndStudiesWithoutPlc()
        {
            Study.Open();
            TxDocument document = TxApplication.ActiveDocument;
            TxDeviceOperation deviceOp = document.OperationRoot.AddObject(new TxDeviceOperation("Op"));
            TxNonSimOperation manual = document.OperationRoot.AddObject(new TxNonSimOperation("Manual"));
            Study.Select(deviceOp, manual);
            // A selection that mixes a device operation with a non-sim operation disables both of
            // these enablers.
            Assert.False(new CCoCreateStartSignalsForDeviceOperationsCmdEnabler().Enable);
            Assert.False(new CCoCreateStartSignalsForNonSimOperationsCmdEnabler().Enable);

            // The document is built with false rather than true, as Study.Open passes, so it is
            // the study without the PLC aspect that the test name refers to.
            TxApplication.ActiveDocument = new TxDocument(false);
            Study.Select(TxApplication.ActiveDocument.OperationRoot.AddObject(new TxDeviceOperation("Op")));
            // Even a selection of a single device operation is refused in that document.
            Assert.False(new CCoCreateStartSignalsForDeviceOperationsCmdEnabler().Enable);
        }
    }
}
