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
                m_document = value;
                m_selection = new TxSelection();
                m_undoManager = new TxUndoManager();
                m_viewersManager = new TxViewersManager();
            }
        }

        public static TxSelection ActiveSelection { get { return m_selection; } }

        public static TxUndoManager ActiveUndoManager { get { return m_undoManager; } }

        public static TxViewersManager ViewersManager { get { return m_viewersManager; } }
    }

    /// <summary>A study: its physical, operation and PLC program roots.</summary>
    public class TxDocument
    {
        private TxPlcProgramRoot m_plcProgramRoot;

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

    /// <summary>The objects the user has selected.</summary>
    public class TxSelection
    {
        private readonly TxObjectList m_items = new TxObjectList();

        public int TotalCount { get { return m_items.Count; } }

        public TxObjectList GetItems()
        {
            return new TxObjectList(m_items);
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
