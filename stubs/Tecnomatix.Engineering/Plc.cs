// Stand-in for the host application's PLC API (Tecnomatix.Engineering, Tecnomatix.Engineering.Plc);
// not the product's code. Signals are objects of the PLC program that holds them.
using System.Collections;
using System.Linq;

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
    }

    public class TxPlcProgram : TxObjectCollection
    {
        public TxPlcProgram(string name) : base(name)
        {
        }

        public TxPlcDisplaySignal CreatePlcDisplaySignal(TxPlcDisplaySignalCreationData data)
        {
            return AddObject(new TxPlcDisplaySignal(data.Name));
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

    public interface ITxPlcSignal : ITxObject
    {
    }

    public class TxPlcSignalBase : TxObject, ITxPlcSignal
    {
        public TxPlcSignalBase(string name) : base(name)
        {
        }

        /// <summary>The resource that the signal belongs to, if any (set by the host).</summary>
        public ITxObject Resource { get; set; }
    }

    public class TxPlcDisplaySignal : TxPlcSignalBase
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

    public class TxPlcDisplaySignalCreationData
    {
        public TxPlcDisplaySignalCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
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

namespace Tecnomatix.Engineering.Plc
{
    /// <summary>The logic behaviour of a logic resource.</summary>
    public class TxPlcLogicBehavior
    {
    }
}
