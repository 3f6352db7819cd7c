// Stand-in for the host application's COM command-parameter and API-object libraries (COMMANDPARAMSLib,
// APIOBJLib); not the product's code. An API object holds the string id of a study object.
using System.Collections.Generic;

namespace COMMANDPARAMSLib
{
    public enum CoCommandExitStatus
    {
        CCES_UNSPECIFIED,
        CoES_Exit_OK,
        CoES_Exit_Cancel,
        CoES_New_Command,
        CCES_COMMAND_EXEC_NO_UNDO,
        coStsCanceled = CoES_Exit_Cancel
    }

    public interface ITApiObj
    {
        void DumpToString(ref string text);
        void LoadFromString(string text);
    }

    public interface ITApiObjCollection
    {
        int Count { get; }
        ITApiObj this[int index] { get; }
    }

    public interface ICoMultipleObjectParams
    {
        void GetObjList(ref ITApiObjCollection objects);
    }

    public interface ICoDialogCommandParams
    {
        void SetExitStatus(CoCommandExitStatus status);
        void GetExitStatus(ref CoCommandExitStatus status);
    }

    public interface ICoPlcExpressionEditorCommandParams : ICoDialogCommandParams
    {
        void SetDialogId(string id);
        void SetDialogTitle(string title);
        void GetDialogTitle(ref string title);
        void SetExpressionText(string text);
        void GetExpressionText(ref string text);
        void SetIsPersistencyString(int isPersistencyString);
        void GetIsPersistencyString(out int isPersistencyString);
    }

    public interface ICoPlcModuleCallEditorCommandParams : ICoPlcExpressionEditorCommandParams
    {
        new void GetExpressionText(out string text);
        void SetSignal(ITApiObj signal);
        void GetSignal(out ITApiObj signal);
    }

    public interface CoPlcModuleCallEditorCommandParams : ICoPlcModuleCallEditorCommandParams
    {
    }

    /// <summary>The parameters of an expression or module-call editor: texts, the result signal
    /// and the exit status the editor leaves.</summary>
    public class CoPlcModuleCallEditorCommandParamsClass : CoPlcModuleCallEditorCommandParams
    {
        private CoCommandExitStatus m_exitStatus;
        private string m_title;
        private string m_text;
        private int m_isPersistencyString;
        private ITApiObj m_signal = new APIOBJLib.TApiObjClass();

        public void SetExitStatus(CoCommandExitStatus status)
        {
            m_exitStatus = status;
        }

        public void GetExitStatus(ref CoCommandExitStatus status)
        {
            status = m_exitStatus;
        }

        public void SetDialogId(string id)
        {
        }

        public void SetDialogTitle(string title)
        {
            m_title = title;
        }

        public void GetDialogTitle(ref string title)
        {
            title = m_title;
        }

        public void SetExpressionText(string text)
        {
            m_text = text;
        }

        public void GetExpressionText(ref string text)
        {
            text = m_text;
        }

        void ICoPlcModuleCallEditorCommandParams.GetExpressionText(out string text)
        {
            text = m_text;
        }

        public void SetIsPersistencyString(int isPersistencyString)
        {
            m_isPersistencyString = isPersistencyString;
        }

        public void GetIsPersistencyString(out int isPersistencyString)
        {
            isPersistencyString = m_isPersistencyString;
        }

        public void SetSignal(ITApiObj signal)
        {
            m_signal = signal;
        }

        public void GetSignal(out ITApiObj signal)
        {
            signal = m_signal;
        }
    }

    public interface ICoPlcSignalMonitoringCommandParams
    {
        void GetItemsCount(ref int count);
        void GetItemType(int index, ref int type);
        void GetModule(int index, ref ITApiObj module);
        void GetModuleEntry(int index, ref ITApiObj module, ref string entryId);
        void GetLBElement(int index, ref ITApiObj logicBehavior, ref string elementName, ref int elementType);
        void GetExpressionText(ref string text, int index);
        void GetIsPersistencyString(out int isPersistencyString, int index);
    }

    public interface CoPlcSignalMonitoringCommandParams : ICoPlcSignalMonitoringCommandParams
    {
        void AddModuleEntry(ITApiObj module, string entryId);
        void AddLBElement(ITApiObj logicBehavior, string elementName, int elementType);
    }

    /// <summary>The items to watch: modules (type 0), module entries (1) and LB elements (2).</summary>
    public class CoPlcSignalMonitoringCommandParamsClass : CoPlcSignalMonitoringCommandParams
    {
        private readonly List<(int Type, ITApiObj Object, string Name, int ElementType)> m_items = new List<(int, ITApiObj, string, int)>();

        public void AddModuleEntry(ITApiObj module, string entryId)
        {
            m_items.Add((1, module, entryId, 0));
        }

        public void AddLBElement(ITApiObj logicBehavior, string elementName, int elementType)
        {
            m_items.Add((2, logicBehavior, elementName, elementType));
        }

        public void GetItemsCount(ref int count)
        {
            count = m_items.Count;
        }

        public void GetItemType(int index, ref int type)
        {
            type = m_items[index].Type;
        }

        public void GetModule(int index, ref ITApiObj module)
        {
            module = m_items[index].Object;
        }

        public void GetModuleEntry(int index, ref ITApiObj module, ref string entryId)
        {
            module = m_items[index].Object;
            entryId = m_items[index].Name;
        }

        public void GetLBElement(int index, ref ITApiObj logicBehavior, ref string elementName, ref int elementType)
        {
            logicBehavior = m_items[index].Object;
            elementName = m_items[index].Name;
            elementType = m_items[index].ElementType;
        }

        /// <summary>The expression text of an item; modules, entries and LB elements carry none.</summary>
        public void GetExpressionText(ref string text, int index)
        {
            text = null;
        }

        public void GetIsPersistencyString(out int isPersistencyString, int index)
        {
            isPersistencyString = 0;
        }
    }

    /// <summary>Objects handed to a command (the host's part fills it).</summary>
    public class CoMultipleObjectParamsClass : ICoMultipleObjectParams
    {
        private readonly ITApiObjCollection m_objects;

        public CoMultipleObjectParamsClass(ITApiObjCollection objects)
        {
            m_objects = objects;
        }

        public void GetObjList(ref ITApiObjCollection objects)
        {
            objects = m_objects;
        }
    }
}

namespace APIOBJLib
{
    using COMMANDPARAMSLib;
    using Tecnomatix.Engineering;

    /// <summary>An API object: the string id of a study object, empty until loaded.</summary>
    public class TApiObjClass : ITApiObj
    {
        private string m_id;

        /// <summary>An API object for a study object (the host's part).</summary>
        public static TApiObjClass Of(ITxObject obj)
        {
            return new TApiObjClass { m_id = obj.Id };
        }

        public void DumpToString(ref string text)
        {
            text = m_id;
        }

        /// <summary>Loads the id; throws when no object of the study has it.</summary>
        public void LoadFromString(string text)
        {
            if (TxApplication.ActiveDocument.GetObjectById(text) == null)
            {
                throw new TxException("No object has the id " + text + ".");
            }
            m_id = text;
        }
    }

    /// <summary>A list of API objects (the host's part fills it).</summary>
    public class TApiObjCollectionClass : List<ITApiObj>, ITApiObjCollection
    {
    }
}
