/*
 * Checks when the two new-signal commands are enabled and that running them hands over to host
 * commands. Enabling needs parts mode and exactly one selected object directly under the physical
 * root, and the device command refuses a robot.
 */
using EngineeringInternalExtension;
using Tecnomatix.Engineering;
using Xunit;

namespace SolroTor.Tests
{
    public class HostSignalCommandsTests
    {
        [Fact]
        public void NewSignalCommandsNeedPartsModeAndOneFreeObjectAndHandOnToTheHost()
        {
            Study.Open();
            TxDocument document = TxApplication.ActiveDocument;
            TxDevice clamp = document.PhysicalRoot.AddObject(new TxDevice("Clamp"));
            TxRobot robot = document.PhysicalRoot.AddObject(new TxRobot("Robot"));
            TxComponent cell = document.PhysicalRoot.AddObject(new TxComponent("Cell"));
            TxDevice inner = cell.AddObject(new TxDevice("Inner"));
            TxPlcConveyor conveyor = document.PhysicalRoot.AddObject(new TxPlcConveyor("Belt"));
            CUiDPCNewDeviceSensorSignalCmd deviceCommand = new CUiDPCNewDeviceSensorSignalCmd();
            CUiDPCNewConveyorSignalCmd conveyorCommand = new CUiDPCNewConveyorSignalCmd();

            Study.Select(clamp);
            // The study is not yet in parts mode, so even a single free device is refused.
            Assert.False(deviceCommand.CommandEnabler.Enable);
            document.Mode = TxTbmModeEnum.eTxTbmModeParts;
            Assert.True(deviceCommand.CommandEnabler.Enable);
            Study.Select(robot);
            Assert.False(deviceCommand.CommandEnabler.Enable);
            Study.Select(inner);
            // A device nested inside a component is refused.
            Assert.False(deviceCommand.CommandEnabler.Enable);
            Study.Select(clamp, conveyor);
            // Two selected objects disable the conveyor command.
            Assert.False(conveyorCommand.CommandEnabler.Enable);
            Study.Select(conveyor);
            Assert.True(conveyorCommand.CommandEnabler.Enable);

            // The list is cleared so it holds only the two host commands run next, in call order.
            TxCommandManager.Executed.Clear();
            conveyorCommand.Execute(null);
            Study.Select(clamp);
            deviceCommand.Execute(null);
            Assert.Equal(new[] { "PlcCOpSignals.ConveyorSignals.1", "PlcCOpSignals.CCoPlcDeviceSensorSigna.1" }, TxCommandManager.Executed);
        }
    }
}
