// Stand-in for the host application's session API (Tecnomatix.Engineering); not the product's code.
// A plain in-memory study that the host's part (the example host, the tests) builds.
using System.Collections.Generic;
using System.Linq;

namespace Tecnomatix.Engineering
{
    /// <summary>The running host: its open study, selection, undo manager and viewers.</summary>
    public static class TxApplication
    {
        private static TxDocument m_document = new TxDocument(false);
        private static TxSelection m_selection = new TxSelection();
        private static TxUndoManager m_undoManager = new TxUndoManager();
        private static TxViewersManager m_viewersManager = new TxViewersManager();

        /// <summary>The open study. Opening another one clears the selection, the undo
        /// manager and the viewers.</summary>
        public static TxDocument ActiveDocument
        {
            get { return m_document; }
            set
            {
                m_document.RaiseUnloading();
                m_document = value;
                DocumentCollection.RaiseDocumentLoaded();
                m_selection = new TxSelection();
                m_undoManager = new TxUndoManager();
                m_viewersManager = new TxViewersManager();
            }
        }

        public static TxSelection ActiveSelection { get { return m_selection; } }

        /// <summary>The host's key under the current user's registry.</summary>
        public static string RegistryPath { get; } = @"Software\SolroTorHost";

        public static TxDocumentCollection DocumentCollection { get; } = new TxDocumentCollection();

        public static TxCommandsManager CommandsManager { get; } = new TxCommandsManager();

        public static TxUndoManager ActiveUndoManager { get { return m_undoManager; } }

        public static TxViewersManager ViewersManager { get { return m_viewersManager; } }

        public static TxOptions Options { get; } = new TxOptions();

        public static TxApplicationEvents ApplicationEvents { get; } = new TxApplicationEvents();

        /// <summary>The folder the host is installed in: a folder of this machine.</summary>
        public static string InstallationDirectory { get; set; } =
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SolroTorInstallation");

        public static TxLogWriter LogWriter { get; } = new TxLogWriter();

        /// <summary>The root folder of the study's files: a folder of this machine.</summary>
        public static string SystemRootDirectory { get; set; } =
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SolroTorSystemRoot");

        /// <summary>The stand-in has no display to redraw.</summary>
        public static void RefreshDisplay()
        {
        }
    }

    public class TxLogWriter
    {
        public void WriteExceptionLine(System.Exception exception)
        {
            System.Console.Error.WriteLine(exception);
        }

        public void WriteErrorLine(string line)
        {
            System.Console.Error.WriteLine(line);
        }
    }

    public class TxCommandPrivateDataValueNotStoredException : TxException
    {
        public TxCommandPrivateDataValueNotStoredException(string key) : base("No value is stored under " + key + ".")
        {
        }
    }

    /// <summary>Values a command keeps between its runs, by key.</summary>
    public class TxCommandPrivateDataStorage
    {
        private static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();
        private readonly string m_prefix;

        public TxCommandPrivateDataStorage(ITxCommand command)
        {
            m_prefix = command.GetType().FullName + "/";
        }

        public bool TryGetStringValue(string key, out string value)
        {
            return s_values.TryGetValue(m_prefix + key, out value);
        }

        public string GetStringValue(string key)
        {
            string value;
            if (!TryGetStringValue(key, out value))
            {
                throw new TxCommandPrivateDataValueNotStoredException(key);
            }
            return value;
        }

        public void SetStringValue(string key, string value)
        {
            s_values[m_prefix + key] = value;
        }
    }
}

namespace EngineeringInternalExtension
{
    using Tecnomatix.Engineering;

    /// <summary>Runs the host's own commands by ProgID: the stand-in says which command it was asked to
    /// run, and with what, and keeps the ProgIDs in order.</summary>
    public class TxCommandManager
    {
        public static List<string> Executed { get; } = new List<string>();

        /// <summary>The stand-in host keeps no record of finished commands.</summary>
        public void NotifyCommandExecuted(ITxCommand command, object cmdParams)
        {
        }

        public void ExecuteCommandByCommandProgId(string progId, TxObjectList objects, bool modal)
        {
            Executed.Add(progId);
            System.Console.WriteLine("Host command {0} asked to run{1}.", progId,
                objects == null ? "" : " on " + string.Join(", ", objects.Select(o => o.Name)));
        }
    }
}

namespace Tecnomatix.Engineering
{
    /// <summary>Runs host commands by id. The stand-in only says that it was asked to.</summary>
    public class TxCommandsManager
    {
        private readonly Dictionary<string, ITxCommand> m_commands = new Dictionary<string, ITxCommand>();

        /// <summary>Registers a plug-in's command under its id (the host's part, as it loads plug-ins).</summary>
        public void Register(string commandId, ITxCommand command)
        {
            m_commands[commandId] = command;
        }

