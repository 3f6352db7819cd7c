// Stand-in for the host's API that the rule-based connection of signals to logic behaviours uses
// (Tecnomatix.Engineering, EngineeringInternalExtension, Tecnomatix.Planning); not the product's code.
// Signals tell of their data type, comment and address being set; the selection tells of being set;
// performance modes tell of beginning and ending; a report writer writes a text file.
using System;
using System.Collections.Generic;
using System.IO;
using Tecnomatix.Engineering;

namespace Tecnomatix.Engineering
{
    /// <summary>A root of the study's trees (the physical root); it is nobody's parent by name.</summary>
    public interface ITxObjectRoot : ITxObjectCollection
    {
    }

    /// <summary>An object of the study's database.</summary>
    public interface ITxPlanningObject : ITxObject
    {
        bool IsObjectLoaded();
    }

    public class TxPlcSignal_DataTypeSetEventArgs : EventArgs
    {
    }

    public class TxPlcSignal_CommentSetEventArgs : EventArgs
    {
    }

    public class TxPlcSignal_AddressSetEventArgs : EventArgs
    {
    }

    public class TxPlcSignal_AddressClearedEventArgs : EventArgs
    {
    }

    public delegate void TxPlcSignal_DataTypeSetEventHandler(object sender, TxPlcSignal_DataTypeSetEventArgs args);

    public delegate void TxPlcSignal_CommentSetEventHandler(object sender, TxPlcSignal_CommentSetEventArgs args);

    public delegate void TxPlcSignal_AddressSetEventHandler(object sender, TxPlcSignal_AddressSetEventArgs args);

    public delegate void TxPlcSignal_AddressClearedEventHandler(object sender, TxPlcSignal_AddressClearedEventArgs args);

    public partial class TxPlcSignalBase
    {
        private TxPlcSignalDataType m_dataType;
        private string m_comment;
        private TxPlcSignalAddress m_address;

        /// <summary>Raised whenever the data type is set.</summary>
        public event TxPlcSignal_DataTypeSetEventHandler DataTypeSet;

        /// <summary>Raised whenever the comment is set.</summary>
        public event TxPlcSignal_CommentSetEventHandler CommentSet;

        /// <summary>Raised when an address is given to the signal.</summary>
        public event TxPlcSignal_AddressSetEventHandler AddressSet;

        /// <summary>Raised when the signal's address is cleared (set to none).</summary>
        public event TxPlcSignal_AddressClearedEventHandler AddressCleared;

        private void RaiseDataTypeSet()
        {
            DataTypeSet?.Invoke(this, new TxPlcSignal_DataTypeSetEventArgs());
        }

        private void RaiseCommentSet()
        {
            CommentSet?.Invoke(this, new TxPlcSignal_CommentSetEventArgs());
        }

        private void RaiseAddressSet()
        {
            if (m_address == null || m_address.ToString().Length == 0)
            {
                AddressCleared?.Invoke(this, new TxPlcSignal_AddressClearedEventArgs());
            }
            else
            {
                AddressSet?.Invoke(this, new TxPlcSignal_AddressSetEventArgs());
            }
        }
    }

    public partial class TxComponent
    {
        private bool m_canOpenForModeling = true;

        /// <summary>Whether the component may be opened for modeling; true unless the host's part
        /// says otherwise.</summary>
        public bool CanOpenForModeling
        {
            get { return m_canOpenForModeling; }
            set { m_canOpenForModeling = value; }
        }
    }

    public partial class TxPlanningObject : ITxPlanningObject
    {
        /// <summary>The stand-in's planning objects are held in memory: loaded until deleted.</summary>
        public bool IsObjectLoaded()
        {
            return IsValid();
        }
    }

    public class TxSelection_ItemsSetEventArgs : EventArgs
    {
    }

    public delegate void TxSelection_ItemsSetEventHandler(object sender, TxSelection_ItemsSetEventArgs args);

    public partial class TxSelection
    {
        /// <summary>Raised after the selected objects are replaced.</summary>
        public event TxSelection_ItemsSetEventHandler ItemsSet;

