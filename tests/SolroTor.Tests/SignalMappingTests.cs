/*
 * Drives the PLC signal-mapping command end to end. Each test opens a fresh study and builds
 * signals or a robot, then writes the mapping rows to an Excel sheet with Workbook. It runs the
 * command through Apply, which hands over the workbook path and one declining answer, and reads
 * back the text log written beside the workbook. The assertions then check the renamed and updated
 * signals and the log lines.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Tecnomatix.Engineering;
using Xunit;

namespace SolroTor.Tests
{
    public class SignalMappingTests
    {
        /// <summary>Writes a signal-mapping workbook with these rows under the headers.</summary>
        private static string Workbook(params string[][] rows)
        {
            // The eight headers fix the column order, and each row array is written by position
            // under them, so a row's fifth item lands under "comment" and its seventh under
            // "Internal Name".
            string[] headers = { "Signal Name", "Electrical Name", "type", "address", "comment", "external connection", "Internal Name", "Function" };
            // Every call reuses this one temp path and overwrites the previous workbook, so tests
            // must not run in parallel; the assembly-wide collection setting disables that.
            string path = Path.Combine(Path.GetTempPath(), "SolroTorSignals.xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.AddWorksheet("Signals");
                foreach (string[] row in new[] { headers }.Concat(rows))
                {
                    // On the empty sheet LastRowUsed is null, so the headers go to row 1; each
                    // later row goes one below the last used row.
                    IXLRow line = sheet.Row(sheet.LastRowUsed() == null ? 1 : sheet.LastRowUsed().RowNumber() + 1);
                    for (int column = 0; column < row.Length; column++)
                    {
                        // ClosedXML cells are 1-based, hence column + 1.
                        line.Cell(column + 1).Value = row[column];
                    }
                }
                workbook.SaveAs(path);
            }
            return path;
        }

        /// <summary>Runs the command on the workbook the user picks (declining to open the log) and gives the log.</summary>
        private static string Apply(string workbook)
        {
            // The queued No is the answer to the question about opening the log. Assert.Empty
            // afterwards checks that the command consumed it.
            TxMessageBox.Answers.Enqueue(DialogResult.No);
            Dialogs.ChoosingFile(workbook, () => new DnPlcSignalMappingCmd().Execute(null));
            Assert.Empty(TxMessageBox.Answers);
            // The log path is the workbook path with "_mapping.txt" appended, so here it ends in
            // "SolroTorSignals.xlsx_mapping.txt".
            return File.ReadAllText(workbook + "_mapping.txt");
        }

        [Fact]
        public void RowsRenameAndSetUpSignalsAndCreateRobotSignals()
        {
            TxPlcProgram program = Study.Open();
            TxPlcOutputSignal close = program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("clamp_close"));
            TxRobot robot = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxRobot("R1"));
            ITxPlcRobotPoseSensor home = robot.CreateRobotPoseSensor(new TxPlcRobotPoseSensorCreationData(robot.AddObject(new TxPose("HOME")), "R1_at_HOME"));
            // Selecting robot R1 is what lets the "<Robot>" placeholders in the rows resolve to
            // "R1".
            Study.Select(robot);

            // The first row updates an existing signal. The second renames the existing HOME pose
            // sensor. The third creates R1's start-program signal, taking its private name from
            // the Internal Name column.
            string log = Apply(Workbook(
                new[] { "clamp_close", "Clamp_Close_Q", "BOOL", "Q4.1", "closes the clamp", "OPC1", "", "" },
                new[] { "<Robot>_at_HOME", "<Robot>_AT_HOME", "BOOL", "", "", "", "", "" },
                new[] { "<Robot>_start", "<Robot>_start", "BOOL", "Q10.0", "", "", "startProgram", "Starting Program" }));

            Assert.Equal("Clamp_Close_Q", close.Name);
            // The sheet's address "Q4.1" reads back from the signal as "4.1".
            Assert.Equal("4.1", close.Address.ToString());
            // The expected comment puts "Ex: " and the signal's old name before the sheet's
            // comment, each part ending in ". ".
            Assert.Equal("Ex: clamp_close. closes the clamp. ", close.Comment);
            Assert.Equal("OPC1", close.ExternalConnection);
            Assert.Equal("R1_AT_HOME", home.Name);
            Assert.Equal("R1_start", robot.StartProgramSignal.Name);
            Assert.Equal("startProgram", robot.StartProgramSignal.PrivateName);
            // Only the start signal counts as created for R1; the HOME sensor already existed and
            // was only renamed.
            Assert.Contains("Robot R1: 1 signal was created", log);
        }

        [Fact]
        public void AnUnknownSignalIsNotCreatedAndABadTypeIsLoggedAndKept()
        {
            TxPlcProgram program = Study.Open();
            TxPlcOutputSignal close = program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("clamp_close"));
            // Giving the signal a non-Bool type lets the test see that the rejected FLOAT row
            // leaves that type unchanged.
            close.DataType = TxPlcSignalDataType.Int;
            Study.Select();

            string log = Apply(Workbook(
                new[] { "nowhere", "Somewhere", "BOOL", "Q1.0", "", "", "", "" },
                new[] { "clamp_close", "Clamp_Close_Q", "FLOAT", "Q4.1", "", "", "", "" }));

            // The "nowhere" row creates no signal, while the clamp_close row is still applied for
            // its name even though its type is rejected.
            Assert.Equal(new[] { "Clamp_Close_Q" }, Study.SignalNames(program));
            Assert.Equal(TxPlcSignalDataType.Int, close.DataType);
            Assert.Contains("Data type \"FLOAT\" of signal \"clamp_close\" is not valid.", log);
        }
    }
}
