// Stand-in for the host application's PLC API (Tecnomatix.Engineering, Tecnomatix.Engineering.Plc);
// not the product's code. Signals are objects of the PLC program that holds them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering.Plc;

namespace Tecnomatix.Engineering
{
    public class TxPlcProgramRoot : TxObjectCollection
    {
        private TxPlcProgram m_currentPlcProgram;

        public TxPlcProgramRoot() : base("PLC Programs")
        {
        }

        /// <summary>The program chosen as current, else the first one.</summary>
        public TxPlcProgram CurrentPlcProgram
        {
            get { return m_currentPlcProgram ?? Children<TxPlcProgram>().FirstOrDefault(); }
            set { m_currentPlcProgram = value; }
        }

        public TxPlcProgram CurrentPlcProgramOrNull { get { return CurrentPlcProgram; } }
    }

    public class TxPlcProgram_SignalAddedEventArgs : System.EventArgs
    {
        public ITxObject AddedSignal { get; internal set; }
    }

    public delegate void TxPlcProgram_SignalAddedEventHandler(object sender, TxPlcProgram_SignalAddedEventArgs args);

    public class TxPlcProgram : TxObjectCollection
    {
        private readonly Dictionary<string, string[]> m_translations = new Dictionary<string, string[]>();

        public TxPlcProgram(string name) : base(name)
        {
        }

        public event TxPlcProgram_SignalAddedEventHandler SignalAdded;

        /// <summary>Raises <see cref="SignalAdded"/> for a new signal.</summary>
        protected override void OnObjectAdded(TxObject obj)
        {
            if (obj is ITxPlcSignal)
            {
                SignalAdded?.Invoke(this, new TxPlcProgram_SignalAddedEventArgs { AddedSignal = obj });
            }
        }

        public ITxPlcModule CreateModule(TxPlcModuleCreationData data)
        {
            return AddObject(new TxPlcModule(data.Name));
        }

        public TxObjectList GetSignals(ITxTypeFilter filter)
        {
            return new TxObjectList(GetAllDescendants(filter).OfType<ITxPlcSignal>());
        }

        /// <summary>The PLC names that the program's translation table gives for a name; none
        /// when the table holds no entry for it.</summary>
        public string[] TranslateNameToPlc(string name)
        {
            string[] plcNames;
            return m_translations.TryGetValue(name, out plcNames) ? plcNames : new string[0];
        }

        /// <summary>Adds an entry to the translation table (the host's part of building a study).</summary>
        public void SetTranslation(string name, params string[] plcNames)
        {
            m_translations[name] = plcNames;
        }

        public TxPlcOutputSignal CreatePlcOutputSignal(TxPlcOutputSignalCreationData data)
        {
            return AddObject(data.Apply(new TxPlcOutputSignal(data.Name)));
        }

        public TxPlcInputSignal CreatePlcInputSignal(TxPlcInputSignalCreationData data)
        {
            return AddObject(data.Apply(new TxPlcInputSignal(data.Name)));
        }

        public TxPlcToRobotSignal CreateToRobotSignal(TxPlcToRobotSignalCreationData data)
        {
            return AddObject(new TxPlcToRobotSignal(data.Name) { PrivateName = data.PrivateName, DataType = data.DataType });
        }

        public TxPlcFromRobotSignal CreateFromRobotSignal(TxPlcFromRobotSignalCreationData data)
        {
            return AddObject(new TxPlcFromRobotSignal(data.Name) { PrivateName = data.PrivateName, DataType = data.DataType });
        }

        public TxPlcDisplaySignal CreatePlcDisplaySignal(TxPlcDisplaySignalCreationData data)
        {
            return AddObject(new TxPlcDisplaySignal(data.Name) { DataType = data.DataType });
        }

        public TxPlcKeySignal CreatePlcKeySignal(TxPlcKeySignalCreationData data)
        {
            return data.Apply(AddObject(new TxPlcKeySignal(data.Name)));
        }

        /// <summary>Creates the signal that moves the pose's device to the pose.</summary>
        public TxPlcMoveToPoseSignal CreateMoveToPoseSignal(TxPlcMoveToPoseSignalCreationData data)
        {
            TxPlcMoveToPoseSignal signal = AddObject(new TxPlcMoveToPoseSignal(data.Name, data.Pose));
            signal.Resource = data.Pose.Device;
            data.Pose.MoveToPoseSignal = signal;
            return signal;
        }
    }

