// Stand-in for the host application's API (external connections of a study, the PLC simulation runtime
// and its tag list, the extended PLC data types); not the product's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Tecnomatix.Engineering;

namespace Tecnomatix.Engineering
{
    /// <summary>The data types of PLC tags that no signal has print their own names.</summary>
    public partial struct TxPlcSignalDataTypeEx
    {
        public static readonly TxPlcSignalDataTypeEx INT8 = TxPlcSignalDataType.Sint;
        public static readonly TxPlcSignalDataTypeEx UINT8 = TxPlcSignalDataType.Usint;
        public static readonly TxPlcSignalDataTypeEx INT64 = TxPlcSignalDataType.Lint;
        public static readonly TxPlcSignalDataTypeEx UINT64 = TxPlcSignalDataType.Ulint;
        public static readonly TxPlcSignalDataTypeEx LWORD = TxPlcSignalDataType.Lword;
        public static readonly TxPlcSignalDataTypeEx BCD8 = new TxPlcSignalDataTypeEx("Bcd8");
        public static readonly TxPlcSignalDataTypeEx BCD16 = new TxPlcSignalDataTypeEx("Bcd16");
        public static readonly TxPlcSignalDataTypeEx BCD32 = new TxPlcSignalDataTypeEx("Bcd32");
        public static readonly TxPlcSignalDataTypeEx BCD64 = new TxPlcSignalDataTypeEx("Bcd64");

        private readonly string m_name;

        private TxPlcSignalDataTypeEx(string name) : this()
        {
            m_name = name;
        }
    }

    /// <summary>PLC data types beyond the hardware types of logic-behaviour elements.</summary>
    public enum TxPlcHardwareTypeEx
    {
        BCD8,
        CHAR,
        UINT32,
        UINT64
    }
}

