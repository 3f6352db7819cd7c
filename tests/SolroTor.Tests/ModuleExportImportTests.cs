/*
 * Round-trips PLC modules through the export and import commands using an XML file in the temp
 * folder. AddModules builds two modules over five signals. Export wraps the modules in a COM
 * object collection and runs the export command with s_file as the chosen path. Import queues
 * message box answers and then runs the import command on that same file. The tests check the XML
 * layout, the rebuilt modules and signal attributes in a second study, and the reuse of an
 * existing signal of the same name and type. They also check that a type clash or an unknown
 * operand leaves the study without the imported modules and signals and names the cause in the
 * s_report text. The last test checks that the expression element factory follows renamed and
 * deleted signals.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using APIOBJLib;
using COMMANDPARAMSLib;
using Tecnomatix.Engineering;
using SolroTor.PlcExpression;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using Xunit;

namespace SolroTor.Tests
{
    public class ModuleExportImportTests
    {
        /// <summary>
        /// Both Export and Import use this path, and the tests run an export before each import.
        /// </summary>
        private static readonly string s_file = Path.Combine(Path.GetTempPath(), "SolroTorModules.xml");
        /// <summary>
        /// Deleted before each import, so the text the asserts read comes from that run only.
        /// </summary>
        private static readonly string s_report = Path.Combine(Path.GetTempPath(), "ImportLogDetails.txt");

        private static TxPlcInputSignal Input(TxPlcProgram program, string name, TxPlcSignalDataType type)
        {
            // Every input gets word 2, bit 3, which the fresh-study import test reads back from
            // Start.
            return program.CreatePlcInputSignal(new TxPlcInputSignalCreationData(name) { DataType = type, Address = new TxPlcSignalAddress(2, 3) });
        }

        private static TxPlcOutputSignal Output(TxPlcProgram program, string name, TxPlcSignalDataType type)
        {
            // Every output is marked as memory with the comment "drives it", and the import test
            // checks both on Motor.
            return program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData(name) { DataType = type, Memory = true, Comment = "drives it" });
        }

        /// <summary>A conveyor module and a lamp module over five signals, entries built as the editor builds them.</summary>
        private static ITxPlcModule[] AddModules(TxPlcProgram program)
        {
            TxPlcInputSignal start = Input(program, "Start", TxPlcSignalDataType.Bool);
            TxPlcInputSignal stop = Input(program, "Stop Button", TxPlcSignalDataType.Bool);
            TxPlcInputSignal speed = Input(program, "Speed", TxPlcSignalDataType.Int);
            ITxPlcModule conveyor = program.CreateModule(new TxPlcModuleCreationData("Conveyor"));
            conveyor.Comment = "belt";
            // Tokens are added in reading order, giving Start AND NOT "Stop Button". In the text
            // form a name containing a space is quoted.
            TxPlcExpressionBuilder motor = new TxPlcExpressionBuilder();
            motor.Add(start);
            motor.Add(TxPlcExpressionOperator.AND);
            motor.Add(TxPlcExpressionOperator.NOT);
            motor.Add(stop);
            conveyor.AddEntry(Output(program, "Motor", TxPlcSignalDataType.Bool), motor.Expression);
            ITxPlcModule lamp = program.CreateModule(new TxPlcModuleCreationData("Lamp"));
            TxPlcFunctionParameterData edge = new TxPlcFunctionParameterData();
            edge.SetAsSignal(start);
            TxPlcValue five = new TxPlcValue { IntValue = 5 };
            TxPlcExpressionBuilder light = new TxPlcExpressionBuilder();
            // TryAdd reports whether the function was accepted. Its argument list holds one
            // parameter set to the Start signal.
            Assert.True(light.TryAdd(TxPlcExpressionFunctionType.EdgeDetection, new System.Collections.ArrayList { edge }));
            light.Add(TxPlcExpressionOperator.OR);
            // Parentheses are explicit tokens, so the finished text reads EdgeDetection(Start) OR
            // (Speed > 5).
            light.Add(TxPlcExpressionOperator.PARENTHESES_OPENING);
            light.Add(speed);
            light.Add(TxPlcExpressionOperator.GREATER);
            light.Add(TxPlcSignalDataType.Int, five);
            light.Add(TxPlcExpressionOperator.PARENTHESES_CLOSING);
            lamp.AddEntry(Output(program, "Lamp", TxPlcSignalDataType.Bool), light.Expression);
            return new[] { conveyor, lamp };
        }

        private static void Export(params ITxPlcModule[] modules)
        {
            TApiObjCollectionClass objects = new TApiObjCollectionClass();
            // Each module is wrapped with TApiObjClass.Of to fill the COM collection that the
            // command parameters take.
            objects.AddRange(modules.Select(m => TApiObjClass.Of(m)));
            // Removed first so that a file left by an earlier test cannot satisfy the asserts.
            File.Delete(s_file);
            Dialogs.ChoosingFile(s_file, () => new CCoExportPlcModuleCmd().Execute(new CoMultipleObjectParamsClass(objects)));
        }

        private static void Import(params DialogResult[] answers)
        {
            File.Delete(s_report);
            // Answers are queued in order, one for each expected message box. A call with no
            // arguments queues none.
            foreach (DialogResult answer in answers)
            {
                TxMessageBox.Answers.Enqueue(answer);
            }
            Dialogs.ChoosingFile(s_file, () => new CCoImportPlcModuleCmd().Execute(null));
        }

        private static string[] Entries(ITxPlcModule module)
        {
            // Formats each entry as "result := expression", the same shape the export test builds
            // from the XML.
            return module.PlcEntries.Cast<ITxPlcModuleExpression>().Select(e => e.ResultSignal.Name + " := " + e.Expression).ToArray();
        }

        [Fact]
        public void ExportWritesTheModulesAndTheSignalsTheirEntriesUse()
        {
            TxPlcProgram program = Study.Open();
            Export(AddModules(program));

            XElement data = XElement.Load(s_file);
            // Modules appear in the file in the order they were passed to Export.
            Assert.Equal(new[] { "Conveyor", "Lamp" }, data.Element("PlcModules").Elements("PlcModule").Select(m => (string)m.Attribute("Name")));
            Assert.Equal(new[] { "Motor := Start AND NOT \"Stop Button\"", "Lamp := EdgeDetection(Start) OR (Speed > 5)" },
                data.Descendants("ResultSignal").Select(e => (string)e.Attribute("Name") + " := " + (string)e.Element("Expression")));
            XElement motor = data.Descendants("PlcSignal").Single(s => (string)s.Attribute("Name") == "Motor");
            // Each signal is written once, in order of first use across the entries. Start is used
            // by both modules but appears only once.
            Assert.Equal(new[] { "Start", "Stop Button", "Motor", "Speed", "Lamp" }, data.Descendants("PlcSignal").Select(s => (string)s.Attribute("Name")));
            Assert.Equal("PlcOutputSignal", (string)motor.Attribute("HardwareType"));
            // Boolean attributes are written as TRUE.
            Assert.Equal("TRUE", (string)motor.Attribute("Memory"));
        }

        [Fact]
        public void ImportInAFreshStudyGivesBackTheModulesEntriesAndSignals()
        {
            // The export runs in one study and the import in a second one opened afterwards, so
            // every signal must come from the file.
            Export(AddModules(Study.Open()));
            TxPlcProgram program = Study.Open();

            Import(DialogResult.No);

            ITxPlcModule[] modules = program.OfType<ITxPlcModule>().ToArray();
            Assert.Equal(new[] { "Conveyor", "Lamp" }, modules.Select(m => m.Name));
            Assert.Equal("belt", modules[0].Comment);
            Assert.Equal(new[] { "Motor := Start AND NOT \"Stop Button\"" }, Entries(modules[0]));
            Assert.Equal(new[] { "Lamp := EdgeDetection(Start) OR (Speed > 5)" }, Entries(modules[1]));
            TxPlcSignalBase start = (TxPlcSignalBase)TxApplication.ActiveDocument.GetObjectsByName("Start").Single();
            Assert.IsType<TxPlcInputSignal>(start);
            int word, bit;
            start.Address.GetAddress(out word, out bit);
            // The address 2, 3 set by Input survives the export and import.
            Assert.Equal(new[] { 2, 3 }, new[] { word, bit });
            TxPlcSignalBase motor = (TxPlcSignalBase)TxApplication.ActiveDocument.GetObjectsByName("Motor").Single();
            Assert.True(motor is TxPlcOutputSignal && motor.Memory && motor.Comment == "drives it" && motor.DataType == TxPlcSignalDataType.Bool);
            Assert.Equal(TxPlcSignalDataType.Int, ((ITxPlcSignal)TxApplication.ActiveDocument.GetObjectsByName("Speed").Single()).DataType);
        }

        [Fact]
        public void ImportUsesTheStudysSignalOfTheSameNameAndType()
        {
            Export(AddModules(Study.Open()));
            TxPlcProgram program = Study.Open();
            // Start already exists here with the same name and Bool type as in the file.
            TxPlcInputSignal start = Input(program, "Start", TxPlcSignalDataType.Bool);

            Import(DialogResult.No);

            // Single shows that no duplicate Start was created, and Same shows that the original
            // object is the one used.
            Assert.Same(start, TxApplication.ActiveDocument.GetObjectsByName("Start").Single());
            Assert.Equal(2, program.OfType<ITxPlcModule>().Count());
        }

        [Fact]
        public void ImportOfASignalWhoseNameHasAnotherTypeRevertsAndReports()
        {
            Export(AddModules(Study.Open()));
            TxPlcProgram program = Study.Open();
            // Speed exists here as Real, while the file has it as Int.
            Input(program, "Speed", TxPlcSignalDataType.Real);

            Import();

            // Only the pre-existing Speed is left. Signals the import had created are removed
            // along with the modules.
            Assert.Equal(new[] { "Speed" }, Study.SignalNames(program));
            Assert.Empty(program.OfType<ITxPlcModule>());
            Assert.Contains("Speed", File.ReadAllText(s_report));
        }

        [Fact]
        public void ImportOfAnExpressionWithAnUnknownOperandRevertsAndNamesTheOperand()
        {
            Export(AddModules(Study.Open()));
            // Replaces the escaped comparison in the XML so the lamp entry compares Speed with
            // Limit. Limit is not among the file's signals.
            File.WriteAllText(s_file, File.ReadAllText(s_file).Replace("Speed &gt; 5", "Speed &gt; Limit"));
            TxPlcProgram program = Study.Open();

            Import();

            Assert.Empty(program.OfType<ITxPlcModule>());
            // Even signals with no conflict are not kept.
            Assert.Empty(Study.SignalNames(program));
            Assert.Contains("Limit", File.ReadAllText(s_report));
        }

        [Fact]
        public void ExportOfAModuleWithStatementsAsksFirst()
        {
            ITxPlcModule[] modules = AddModules(Study.Open());
            ((TxPlcModule)modules[0]).AddEntry(new TxPlcModuleIfStatement("IF Start THEN"));
            // Deleted so the assert below sees only what this export writes.
            File.Delete(s_file);
            // The No answer is consumed by the question about the module with a statement, and
            // then no file is expected.
            TxMessageBox.Answers.Enqueue(DialogResult.No);

            new CCoExportPlcModuleCmd().Execute(new CoMultipleObjectParamsClass(new TApiObjCollectionClass { TApiObjClass.Of(modules[0]) }));

            Assert.False(File.Exists(s_file));
        }

        [Fact]
        public void ExpressionElementsFollowTheSignalsOfTheCurrentProgram()
        {
            TxPlcProgram program = Study.Open();
            // The singleton is taken before the signals exist, so the asserts show that it follows
            // later changes.
            CApPlcExpressionElementsFactory elements = CApPlcExpressionElementsFactory.Instance;
            TxPlcInputSignal start = Input(program, "Start", TxPlcSignalDataType.Bool);
            TxPlcInputSignal stop = Input(program, "Stop", TxPlcSignalDataType.Bool);

            start.Name = "Go";
            stop.Delete();

            Assert.Equal(new[] { "Go" }, elements.Signals.Select(s => s.Name));
            // Four functions are expected, in this order.
            Assert.Equal(new[] { "EdgeDetection", "Negation", "LatchSet", "LatchReset" }, elements.Functions.Select(f => f.Name));
        }
    }
}