    /// <summary>The PLC data type of a logic-behaviour element. A data type shares its value with the
    /// signal data type of the same name (the plug-in compares them by value); the other kinds have
    /// values of their own. Bool to Real have no second spelling: the plug-in parses their names, and
    /// the name an aliased value prints is not fixed.</summary>
    public enum TxPlcHardwareType
    {
        NoHardware = -1,
        Bool = TxPlcSignalDataType.Bool,
        Byte = TxPlcSignalDataType.Byte,
        Word = TxPlcSignalDataType.Word,
        DWord = TxPlcSignalDataType.Dword,
        Int = TxPlcSignalDataType.Int,
        DInt = TxPlcSignalDataType.Dint,
        Real = TxPlcSignalDataType.Real,
        Sint = TxPlcSignalDataType.Sint,
        INT8 = Sint,
        UINT8 = TX_USINT,
        /// <summary>Another spelling of <see cref="NoHardware"/>.</summary>
        UNDEFINED = NoHardware,
        /// <summary>An entry of equipment inside compound equipment that reads internal exits as well as signals.</summary>
        Software = 100,
        /// <summary>The value of a joint-distance sensor, in the data type the PLC reads it.</summary>
        TxPlcHardwareType_GenericIO = 101,
        /// <summary>The on/off input of a joint-value sensor.</summary>
        TxPlcHardwareType_DigitalInput = 102,
        /// <summary>A type that is none of the PLC basic types.</summary>
        Undefined = -2,
        TX_CHAR = TxPlcSignalDataType.Char,
        TX_LWORD = TxPlcSignalDataType.Lword,
        TX_LINT = TxPlcSignalDataType.Lint,
        TX_LREAL = TxPlcSignalDataType.Lreal,
        TX_USINT = TxPlcSignalDataType.Usint,
        TX_UINT = TxPlcSignalDataType.Uint,
        TX_UDINT = TxPlcSignalDataType.Udint,
        TX_ULINT = TxPlcSignalDataType.Ulint,
        TX_SINT = Sint
    }

    /// <summary>The data type of a PLC signal. The project's files spell it several ways; each
    /// spelling is an alias of the same value.</summary>
    public enum TxPlcSignalDataType
    {
        Bool,
        Byte,
        Word,
        Dword,
        Int,
        Dint,
        Real,
        Char,
        Lword,
        Lint,
        Lreal,
        Usint,
        Uint,
        Udint,
        Ulint,
        Sint,
        Boolean = Bool,
        Bit = Bool,
        DWord = Dword,
        DInt = Dint,
        BOOL = Bool,
        BYTE = Byte,
        WORD = Word,
        DWORD = Dword,
        INT16 = Int,
        INT32 = Dint,
        CHAR = Char,
        eTypeBool = Bool,
        eTypeByte = Byte,
        eTypeWord = Word,
        eTypeDword = Dword,
        eTypeInt = Int,
        eTypeDint = Dint,
        eTypeReal = Real,
        eTypeChar = Char,
        eTypeLword = Lword,
        eTypeLint = Lint,
        eTypeLreal = Lreal,
        eTypeUsint = Usint,
        eTypeUint = Uint,
        eTypeUdint = Udint,
        eTypeUlint = Ulint,
        eTypeSint = Sint,
        TxBool = Bool,
        LWord = Lword,
        LInt = Lint,
        LReal = Lreal,
        SInt = Sint,
        USInt = Usint,
        UInt = Uint,
        UDInt = Udint,
        ULInt = Ulint
    }

    /// <summary>A signal data type with its PLC name.</summary>
    public partial struct TxPlcSignalDataTypeEx
    {
        private static readonly string[] s_names =
            { "Bool", "Byte", "Word", "Dword", "Int", "Dint", "Real", "Char", "Lword", "Lint", "Lreal", "Usint", "Uint", "Udint", "Ulint", "Sint" };
        private readonly TxPlcSignalDataType m_type;

        private TxPlcSignalDataTypeEx(TxPlcSignalDataType type)
        {
            m_type = type;
        }

        public static implicit operator TxPlcSignalDataTypeEx(TxPlcSignalDataType type)
        {
            return new TxPlcSignalDataTypeEx(type);
        }

        public override string ToString()
        {
            return m_name ?? s_names[(int)m_type];
        }
    }

    /// <summary>A PLC address: a byte (word) number and, for a bit signal, a bit; -1 where none.</summary>
    public class TxPlcSignalAddress
    {
        private int m_word;
        private int m_bit;

        public TxPlcSignalAddress() : this(-1, -1)
        {
        }

        public TxPlcSignalAddress(int word) : this(word, -1)
        {
        }

        public TxPlcSignalAddress(int word, int bit)
        {
            m_word = word;
            m_bit = bit;
        }

        public void GetAddress(out int word, out int bit)
        {
            word = m_word;
            bit = m_bit;
        }