        private void RaiseItemsSet()
        {
            ItemsSet?.Invoke(this, new TxSelection_ItemsSetEventArgs());
        }
    }
}

namespace EngineeringInternalExtension
{
    public partial class TxPerformanceModeEx
    {
        /// <summary>The type of the mode (the project's other spelling of <see cref="Type"/>).</summary>
        public TxPerformanceModeType Mode
        {
            get { return Type; }
        }
    }

    public class TxPerformanceModeManagerEx_ModeEventArgs : EventArgs
    {
        public TxPerformanceModeManagerEx_ModeEventArgs(TxPerformanceModeEx mode)
        {
            Mode = mode;
        }

        public TxPerformanceModeEx Mode { get; private set; }
    }

    public delegate void TxPerformanceModeManagerEx_ModeEventHandler(object sender, TxPerformanceModeManagerEx_ModeEventArgs args);

    public partial class TxPerformanceModeManager
    {
        private readonly List<TxPerformanceModeType> m_openModes = new List<TxPerformanceModeType>();

        /// <summary>Raised when a mode begins.</summary>
        public event TxPerformanceModeManagerEx_ModeEventHandler ModeBegin;

        /// <summary>Raised when a mode ends.</summary>
        public event TxPerformanceModeManagerEx_ModeEventHandler ModeEnd;

        /// <summary>Whether a mode of that type is open.</summary>
        public bool InMode(TxPerformanceModeEx mode)
        {
            return m_openModes.Contains(mode.Type);
        }

        private void RaiseModeBegin(TxPerformanceModeEx mode)
        {
            m_openModes.Add(mode.Type);
            ModeBegin?.Invoke(this, new TxPerformanceModeManagerEx_ModeEventArgs(mode));
        }

        private void RaiseModeEnd(TxPerformanceModeEx mode)
        {
            m_openModes.Remove(mode.Type);
            ModeEnd?.Invoke(this, new TxPerformanceModeManagerEx_ModeEventArgs(mode));
        }
    }

    public static partial class TxEngineeringDataInternal
    {
        /// <summary>Whether the signal's address is still the one a new signal starts with: no bit
        /// number is given.</summary>
        public static bool GetSignalIsInitializedAddress(TxPlcSignalBase signal)
        {
            int word;
            int bit;
            signal.Address.GetAddress(out word, out bit);
            return bit < 0;
        }
    }

    /// <summary>Writes a report to a text file (a name without a folder goes to the temp folder).</summary>
    public class TxReportWriterEx : IDisposable
    {
        private StreamWriter m_writer;

        public TxReportWriterEx(string reportFile)
        {
            ReportFileFullPath = Path.IsPathRooted(reportFile) ? reportFile : Path.Combine(Path.GetTempPath(), reportFile);
            m_writer = new StreamWriter(ReportFileFullPath, false);
        }

        public string ReportFileFullPath { get; private set; }

        public void WriteLine(string text)
        {
            m_writer.WriteLine(text);
        }

        public void WriteLineWithCurrentTime(string text)
        {
            m_writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text);
        }

        public void Close()
        {
            if (m_writer != null)
            {
                m_writer.Close();
                m_writer = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}

namespace Tecnomatix.Planning
{
    /// <summary>Reads a planning object whether or not it is loaded.</summary>
    public class TxPlanningObjectEx
    {
        private readonly ITxPlanningObject m_planningObject;

        public TxPlanningObjectEx(ITxPlanningObject planningObject)
        {
            m_planningObject = planningObject;
        }

        public string Name
        {
            get { return m_planningObject.Name; }
        }
    }
}

namespace Tecnomatix.Engineering.Commands
{
    // A namespace that the plug-in imports but takes nothing from.
    internal static class NamespaceHolder
    {
    }
}

namespace Tecnomatix.Engineering.Olp
{
    // A namespace that the plug-in imports but takes nothing from.
    internal static class NamespaceHolder
    {
    }
}
