/*
 * Checks the commands that act on resources. These remove HOME sensors and signals from the
 * selected devices or from all devices, rename signals and sensors after their resource, shorten
 * names to the last part of their id, and open the path editor and simulation panel viewers. Each
 * test opens a study, adds objects, executes the command with a null parameter and reads back
 * names or viewer state.
 */
using System.Linq;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Xunit;

namespace SolroTor.Tests
{
    public class ResourceObjectsTests
    {
        private static string[] SensorNames(TxDevice device)
        {
            // Names come in the device's sensor order, so the equality asserts also check order.
            return device.Sensors.Select(s => s.Name).ToArray();
        }

        [Fact]
        public void HomeSensorsAndSignalsGoFromTheSelectedDevicesOnly()
        {
            TxPlcProgram program = Study.Open();
            // Going by the asserts, Study.AddDevice gives each device sensors named at_HOME and
            // at_OPEN and signals named to_HOME and to_OPEN, each prefixed by the device name.
            TxDevice clamp = Study.AddDevice(program, "Clamp");
            TxDevice other = Study.AddDevice(program, "Other");
            Study.Select(clamp);

            new RemoveHomeSensorsAndSignalsCmd().Execute(null);

            // Only the HOME items of the selected Clamp are removed, and Other keeps all of its
            // items.
            Assert.Equal(new[] { "Clamp_at_OPEN" }, SensorNames(clamp));
            Assert.Equal(new[] { "Other_at_HOME", "Other_at_OPEN" }, SensorNames(other));
            Assert.Equal(new[] { "Clamp_to_OPEN", "Other_to_HOME", "Other_to_OPEN" }, Study.SignalNames(program));
        }

        [Fact]
        public void HomeSensorsAndSignalsGoFromAllDevicesAndStayOnCancel()
        {
            TxPlcProgram program = Study.Open();
            TxDevice clamp = Study.AddDevice(program, "Clamp");
            TxDevice other = Study.AddDevice(program, "Other");

            // The first run is answered Cancel and must leave all four signals in place.
            TxMessageBox.Answers.Enqueue(DialogResult.Cancel);
            new RemoveAllHomeSensorsAndSignalsCmd().Execute(null);
            Assert.Equal(4, Study.SignalNames(program).Length);

            // On the second run the removal is expected to go through for both devices.
            new RemoveAllHomeSensorsAndSignalsCmd().Execute(null);
            Assert.Equal(new[] { "Clamp_at_OPEN" }, SensorNames(clamp));
            Assert.Equal(new[] { "Other_at_OPEN" }, SensorNames(other));
            Assert.Equal(new[] { "Clamp_to_OPEN", "Other_to_OPEN" }, Study.SignalNames(program));
        }

        [Fact]
        public void SignalsAndSensorsAreRenamedAfterTheirResource()
        {
            TxPlcProgram program = Study.Open();
            TxDevice clamp = Study.AddDevice(program, "Clamp");
            // The device is renamed after its sensors and signals exist, so they still carry Clamp
            // until the command runs.
            clamp.Name = "Fixture";
            TxPlcPropertyProjector lamp = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxPlcPropertyProjector("Lamp"));
            lamp.SetPropertySignal("Color", program.CreatePlcDisplaySignal(new TxPlcDisplaySignalCreationData("x")));
            lamp.SetPropertySignal("Blink", program.CreatePlcDisplaySignal(new TxPlcDisplaySignalCreationData("Old_start_blink")));
            lamp.SetPropertySignal("Dim", program.CreatePlcDisplaySignal(new TxPlcDisplaySignalCreationData("Old_at_Cell_end_dim")));
            Study.Select(clamp, lamp);

            RenameByResourceCmd command = new RenameByResourceCmd();
            // The command is enabled for this mixed selection of a device and a projector.
            Assert.True(command.CommandEnabler.Enable);
            command.Execute(null);

            Assert.Equal(new[] { "Fixture_at_HOME", "Fixture_at_OPEN" }, SensorNames(clamp));
            // For example, x carries no resource part and becomes Lamp_Color, from the property
            // name. Old_start_blink keeps start_blink under the new prefix, and
            // Old_at_Cell_end_dim drops everything before end_dim.
            Assert.Equal(new[] { "Fixture_to_HOME", "Fixture_to_OPEN", "Lamp_Color", "Lamp_start_blink", "Lamp_end_dim" }, Study.SignalNames(program));
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
        }

        [Fact]
        public void LocationOperationsAndComponentsTakeTheLastPartOfTheirId()
        {
            Study.Open();
            TxDocument document = TxApplication.ActiveDocument;
            // Ids are dotted, and the expected name is the part after the last dot, robot_01.
            TxRobot robot = document.PhysicalRoot.AddObject(new TxRobot("My robot", "PR.Cell.robot_01"));
            TxGroup group = document.PhysicalRoot.AddObject(new TxGroup("Group", "PR.Cell.group_01"));
            TxGenericRoboticOperation weld = document.OperationRoot.AddObject(new TxGenericRoboticOperation("Weld", robot, "OP.weld_01"));
            TxLocationOperation via = weld.AddObject(new TxLocationOperation("Via", "OP.Weld.via_01"));
            // An id without a dot is taken whole.
            TxLocationOperation plain = weld.AddObject(new TxLocationOperation("Plain", "via_02"));

            new DisplayNameUpdate().Execute(null);

            Assert.Equal("robot_01", robot.Name);
            Assert.Equal("via_01", via.Name);
            Assert.Equal("via_02", plain.Name);
            // The robotic operation and the group are expected to keep their names.
            Assert.Equal("Weld", weld.Name);
            Assert.Equal("Group", group.Name);
        }

        [Fact]
        public void PathEditorShowsAHiddenViewerBeforeOpeningANewOne()
        {
            Study.Open();
            TxViewersManager viewers = TxApplication.ViewersManager;

            new CCoPathEditorCmd().Execute(null);
            // The first run opens one viewer and makes it the active one.
            TxViewerControl first = Assert.Single(viewers.OpenViewers);
            Assert.Same(first, viewers.ActiveViewer);

            // The viewer is hidden, not closed.
            viewers.ShowViewer(first, false);
            new CCoPathEditorCmd().Execute(null);
            // The second run shows the hidden viewer again instead of opening another one.
            Assert.Single(viewers.OpenViewers);
            Assert.True(viewers.IsViewerVisible(first));

            // The third run, with the viewer already visible, opens a second path editor.
            new CCoPathEditorCmd().Execute(null);
            Assert.Equal(2, viewers.PathEditorViewers.Count);
        }

        [Fact]
        public void SimulationPanelOpensAndBecomesActive()
        {
            Study.Open();

            new CCoSimulationPanelCmd().Execute(null);

            TxViewerControl panel = Assert.Single(TxApplication.ViewersManager.OpenViewers);
            Assert.Equal("Simulation Panel", panel.ViewerName);
            Assert.Same(panel, TxApplication.ViewersManager.ActiveViewer);
        }
    }
}