        public void SetAddress(int word, int bit)
        {
            m_word = word;
            m_bit = bit;
        }

        public override string ToString()
        {
            return m_word < 0 ? "" : m_bit < 0 ? m_word.ToString() : m_word + "." + m_bit;
        }
    }

    /// <summary>A PLC resource of the team-center platform.</summary>
    public interface ITxTcPlcResource : ITxObject
    {
    }

    public interface ITxPlcSignal : ITxObject
    {
        TxPlcSignalDataType DataType { get; set; }
        TxPlcSignalAddress Address { get; set; }
        bool Memory { get; set; }
        string Comment { get; set; }
        string ExternalConnection { get; set; }
        ITxTcPlcResource PlcResource { get; set; }
        bool Active { get; set; }
        void ResetAddress();
    }

    public interface ITxPlcRobotSignal : ITxPlcSignal
    {
        string PrivateName { get; set; }
        bool IgnoreInWaitForSignalOLPCommand { get; set; }
    }

    public interface ITxPlcInputSignal : ITxPlcSignal
    {
    }

    public interface ITxPlcOutputSignal : ITxPlcSignal
    {
    }

    public partial class TxPlcSignalBase : TxObject, ITxPlcSignal
    {
        public TxPlcSignalBase(string name) : base(name)
        {
            Address = new TxPlcSignalAddress();
            Comment = "";
            ExternalConnection = "";
        }

        public TxPlcSignalDataType DataType { get { return m_dataType; } set { m_dataType = value; RaiseDataTypeSet(); } }

        public TxPlcSignalAddress Address { get { return m_address; } set { m_address = value; RaiseAddressSet(); } }

        public string Comment { get { return m_comment; } set { m_comment = value; RaiseCommentSet(); } }

        public string ExternalConnection { get; set; }

        /// <summary>Whether the signal is a memory signal of the PLC.</summary>
        public bool Memory { get; set; }

        public ITxTcPlcResource PlcResource { get; set; }

        public bool Active { get; set; }

        public void ResetAddress()
        {
            Address = new TxPlcSignalAddress();
        }

        /// <summary>The resource that the signal belongs to, if any (set by the host).</summary>
        public ITxObject Resource { get; set; }

        /// <summary>The logic-behaviour entries and exits the signal is connected to.</summary>
        internal List<TxPlcLogicBehaviorElement> ConnectedElements { get; } = new List<TxPlcLogicBehaviorElement>();

        public bool IsConnectedToLBEntry { get { return ConnectedElements.OfType<TxPlcLogicBehaviorEntry>().Any(); } }

        public bool IsConnectedToLBExit { get { return ConnectedElements.OfType<TxPlcLogicBehaviorExit>().Any(); } }

        /// <summary>The logic-behaviour exit that writes the signal, if any.</summary>
        public ITxPlcLogicBehaviorExit ConnectedLBExit { get { return ConnectedElements.OfType<TxPlcLogicBehaviorExit>().FirstOrDefault(); } }

        public override void Delete()
        {
            foreach (TxPlcLogicBehaviorElement element in ConnectedElements.ToList())
            {
                element.DisconnectSignal(this);
            }
            base.Delete();
        }
    }

    /// <summary>A signal the PLC writes: LB entries read it.</summary>
    public class TxPlcOutputSignalBase : TxPlcSignalBase, ITxPlcOutputSignal
    {
        public TxPlcOutputSignalBase(string name) : base(name)
        {
        }
    }

    /// <summary>A signal the PLC reads: LB exits write it.</summary>
    public class TxPlcInputSignalBase : TxPlcSignalBase, ITxPlcInputSignal
    {
        public TxPlcInputSignalBase(string name) : base(name)
        {
        }
    }

    public class TxPlcOutputSignal : TxPlcOutputSignalBase
    {
        public TxPlcOutputSignal(string name) : base(name)
        {
        }
    }

    public class TxPlcInputSignal : TxPlcInputSignalBase
    {
        public TxPlcInputSignal(string name) : base(name)
        {
        }
    }

    public class TxPlcKeySignal : TxPlcInputSignalBase
    {
        public TxPlcKeySignal(string name) : base(name)
        {
        }
    }

    /// <summary>The settings of a new signal.</summary>
    public abstract class TxPlcSignalCreationData
    {
        protected TxPlcSignalCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public TxPlcSignalDataType DataType { get; set; }

        /// <summary>Whether the name is to be unique in the program; the stand-in keeps the name as given.</summary>
        public bool IsNameUnique { get; set; }
    }

