/*
 * Checks the logic behaviour editor model CApLBEditorLB: edits made through it reach the study's
 * logic behaviour only when UpdateModel is called. AddPress gives each test a component with the
 * entry Close and the exit Done, whose expression is Close. The tests cover adding, renaming and
 * removing elements, parsing typed expressions against the entries, and connecting an internal
 * exit of the parent equipment to an entry of sub-equipment.
 */
using System.Collections.Generic;
using System.Linq;
using SolroTor.LBEditor;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;
using Xunit;

namespace SolroTor.Tests
{
    public class LBEditorModelTests
    {
        /// <summary>A press whose logic behaviour has the entry Close and the exit Done := Close.</summary>
        private static TxPlcLogicBehavior AddPress()
        {
            TxComponent press = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Press") { IsOpenForModeling = true });
            TxPlcLogicBehavior logic = press.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            TxPlcExpressionBuilder close = new TxPlcExpressionBuilder();
            // The builder receives the Close entry so its expression can become Done's value,
            // giving the exit Done := Close.
            close.Add(logic.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("Close") { HardwareType = TxPlcHardwareType.Bool }));
            ((TxPlcLogicBehaviorExit)logic.CreateExit(new TxPlcLogicBehaviorExitCreationData { Name = "Done", HardwareType = TxPlcHardwareType.Bool })).Expression = close.Expression;
            return logic;
        }

        [Fact]
        public void EditsApplyToTheStudysLogicBehaviour()
        {
            TxPlcProgram program = Study.Open();
            TxPlcOutputSignal openSignal = program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("PressOpen"));
            TxPlcLogicBehavior logic = AddPress();
            // Changes to the wrapper reach logic only through UpdateModel, and NeedUpdateModel
            // reports whether edits are pending.
            CApLBEditorLB editor = new CApLBEditorLB(logic);

            editor.AddElement(ElementTypes.Entry, TxPlcHardwareType.Bool);
            // The new entry is last in Entries; it is renamed and wired to PressOpen before apply.
            CApLBEditorEntry open = (CApLBEditorEntry)editor.Entries.Last();
            open.Name = "Open";
            open.ConnectedSignals = new List<TxPlcSignalBase> { openSignal };
            // A new constant gets the default name const1, as checked after apply.
            editor.AddElement(ElementTypes.Constant, TxPlcHardwareType.Int);
            CApLBEditorLBElement close = editor.GetElementByName("Close");
            close.Name = "Shut";
            // Rewrites expressions that mention Close, so Done keeps referring to the renamed
            // entry.
            editor.UpdateAllElementsPlcExpressions("Close", "Shut");
            editor.Exits.Remove(editor.GetElementByName("Done"));
            // Done is removed and a new exit is added; it is applied under its default name exit1.
            editor.AddElement(ElementTypes.Exit, TxPlcHardwareType.Bool);
            Assert.True(editor.NeedUpdateModel);

            editor.UpdateModel();