        /// <summary>Runs a registered command with the parameters. Of the host's own commands,
        /// ComponentOperations.NewResource creates a resource of the given nice name in the one selected
        /// collection (else under the physical root) and hands it back; the others only say that they
        /// were asked to run.</summary>
        public bool ExecuteCommand(string commandId, object cmdParams)
        {
            EngineeringInternalExtension.TxCommandManager.Executed.Add(commandId);
            ITxCommand command;
            if (m_commands.TryGetValue(commandId, out command))
            {
                command.Execute(cmdParams);
                return true;
            }
            System.Console.WriteLine("Host command {0} asked to run.", commandId);
            EngineeringInternalExtension.CommandParameters.TxNewPartResourceParametersEx newResource =
                cmdParams as EngineeringInternalExtension.CommandParameters.TxNewPartResourceParametersEx;
            if (commandId != "ComponentOperations.NewResource" || newResource == null)
            {
                return false;
            }
            TxObjectList selection = TxApplication.ActiveSelection.GetItems();
            TxObjectCollection root = selection.Count == 1 && selection[0] is TxObjectCollection
                ? (TxObjectCollection)selection[0] : TxApplication.ActiveDocument.PhysicalRoot;
            string name = newResource.TypeNiceName;
            for (int i = 1; root.GetAllDescendants(new TxTypeFilter(typeof(ITxObject))).Any(o => o.Name == name); i++)
            {
                name = newResource.TypeNiceName + i;
            }
            newResource.CreatedObject = root.AddObject(new TxComponent(name));
            return true;
        }
    }

    public class TxDocumentCollection_DocumentLoadedEventArgs : System.EventArgs
    {
    }

    public delegate void TxDocumentCollection_DocumentLoadedEventHandler(object sender, TxDocumentCollection_DocumentLoadedEventArgs args);

    /// <summary>The open documents: it tells when another study is opened.</summary>
    public class TxDocumentCollection
    {
        public event TxDocumentCollection_DocumentLoadedEventHandler DocumentLoaded;

        public event TxDocumentCollection_StudyModeChangingEventHandler StudyModeChanging;

        /// <summary>Tells each listener in turn; as the host does, a listener that fails is logged and the
        /// study opens all the same.</summary>
        internal void RaiseDocumentLoaded()
        {
            foreach (TxDocumentCollection_DocumentLoadedEventHandler handler in DocumentLoaded?.GetInvocationList() ?? new System.Delegate[0])
            {
                try
                {
                    handler(this, new TxDocumentCollection_DocumentLoadedEventArgs());
                }
                catch (System.Exception e)
                {
                    TxApplication.LogWriter.WriteExceptionLine(e);
                }
            }
        }

        internal void RaiseStudyModeChanging()
        {
            StudyModeChanging?.Invoke(this, new TxDocumentCollection_StudyModeChangingEventArgs());
        }
    }

    public class TxDocumentCollection_StudyModeChangingEventArgs : System.EventArgs
    {
    }

    public delegate void TxDocumentCollection_StudyModeChangingEventHandler(object sender, TxDocumentCollection_StudyModeChangingEventArgs args);

    public class TxDocument_UnloadingEventArgs : System.EventArgs
    {
    }

    public delegate void TxDocument_UnloadingEventHandler(object sender, TxDocument_UnloadingEventArgs args);

    /// <summary>A study of the process model, known by its external id.</summary>
    public class TxStudy
    {
        private static int s_lastId;

        public TxProcessModelId ProcessModelId { get; } = new TxProcessModelId { ExternalId = "study" + (++s_lastId) };
    }

    public class TxProcessModelId
    {
        public string ExternalId { get; set; }
    }

    public class TxOptions
    {
        public TxUnitsOptions Units { get; } = new TxUnitsOptions();
    }

    /// <summary>The units the user works in.</summary>
    public partial class TxUnitsOptions
    {
        public enum TxLinearUnit
        {
            Millimeter,
            Centimeter,
            Meter,
            Inch,
            Foot,
            Decimeter,
            Micron,
            Yard,
            Millimeters = Millimeter,
            Meters = Meter,
            Inches = Inch,
            Feet = Foot
        }

        public enum TxAngularUnit
        {
            Degree,
            Radians,
            Degrees = Degree,
            Radian = Radians
        }

        public TxLinearUnit LinearUnit { get; set; }

        public TxAngularUnit AngularUnit { get; set; }
    }

    /// <summary>A study: its physical, operation and PLC program roots.</summary>
    public partial class TxDocument
    {
        private TxPlcProgramRoot m_plcProgramRoot;
        private EngineeringInternalExtension.TxTbmModeEnum m_mode;

