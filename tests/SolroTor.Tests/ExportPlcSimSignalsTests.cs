/*
 * Checks the export of PLC simulation tags to an Excel workbook through PlcSimAdvacedViewModel.
 * AddConnections fills the host's external connections manager with two simulation connections and
 * one OPC connection, and SelectLine1 builds the view model and picks Line1. Each test adds tags
 * to Line1, then validates and exports. The host's output is captured with Dialogs.Output, the
 * workbook path is read from the printed text, and the file is opened with ClosedXML to check each
 * row and its styling.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using EngineeringInternalExtension;
using SolroTor.ExportPLCSIMSignals;
using Xunit;

namespace SolroTor.Tests
{
    public class ExportPlcSimSignalsTests
    {
        private static readonly string[] s_headers =
            { "Signal Name", "Electrical Name", "Internal Name", "Function", "Type", "Address", "Comment", "External Connection", "PLC Connection" };

        /// <summary>Does the host's part: a study with an OPC connection and two PLC simulation
        /// connections; gives the one named Line1, whose instance runs and holds no tags yet.</summary>
        private static TxPlcSimAdvConnectionDataEx AddConnections()
        {
            // Line2 is added before Line1, with the OPC connection between them, so SelectLine1
            // can check both ordering and filtering.
            Study.Open();
            TxPlcExternalConnectionsManagerEx manager = TxApplicationEx.ExternalConnectionsManager();
            manager.Add(new TxPlcSimAdvConnectionDataEx("Line2", "Line2Instance"));
            manager.Add(new TxPlcExternalConnectionDataEx("OPC"));
            TxPlcSimAdvConnectionDataEx line1 = new TxPlcSimAdvConnectionDataEx("Line1", "Line1Instance");
            manager.Add(line1);
            return line1;
        }

        private static TxSimaticSimulationRuntimeTagInfo Tag(string name, TxEDataType type, TxEArea area, int offset, int bit = 0)
        {
            return new TxSimaticSimulationRuntimeTagInfo { TagName = name, DataType = type, Area = area, Offest = offset, Bit = bit };
        }

        /// <summary>The window's view model with the connection named Line1 selected.</summary>
        private static PlcSimAdvacedViewModel SelectLine1()
        {
            PlcSimAdvacedViewModel model = new PlcSimAdvacedViewModel();
            // Only the two simulation connections are listed, in name order, so the OPC one is
            // left out and Line1 comes first even though it was added last.
            Assert.Equal(new[] { "Line1", "Line2" }, model.ConnectionsList.Select(c => c.Data.Name));
            model.CurentConnection = model.ConnectionsList[0];
            return model;
        }

        [Fact]
        public void ExportShowsANewWorkbookWithOneRowPerTag()
        {
            TxPlcSimAdvConnectionDataEx line1 = AddConnections();
            // A BOOL input at offset 0, bit 1 is expected as address I0.1 in row 2; the byte-sized
            // types after it show no bit, as in Q2 and M10.
            line1.Tags.Add(Tag("Start", TxEDataType.BOOL, TxEArea.Input, 0, 1));
            line1.Tags.Add(Tag("Mode", TxEDataType.BYTE, TxEArea.Output, 2));
            line1.Tags.Add(Tag("Status", TxEDataType.WORD, TxEArea.Marker, 10));
            // INT16 is expected in the sheet as type INT.
            line1.Tags.Add(Tag("Speed", TxEDataType.INT16, TxEArea.Input, 4));
            // An UNKNOWN type is expected as BYTE with an empty address and PLC connection, and
            // its row gets the yellow fill checked below.
            line1.Tags.Add(Tag("Recipe", TxEDataType.UNKNOWN, TxEArea.Marker, 20));
            line1.Tags.Add(Tag("Count", TxEDataType.INT64, TxEArea.Marker, 30));
            PlcSimAdvacedViewModel model = SelectLine1();

            Assert.Contains("Connection Line1 is valid.", Dialogs.Output(model.ValidateConnection));
            string output = Dialogs.Output(model.ExportS7Singals);

            // The workbook path is taken from the line printed when the workbook is shown; the
            // capture group keeps everything up to .xlsx.
            string path = Regex.Match(output, @"Excel shows workbook \S+: (.+\.xlsx)").Groups[1].Value;
            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                IXLWorksheet sheet = workbook.Worksheets.Single();
                // Reads as many cells of row r as there are headers, as strings, so empty cells
                // compare as "".
                Func<int, string[]> row = r => Enumerable.Range(1, s_headers.Length).Select(c => sheet.Cell(r, c).GetString()).ToArray();
                Assert.Equal("PLCSIM Signals", sheet.Name);
                Assert.Equal(s_headers, row(1));
                Assert.Equal(new[] { "", "Start", "", "", "BOOL", "I0.1", "", "", "TRUE" }, row(2));
                Assert.Equal(new[] { "", "Mode", "", "", "BYTE", "Q2", "", "", "TRUE" }, row(3));
                Assert.Equal(new[] { "", "Status", "", "", "WORD", "M10", "", "", "TRUE" }, row(4));
                Assert.Equal(new[] { "", "Speed", "", "", "INT", "I4", "", "", "TRUE" }, row(5));
                Assert.Equal(new[] { "", "Recipe", "", "", "BYTE", "", "", "", "" }, row(6));
                Assert.Equal("INT64", row(7)[4]);
                // The header plus six tags gives seven used rows.
                Assert.Equal(7, sheet.LastRowUsed().RowNumber());
                Assert.True(sheet.Cell(1, 1).Style.Font.Bold);
                Assert.Equal(XLColor.FromArgb(255, 255, 120), sheet.Cell(6, 1).Style.Fill.BackgroundColor);
                // Rows with a known type, such as Speed in row 5, get no fill.
                Assert.Equal(XLFillPatternValues.None, sheet.Cell(5, 1).Style.Fill.PatternType);
            }
        }

        [Fact]
        public void AnInstanceThatDoesNotRunIsReportedAndNothingIsExported()
        {
            TxPlcSimAdvConnectionDataEx line1 = AddConnections();
            line1.Tags.Add(Tag("Start", TxEDataType.BOOL, TxEArea.Input, 0));
            // Same setup as the first test, but the instance is marked as not running.
            line1.InstanceState = TxPlcSimAdvInstanceState.NotRunning;
            PlcSimAdvacedViewModel model = SelectLine1();

            Assert.Contains("Connection Line1 is not valid", Dialogs.Output(model.ValidateConnection));
            // Export still runs, but it only reports the instance and the connection by name, and
            // no workbook is shown.
            string output = Dialogs.Output(model.ExportS7Singals);

            Assert.Contains("PLCSIM Advanced instance Line1Instance (connection Line1) is not running.", output);
            Assert.DoesNotContain("Excel shows workbook", output);
        }
    }
}