namespace EngineeringInternalExtension
{
    /// <summary>The settings of an external connection (a connection of a kind the stand-in does not
    /// model further, such as OPC).</summary>
    public class TxPlcExternalConnectionDataEx
    {
        public TxPlcExternalConnectionDataEx(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>What a PLC simulation instance answers; the host's part sets it. Each state that is not
    /// <see cref="Running"/> is the error code that the runtime raises.</summary>
    public enum TxPlcSimAdvInstanceState
    {
        Running = 0,
        TimedOut = -11,
        NotRunning = -14,
        NotConnected = -15
    }

    /// <summary>A connection to a PLC simulation instance: its endpoint, server (empty for this machine),
    /// port and PLC program, and (the host's part) the instance's state and the tags of its PLC program.</summary>
    public class TxPlcSimAdvConnectionDataEx : TxPlcExternalConnectionDataEx
    {
        public TxPlcSimAdvConnectionDataEx(string name, string endpointName) : base(name)
        {
            EndpointName = endpointName;
            Tags = new List<TxSimaticSimulationRuntimeTagInfo>();
        }

        public string EndpointName { get; set; }

        public string Server { get; set; }

        public int Port { get; set; }

        public string ProgramPath { get; set; }

        public TxPlcSimAdvInstanceState InstanceState { get; set; }

        public List<TxSimaticSimulationRuntimeTagInfo> Tags { get; private set; }
    }

    /// <summary>An external connection of the study.</summary>
    public class TxPlcExternalConnectionEx
    {
        public TxPlcExternalConnectionEx(TxPlcExternalConnectionDataEx data)
        {
            Data = data;
        }

        public TxPlcExternalConnectionDataEx Data { get; private set; }
    }

    /// <summary>The external connections of a study.</summary>
    public class TxPlcExternalConnectionsManagerEx
    {
        private readonly List<TxPlcExternalConnectionEx> m_connections = new List<TxPlcExternalConnectionEx>();

        /// <summary>A new list of the study's connections, in the order they were added.</summary>
        public List<TxPlcExternalConnectionEx> Connections
        {
            get { return new List<TxPlcExternalConnectionEx>(m_connections); }
        }

        /// <summary>Adds a connection with these settings to the study (the host's part).</summary>
        public TxPlcExternalConnectionEx Add(TxPlcExternalConnectionDataEx data)
        {
            TxPlcExternalConnectionEx connection = new TxPlcExternalConnectionEx(data);
            m_connections.Add(connection);
            return connection;
        }

        /// <summary>Tries each connection: a PLC simulation connection is valid while its instance
        /// runs; one result and one message per connection.</summary>
        public void ValidateConnections(List<TxPlcExternalConnectionEx> connections, out List<bool> results, out List<string> messages)
        {
            results = new List<bool>();
            messages = new List<string>();
            foreach (TxPlcExternalConnectionEx connection in connections)
            {
                TxPlcSimAdvConnectionDataEx simulation = connection.Data as TxPlcSimAdvConnectionDataEx;
                TxPlcSimAdvInstanceState state = simulation == null ? TxPlcSimAdvInstanceState.Running : simulation.InstanceState;
                results.Add(state == TxPlcSimAdvInstanceState.Running);
                messages.Add(state == TxPlcSimAdvInstanceState.Running
                    ? "Connection " + connection.Data.Name + " is valid."
                    : "Connection " + connection.Data.Name + " is not valid: " + TxSimaticSimulationRuntime.Describe(simulation) + ".");
            }
        }
    }

    public static partial class TxApplicationEx
    {
        private static readonly ConditionalWeakTable<TxDocument, TxPlcExternalConnectionsManagerEx> s_externalConnections =
            new ConditionalWeakTable<TxDocument, TxPlcExternalConnectionsManagerEx>();

        /// <summary>The external connections of the active study.</summary>
        public static TxPlcExternalConnectionsManagerEx ExternalConnectionsManager()
        {
            return s_externalConnections.GetValue(TxApplication.ActiveDocument, document => new TxPlcExternalConnectionsManagerEx());
        }
    }

    /// <summary>The data type of a tag of a PLC simulation instance.</summary>
    public enum TxEDataType
    {
        UNKNOWN,
        BOOL,
        BYTE,
        WORD,
        DWORD,
        LWORD,
        CHAR,
        INT8,
        INT16,
        INT32,
        INT64,
        UINT8,
        UINT64,
        BCD8,
        STRUCT
    }

    /// <summary>The memory area of a tag of a PLC simulation instance.</summary>
    public enum TxEArea
    {
        Input,
        Output,
        Marker,
        DBX,
        DBB,
        DBW,
        DBD
    }

    /// <summary>A tag of a PLC simulation instance: its name, type, area, byte offset, bit and array size
    /// (0 when it is no array).</summary>
    public class TxSimaticSimulationRuntimeTagInfo
    {
        public string TagName { get; set; }

        public TxEDataType DataType { get; set; }

        public TxEArea Area { get; set; }

        public int Offest { get; set; }

        public int Bit { get; set; }

        public int Dimension { get; set; }
    }

    /// <summary>An error of a PLC simulation instance, with the instance's error code.</summary>
    public class TxPlcSimAdvConnectionException : TxException
    {
        public TxPlcSimAdvConnectionException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    /// <summary>The runtime that talks to PLC simulation instances.</summary>
    public class TxSimaticSimulationRuntime
    {
        /// <summary>The stand-in runtime has loaded no PLC program: an empty path.</summary>
        public string GetPLCProgramPath()
        {
            return string.Empty;
        }

        /// <summary>The tags the host's part gave the connection's instance; raises the instance's
        /// error when its state is not Running.</summary>
        public List<TxSimaticSimulationRuntimeTagInfo> GetListTagInfo(TxPlcSimAdvConnectionDataEx connectionData)
        {
            if (connectionData.InstanceState != TxPlcSimAdvInstanceState.Running)
            {
                throw new TxPlcSimAdvConnectionException((int)connectionData.InstanceState, Describe(connectionData));
            }
            return connectionData.Tags.ToList();
        }

        internal static string Describe(TxPlcSimAdvConnectionDataEx connectionData)
        {
            return "instance " + connectionData.EndpointName + " answers " + connectionData.InstanceState
                + " (" + (int)connectionData.InstanceState + ")";
        }
    }
}

// Namespaces that the plug-in imports but takes nothing from.
namespace EngineeringApp
{
    internal static class NamespaceHolder
    {
    }
}

namespace EngineeringApp.VisualApp
{
    internal static class NamespaceHolder
    {
    }
}

namespace Tecnomatix.Engineering.TxCommandParamsWrapper
{
    internal static class NamespaceHolder
    {
    }
}
