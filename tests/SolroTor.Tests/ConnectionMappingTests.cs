/*
 * Tests the connection-mapping command end to end. Each test opens a study, builds a component
 * whose logic behaviour has named legs, writes an Excel workbook of mapping rows, runs the command
 * on it, and then checks both the signals in the PLC program and the text report the command
 * leaves behind. Workbook builds the sheet, Map runs the command and reads the report back, and
 * AddPress supplies the component with a Bool entry Close and an Int exit Pressure.
 */
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Xunit;

namespace SolroTor.Tests
{
    public class ConnectionMappingTests
    {
        /// <summary>
        /// These are the column headers in the order the rows below fill them; one test drops
        /// PinName from this list to check that a missing column is reported.
        /// </summary>
        private static readonly string[] s_headers = { "ResourceName", "CategoryNameProvider", "PinName", "SignalWireName", "Type", "Address", "External connection", "Comment" };

        /// <summary>Writes a mapping workbook with these rows under the headers.</summary>
        private static string Workbook(string[] headers, params object[][] rows)
        {
            // Every call writes the same file, replacing the previous workbook, so a test that
            // maps twice reads only its latest rows.
            string path = Path.Combine(Path.GetTempPath(), "SolroTorMapping.xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.AddWorksheet("Mapping");
                for (int column = 0; column < headers.Length; column++)
                {
                    // Row 1 holds the headers; ClosedXML cells are 1-based, so column index 0 goes
                    // to column 1.
                    sheet.Cell(1, column + 1).Value = headers[column];
                }
                for (int row = 0; row < rows.Length; row++)
                {
                    for (int column = 0; column < rows[row].Length; column++)
                    {
                        // Data starts at row 2. FromObject keeps numbers as numbers, so the
                        // address 4.2 reaches the command as a number, not as text.
                        sheet.Cell(row + 2, column + 1).Value = XLCellValue.FromObject(rows[row][column]);
                    }
                }
                workbook.SaveAs(path);
            }
            return path;
        }

        /// <summary>Runs the command on the workbook the user picks, and gives the report it writes.</summary>
        private static string Map(string workbook)
        {
            Dialogs.ChoosingFile(workbook, () => new CCoConnectionMappingCmd().Execute(null));
            // The path matches where TxReportWriterEx puts a file name without a folder, so the
            // report is read from the temp folder after Execute returns.
            return File.ReadAllText(Path.Combine(Path.GetTempPath(), "ReportInfo.txt"));
        }

        private static TxComponent AddPress()
        {
            TxComponent press = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxComponent("Press"));
            TxPlcLogicBehavior logic = press.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData());
            // The first test expects signals mapped to these legs to take their data types: the
            // output signal goes to the Close entry and the input signal to the Pressure exit.
            logic.CreateEntry(new TxPlcLogicBehaviorEntryCreationData("Close") { HardwareType = TxPlcHardwareType.Bool });
            logic.CreateExit(new TxPlcLogicBehaviorExitCreationData { Name = "Pressure", HardwareType = TxPlcHardwareType.Int });
            return press;
        }

        [Fact]
        public void RowsCreateSignalsWithTheirSettingsAndConnectThemToTheLegs()
        {
            TxPlcProgram program = Study.Open();
            TxComponent press = AddPress();
            string report = Map(Workbook(s_headers,
                new object[] { "Press", "Acme", "Close", "PressClose", "Q", 4.2, "OPC1", "closes the press" },
                new object[] { "Press", "Acme", "Pressure", "PressPressure", "I", 10, "", "" }));

            // Single fails unless the Q row made exactly one output signal.
            TxPlcOutputSignal close = (TxPlcOutputSignal)program.GetSignals(new TxTypeFilter(typeof(TxPlcOutputSignal))).Single();
            Assert.Equal("PressClose", close.Name);
            Assert.Equal(TxPlcSignalDataType.Bool, close.DataType);
            Assert.Equal("4.2", close.Address.ToString());
            Assert.Equal("OPC1", close.ExternalConnection);
            Assert.Equal("closes the press", close.Comment);
            // The same signal object must hang on the Close entry; the report names the leg as
            // resource and pin joined by an underscore, Press_Close.
            Assert.Same(close, ((TxPlcLogicBehaviorEntry)press.LogicBehavior.Entries[0]).ConnectedSignals.Single());
            TxPlcInputSignal pressure = (TxPlcInputSignal)((TxPlcLogicBehaviorExit)press.LogicBehavior.Exits[0]).ConnectedSignals.Single();
            Assert.Equal("PressPressure", pressure.Name);
            Assert.Equal(TxPlcSignalDataType.Int, pressure.DataType);
            Assert.Contains("Signal PressClose is connected to Press_Close", report);
            // The command must leave no undo transaction open.
            Assert.Equal(0, TxApplication.ActiveUndoManager.OpenTransactions);
        }

        [Fact]
        public void BadRowsAreReportedAndChangeNothing()
        {
            TxPlcProgram program = Study.Open();
            // An LREAL exit named Level is added for the last case in this test.
            AddPress().LogicBehavior.CreateExit(new TxPlcLogicBehaviorExitCreationData { Name = "Level", HardwareType = TxPlcHardwareType.TX_LREAL });
            // The first row names a resource that does not exist and the second an unknown type X.
            // Neither may create a signal, and the report must name each one.
            string report = Map(Workbook(s_headers,
                new object[] { "Nowhere", "Acme", "Close", "Lost", "Q", "", "", "" },
                new object[] { "Press", "Acme", "Close", "Wrong", "X", "", "", "" }));

            Assert.Empty(Study.SignalNames(program));
            Assert.Contains("Nowhere", report);
            Assert.Contains("Wrong", report);

            // This workbook lacks the PinName column; no signal may be created, and the report
            // must name the missing header.
            report = Map(Workbook(s_headers.Where(h => h != "PinName").ToArray(), new object[] { "Press", "Acme", "PressClose", "Q" }));
            Assert.Empty(Study.SignalNames(program));
            Assert.Contains("PinName", report);

            // A leg of a type that no signal type matches is reported, and the rows after it are still read.
            report = Map(Workbook(s_headers, new object[] { "Press", "Acme", "Level", "Odd", "Q", "", "", "" }, new object[] { "Nowhere", "Acme", "Close", "Lost", "Q", "", "", "" }));
            Assert.Contains("Level", report);
            Assert.Contains("Nowhere", report);
        }
    }
}
