// Stand-in for the host application's PLC module API (Tecnomatix.Engineering); not the product's code.
// A module is an object of the PLC program that holds an ordered list of entries: assignments of an
// expression to a result signal, and statements kept as text.
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering.PrivateImplementationDetails;

namespace Tecnomatix.Engineering
{
    public interface ITxPlcModuleEntry
    {
        string UniqueId { get; }
    }

    public interface ITxPlcModuleExpression : ITxPlcModuleEntry
    {
        ITxPlcSignal ResultSignal { get; set; }
        ITxExpression Expression { get; set; }
    }

    public interface ITxPlcModule : ITxObject
    {
        string Comment { get; set; }
        IEnumerable<ITxPlcModuleEntry> PlcEntries { get; }
        ITxPlcModuleEntry AddEntry(ITxPlcSignal resultSignal, ITxExpression expression);
        ITxPlcModuleEntry AddEntryAfter(ITxPlcSignal resultSignal, ITxExpression expression, ITxPlcModuleEntry after);
        void DeleteEntry(ITxPlcModuleEntry entry);
        void MoveEntryAfter(ITxPlcModuleEntry entry, ITxPlcModuleEntry reference);
        void MoveEntryBefore(ITxPlcModuleEntry entry, ITxPlcModuleEntry reference);
    }

    public class TxPlcModuleCreationData
    {
        public TxPlcModuleCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>A module of a PLC program.</summary>
    public class TxPlcModule : TxObject, ITxPlcModule
    {
        private readonly List<ITxPlcModuleEntry> m_entries = new List<ITxPlcModuleEntry>();

        public TxPlcModule(string name) : base(name)
        {
            Comment = "";
        }

        public string Comment { get; set; }

        public IEnumerable<ITxPlcModuleEntry> PlcEntries { get { return m_entries.ToList(); } }

        public ITxPlcModuleEntry AddEntry(ITxPlcSignal resultSignal, ITxExpression expression)
        {
            return AddEntry(new TxPlcModuleExpression(resultSignal, expression), m_entries.Count);
        }

        public ITxPlcModuleEntry AddEntryAfter(ITxPlcSignal resultSignal, ITxExpression expression, ITxPlcModuleEntry after)
        {
            return AddEntry(new TxPlcModuleExpression(resultSignal, expression), m_entries.IndexOf(after) + 1);
        }

        /// <summary>Adds a statement entry at the end (the host's part of building a study).</summary>
        public T AddEntry<T>(T entry) where T : ITxPlcModuleEntry
        {
            return AddEntry(entry, m_entries.Count);
        }

        private T AddEntry<T>(T entry, int index) where T : ITxPlcModuleEntry
        {
            m_entries.Insert(index, entry);
            return entry;
        }

        public void DeleteEntry(ITxPlcModuleEntry entry)
        {
            m_entries.Remove(entry);
            (entry as TxPlcModuleExpression)?.RaiseDeleted();
        }

        public void MoveEntryAfter(ITxPlcModuleEntry entry, ITxPlcModuleEntry reference)
        {
            m_entries.Remove(entry);
            m_entries.Insert(m_entries.IndexOf(reference) + 1, entry);
        }

        public void MoveEntryBefore(ITxPlcModuleEntry entry, ITxPlcModuleEntry reference)
        {
            m_entries.Remove(entry);
            m_entries.Insert(m_entries.IndexOf(reference), entry);
        }
    }
}

namespace Tecnomatix.Engineering.PrivateImplementationDetails
{
    /// <summary>The stand-in's base for module entries: each gets a unique id.</summary>
    public abstract class TxPlcModuleEntry : ITxPlcModuleEntry
    {
        private static int s_lastId;

        protected TxPlcModuleEntry()
        {
            UniqueId = "entry" + (++s_lastId);
        }

        public string UniqueId { get; private set; }
    }

    /// <summary>An assignment of an expression to a result signal. A deleted signal reads as none.</summary>
    public class TxPlcModuleExpression : TxPlcModuleEntry, ITxPlcModuleExpression
    {
        private ITxPlcSignal m_resultSignal;

        public TxPlcModuleExpression(ITxPlcSignal resultSignal, ITxExpression expression)
        {
            m_resultSignal = resultSignal;
            Expression = expression;
        }

        public ITxPlcSignal ResultSignal
        {
            get { return m_resultSignal != null && m_resultSignal.IsValid() ? m_resultSignal : null; }
            set { m_resultSignal = value; }
        }

        public ITxExpression Expression { get; set; }

        public event TxObject_DeletedEventHandler Deleted;

        internal void RaiseDeleted()
        {
            Deleted?.Invoke(this, new TxObject_DeletedEventArgs());
        }
    }

    /// <summary>An entry kept as program text.</summary>
    public class TxPlcModuleStatement : TxPlcModuleEntry
    {
        public TxPlcModuleStatement(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }
    }

    public class TxPlcModuleIfStatement : TxPlcModuleStatement
    {
        public TxPlcModuleIfStatement(string content) : base(content)
        {
        }
    }

    public class TxPlcModuleElseStatement : TxPlcModuleStatement
    {
        public TxPlcModuleElseStatement(string content) : base(content)
        {
        }
    }

    public class TxPlcModuleSimpleCall : TxPlcModuleStatement
    {
        public TxPlcModuleSimpleCall(string content) : base(content)
        {
        }
    }
}
