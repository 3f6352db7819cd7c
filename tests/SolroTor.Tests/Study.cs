/*
 * Shared helpers for the tests. Open makes a new PLC-enabled document with the one program
 * "PLC_Program" and sets it as the active document. AddDevice works on that active document, while
 * Select replaces the application's selection. SignalNames lists the signal names under a program.
 */
using Tecnomatix.Engineering;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolroTor.Tests
{
    /// <summary>Does the host's part: opens a new study with the PLC aspect and one PLC program.</summary>
    internal static class Study
    {
        public static TxPlcProgram Open()
        {
            // Dialogs are closed before the new document is built, so no test starts with dialogs
            // left open by a previous one.
            Dialogs.CloseAll();
            TxDocument document = new TxDocument(true);
            TxPlcProgram program = document.PlcProgramRoot.AddObject(new TxPlcProgram("PLC_Program"));
            // The program is added to the document before the document is made active, so callers
            // get a ready program.
            TxApplication.ActiveDocument = document;
            return program;
        }

        public static void Select(params ITxObject[] objects)
        {
            // Calling this with no arguments passes an empty array, which the tests use to run
            // commands without any selection.
            TxApplication.ActiveSelection.SetItems(objects);
        }

        /// <summary>A device with poses HOME and OPEN, a sensor and a move-to-pose signal for each.</summary>
        public static TxDevice AddDevice(TxPlcProgram program, string name)
        {
            TxDevice device = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxDevice(name));
            foreach (string poseName in new[] { "HOME", "OPEN" })
            {
                TxPose pose = device.AddPose(poseName);
                // For a device named "Clamp" this makes sensors "Clamp_at_HOME" and
                // "Clamp_at_OPEN", and signals "Clamp_to_HOME" and "Clamp_to_OPEN".
                device.CreatePoseSensor(new TxPlcDevicePoseSensorCreationData(pose, name + "_at_" + poseName));
                program.CreateMoveToPoseSignal(new TxPlcMoveToPoseSignalCreationData(name + "_to_" + poseName, pose));
            }
            return device;
        }

        public static string[] SignalNames(TxPlcProgram program)
        {
            // The type filter finds signals at any depth under the program. The names come in the
            // order GetAllDescendants returns them, and the tests compare them to arrays in that
            // order.
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(
                program.GetAllDescendants(new TxTypeFilter(typeof(ITxPlcSignal))), s => s.Name));
        }
    }
}
