/*
 * Checks the model behind signal monitoring. CApPlcExpressionDataModel.CreateData turns a PLC
 * module, or a component's logic behaviour, into expression entries. Each entry has a quoted path,
 * its expression text, a tree of sub-expressions and a current value. The first test also drives
 * the simulation player and calls UpdateExpressionsAndValues after each time step to see the
 * values follow the signal changes.
 */
using System.Linq;
using SolroTor.SignalMonitoring;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Xunit;

namespace SolroTor.Tests
{
    public class SignalMonitoringTests
    {
        /// <summary>
        /// Wraps a bool in a TxPlcValue for the player's SetValue calls.
        /// </summary>
        private static TxPlcValue Bool(bool value)
        {
            return new TxPlcValue { BooleanValue = value };
        }

        [Fact]
        public void ModuleEntriesShowTheirTreeAndFollowTheSimulation()
        {
            TxPlcProgram program = Study.Open();
            TxPlcInputSignal start = program.CreatePlcInputSignal(new TxPlcInputSignalCreationData("Start"));
            TxPlcInputSignal speed = program.CreatePlcInputSignal(new TxPlcInputSignalCreationData("Speed") { DataType = TxPlcSignalDataType.Int });
            TxPlcFunctionParameterData edge = new TxPlcFunctionParameterData();
            edge.SetAsSignal(start);
            // Builds EdgeDetection(Start) AND (Speed > 5). Speed is an Int input, so the literal 5
            // is added with the Int type.
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();
            builder.TryAdd(TxPlcExpressionFunctionType.EdgeDetection, new System.Collections.ArrayList { edge });
            builder.Add(TxPlcExpressionOperator.AND);
            builder.Add(TxPlcExpressionOperator.PARENTHESES_OPENING);
            builder.Add(speed);
            builder.Add(TxPlcExpressionOperator.GREATER);
            builder.Add(TxPlcSignalDataType.Int, new TxPlcValue { IntValue = 5 });
            builder.Add(TxPlcExpressionOperator.PARENTHESES_CLOSING);
            ITxPlcModule module = program.CreateModule(new TxPlcModuleCreationData("Conveyor"));
            module.AddEntry(program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("Motor")), builder.Expression);
            CApPlcExpressionDataModel model = new CApPlcExpressionDataModel();
            // Single asserts that CreateData yields exactly one entry for this module, the Motor
            // output. Motor is then added to model.Data before the update calls below.
            CApPlcExpressionData motor = model.CreateData(module).Single();
            model.Data.Add(motor);

            Assert.Equal("\"Conveyor\".\"Motor\"", motor.Path);
            // The top-level children are the two AND operands. The parenthesised operand keeps its
            // parentheses in its text and has Speed and 5 as its own children.
            Assert.Equal(new[] { "EdgeDetection(Start)", "(Speed > 5)" }, motor.ExpressionChildren.Select(c => c.ExpressionText));
            Assert.Equal(new[] { "Speed", "5" }, motor.ExpressionChildren[1].ExpressionChildren.Select(c => c.ExpressionText));
            // Before any simulation step Start is false, so the AND reads "False".
            Assert.Equal("False", motor.Value);

            TxSimulationPlayer player = TxApplication.ActiveDocument.SimulationPlayer;
            player.SetValue(start, Bool(true));
            player.SetValue(speed, new TxPlcValue { IntValue = 7 });
            // After Start is set true and Speed 7, reaching 0.1 makes both operands true: Start
            // has a rising edge and 7 > 5. Motor reads "True" and the Speed leaf shows "7".
            player.ReachSignificantTime(0.1);
            Assert.Contains(motor, model.UpdateExpressionsAndValues());
            Assert.Equal("True", motor.Value);
            Assert.Equal("7", motor.ExpressionChildren[1].ExpressionChildren[0].Value);

            // At 0.2 Start is still true, so there is no new edge. The EdgeDetection operand turns
            // false and Motor reads "False" again, although Speed is still 7.
            player.ReachSignificantTime(0.2);
            model.UpdateExpressionsAndValues();
            Assert.Equal("False", motor.Value);
        }

        [Fact]
        public void LogicBehaviourExitsAreWatchedByTheirPath()
        {
            Study.Open();
            TxComponent press = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Press"));
            TxPlcLogicBehavior logic = press.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            ITxPlcLogicBehaviorEntry close = logic.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("Close") { HardwareType = TxPlcHardwareType.Bool });
            TxPlcExpressionBuilder builder = new TxPlcExpressionBuilder();
            builder.Add(TxPlcExpressionOperator.NOT);
            builder.Add(close);
            ((TxPlcLogicBehaviorExit)logic.CreateExit(new TxPlcLogicBehaviorExitCreationData { Name = "Open", HardwareType = TxPlcHardwareType.Bool })).Expression = builder.Expression;

            // For a component, CreateData yields the exits of its logic behaviour; Single checks
            // that there is only the exit Open.
            CApPlcExpressionData open = new CApPlcExpressionDataModel().CreateData(press).Single();

            // An exit's path joins, with dots, the quoted component name, "Exits", the exit name
            // and "Value".
            Assert.Equal("\"Press\".\"Exits\".\"Open\".\"Value\"", open.Path);
            Assert.Equal("NOT Close", open.ExpressionText);
            // Close has not been set, so NOT Close gives "True".
            Assert.Equal("True", open.Value);
        }
    }
}
