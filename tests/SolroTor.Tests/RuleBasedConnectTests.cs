/*
 * Tests rule-based connection of PLC signals to logic behavior pins. Rule strings are matched
 * against names. A rules workbook written with ClosedXML is imported into path and pin lookup
 * tables. CApRBCMainViewModel is built over logic behaviors and matches signals to pins.
 * Disconnects, created signals and matches stay pending until apply or connect commits them to the
 * study. Messages implements the message interface by recording each text and returning a fixed
 * answer. Other tests check the view model's filters and its tracking of signals created, renamed,
 * retyped or deleted in the study. They also check how logic behaviors are added and removed
 * through the selection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using SolroTor.RuleBasedConnectSignalsToLB;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Xunit;

namespace SolroTor.Tests
{
    public class RuleBasedConnectTests
    {
        /// <summary>
        /// Signal Name appears twice. According to the lookup asserts, columns A and B form the
        /// path pair and columns C and D form the pin pair.
        /// </summary>
        private static readonly string[] s_headers = { "Resource Name", "Signal Name", "Pin Name", "Signal Name" };

        /// <summary>Answers every message with the answer given, and keeps the texts.</summary>
        private sealed class Messages : IApRBCMessageUtils
        {
            public List<string> Texts { get; } = new List<string>();

            public DialogResult Answer { get; set; } = DialogResult.No;

            /// <summary>
            /// Records the message and returns Answer whatever the caption, buttons or icon.
            /// </summary>
            public DialogResult ShowModal(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Texts.Add(message);
                return Answer;
            }
        }

        /// <summary>Writes a rules workbook with these rows under the headers.</summary>
        private static string Workbook(string[] headers, params string[][] rows)
        {
            // Every call writes to the same temp path, so each workbook replaces the previous one.
            string path = Path.Combine(Path.GetTempPath(), "SolroTorRules.xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.AddWorksheet("Rules");
                for (int column = 0; column < headers.Length; column++)
                {
                    // ClosedXML cells are 1-based, and the headers fill row 1.
                    sheet.Cell(1, column + 1).Value = headers[column];
                }
                for (int row = 0; row < rows.Length; row++)
                {
                    for (int column = 0; column < rows[row].Length; column++)
                    {
                        // Data starts at row 2, so rows[0][1] lands in B2, the cell named by the
                        // empty-cell test.
                        sheet.Cell(row + 2, column + 1).Value = rows[row][column];
                    }
                }
                workbook.SaveAs(path);
            }
            return path;
        }

        private static string RulesWorkbook()
        {
            // Two rules: station ST# pairs with S# and fixture FX# with F#, while pin Close pairs
            // with YC and pin AtEnd with BE.
            return Workbook(s_headers, new[] { "ST#", "S#", "Close", "YC" }, new[] { "FX#", "F#", "AtEnd", "BE" });
        }

        /// <summary>A fixture in the station, with a logic behavior of entry Close and exit AtEnd.</summary>
        private static TxPlcLogicBehavior AddFixture(TxObjectCollection station, string name)
        {
            TxComponent fixture = station.AddObject(new TxComponent(name));
            TxPlcLogicBehavior lb = fixture.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            lb.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("Close") { HardwareType = TxPlcHardwareType.Bool });
            lb.CreateExit(new TxPlcLogicBehaviorExitCreationData { Name = "AtEnd", HardwareType = TxPlcHardwareType.Bool });
            return lb;
        }

        /// <summary>Station ST010 with fixtures FX01 and FX02, and the signals named by the output and input names.</summary>
        private static TxPlcLogicBehavior[] OpenStudy(string[] outputs, string[] inputs)
        {
            TxPlcProgram program = Study.Open();
            // Both fixtures sit under one compound resource, and later tests use it as the
            // resource filter and as the parent.
            TxCompoundResource station = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxCompoundResource("ST010"));
            TxPlcLogicBehavior[] lbs = { AddFixture(station, "FX01"), AddFixture(station, "FX02") };
            foreach (string name in outputs)
            {
                program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData(name));
            }
            foreach (string name in inputs)
            {
                program.CreatePlcInputSignal(new TxPlcInputSignalCreationData(name));
            }
            return lbs;
        }

        private static TxPlcSignalBase Signal(string name)
        {
            return (TxPlcSignalBase)TxApplication.ActiveDocument.GetObjectsByName(name).Single();
        }

        private static string[] Names(IEnumerable<IConnectionModel> connections)
        {
            return connections.Select(c => c.Name).ToArray();
        }

        private static string Matched(string ruleString, string name)
        {
            // Builds the rule collection from the text and matches it against the name. A null
            // result means no match; otherwise Range gives the start and length of the matched
            // part.
            CApRuleStringMatchResult result = CApRulesApp.CreateRuleStringCollection(ruleString).Match(new CApRuleSubString(name));
            return result == null ? null : name.Substring(result.Range.Start, result.Range.Count);
        }

        [Fact]
        public void RuleStringsMatchNames()
        {
            // A bar separates alternatives. BG1 does not occur in the name, so BGS is the part
            // matched.
            Assert.Equal("BGS", Matched("BG1|BGS", "X_BGS_1"));
            // Brackets mark an optional part: + is included when present and skipped when absent.
            Assert.Equal("+ST12", Matched("[+]ST#", "L_+ST12"));
            Assert.Equal("ST7", Matched("[+]ST#", "L_ST7"));
            Assert.Equal("AxB", Matched("A[x]B", "zAxB"));
            Assert.Equal("AB", Matched("A[x]B", "zAB"));
            Assert.Null(Matched("A[x]B", "AyB"));
            // & spans a run of characters, here _A. Without it, KK-1 does not occur in KK_A-1.
            Assert.Equal("KK_A-1", Matched("KK&-1", "KK_A-1"));
            Assert.Null(Matched("KK-1", "KK_A-1"));
            // # takes a number with its decimal point, 12.5, and FX fails because no digit follows
            // F.
            Assert.Equal("F12.5", Matched("F#", "F12.5"));
            Assert.Null(Matched("F#", "FX"));
            // An unbalanced bracket or a trailing bar makes the factory return null.
            Assert.Null(CApRulesApp.CreateRuleStringCollection("[x"));
            Assert.Null(CApRulesApp.CreateRuleStringCollection("a]"));
            Assert.Null(CApRulesApp.CreateRuleStringCollection("a|"));
        }

        [Fact]
        public void ImportReadsTheRulesAndReportsBadWorkbooks()
        {
            Study.Open();
            CApImportRulesParams rules = new CApImportRulesParams(RulesWorkbook(), true);
            Assert.True(new CApImportRules().Import(rules));
            // Each workbook row gives one path pair and one pin pair, in row order.
            Assert.Equal(new[] { "ST# - S#", "FX# - F#" }, rules.PathLookupTable.Pairs.Select(p => p.First + " - " + p.Second));
            Assert.Equal(new[] { "Close - YC", "AtEnd - BE" }, rules.PinLookupTable.Pairs.Select(p => p.First + " - " + p.Second));

            // Only three headers and cells are written, so the second Signal Name column is
            // missing.
            CApImportRulesParams missing = new CApImportRulesParams(Workbook(s_headers.Take(3).ToArray(), new[] { "ST#", "S#", "Close" }), true);
            Assert.False(new CApImportRules().Import(missing));
            Assert.Equal(CApImportRulesParams.eImportResult.MissingColumnFound, missing.ImportResult);
            Assert.Equal("The column \"Signal Name\" is missing.", missing.Errors.Single());

            // B2 is left empty while the rest of the row is filled.
            CApImportRulesParams empty = new CApImportRulesParams(Workbook(s_headers, new[] { "ST#", "", "Close", "YC" }), true);
            Assert.False(new CApImportRules().Import(empty));
            Assert.Equal(CApImportRulesParams.eImportResult.EmptyCellFound, empty.ImportResult);
            Assert.Equal("The cell Rules.B2 is empty.", empty.Errors.Single());

            // A path to a file that does not exist gives an import info marked failed with
            // FileNotFound.
            CApRulesImportInfo info = new CApRulesApp().RefreshImport(Path.Combine(Path.GetTempPath(), "NoSuchRules.xlsx"));
            Assert.True(info.ImportFailed);
            Assert.Equal(CApImportRulesParams.eImportResult.FileNotFound, info.ImportResult);
        }

        [Fact]
        public void MatchingByTheWorkbookRulesThenApplyConnectsWhatTheRulesCallFor()
        {
            // S010_F1 and S010_F2 signals are expected to match FX01 and FX02 in ST010 through the
            // workbook rules. S020_F1_YC, which has another station number, should match nothing.
            TxPlcLogicBehavior[] lbs = OpenStudy(new[] { "S020_F1_YC", "S010_F1_YC", "S010_F2_YC" }, new[] { "S010_F1_BE", "S010_F2_BE" });
            CApRBCMainViewModel vm = new CApRBCMainViewModel(lbs);
            Messages messages = new Messages();
            vm.MessageUtils = messages;
            // RefreshImport reads the workbook, and ApplyImportInfo hands its tables to the
            // auto-match rules.
            vm.AutoMatchRulesApp.ApplyImportInfo(vm.AutoMatchRulesApp.RefreshImport(RulesWorkbook()));

            // Matching only fills MatchedObjects, and the study is unchanged until apply.
            vm.AutoMatchSignals();
            Assert.Equal(new[] { "S010_F1_YC" }, Names(vm.LBs[0].Entries[0].MatchedObjects));
            Assert.Equal(new[] { "S010_F2_BE" }, Names(vm.LBs[1].Exits[0].MatchedObjects));
            Assert.Empty(lbs[0].Entries[0].ConnectedSignals);

            Assert.True(vm.ApplyCommand.CanExecute(null));
            vm.ApplyCommand.Execute(null);
            // Apply connects all four matched pins in one completed undo transaction.
            Assert.Equal(new[] { Signal("S010_F1_YC") }, lbs[0].Entries[0].ConnectedSignals);
            Assert.Equal(new[] { Signal("S010_F1_BE") }, lbs[0].Exits[0].ConnectedSignals);
            Assert.Equal(new[] { Signal("S010_F2_YC") }, lbs[1].Entries[0].ConnectedSignals);
            Assert.Equal(new[] { Signal("S010_F2_BE") }, lbs[1].Exits[0].ConnectedSignals);
            Assert.Equal(new[] { "S010_F1_YC" }, Names(vm.LBs[0].Entries[0].ConnectedObjects));
            // Once nothing is left pending, Apply can no longer execute.
            Assert.False(vm.ApplyCommand.CanExecute(null));
            Assert.Equal(1, TxApplication.ActiveUndoManager.CompletedTransactions);
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
            Assert.StartsWith("4 actions succeeded, 0 actions failed.", messages.Texts.Single());
            Assert.Contains("S010_F2_BE is connected to the exit AtEnd.", File.ReadAllText(CApRBCNotificationHandler.LogFilePath));
        }

        [Fact]
        public void SimpleRulesMatchSelectedLBsAndMatchAllTakesEverySignal()
        {
            // FX01_Close and FX02_Close follow resource plus pin. FX02_Close2 is kept only when
            // MatchAll is on, and FX01_Start names no pin.
            TxPlcLogicBehavior[] lbs = OpenStudy(new[] { "FX01_Close", "FX02_Close", "FX02_Close2", "FX01_Start" }, new string[0]);
            lbs[0].CreateEntry(new TxPlcLogicBehaviorEntryCreationData("X0") { HardwareType = TxPlcHardwareType.Bool });
            CApRBCMainViewModel vm = new CApRBCMainViewModel(lbs);
            // Only FX02 is selected, so FX01 stays unmatched.
            vm.SelectedLBs.Add(vm.LBs[1]);

            vm.MatchSelectedLBsSignals();
            Assert.Empty(vm.LBs[0].Entries[0].MatchedObjects);
            Assert.Equal(new[] { "FX02_Close" }, Names(vm.LBs[1].Entries[0].MatchedObjects));

            vm.AutoMatchRulesApp.MatchAll = true;
            vm.AutoMatchSignals();
            Assert.Equal(new[] { "FX01_Close" }, Names(vm.LBs[0].Entries[0].MatchedObjects));
            Assert.Equal(new[] { "FX02_Close", "FX02_Close2" }, Names(vm.LBs[1].Entries[0].MatchedObjects));
            // A pin is looked for after the LB's name in the signal, so X0 inside FX01 is no match.
            Assert.Empty(vm.LBs[0].Entries.Single(e => e.Name == "X0").MatchedObjects);
        }

        [Fact]
        public void DisconnectAndCreateWaitForApplyAndResetDropsThem()
        {
            // Old is connected to FX01's Close, and Feedback is an input that no LB name prefixes.
            TxPlcLogicBehavior[] lbs = OpenStudy(new[] { "Old" }, new[] { "Feedback" });
            lbs[0].Entries[0].ConnectSignal(Signal("Old"));
            CApRBCMainViewModel vm = new CApRBCMainViewModel(lbs) { MessageUtils = new Messages() };
            CApLBEntryModel close = vm.LBs[0].Entries[0];

            // Both calls only queue changes, and the study still shows Old connected afterwards.
            vm.DisconnectAllSignals();
            vm.CreateSignals();
            Assert.Equal(new[] { "Old" }, Names(close.DisconnectedObjects));
            Assert.Equal(new[] { "FX01_Close" }, Names(close.CreatedObjects));
            // There are four pins, an entry and an exit on each of the two LBs, and each one gets
            // a pending created signal.
            Assert.Equal(4, vm.LBs.Sum(lb => lb.Entries.Concat<CApLBPinModel>(lb.Exits).Count(p => p.HasCreatedSignal)));
            Assert.Equal(new[] { Signal("Old") }, lbs[0].Entries[0].ConnectedSignals);

            // Reset drops the queued disconnect and creation and shows Old as connected again.
            vm.Reset();
            Assert.Equal(new[] { "Old" }, Names(close.ConnectedObjects));
            Assert.Empty(close.CreatedObjects);

            // The pin commands act on the pin held in CommandParams.
            vm.CommandParams = new CApRBPinCommandParams(close);
            vm.DisconnectPinCommand.Execute(null);
            vm.CreateSignalForPinCommand.Execute(null);
            // Old is matched to the exit AtEnd, and the log below records that this connection
            // failed.
            vm.LBs[0].Exits[0].MatchedObjects.Add(vm.Signals.Single(s => s.Name == "Old"));
            // Commits the queued disconnect and creation together with the matches.
            vm.ConnectMatchedSignals();

            TxPlcSignalBase created = lbs[0].Entries[0].ConnectedSignals.Single();
            Assert.Equal("FX01_Close", created.Name);
            // A signal created for an entry is an output.
            Assert.IsType<TxPlcOutputSignal>(created);
            Assert.Contains(vm.Signals, s => s.Signal == created);
            Assert.False(Signal("Old").IsConnectedToLBEntry);
            Assert.Empty(lbs[0].Exits[0].ConnectedSignals);
            string log = File.ReadAllText(CApRBCNotificationHandler.LogFilePath);
            Assert.Contains("Old is disconnected from the entry Close.", log);
            Assert.Contains("The signal FX01_Close is created for the entry Close.", log);
            Assert.Contains("Old could not be connected to the exit AtEnd.", log);
        }

        [Fact]
        public void InternalsOfTheParentEquipmentConnectAfterOpeningItForModeling()
        {
            TxPlcProgram program = Study.Open();
            // The equipment's LB holds an internal exit parameter Go that the fixture inside it
            // can use.
            TxComponent cell = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Cell") { IsEquipment = true });
            TxPlcLogicBehavior cellLB = cell.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            cellLB.CreateParameter(new TxPlcLogicBehaviorInternalExitParameterCreationData { Name = "Go", HardwareType = TxPlcHardwareType.Bool });
            TxPlcLogicBehavior fixture = AddFixture(cell, "FX01");
            CApRBCMainViewModel vm = new CApRBCMainViewModel(new[] { fixture }) { MessageUtils = new Messages() };

            // The parent equipment's internal exit is offered as a connectable item named after
            // its resource.
            CApLBInternalPinModel go = vm.Internals.Single();
            Assert.Equal("Cell", go.ResourceName);
            Assert.True(go.CanConnectToLB(vm.LBs[0]));
            vm.LBs[0].Entries[0].MatchedObjects.Add(go);
            vm.ConnectMatchedSignals();

            // Connecting the internal exit left the parent open for modeling.
            Assert.True(cell.IsOpenForModeling);
            Assert.Equal("Go", fixture.Entries[0].ConnectedInternalExits.Single().Name);
            Assert.Same(go, vm.LBs[0].Entries[0].ConnectedObjects.Single());
        }

        [Fact]
        public void FiltersShowSignalsByNameDirectionResourceAndMatches()
        {
            TxPlcLogicBehavior[] lbs = OpenStudy(new[] { "FX01_Close", "FX02_Close", "Spare" }, new[] { "FX01_AtEnd" });
            lbs[1].Entries[0].ConnectSignal(Signal("FX02_Close"));
            CApRBCMainViewModel vm = new CApRBCMainViewModel(lbs);

            // The filter is case-insensitive, with ? for one character and * for any run. So fx?1*
            // keeps FX01_Close and FX01_AtEnd out of four signals.
            vm.NameFilter = "fx?1*";
            Assert.Equal("(2/4):", vm.SignalsCount);
            vm.IOFilter = "Input";
            Assert.Equal("(1/4):", vm.SignalsCount);
            vm.NameFilter = "";
            vm.IOFilter = "All";
            // Only FX02_Close, which is connected to FX02's entry, remains.
            vm.ResourceFilterObject = lbs[1].Resource;
            Assert.Equal("(1/4):", vm.SignalsCount);
            vm.ResourceFilterObject = null;

            // Shows every signal matching some LB pin, which is all but Spare.
            vm.ShowMatchesToAllLBs();
            Assert.Equal("(3/4):", vm.SignalsCount);
            vm.SelectedLBs.Add(vm.LBs[0]);
            // With FX01 selected, only its matches FX01_Close and FX01_AtEnd remain.
            vm.ShowMatchesToSelectedLBs();
            Assert.Equal("(2/4):", vm.SignalsCount);
            vm.MatchesOnlyFilter = CApRBCMainViewModel.ShowMatchesOnlyType.None;
            Assert.Equal("(4/4):", vm.SignalsCount);
        }

        [Fact]
        public void TheListsFollowSignalsCreatedRenamedRetypedAndDeletedInTheStudy()
        {
            TxPlcLogicBehavior[] lbs = OpenStudy(new[] { "FX01_Close" }, new string[0]);
            CApRBCMainViewModel vm = new CApRBCMainViewModel(lbs);
            vm.ShowMatchesToAllLBs();
            vm.AutoMatchSignals();
            CApSignalModel close = vm.Signals.Single();

            // The new signal matches FX02 and joins the list at once. After it is renamed to Other
            // it no longer matches, so one of two is shown.
            TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("FX02_Close"));
            Assert.Equal("(2/2):", vm.SignalsCount);
            Signal("FX02_Close").Name = "Other";
            Assert.Equal("(1/2):", vm.SignalsCount);
            Signal("Other").DataType = TxPlcSignalDataType.Int;
            Assert.Equal("INT", vm.Signals.Single(s => s.Name == "Other").DataTypeString);

            // Deleting the signal removes it from the list and from the entry's matches.
            Signal("FX01_Close").Delete();
            Assert.DoesNotContain(close, vm.Signals);
            Assert.Empty(vm.LBs[0].Entries[0].MatchedObjects);
        }

        [Fact]
        public void SelectedLBsAreAddedOnceAndRemoved()
        {
            TxPlcLogicBehavior[] lbs = OpenStudy(new string[0], new string[0]);
            Study.Select(lbs[0].Resource);
            // Built from the current selection, which holds FX01 only.
            CApRBCMainViewModel vm = new CApRBCMainViewModel(CApRBCSelectionUtils.GetSelectedLogicBehaviors());
            // Registered so that study selection changes reach the view model, and unregistered at
            // the end.
            vm.SelectionEvents.RegisterForSelectionEvents();
            bool changed = false;
            vm.AddLBsCommand.CanExecuteChanged += (sender, e) => changed = true;

            Study.Select(lbs[0].Resource, lbs[1].Resource);
            Assert.True(changed);
            vm.AddLBsCommand.Execute(null);
            // FX01 is already present and is not added a second time.
            Assert.Equal(new[] { "FX01", "FX02" }, vm.LBs.Select(lb => lb.Name));

            vm.SelectedLBs.Add(vm.LBs[0]);
            vm.RemoveLBsCommand.Execute(null);
            Assert.Equal("FX02", vm.LBs.Single().Name);
            vm.SelectionEvents.UnRegisterFromSelectionEvents();
        }
    }
}