        /// <param name="plcAspect">Whether the study has the PLC aspect (a PLC program root).</param>
        public TxDocument(bool plcAspect)
        {
            PhysicalRoot = new TxPhysicalRoot();
            OperationRoot = new TxOperationRoot();
            if (plcAspect)
            {
                m_plcProgramRoot = new TxPlcProgramRoot();
            }
        }

        public TxPhysicalRoot PhysicalRoot { get; private set; }

        public TxOperationRoot OperationRoot { get; private set; }

        public TxPlcProgramRoot PlcProgramRootOrNull { get { return m_plcProgramRoot; } }

        public TxSelection Selection { get { return TxApplication.ActiveSelection; } }

        /// <summary>The mode the study is open in (the host's part sets it).</summary>
        public EngineeringInternalExtension.TxTbmModeEnum Mode
        {
            get { return m_mode; }
            set
            {
                TxApplication.DocumentCollection.RaiseStudyModeChanging();
                m_mode = value;
            }
        }

        public int eMSSessionId { get { return 1; } }

        public TxPlatformGlobalServicesProvider PlatformGlobalServicesProvider { get; } = new TxPlatformGlobalServicesProvider();

        public TxSimulationPlayer SimulationPlayer { get; } = new TxSimulationPlayer();

        public TxStudy CurrentStudy { get; } = new TxStudy();

        public event TxDocument_UnloadingEventHandler Unloading;

        internal void RaiseUnloading()
        {
            Unloading?.Invoke(this, new TxDocument_UnloadingEventArgs());
        }

        /// <summary>The study's object with that id; null when none has it.</summary>
        public ITxObject GetObjectById(string id)
        {
            return AllObjects.FirstOrDefault(o => o.Id == id);
        }

        /// <summary>The study's objects of that name.</summary>
        public TxObjectList GetObjectsByName(string name)
        {
            return new TxObjectList(AllObjects.Where(o => o.Name == name));
        }

        private TxObjectList AllObjects
        {
            get
            {
                TxTypeFilter all = new TxTypeFilter(typeof(ITxObject));
                TxObjectList objects = PhysicalRoot.GetAllDescendants(all);
                objects.AddRange(OperationRoot.GetAllDescendants(all));
                if (m_plcProgramRoot != null)
                {
                    objects.AddRange(m_plcProgramRoot.GetAllDescendants(all));
                }
                return objects;
            }
        }

        public TxPlcProgramRoot PlcProgramRoot
        {
            get
            {
                if (m_plcProgramRoot == null)
                {
                    throw new TxException("The study has no PLC aspect.");
                }
                return m_plcProgramRoot;
            }
        }
    }

    public class TxPlatformGlobalServicesProvider
    {
        /// <summary>The stand-in's study is always loaded.</summary>
        public bool IsDataLoaded()
        {
            return true;
        }
    }

    public class TxSimulationPlayer_SignificantTimeReachedEventArgs : System.EventArgs
    {
    }

    public delegate void TxSimulationPlayer_SignificantTimeReachedEventHandler(object sender, TxSimulationPlayer_SignificantTimeReachedEventArgs args);

    public class TxSimulationPlayer_SimulationStoppedEventArgs : System.EventArgs
    {
    }

    public delegate void TxSimulationPlayer_SimulationStoppedEventHandler(object sender, TxSimulationPlayer_SimulationStoppedEventArgs args);

    /// <summary>The simulation: whether it runs, its time, and the values of signals and LB elements
    /// now and at the previous significant time (the host's part sets them and advances the time).</summary>
    public partial class TxSimulationPlayer
    {
        private Dictionary<ITxObject, TxPlcValue> m_values = new Dictionary<ITxObject, TxPlcValue>();
        private Dictionary<ITxObject, TxPlcValue> m_timeValues = new Dictionary<ITxObject, TxPlcValue>();
        private Dictionary<ITxObject, TxPlcValue> m_previousValues = new Dictionary<ITxObject, TxPlcValue>();

        /// <summary>Whether a simulation runs (the host's part sets it).</summary>
        public bool Running { get; set; }

        public double CurrentTime { get; private set; }

        public event TxSimulationPlayer_SignificantTimeReachedEventHandler SignificantTimeReached;

        public event TxSimulationPlayer_SimulationStoppedEventHandler SimulationStopped;

        public bool IsSimulationRunning()
        {
            return Running;
        }

        /// <summary>Sets the value of a signal or LB element at the current time.</summary>
        public void SetValue(ITxObject obj, TxPlcValue value)
        {
            m_values[obj] = value;
        }

