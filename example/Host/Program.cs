/*
 * Main depends on a fixed order of steps. The study must be the active document before any lookup,
 * because AllObjects reads TxApplication.ActiveDocument. The selection is then set before the
 * plug-in's command is created and checked, and the study is printed only after every form the
 * command opened has closed. Exit code 2 means a usage, lookup or class error, 1 means the host
 * refused the command, and 0 means the command ran.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tecnomatix.Engineering;

namespace Host
{
    /// <summary>
    /// Does the host application's part: builds a small study, selects the objects named on the
    /// command line, runs the named command of SolroTor.dll as the host would, and prints the study.
    /// Usage: Host.exe CommandClass [names to select]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Host.exe CommandClass [names to select]");
                return 2;
            }
            // This must come before the name loop, since AllObjects reads the active document.
            TxApplication.ActiveDocument = BuildStudy();
            TxObjectList selection = new TxObjectList();
            foreach (string name in args.Skip(1))
            {
                // AllObjects is rebuilt for each name, and the first match wins in the order
                // physical, operation, then PLC objects, so a duplicated name resolves to the
                // earlier root.
                ITxObject obj = AllObjects().FirstOrDefault(o => o.Name == name);
                // An unknown name ends the run with code 2 before any selection is set or the
                // plug-in is loaded.
                if (obj == null)
                {
                    Console.WriteLine("No object named '{0}' in the study.", name);
                    return 2;
                }
                selection.Add(obj);
            }
            // The selection is set before the command exists, so its enabler can judge it below.
            TxApplication.ActiveSelection.SetItems(selection);

            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolroTor.dll"));
            Type[] types;
            try
            {
                types = plugin.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Under Mono, which has no WPF, the classes built on WPF windows do not load.
                types = e.Types.Where(t => t != null).ToArray();
            }
            // The plug-in's commands that other commands run by id.
            Type monitoring = types.FirstOrDefault(t => t.FullName == "SolroTor.CCoSignalMonitoringCmd");
            // The monitoring command is registered only when its class loaded, and before Execute,
            // so a command that runs it by id can find it.
            if (monitoring != null)
            {
                TxApplication.CommandsManager.Register("SolroTor.SignalMonitoring", (ITxCommand)Activator.CreateInstance(monitoring));
            }
            // Either form of name matches, for example "CCoFooCmd" or "SolroTor.CCoFooCmd", and
            // with a simple name the first type in array order wins.
            Type commandType = types.FirstOrDefault(t => t.Name == args[0] || t.FullName == args[0]);
            if (commandType == null || !typeof(TxButtonCommand).IsAssignableFrom(commandType))
            {
                Console.WriteLine("SolroTor.dll has no command class '{0}'.", args[0]);
                return 2;
            }
            TxButtonCommand command = (TxButtonCommand)Activator.CreateInstance(commandType);
            Console.WriteLine("Command: {0} ({1})", command.Name, command.Category);
            // A command without an enabler counts as enabled, and the enabler is checked before
            // the license.
            if (command.CommandEnabler != null && !command.CommandEnabler.Enable)
            {
                Console.WriteLine("The command is disabled for this selection.");
                return 1;
            }
            if (!command.Licensed)
            {
                Console.WriteLine("The command is not licensed: the host refuses to run it.");
                return 1;
            }
            // The host hands a command the selected objects as API objects.
            APIOBJLib.TApiObjCollectionClass selected = new APIOBJLib.TApiObjCollectionClass();
            // Each selected object is wrapped as an API object, keeping the selection's order.
            selected.AddRange(selection.Select(o => (COMMANDPARAMSLib.ITApiObj)APIOBJLib.TApiObjClass.Of(o)));
            command.Execute(new COMMANDPARAMSLib.CoMultipleObjectParamsClass(selected));
            // Application.Run returns when its form closes, so the loop runs the next open form
            // until none is left.
            while (Application.OpenForms.Count > 0)
            {
                Application.Run(Application.OpenForms[0]);
            }
            PrintStudy();
            return 0;
        }

        /// <summary>A device with poses HOME, OPEN and CLOSE, its sensors and signals, a gripper,
        /// a robot with a robotic operation, device, gripper, object-flow and non-sim operations,
        /// and a PLC program with a module that drives a motor.</summary>
        private static TxDocument BuildStudy()
        {
            // One document holds the physical, operation and PLC program roots that AllObjects
            // later walks.
            TxDocument document = new TxDocument(true);
            TxPlcProgram program = document.PlcProgramRoot.AddObject(new TxPlcProgram("PLC_Program"));

            TxDevice clamp = document.PhysicalRoot.AddObject(new TxDevice("Clamp", "PR.Cell.clamp_01"));
            // Each pose gets a sensor and a move signal, for example Clamp_at_OPEN and
            // Clamp_to_OPEN, which makes three of each.
            foreach (string poseName in new[] { "HOME", "OPEN", "CLOSE" })
            {
                TxPose pose = clamp.AddPose(poseName);
                clamp.CreatePoseSensor(new TxPlcDevicePoseSensorCreationData(pose, "Clamp_at_" + poseName));
                program.CreateMoveToPoseSignal(new TxPlcMoveToPoseSignalCreationData("Clamp_to_" + poseName, pose));
            }
            // Tokens are added in reading order, Start AND NOT Stop, so Motor is driven while
            // Start is set and Stop is not.
            TxPlcExpressionBuilder motor = new TxPlcExpressionBuilder();
            motor.Add(program.CreatePlcInputSignal(new TxPlcInputSignalCreationData("Start")));
            motor.Add(TxPlcExpressionOperator.AND);
            motor.Add(TxPlcExpressionOperator.NOT);
            motor.Add(program.CreatePlcInputSignal(new TxPlcInputSignalCreationData("Stop")));
            program.CreateModule(new TxPlcModuleCreationData("Conveyor"))
                .AddEntry(program.CreatePlcOutputSignal(new TxPlcOutputSignalCreationData("Motor")), motor.Expression);
            TxDevice gripper = document.PhysicalRoot.AddObject(new TxDevice("Gripper", "PR.Tools.gripper_01"));
            gripper.AddPose("OPEN");
            gripper.AddPose("CLOSE");
            TxRobot robot = document.PhysicalRoot.AddObject(new TxRobot("Robot", "PR.Cell.robot_01"));

            TxCompoundOperation line = document.OperationRoot.AddObject(new TxCompoundOperation("Line"));
            TxGenericRoboticOperation weld = line.AddObject(new TxGenericRoboticOperation("Robot_Weld", robot));
            weld.AddObject(new TxLocationOperation("Via 1", "OP.Robot_Weld.via_01"));
            weld.AddObject(new TxLocationOperation("Via 2", "OP.Robot_Weld.via_02"));
            line.AddObject(new TxDeviceOperation("Clamp_HOME_to_OPEN"));
            line.AddObject(new TxGripperOperation("Gripper_Grip"));
            line.AddObject(new TxObjectFlowOperation("Part_Flow"));
            line.AddObject(new TxNonSimOperation("Manual_Load"));
            return document;
        }

        private static TxObjectList AllObjects()
        {
            TxDocument document = TxApplication.ActiveDocument;
            // Filtering on ITxObject lets every descendant type through.
            TxTypeFilter all = new TxTypeFilter(typeof(ITxObject));
            // This root order sets both the lookup precedence in Main and the print order.
            TxObjectList objects = document.PhysicalRoot.GetAllDescendants(all);
            objects.AddRange(document.OperationRoot.GetAllDescendants(all));
            objects.AddRange(document.PlcProgramRoot.GetAllDescendants(all));
            return objects;
        }

        private static void PrintStudy()
        {
            Console.WriteLine("Study:");
            foreach (ITxObject obj in AllObjects())
            {
                int depth = 0;
                // The depth counts every collection up to the end of the chain, and each level
                // indents the line by two spaces.
                for (ITxObjectCollection parent = obj.Collection; parent != null; parent = parent.Collection)
                {
                    depth++;
                }
                // Any type with a StartingSignal property is read by reflection, but only a value
                // that is an ITxObject is printed, by its name.
                string signal = obj.GetType().GetProperty("StartingSignal")?.GetValue(obj) is ITxObject start
                    ? " start signal: " + start.Name : "";
                Console.WriteLine("{0}{1} [{2}] {3}{4}", new string(' ', 2 * depth), obj.Name, obj.GetType().Name, obj.Id, signal);
                // Only PLC modules list entries, of which only expression entries are printed;
                // every other object loops over an empty array.
                foreach (ITxPlcModuleExpression entry in (obj as ITxPlcModule)?.PlcEntries.OfType<ITxPlcModuleExpression>() ?? new ITxPlcModuleExpression[0])
                {
                    // An entry is printed as "result := expression", two spaces deeper than its
                    // module.
                    Console.WriteLine("{0}  {1} := {2}", new string(' ', 2 * depth), entry.ResultSignal?.Name, entry.Expression);
                }
            }
            TxViewersManager viewers = TxApplication.ViewersManager;
            // Each open viewer is reported as shown or hidden, and the active one is marked.
            foreach (TxViewerControl viewer in viewers.OpenViewers)
            {
                Console.WriteLine("Viewer {0}: {1}{2}", viewer.ViewerName, viewers.IsViewerVisible(viewer) ? "shown" : "hidden",
                    viewers.ActiveViewer == viewer ? ", active" : "");
            }
        }
    }
}