    /// <summary>The settings of a new input or output signal.</summary>
    public abstract class TxPlcIOSignalCreationData : TxPlcSignalCreationData
    {
        protected TxPlcIOSignalCreationData(string name) : base(name)
        {
            Address = new TxPlcSignalAddress();
        }

        public TxPlcSignalAddress Address { get; set; }

        public string ExternalConnection { get; set; }

        public string Comment { get; set; }

        public bool Memory { get; set; }

        internal T Apply<T>(T signal) where T : TxPlcSignalBase
        {
            signal.DataType = DataType;
            signal.Memory = Memory;
            signal.Address = Address;
            signal.ExternalConnection = ExternalConnection ?? "";
            signal.Comment = Comment ?? "";
            return signal;
        }
    }

    public class TxPlcOutputSignalCreationData : TxPlcIOSignalCreationData
    {
        public TxPlcOutputSignalCreationData(string name) : base(name)
        {
        }
    }

    public class TxPlcInputSignalCreationData : TxPlcIOSignalCreationData
    {
        public TxPlcInputSignalCreationData(string name) : base(name)
        {
        }
    }

    public class TxPlcKeySignalCreationData : TxPlcIOSignalCreationData
    {
        public TxPlcKeySignalCreationData(string name) : base(name)
        {
        }
    }

    /// <summary>A signal the PLC sends to a robot.</summary>
    public class TxPlcToRobotSignal : TxPlcOutputSignalBase, ITxPlcRobotSignal
    {
        public TxPlcToRobotSignal(string name) : base(name)
        {
        }

        public string PrivateName { get; set; }

        public bool IgnoreInWaitForSignalOLPCommand { get; set; }
    }

    /// <summary>A signal a robot sends to the PLC.</summary>
    public class TxPlcFromRobotSignal : TxPlcInputSignalBase, ITxPlcRobotSignal
    {
        public TxPlcFromRobotSignal(string name) : base(name)
        {
        }

        public string PrivateName { get; set; }

        public bool IgnoreInWaitForSignalOLPCommand { get; set; }
    }

    /// <summary>The signal of a robot pose sensor.</summary>
    public class TxPlcRobotPoseSensorSignal : TxPlcFromRobotSignal
    {
        public TxPlcRobotPoseSensorSignal(string name) : base(name)
        {
        }
    }

    /// <summary>The settings of a new robot signal.</summary>
    public abstract class TxPlcRobotSignalCreationData
    {
        protected TxPlcRobotSignalCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string PrivateName { get; set; }

        public TxPlcSignalDataType DataType { get; set; }
    }

    public class TxPlcToRobotSignalCreationData : TxPlcRobotSignalCreationData
    {
        public TxPlcToRobotSignalCreationData(string name) : base(name)
        {
        }
    }

    public class TxPlcFromRobotSignalCreationData : TxPlcRobotSignalCreationData
    {
        public TxPlcFromRobotSignalCreationData(string name) : base(name)
        {
        }
    }

    public class TxPlcDisplaySignal : TxPlcOutputSignalBase
    {
        public TxPlcDisplaySignal(string name) : base(name)
        {
        }
    }

    public class TxPlcMoveToPoseSignal : TxPlcSignalBase
    {
        public TxPlcMoveToPoseSignal(string name, TxPose pose) : base(name)
        {
            Pose = pose;
        }

        public TxPose Pose { get; private set; }

        public override void Delete()
        {
            base.Delete();
            if (Pose.MoveToPoseSignal == this)
            {
                Pose.MoveToPoseSignal = null;
            }
        }
    }

    public class TxPlcDisplaySignalCreationData : TxPlcSignalCreationData
    {
        public TxPlcDisplaySignalCreationData(string name) : base(name)
        {
        }
    }

    public class TxPlcMoveToPoseSignalCreationData
    {
        public TxPlcMoveToPoseSignalCreationData(string name, TxPose pose)
        {
            Name = name;
            Pose = pose;
        }

        public string Name { get; set; }

        public TxPose Pose { get; set; }
    }

    public interface ITxPlcPropertyProjector : ITxObject
    {
    }

    /// <summary>A resource whose properties are driven by signals.</summary>
    public class TxPlcPropertyProjector : TxComponent, ITxPlcPropertyProjector
    {
        private readonly Hashtable m_signals = new Hashtable();

        public TxPlcPropertyProjector(string name) : base(name)
        {
        }

        /// <summary>Property name to signal.</summary>
        public Hashtable GetSignals()
        {
            return (Hashtable)m_signals.Clone();
        }

        /// <summary>Drives the property by the signal (the host's part of building a study).</summary>
        public void SetPropertySignal(string propertyName, ITxPlcSignal signal)
        {
            m_signals[propertyName] = signal;
        }
    }
}