        /// <summary>The value now or at the previous significant time; false (zero) when never set.</summary>
        internal TxPlcValue GetValue(ITxObject obj, bool previous)
        {
            TxPlcValue value;
            return (previous ? m_previousValues : m_values).TryGetValue(obj, out value) ? value : new TxPlcValue();
        }

        /// <summary>Moves the simulation to a significant time: the values at the time reached before
        /// become the previous ones.</summary>
        public void ReachSignificantTime(double time)
        {
            m_previousValues = m_timeValues;
            m_timeValues = new Dictionary<ITxObject, TxPlcValue>(m_values);
            CurrentTime = time;
            SignificantTimeReached?.Invoke(this, new TxSimulationPlayer_SignificantTimeReachedEventArgs());
        }

        public void Stop()
        {
            Running = false;
            SimulationStopped?.Invoke(this, new TxSimulationPlayer_SimulationStoppedEventArgs());
        }
    }

    /// <summary>The objects the user has selected.</summary>
    public partial class TxSelection
    {
        private readonly TxObjectList m_items = new TxObjectList();

        public int TotalCount { get { return m_items.Count; } }

        public int Count { get { return m_items.Count; } }

        public TxObjectList GetItems()
        {
            return new TxObjectList(m_items);
        }

        public TxObjectList GetAllItems()
        {
            return GetItems();
        }

        /// <summary>The planning objects of the selected objects.</summary>
        public TxObjectList GetPlanningItems()
        {
            return m_items.PlanningRepresentations;
        }

        public TxObjectList GetFilteredItems(ITxTypeFilter filter)
        {
            return new TxObjectList(m_items.Where(filter.DoesPassFilter));
        }

        /// <summary>Selects these objects instead of the current ones (the host's part).</summary>
        public void SetItems(IEnumerable<ITxObject> items)
        {
            m_items.Clear();
            m_items.AddRange(items);
            RaiseItemsSet();
        }
    }

    /// <summary>Undo transactions; they nest, and the manager counts them.</summary>
    public class TxUndoManager
    {
        /// <summary>How many transactions are open now.</summary>
        public int OpenTransactions { get; private set; }

        /// <summary>How many outermost transactions have ended (undo steps).</summary>
        public int CompletedTransactions { get; private set; }

        public void StartTransaction()
        {
            OpenTransactions++;
        }

        public void EndTransaction()
        {
            if (OpenTransactions == 0)
            {
                throw new TxException("No undo transaction is open.");
            }
            OpenTransactions--;
            if (OpenTransactions == 0)
            {
                CompletedTransactions++;
            }
        }

        /// <summary>Forgets the undo steps so far.</summary>
        public void ClearAllTransactions()
        {
            CompletedTransactions = 0;
        }
    }

    /// <summary>A viewer window of the host.</summary>
    public class TxViewerControl
    {
        public TxViewerControl(string viewerName)
        {
            ViewerName = viewerName;
        }

        public string ViewerName { get; private set; }
    }

    /// <summary>A Path Editor viewer.</summary>
    public interface ITxPathEditorViewer
    {
    }

    internal class TxPathEditorViewer : TxViewerControl, ITxPathEditorViewer
    {
        public TxPathEditorViewer() : base("Path Editor")
        {
        }
    }

    /// <summary>The host's viewers: which are open, which shown, which active. It knows the
    /// viewers "Path Editor" and "Simulation Panel".</summary>
    public class TxViewersManager
    {
        private readonly List<TxViewerControl> m_shown = new List<TxViewerControl>();

        public TxViewersManager()
        {
            OpenViewers = new List<TxViewerControl>();
            PathEditorViewers = new List<ITxPathEditorViewer>();
        }

        public List<TxViewerControl> OpenViewers { get; private set; }

        public List<ITxPathEditorViewer> PathEditorViewers { get; private set; }

        public TxViewerControl ActiveViewer { get; internal set; }

        public bool IsViewerVisible(TxViewerControl viewer)
        {
            return m_shown.Contains(viewer);
        }

        public void ShowViewer(TxViewerControl viewer, bool show)
        {
            m_shown.Remove(viewer);
            if (show)
            {
                m_shown.Add(viewer);
            }
        }

        /// <summary>Opens and shows a new viewer of that name; null for a name the host does not know.</summary>
        public TxViewerControl OpenViewerInstance(string viewerName)
        {
            TxViewerControl viewer;
            if (viewerName == "Path Editor")
            {
                TxPathEditorViewer pathEditor = new TxPathEditorViewer();
                PathEditorViewers.Add(pathEditor);
                viewer = pathEditor;
            }
            else if (viewerName == "Simulation Panel")
            {
                viewer = new TxViewerControl(viewerName);
            }
            else
            {
                return null;
            }
            OpenViewers.Add(viewer);
            ShowViewer(viewer, true);
            return viewer;
        }
    }
}