            // The renamed Close keeps its place ahead of the new entry.
            Assert.Equal(new[] { "Shut", "Open" }, logic.Entries.Select(e => e.Name));
            Assert.Equal(new ITxPlcSignal[] { openSignal }, logic.Entries[1].ConnectedSignals);
            Assert.Equal(new[] { "exit1" }, logic.Exits.Select(e => e.Name));
            Assert.Equal(new[] { "const1" }, logic.Constants.Select(c => c.Name));
            // Applying clears the pending-edit flag.
            Assert.False(editor.NeedUpdateModel);
        }

        [Fact]
        public void RenamingFollowsExpressionsAndRefusesBadNames()
        {
            Study.Open();
            TxPlcLogicBehavior logic = AddPress();
            CApLBEditorLB editor = new CApLBEditorLB(logic);
            CApLBEditorLBElement close = editor.GetElementByName("Close");
            CApLBEditorLBElement done = editor.GetElementByName("Done");
            // ValueExpression is read through reflection on the runtime type, because the variable
            // is typed as the base element.
            CApLBEditorExpression value = (CApLBEditorExpression)done.GetType().GetProperty("ValueExpression").GetValue(done);

            close.Name = "Shut";
            editor.UpdateAllElementsPlcExpressions("Close", "Shut");
            // A name containing a space and the operator word AND are both refused, so Shut stays
            // in place.
            close.Name = "Shut now";
            close.Name = "AND";
            // Shut is already taken, so Done gets the suffixed name Shut1.
            done.Name = "Shut";

            // The exit's expression text has followed the first rename.
            Assert.Equal("Shut", value.Text);
            Assert.Equal("Shut", close.Name);
            Assert.Equal("Shut1", done.Name);
            editor.UpdateModel();
            Assert.Equal("Shut", logic.Exits[0].Expression.ToString());

            // Spaces around a name are trimmed.
            done.Name = " Ready ";
            Assert.Equal("Ready", done.Name);
        }

        [Fact]
        public void ExpressionsParseOverTheElementsAndApplyWithNewOperands()
        {
            Study.Open();
            TxPlcLogicBehavior logic = AddPress();
            CApLBEditorLB editor = new CApLBEditorLB(logic);
            // Adds entry1, which the second expression uses as an operand.
            editor.AddElement(ElementTypes.Entry, TxPlcHardwareType.Bool);
            CApLBEditorLBElement done = editor.GetElementByName("Done");
            CApLBEditorExpression value = (CApLBEditorExpression)done.GetType().GetProperty("ValueExpression").GetValue(done);
            List<Tecnomatix.Engineering.Ui.WPF.ITxExpressionOperand> operands = editor.Entries.Cast<Tecnomatix.Engineering.Ui.WPF.ITxExpressionOperand>().ToList();

            // Smoke matches no entry, so both the expression and the exit are invalid after
            // UpdateValidity.
            value.SetTypedText("Close AND Smoke", operands);
            done.UpdateValidity();
            Assert.False(value.IsValid);
            Assert.False(done.IsValid);

            value.SetTypedText("Close AND NOT entry1", operands);
            done.UpdateValidity();
            Assert.True(done.IsValid);
            editor.UpdateModel();

            Assert.Equal("Close AND NOT entry1", logic.Exits[0].Expression.ToString());
            // The second element found in the applied expression is the same object as entry1 in
            // the study.
            Assert.Same(logic.Entries[1], logic.Exits[0].Expression.GetLogicBehaviorElementsFromExpression(logic)[1]);
        }

        [Fact]
        public void AnInternalExitDroppedOnABoolEntryOfSubEquipmentConnectsAtApply()
        {
            Study.Open();
            TxComponent station = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Station") { IsEquipment = true, IsOpenForModeling = true });
            TxPlcLogicBehavior stationLB = station.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            // The internal exit belongs to the station, the parent equipment of the clamp.
            ITxPlcLogicBehaviorParameter exit1 = stationLB.CreateParameter(new TxPlcLogicBehaviorInternalExitParameterCreationData { Name = "int_exit1", HardwareType = TxPlcHardwareType.Bool });
            TxPlcLogicBehavior clampLB = station.AddObject(new TxComponent("Clamp")).CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            CApLBEditorLBEditor editor = new CApLBEditorLBEditor();
            editor.Initialize(new CApLBEditorLB(clampLB));
            editor.Element.AddElement(ElementTypes.Entry, TxPlcHardwareType.Bool);
            CApLBEditorEntry entry = (CApLBEditorEntry)editor.Element.Entries.Last();

            // Connecting the internal exit shows its name in ConnectedSignalsString before apply;
            // UpdateModel then links it to the clamp's entry.
            entry.ConnectedInternals.Add((TxPlcLogicBehaviorInternalExitParameter)exit1);
            Assert.Equal("int_exit1", entry.ConnectedSignalsString);
            editor.Element.UpdateModel();

            Assert.Same(exit1, clampLB.Entries[0].ConnectedInternalExits.Single());
        }
    }
}
