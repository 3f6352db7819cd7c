// Stand-in for the host application's logic-behaviour API (Tecnomatix.Engineering.Plc); not the product's code.
// A logic behaviour is an object under its resource; its entries, exits, parameters, constants and
// actions are objects under it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tecnomatix.Engineering.Plc
{
    public interface ITxPlcLogicResource : ITxObject
    {
        TxPlcLogicBehavior LogicBehavior { get; }
        void CopySelfLogicToOtherLogicResource(ITxPlcLogicResource target);
    }

    public interface ITxPlcLogicBehaviorCreation
    {
        TxPlcLogicBehavior CreateLogicBehavior(TxPlcLogicBehaviorCreationData data);
    }

    /// <summary>An object that can become a logic resource.</summary>
    public interface ITxPlcLogicResourceCreation
    {
    }

    public class TxPlcLogicBehaviorCreationData
    {
        public TxPlcLogicBehaviorCreationData() : this("Logic Behavior")
        {
        }

        public TxPlcLogicBehaviorCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public enum TxPlcLogicBehaviorActionType
    {
        eMoveToPose
    }

    public enum TxPlcLogicBehaviorParameterType
    {
        eGeneral,
        eAtPose
    }

    public interface ITxPlcLogicBehaviorElement : ITxObject
    {
        TxPlcHardwareType HardwareType { get; }
        string Description { get; set; }
        bool Highlighted { get; set; }
    }

    public interface ITxPlcLogicBehaviorEntry : ITxPlcLogicBehaviorElement
    {
        TxPlcSignalBase[] ConnectedSignals { get; }
        TxPlcLogicBehaviorInternalExitParameter[] ConnectedInternalExits { get; }
        void ConnectSignal(TxPlcSignalBase signal);
        void DisconnectSignal(TxPlcSignalBase signal);
        void ConnectInternalExit(TxPlcLogicBehaviorInternalExitParameter internalExit);
        void DisconnectInternalExit(TxPlcLogicBehaviorInternalExitParameter internalExit);
    }

    public interface ITxPlcLogicBehaviorExit : ITxPlcLogicBehaviorElement
    {
        TxPlcSignalBase[] ConnectedSignals { get; }
        TxPlcLogicBehaviorInternalEntryParameter[] ConnectedInternalEntries { get; }
        TxPlcExpression IfCondition { get; set; }
        TxPlcExpression Expression { get; set; }
        TxPlcExpression StopCondition { get; set; }
        double TimeDelay { get; set; }
        void ConnectSignal(TxPlcSignalBase signal);
        void DisconnectSignal(TxPlcSignalBase signal);
        void ConnectInternalEntry(TxPlcLogicBehaviorInternalEntryParameter internalEntry);
        void DisconnectInternalEntry(TxPlcLogicBehaviorInternalEntryParameter internalEntry);
    }

    public interface ITxPlcLogicBehaviorParameter : ITxPlcLogicBehaviorElement
    {
        int Index { get; set; }
    }

    public interface ITxPlcLogicBehaviorConstant : ITxPlcLogicBehaviorElement
    {
        TxPlcValue Value { get; set; }
    }

    public interface ITxPlcLogicBehaviorAction : ITxPlcLogicBehaviorElement
    {
        TxPlcExpression Expression { get; set; }
    }

    /// <summary>The stand-in's base for the elements of a logic behaviour.</summary>
    public abstract class TxPlcLogicBehaviorElement : TxObject, ITxPlcLogicBehaviorElement
    {
        private readonly List<TxPlcSignalBase> m_connectedSignals = new List<TxPlcSignalBase>();
        private readonly List<TxPlcLogicBehaviorParameter> m_connectedInternals = new List<TxPlcLogicBehaviorParameter>();

        protected TxPlcLogicBehaviorElement(string name) : base(name)
        {
            Description = "";
            Highlighted = true;
        }

        public TxPlcSignalBase[] ConnectedSignals { get { return m_connectedSignals.ToArray(); } }

        public bool IsConnected { get { return m_connectedSignals.Count > 0; } }

        public TxPlcHardwareType HardwareType { get; set; }

        public string Description { get; set; }

        /// <summary>Whether the element is shown highlighted while the simulation runs.</summary>
        public bool Highlighted { get; set; }

        /// <summary>The logic behaviour that holds the element.</summary>
        internal TxPlcLogicBehavior LogicBehavior { get { return Collection as TxPlcLogicBehavior; } }

        /// <summary>Throws while the logic behaviour that holds the element is locked with its password.</summary>
        internal void CheckUnlocked()
        {
            if (LogicBehavior != null)
            {
                LogicBehavior.CheckUnlocked();
            }
        }

        /// <summary>Whether a signal of that kind can be connected to this element.</summary>
        internal virtual bool CanConnect(TxPlcSignalBase signal)
        {
            return false;
        }

        public void ConnectSignal(TxPlcSignalBase signal)
        {
            if (!CanConnect(signal))
            {
                throw new TxException("The signal " + signal.Name + " cannot be connected to " + Name + ".");
            }
            if (!m_connectedSignals.Contains(signal))
            {
                m_connectedSignals.Add(signal);
                signal.ConnectedElements.Add(this);
            }
        }

        public void DisconnectSignal(TxPlcSignalBase signal)
        {
            m_connectedSignals.Remove(signal);
            signal.ConnectedElements.Remove(this);
        }

        /// <summary>The internal parameters of the parent equipment's logic behaviour connected to this element.</summary>
        internal IEnumerable<TxPlcLogicBehaviorParameter> ConnectedInternals { get { return m_connectedInternals; } }

        /// <summary>Connects an internal parameter of the logic behaviour of the equipment that holds this
        /// element's resource.</summary>
        internal void ConnectInternal(TxPlcLogicBehaviorParameter internalParameter)
        {
            TxPlcLogicBehavior parent = LogicBehavior == null ? null : LogicBehavior.ParentLogicBehavior;
            if (parent == null || internalParameter.Collection != parent)
            {
                throw new TxException(internalParameter.Name + " is not an internal parameter of the parent equipment of " + Name + ".");
            }
            if (!m_connectedInternals.Contains(internalParameter))
            {
                m_connectedInternals.Add(internalParameter);
                internalParameter.ConnectedElements.Add(this);
            }
        }

        internal void DisconnectInternal(TxPlcLogicBehaviorParameter internalParameter)
        {
            m_connectedInternals.Remove(internalParameter);
            internalParameter.ConnectedElements.Remove(this);
        }

        public override void Delete()
        {
            foreach (TxPlcSignalBase signal in ConnectedSignals)
            {
                DisconnectSignal(signal);
            }
            foreach (TxPlcLogicBehaviorParameter internalParameter in m_connectedInternals.ToList())
            {
                DisconnectInternal(internalParameter);
            }
            base.Delete();
        }
    }

    /// <summary>An input of the logic; it reads output signals of the PLC, or internal exits of the
    /// parent equipment's logic.</summary>
    public class TxPlcLogicBehaviorEntry : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorEntry
    {
        public TxPlcLogicBehaviorEntry(string name) : base(name)
        {
        }

        public TxPlcLogicBehaviorInternalExitParameter[] ConnectedInternalExits
        {
            get { return ConnectedInternals.OfType<TxPlcLogicBehaviorInternalExitParameter>().ToArray(); }
        }

        public void ConnectInternalExit(TxPlcLogicBehaviorInternalExitParameter internalExit)
        {
            ConnectInternal(internalExit);
        }

        public void DisconnectInternalExit(TxPlcLogicBehaviorInternalExitParameter internalExit)
        {
            DisconnectInternal(internalExit);
        }

        internal override bool CanConnect(TxPlcSignalBase signal)
        {
            return signal is TxPlcOutputSignalBase;
        }
    }

    /// <summary>An output of the logic, computed by its expression when its if condition holds and
    /// until its stop condition does, after its time delay; it writes input signals of the PLC, or
    /// internal entries of the parent equipment's logic. Its expressions are hidden while the logic
    /// is locked with its password.</summary>
    public class TxPlcLogicBehaviorExit : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorExit
    {
        private TxPlcExpression m_ifCondition;
        private TxPlcExpression m_expression;
        private TxPlcExpression m_stopCondition;
        private double m_timeDelay;

        public TxPlcLogicBehaviorExit(string name) : base(name)
        {
        }

        public TxPlcExpression IfCondition
        {
            get { CheckUnlocked(); return m_ifCondition; }
            set { CheckUnlocked(); m_ifCondition = value; }
        }

        public TxPlcExpression Expression
        {
            get { CheckUnlocked(); return m_expression; }
            set { CheckUnlocked(); m_expression = value; }
        }

        public TxPlcExpression StopCondition
        {
            get { CheckUnlocked(); return m_stopCondition; }
            set { CheckUnlocked(); m_stopCondition = value; }
        }

        /// <summary>The delay of the exit's triggering; 0 for none.</summary>
        public double TimeDelay
        {
            get { CheckUnlocked(); return m_timeDelay; }
            set { CheckUnlocked(); m_timeDelay = value; }
        }

        public TxPlcLogicBehaviorInternalEntryParameter[] ConnectedInternalEntries
        {
            get { return ConnectedInternals.OfType<TxPlcLogicBehaviorInternalEntryParameter>().ToArray(); }
        }

        public void ConnectInternalEntry(TxPlcLogicBehaviorInternalEntryParameter internalEntry)
        {
            ConnectInternal(internalEntry);
        }

        public void DisconnectInternalEntry(TxPlcLogicBehaviorInternalEntryParameter internalEntry)
        {
            DisconnectInternal(internalEntry);
        }

        internal override bool CanConnect(TxPlcSignalBase signal)
        {
            return signal is TxPlcInputSignalBase;
        }
    }

    public class TxPlcLogicBehaviorParameter : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorParameter
    {
        private static int s_lastOrder;

        public TxPlcLogicBehaviorParameter(string name) : base(name)
        {
            Order = ++s_lastOrder;
        }

        internal virtual TxPlcLogicBehaviorParameterType ParameterType { get { return TxPlcLogicBehaviorParameterType.eGeneral; } }

        /// <summary>Where the parameter stands among the parameters of its logic behaviour.</summary>
        internal int Order { get; set; }

        /// <summary>Whether the parameter has a place in the order of the indexed parameters.</summary>
        internal virtual bool IsIndexed { get { return true; } }

        /// <summary>The elements of the child equipments' logic behaviours connected to this internal parameter.</summary>
        internal List<TxPlcLogicBehaviorElement> ConnectedElements { get; } = new List<TxPlcLogicBehaviorElement>();

        /// <summary>The parameter's place, from 0, among the indexed parameters of its logic behaviour
        /// (-1 for one that has none); setting it moves the parameter there.</summary>
        public int Index
        {
            get
            {
                return LogicBehavior == null || !IsIndexed ? -1 : LogicBehavior.IndexedParameters.IndexOf(this);
            }
            set
            {
                if (LogicBehavior == null || !IsIndexed)
                {
                    return;
                }
                List<TxPlcLogicBehaviorParameter> parameters = LogicBehavior.IndexedParameters;
                parameters.Remove(this);
                parameters.Insert(Math.Max(0, Math.Min(value, parameters.Count)), this);
                List<int> orders = parameters.Select(p => p.Order).OrderBy(o => o).ToList();
                for (int i = 0; i < parameters.Count; i++)
                {
                    parameters[i].Order = orders[i];
                }
            }
        }

        public override void Delete()
        {
            foreach (TxPlcLogicBehaviorElement element in ConnectedElements.ToList())
            {
                element.DisconnectInternal(this);
            }
            base.Delete();
        }
    }

    /// <summary>A parameter whose value its expression computes.</summary>
    public class TxPlcLogicBehaviorExpressionValueParameter : TxPlcLogicBehaviorParameter
    {
        private TxPlcExpression m_expression;

        public TxPlcLogicBehaviorExpressionValueParameter(string name) : base(name)
        {
        }

        public TxPlcExpression Expression
        {
            get { CheckUnlocked(); return m_expression; }
            set { CheckUnlocked(); m_expression = value; }
        }
    }

    /// <summary>A parameter of compound equipment that the exits of the equipments inside it write.</summary>
    public class TxPlcLogicBehaviorInternalEntryParameter : TxPlcLogicBehaviorParameter
    {
        public TxPlcLogicBehaviorInternalEntryParameter(string name) : base(name)
        {
        }

        internal override bool IsIndexed { get { return false; } }
    }

    /// <summary>A parameter of compound equipment, computed by its expression, that the entries of the
    /// equipments inside it read.</summary>
    public class TxPlcLogicBehaviorInternalExitParameter : TxPlcLogicBehaviorParameter
    {
        private TxPlcExpression m_expression;

        public TxPlcLogicBehaviorInternalExitParameter(string name) : base(name)
        {
        }

        public TxPlcExpression Expression
        {
            get { CheckUnlocked(); return m_expression; }
            set { CheckUnlocked(); m_expression = value; }
        }
    }

    /// <summary>A parameter the host raises when the logic meets an error; error parameters exist
    /// while the logic behaviour's error parameters are enabled.</summary>
    public class TxPlcLogicBehaviorErrorParameter : TxPlcLogicBehaviorParameter
    {
        public TxPlcLogicBehaviorErrorParameter(string name) : base(name)
        {
        }

        internal override bool IsIndexed { get { return false; } }
    }

    /// <summary>A parameter that gives the value of a joint of the device.</summary>
    public class TxPlcLogicBehaviorJointDistanceSensorParameter : TxPlcLogicBehaviorParameter
    {
        private TxJoint m_joint;

        public TxPlcLogicBehaviorJointDistanceSensorParameter(string name) : this(name, new TxPlcLogicBehaviorJointDistanceSensorData())
        {
        }

        public TxPlcLogicBehaviorJointDistanceSensorParameter(string name, TxPlcLogicBehaviorJointDistanceSensorData sensorData) : base(name)
        {
            SensorData = sensorData;
        }

        /// <summary>The sensor's joint and data type; the parameter's hardware type follows it.</summary>
        public TxPlcLogicBehaviorJointDistanceSensorData SensorData
        {
            get { return new TxPlcLogicBehaviorJointDistanceSensorData(m_joint, HardwareType); }
            set
            {
                m_joint = value.Joint;
                HardwareType = value.HardwareType;
            }
        }
    }

    /// <summary>A parameter that is true while the device is at the pose, or while the joint's value is
    /// within the range.</summary>
    public class TxPlcLogicBehaviorAtPoseSensorParameter : TxPlcLogicBehaviorParameter
    {
        public TxPlcLogicBehaviorAtPoseSensorParameter(string name) : this(name, new TxPlcLogicBehaviorAtPoseSensorData())
        {
        }

        public TxPlcLogicBehaviorAtPoseSensorParameter(string name, TxPlcLogicBehaviorAtPoseSensorData sensorData) : base(name)
        {
            SensorData = sensorData;
            HardwareType = TxPlcHardwareType.TxPlcHardwareType_DigitalInput;
        }

        public TxPlcLogicBehaviorAtPoseSensorData SensorData { get; set; }

        internal override TxPlcLogicBehaviorParameterType ParameterType { get { return TxPlcLogicBehaviorParameterType.eAtPose; } }
    }

    /// <summary>A named value of the logic. Its value is hidden while the logic is locked with its password.</summary>
    public class TxPlcLogicBehaviorConstant : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorConstant
    {
        private TxPlcValue m_value = new TxPlcValue();

        public TxPlcLogicBehaviorConstant(string name) : base(name)
        {
        }

        public TxPlcValue Value
        {
            get { CheckUnlocked(); return m_value; }
            set { CheckUnlocked(); m_value = value ?? new TxPlcValue(); }
        }
    }

    /// <summary>The stand-in's base for actions: an action runs while its expression is true.</summary>
    public abstract class TxPlcLogicBehaviorAction : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorAction
    {
        private TxPlcExpression m_expression;

        protected TxPlcLogicBehaviorAction(string name) : base(name)
        {
            HardwareType = TxPlcHardwareType.Bool;
        }

        public TxPlcExpression Expression
        {
            get { CheckUnlocked(); return m_expression; }
            set { CheckUnlocked(); m_expression = value; }
        }
    }

    /// <summary>The stand-in's base for actions on one joint of the device.</summary>
    public abstract class TxPlcLogicBehaviorJointAction : TxPlcLogicBehaviorAction
    {
        protected TxPlcLogicBehaviorJointAction(string name) : base(name)
        {
        }

        public TxJoint Joint { get; set; }
    }

    /// <summary>An action that moves the joint at the velocity its expression gives.</summary>
    public class TxPlcLogicBehaviorMoveJointAction : TxPlcLogicBehaviorJointAction
    {
        public TxPlcLogicBehaviorMoveJointAction(string name) : base(name)
        {
        }

        public TxPlcExpression VelocityExpression { get; set; }
    }

    /// <summary>An action that sets the joint to the value its expression gives.</summary>
    public class TxPlcLogicBehaviorJumpJointAction : TxPlcLogicBehaviorJointAction
    {
        public TxPlcLogicBehaviorJumpJointAction(string name) : base(name)
        {
        }

        public TxPlcExpression ValueExpression { get; set; }
    }

    /// <summary>An action that brings the joint to a target velocity with the given acceleration and deceleration.</summary>
    public class TxPlcLogicBehaviorJointVelocityControlledAction : TxPlcLogicBehaviorJointAction
    {
        public TxPlcLogicBehaviorJointVelocityControlledAction(string name) : base(name)
        {
        }

        public TxPlcExpression TargetVelocityExpression { get; set; }

        public TxPlcExpression AccelerationExpression { get; set; }

        public TxPlcExpression DecelerationExpression { get; set; }
    }

    /// <summary>An action that accelerates the joint in the direction its expression gives.</summary>
    public class TxPlcLogicBehaviorJointAccelerationControlledAction : TxPlcLogicBehaviorJointAction
    {
        public TxPlcLogicBehaviorJointAccelerationControlledAction(string name) : base(name)
        {
        }

        public TxPlcExpression TargetVelocityDirectionExpression { get; set; }

        public TxPlcExpression AccelerationExpression { get; set; }

        public TxPlcExpression DecelerationExpression { get; set; }
    }

    /// <summary>An action that moves the joint to the value its expression gives, at the target velocity.</summary>
    public class TxPlcLogicBehaviorMoveJointToValueAction : TxPlcLogicBehaviorJointAction
    {
        public TxPlcLogicBehaviorMoveJointToValueAction(string name) : base(name)
        {
        }

        public TxPlcExpression ValueExpression { get; set; }

        public TxPlcExpression TargetVelocityExpression { get; set; }

        public TxPlcExpression AccelerationExpression { get; set; }

        public TxPlcExpression DecelerationExpression { get; set; }
    }

    /// <summary>What the velocity expression of a move-to-pose action gives.</summary>
    public enum TxPlcVelocityExpressionType
    {
        Velocity,
        Duration
    }

    /// <summary>An action that moves the device to the pose while its expression is true.</summary>
    public class TxPlcLogicBehaviorMoveToPoseAction : TxPlcLogicBehaviorAction
    {
        public TxPlcLogicBehaviorMoveToPoseAction(string name) : this(name, null)
        {
        }

        public TxPlcLogicBehaviorMoveToPoseAction(string name, TxPose pose) : base(name)
        {
            Pose = pose;
        }

        public TxPose Pose { get; set; }

        public TxPlcExpression VelocityExpression { get; set; }

        public TxPlcVelocityExpressionType VelocityExpressionType { get; set; }
    }

    /// <summary>An action of a gripper that grips the parts at the frame.</summary>
    public class TxPlcLogicBehaviorGripAction : TxPlcLogicBehaviorAction
    {
        public TxPlcLogicBehaviorGripAction(string name) : base(name)
        {
        }

        public TxFrame Frame { get; set; }
    }

    /// <summary>An action of a gripper that releases the parts at the frame.</summary>
    public class TxPlcLogicBehaviorReleaseAction : TxPlcLogicBehaviorAction
    {
        public TxPlcLogicBehaviorReleaseAction(string name) : base(name)
        {
        }

        public TxFrame Frame { get; set; }
    }

    /// <summary>The action of a conveyor that conveys while its expression is true.</summary>
    public class TxPlcLogicBehaviorConveyorAction : TxPlcLogicBehaviorAction
    {
        public TxPlcLogicBehaviorConveyorAction(string name) : base(name)
        {
        }
    }

    /// <summary>What an at-pose sensor watches: the pose of the device, or one joint, and the range
    /// (a low and a high end, either open) around it.</summary>
    public class TxPlcLogicBehaviorAtPoseSensorData
    {
        public TxPlcLogicBehaviorAtPoseSensorData()
        {
        }

        /// <param name="lowTolerance">The tolerance below the pose's joint values.</param>
        /// <param name="highTolerance">The tolerance above them.</param>
        public TxPlcLogicBehaviorAtPoseSensorData(TxPose pose, double offset, double lowTolerance, double highTolerance, bool relative)
        {
            Pose = pose;
            Offset = offset;
            RangeLow = lowTolerance;
            RangeHigh = highTolerance;
            Relative = relative;
        }

        public TxPose Pose { get; set; }

        public TxJoint Joint { get; set; }

        public double Offset { get; set; }

        /// <summary>The low end of the range; null when the range is open below.</summary>
        public double? RangeLow { get; set; }

        /// <summary>The high end of the range; null when the range is open above.</summary>
        public double? RangeHigh { get; set; }

        public double RangeValue { get; set; }

        /// <summary>The low end of the range; minus infinity when it is open.</summary>
        public double LowTolerance
        {
            get { return RangeLow ?? double.NegativeInfinity; }
            set { RangeLow = value; }
        }

        /// <summary>The high end of the range; infinity when it is open.</summary>
        public double HighTolerance
        {
            get { return RangeHigh ?? double.PositiveInfinity; }
            set { RangeHigh = value; }
        }

        public bool Relative { get; set; }

        /// <summary>The same data for the pose and joint of the same names of another device.</summary>
        internal TxPlcLogicBehaviorAtPoseSensorData CopyTo(TxDevice target)
        {
            return new TxPlcLogicBehaviorAtPoseSensorData
            {
                Pose = Pose == null ? null : (TxPose)target.PoseList.First(p => p.Name == Pose.Name),
                Joint = Joint == null ? null : target.AllJointsAfterCompilation.First(j => j.Name == Joint.Name),
                Offset = Offset,
                RangeLow = RangeLow,
                RangeHigh = RangeHigh,
                RangeValue = RangeValue,
                Relative = Relative
            };
        }
    }

    /// <summary>The joint a joint-distance sensor gives the value of, and the data type it gives it in.</summary>
    public class TxPlcLogicBehaviorJointDistanceSensorData
    {
        public TxPlcLogicBehaviorJointDistanceSensorData()
        {
            HardwareType = TxPlcHardwareType.TxPlcHardwareType_GenericIO;
        }

        public TxPlcLogicBehaviorJointDistanceSensorData(TxJoint joint, TxPlcHardwareType hardwareType)
        {
            Joint = joint;
            HardwareType = hardwareType;
        }

        public TxJoint Joint { get; set; }

        public TxPlcHardwareType HardwareType { get; set; }
    }

    public class TxPlcLogicBehaviorEntryCreationData : TxObjectCreationData
    {
        public TxPlcLogicBehaviorEntryCreationData()
        {
        }

        public TxPlcLogicBehaviorEntryCreationData(string name)
        {
            Name = name;
        }

        public TxPlcHardwareType HardwareType { get; set; }
    }

    public class TxPlcLogicBehaviorExitCreationData : TxObjectCreationData
    {
        public TxPlcHardwareType HardwareType { get; set; }
    }

    public class TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcLogicBehaviorParameterCreationData()
        {
        }

        public TxPlcLogicBehaviorParameterCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>The parameter the data describes, not yet in a logic behaviour.</summary>
        internal virtual TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorParameter(Name);
        }
    }

    public class TxPlcLogicBehaviorExpressionValueParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcHardwareType HardwareType { get; set; }

        internal override TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorExpressionValueParameter(Name) { HardwareType = HardwareType };
        }
    }

    public class TxPlcLogicBehaviorInternalEntryParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcHardwareType HardwareType { get; set; }

        internal override TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorInternalEntryParameter(Name) { HardwareType = HardwareType };
        }
    }

    public class TxPlcLogicBehaviorInternalExitParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcHardwareType HardwareType { get; set; }

        internal override TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorInternalExitParameter(Name) { HardwareType = HardwareType };
        }
    }

    public class TxPlcLogicBehaviorJointDistanceSensorParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcLogicBehaviorJointDistanceSensorData SensorData { get; set; } = new TxPlcLogicBehaviorJointDistanceSensorData();

        internal override TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorJointDistanceSensorParameter(Name, SensorData);
        }
    }

    public class TxPlcLogicBehaviorPositionSensorParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcLogicBehaviorPositionSensorData SensorData { get; set; } = new TxPlcLogicBehaviorPositionSensorData();

        internal override TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorPositionSensorParameter(Name, SensorData);
        }
    }

    public class TxPlcLogicBehaviorAtPoseSensorParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcLogicBehaviorAtPoseSensorParameterCreationData()
        {
            SensorData = new TxPlcLogicBehaviorAtPoseSensorData();
        }

        public TxPlcLogicBehaviorAtPoseSensorParameterCreationData(string name, TxPlcLogicBehaviorAtPoseSensorData sensorData) : base(name)
        {
            SensorData = sensorData;
        }

        public TxPlcLogicBehaviorAtPoseSensorData SensorData { get; set; }

        internal override TxPlcLogicBehaviorParameter CreateParameter()
        {
            return new TxPlcLogicBehaviorAtPoseSensorParameter(Name, SensorData);
        }
    }

    public class TxPlcLogicBehaviorConstantCreationData
    {
        public string Name { get; set; }

        public TxPlcHardwareType HardwareType { get; set; }
    }

    public interface ITxPlcLogicBehaviorActionCreationData
    {
        string Name { get; set; }
    }

    /// <summary>The stand-in's base for the data of new actions.</summary>
    public abstract class TxPlcLogicBehaviorActionCreationData : ITxPlcLogicBehaviorActionCreationData
    {
        public string Name { get; set; }

        /// <summary>The action the data describes, not yet in a logic behaviour.</summary>
        internal abstract TxPlcLogicBehaviorAction CreateAction();
    }

    public class TxPlcLogicBehaviorMoveJointActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        public TxJoint Joint { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorMoveJointAction(Name) { Joint = Joint };
        }
    }

    public class TxPlcLogicBehaviorJumpJointActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        public TxJoint Joint { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorJumpJointAction(Name) { Joint = Joint };
        }
    }

    public class TxPlcLogicBehaviorJointVelocityControlledActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        public TxJoint Joint { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorJointVelocityControlledAction(Name) { Joint = Joint };
        }
    }

    public class TxPlcLogicBehaviorJointAccelerationControlledActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        public TxJoint Joint { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorJointAccelerationControlledAction(Name) { Joint = Joint };
        }
    }

    public class TxPlcLogicBehaviorMoveJointToValueActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        public TxJoint Joint { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorMoveJointToValueAction(Name) { Joint = Joint };
        }
    }

    public class TxPlcLogicBehaviorMoveToPoseActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        public TxPose Pose { get; set; }

        public TxPlcExpression Expression { get; set; }

        public TxPlcExpression VelocityExpression { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorMoveToPoseAction(Name, Pose) { Expression = Expression, VelocityExpression = VelocityExpression };
        }
    }

    public class TxPlcLogicBehaviorGripActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        /// <summary>The frame the gripper grips at.</summary>
        public TxFrame frame { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorGripAction(Name) { Frame = frame };
        }
    }

    public class TxPlcLogicBehaviorReleaseActionCreationData : TxPlcLogicBehaviorActionCreationData
    {
        /// <summary>The frame the gripper releases at.</summary>
        public TxFrame frame { get; set; }

        internal override TxPlcLogicBehaviorAction CreateAction()
        {
            return new TxPlcLogicBehaviorReleaseAction(Name) { Frame = frame };
        }
    }

    public class TxPlcLogicBehavior_InternalParameterAddedEventArgs : EventArgs
    {
        public ITxPlcLogicBehaviorParameter AddedParameter { get; internal set; }
    }

    public class TxPlcLogicBehavior_InternalParameterRemovedEventArgs : EventArgs
    {
        public ITxPlcLogicBehaviorParameter RemovedParameter { get; internal set; }
    }

    public delegate void TxPlcLogicBehavior_InternalParameterAddedEventHandler(object sender, TxPlcLogicBehavior_InternalParameterAddedEventArgs args);

    public delegate void TxPlcLogicBehavior_InternalParameterRemovedEventHandler(object sender, TxPlcLogicBehavior_InternalParameterRemovedEventArgs args);

    public class TxPlcLogicBehavior : TxObjectCollection
    {
        public TxPlcLogicBehavior(string name) : base(name)
        {
        }

        private string m_password;
        private bool m_unlocked;
        private bool m_isTimeCritical;
        private bool m_isErrorParametersEnabled;

        internal object LinearUnit { get; set; }

        internal object AngularUnit { get; set; }

        /// <summary>The resource that holds the logic behaviour.</summary>
        public ITxPlcLogicResource Resource { get { return Collection as ITxPlcLogicResource; } }

        public string Description { get; set; } = "";

        /// <summary>Whether the logic runs in every cycle of a time-critical simulation. It cannot be
        /// changed while the logic is locked with its password.</summary>
        public bool IsTimeCritical
        {
            get { return m_isTimeCritical; }
            set { CheckUnlocked(); m_isTimeCritical = value; }
        }

        /// <summary>Whether the logic has its error parameters. It cannot be changed while the logic is
        /// locked with its password.</summary>
        public bool IsErrorParametersEnabled
        {
            get { return m_isErrorParametersEnabled; }
            set { CheckUnlocked(); m_isErrorParametersEnabled = value; }
        }

        public ITxPlcLogicBehaviorEntry[] Entries { get { return Children<ITxPlcLogicBehaviorEntry>().ToArray(); } }

        public ITxPlcLogicBehaviorExit[] Exits { get { return Children<ITxPlcLogicBehaviorExit>().ToArray(); } }

        /// <summary>The parameters in their order (error parameters aside). Hidden while the logic is
        /// locked with its password.</summary>
        public ITxPlcLogicBehaviorParameter[] Parameters
        {
            get
            {
                CheckUnlocked();
                return Children<TxPlcLogicBehaviorParameter>().Where(p => !(p is TxPlcLogicBehaviorErrorParameter)).OrderBy(p => p.Order)
                    .Cast<ITxPlcLogicBehaviorParameter>().ToArray();
            }
        }

        /// <summary>The constants. Hidden while the logic is locked with its password.</summary>
        public ITxPlcLogicBehaviorConstant[] Constants
        {
            get { CheckUnlocked(); return Children<ITxPlcLogicBehaviorConstant>().ToArray(); }
        }

        /// <summary>The actions. Hidden while the logic is locked with its password.</summary>
        public ITxPlcLogicBehaviorAction[] Actions
        {
            get { CheckUnlocked(); return Children<ITxPlcLogicBehaviorAction>().ToArray(); }
        }

        /// <summary>The parameters that have an index, in their order.</summary>
        internal List<TxPlcLogicBehaviorParameter> IndexedParameters
        {
            get { return Children<TxPlcLogicBehaviorParameter>().Where(p => p.IsIndexed).OrderBy(p => p.Order).ToList(); }
        }

        /// <summary>The error parameters while they are enabled; none otherwise. Hidden while the logic is
        /// locked with its password.</summary>
        internal ITxPlcLogicBehaviorParameter[] ErrorParameters
        {
            get
            {
                CheckUnlocked();
                return IsErrorParametersEnabled ? Children<TxPlcLogicBehaviorErrorParameter>().Cast<ITxPlcLogicBehaviorParameter>().ToArray()
                    : new ITxPlcLogicBehaviorParameter[0];
            }
        }

        /// <summary>The logic behaviour of the equipment that holds this logic behaviour's resource, if any.</summary>
        internal TxPlcLogicBehavior ParentLogicBehavior
        {
            get
            {
                ITxPlcLogicResource parent = Resource == null ? null : Resource.Collection as ITxPlcLogicResource;
                return parent == null ? null : parent.LogicBehavior;
            }
        }

        public bool CanBeDeleted { get { return true; } }

        /// <summary>Raised when an internal entry or exit parameter is added to this logic behaviour.</summary>
        public event TxPlcLogicBehavior_InternalParameterAddedEventHandler InternalParameterAdded;

        /// <summary>Raised when an internal entry or exit parameter is removed from this logic behaviour.</summary>
        public event TxPlcLogicBehavior_InternalParameterRemovedEventHandler InternalParameterRemoved;

        public ITxPlcLogicBehaviorEntry CreateEntry(TxPlcLogicBehaviorEntryCreationData data)
        {
            return AddObject(new TxPlcLogicBehaviorEntry(data.Name) { HardwareType = data.HardwareType });
        }

        public ITxPlcLogicBehaviorExit CreateExit(TxPlcLogicBehaviorExitCreationData data)
        {
            return AddObject(new TxPlcLogicBehaviorExit(data.Name) { HardwareType = data.HardwareType });
        }

        /// <summary>Adds the parameter after the others; an internal one raises <see cref="InternalParameterAdded"/>.</summary>
        public ITxPlcLogicBehaviorParameter CreateParameter(TxPlcLogicBehaviorParameterCreationData data)
        {
            CheckUnlocked();
            TxPlcLogicBehaviorParameter parameter = AddObject(data.CreateParameter());
            if (IsInternal(parameter) && InternalParameterAdded != null)
            {
                InternalParameterAdded(this, new TxPlcLogicBehavior_InternalParameterAddedEventArgs { AddedParameter = parameter });
            }
            return parameter;
        }

        public ITxPlcLogicBehaviorConstant CreateConstant(TxPlcLogicBehaviorConstantCreationData data)
        {
            CheckUnlocked();
            return AddObject(new TxPlcLogicBehaviorConstant(data.Name) { HardwareType = data.HardwareType });
        }

        public ITxPlcLogicBehaviorAction CreateAction(ITxPlcLogicBehaviorActionCreationData data)
        {
            CheckUnlocked();
            return AddObject(((TxPlcLogicBehaviorActionCreationData)data).CreateAction());
        }

        public void RemoveEntry(ITxPlcLogicBehaviorEntry entry)
        {
            RemoveElement(entry);
        }

        public void RemoveExit(ITxPlcLogicBehaviorExit exit)
        {
            RemoveElement(exit);
        }

        /// <summary>Removes the parameter; an internal one raises <see cref="InternalParameterRemoved"/>.</summary>
        public void RemoveParameter(ITxPlcLogicBehaviorParameter parameter)
        {
            CheckUnlocked();
            RemoveElement(parameter);
            if (IsInternal(parameter) && InternalParameterRemoved != null)
            {
                InternalParameterRemoved(this, new TxPlcLogicBehavior_InternalParameterRemovedEventArgs { RemovedParameter = parameter });
            }
        }

        public void RemoveConstant(ITxPlcLogicBehaviorConstant constant)
        {
            CheckUnlocked();
            RemoveElement(constant);
        }

        public void RemoveAction(ITxPlcLogicBehaviorAction action)
        {
            CheckUnlocked();
            RemoveElement(action);
        }

        private void RemoveElement(ITxPlcLogicBehaviorElement element)
        {
            if (element.Collection != this)
            {
                throw new TxException(element.Name + " is not an element of " + Name + ".");
            }
            element.Delete();
        }

        private static bool IsInternal(ITxPlcLogicBehaviorParameter parameter)
        {
            return parameter is TxPlcLogicBehaviorInternalEntryParameter || parameter is TxPlcLogicBehaviorInternalExitParameter;
        }

        /// <summary>A password has letters, digits or signs and no blanks.</summary>
        public static bool IsValidPassword(string password)
        {
            return !string.IsNullOrEmpty(password) && !password.Any(char.IsWhiteSpace);
        }

        public bool IsPasswordSet()
        {
            return m_password != null;
        }

        /// <summary>Whether the logic is protected by its password and not unlocked in this session.</summary>
        public bool IsLockedWithPassword()
        {
            return m_password != null && !m_unlocked;
        }

        public bool CheckPassword(string password)
        {
            return m_password != null && m_password == password;
        }

        /// <summary>Protects the logic with the password; it stays unlocked in this session.</summary>
        public void SetPassword(string password)
        {
            if (m_password != null)
            {
                throw new TxException(Name + " already has a password.");
            }
            CheckValid(password);
            m_password = password;
            m_unlocked = true;
        }

        public void ChangePassword(string password)
        {
            CheckUnlocked();
            if (m_password == null)
            {
                throw new TxException(Name + " has no password.");
            }
            CheckValid(password);
            m_password = password;
        }

        /// <summary>Unlocks the logic for this session when the password is its password.</summary>
        public void UnlockWithPassword(string password)
        {
            if (!CheckPassword(password))
            {
                throw new TxException("The password of " + Name + " is wrong.");
            }
            m_unlocked = true;
        }

        /// <summary>Removes the password protection of an unlocked logic.</summary>
        public void DeletePassword()
        {
            CheckUnlocked();
            m_password = null;
        }

        /// <summary>Locks a logic protected by its password, as opening the study again does (the host's part).</summary>
        public void Lock()
        {
            m_unlocked = false;
        }

        /// <summary>Throws while the logic is locked with its password.</summary>
        internal void CheckUnlocked()
        {
            if (IsLockedWithPassword())
            {
                throw new TxLogicBehaviorLockedWithPasswordException(Name);
            }
        }

        private static void CheckValid(string password)
        {
            if (!IsValidPassword(password))
            {
                throw new TxException("The password is not valid.");
            }
        }

        public ITxPlcLogicBehaviorAction[] GetActionsByType(TxPlcLogicBehaviorActionType type)
        {
            return Children<TxPlcLogicBehaviorMoveToPoseAction>().ToArray();
        }

        public ITxPlcLogicBehaviorParameter[] GetParametersByType(TxPlcLogicBehaviorParameterType type)
        {
            return Children<TxPlcLogicBehaviorParameter>().Where(p => p.ParameterType == type).ToArray();
        }

        internal TxPlcLogicBehaviorElement FindElement(string name)
        {
            return Children<TxPlcLogicBehaviorElement>().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>Deletes the logic behaviour with its elements, which lets their signals go.</summary>
        public override void Delete()
        {
            foreach (TxPlcLogicBehaviorElement element in Children<TxPlcLogicBehaviorElement>().ToList())
            {
                element.Delete();
            }
            base.Delete();
        }

        /// <summary>Copies the source's logic behaviour onto the target: its units and elements, their
        /// expressions and sensor data; a pose is taken by name from the target device.</summary>
        internal static void Copy(TxComponent source, TxComponent target)
        {
            TxPlcLogicBehavior from = source.LogicBehavior;
            if (from == null)
            {
                throw new TxException(source.Name + " has no logic behavior.");
            }
            List<TxPose> poses = from.Children<TxPlcLogicBehaviorMoveToPoseAction>().Select(a => a.Pose)
                .Concat(from.Children<TxPlcLogicBehaviorAtPoseSensorParameter>().Select(p => p.SensorData.Pose)).Where(p => p != null).ToList();
            TxDevice targetDevice = target as TxDevice;
            if (poses.Count > 0)
            {
                if (targetDevice == null)
                {
                    throw new TxCopyLogicResourceTargetNotDeviceException();
                }
                if (((TxDevice)source).AllJointsAfterCompilation.Length != targetDevice.AllJointsAfterCompilation.Length)
                {
                    throw new TxJointsDoNotMatchException(source, target);
                }
                if (poses.Any(p => !targetDevice.PoseList.Any(t => t.Name == p.Name)))
                {
                    throw new TxPosesDoNotMatchException(source, target);
                }
            }
            Func<TxPose, TxPose> targetPose = p => (TxPose)targetDevice.PoseList.First(t => t.Name == p.Name);

            if (target.LogicBehavior != null)
            {
                target.LogicBehavior.Delete();
            }
            TxPlcLogicBehavior to = target.CreateLogicBehavior(new TxPlcLogicBehaviorCreationData(from.Name));
            to.LinearUnit = from.LinearUnit;
            to.AngularUnit = from.AngularUnit;
            foreach (TxPlcLogicBehaviorElement element in from.Children<TxPlcLogicBehaviorElement>())
            {
                TxPlcLogicBehaviorAtPoseSensorParameter atPose = element as TxPlcLogicBehaviorAtPoseSensorParameter;
                TxPlcLogicBehaviorMoveToPoseAction moveToPose = element as TxPlcLogicBehaviorMoveToPoseAction;
                if (atPose != null)
                {
                    to.AddObject(new TxPlcLogicBehaviorAtPoseSensorParameter(atPose.Name, atPose.SensorData.CopyTo(targetDevice)));
                }
                else if (moveToPose != null)
                {
                    to.AddObject(new TxPlcLogicBehaviorMoveToPoseAction(moveToPose.Name, targetPose(moveToPose.Pose)));
                }
                else
                {
                    TxPlcLogicBehaviorElement copy = to.AddObject((TxPlcLogicBehaviorElement)Activator.CreateInstance(element.GetType(), element.Name));
                    copy.HardwareType = element.HardwareType;
                }
            }
            foreach (TxPlcLogicBehaviorExit exit in from.Children<TxPlcLogicBehaviorExit>())
            {
                ((TxPlcLogicBehaviorExit)to.FindElement(exit.Name)).Expression = exit.Expression?.CopyTo(to);
            }
            foreach (TxPlcLogicBehaviorMoveToPoseAction action in from.Children<TxPlcLogicBehaviorMoveToPoseAction>())
            {
                TxPlcLogicBehaviorMoveToPoseAction copy = (TxPlcLogicBehaviorMoveToPoseAction)to.FindElement(action.Name);
                copy.Expression = action.Expression?.CopyTo(to);
                copy.VelocityExpression = action.VelocityExpression?.CopyTo(to);
            }
        }
    }
}

namespace Tecnomatix.Engineering
{
    // The position sensor's types are in this namespace: the plug-in names them without importing Tecnomatix.Engineering.Plc.
    /// <summary>A parameter that is true while one of its objects is within the tolerance of the resource.</summary>
    public class TxPlcLogicBehaviorPositionSensorParameter : Plc.TxPlcLogicBehaviorParameter
    {
        public TxPlcLogicBehaviorPositionSensorParameter(string name) : this(name, new TxPlcLogicBehaviorPositionSensorData())
        {
        }

        public TxPlcLogicBehaviorPositionSensorParameter(string name, TxPlcLogicBehaviorPositionSensorData sensorData) : base(name)
        {
            SensorData = sensorData;
            HardwareType = TxPlcHardwareType.Bool;
        }

        public TxPlcLogicBehaviorPositionSensorData SensorData { get; set; }
    }

    /// <summary>The objects a position sensor watches and its tolerance.</summary>
    public class TxPlcLogicBehaviorPositionSensorData
    {
        public TxPlcLogicBehaviorPositionSensorData() : this(new TxObjectList(), 0.0)
        {
        }

        public TxPlcLogicBehaviorPositionSensorData(TxObjectList objects, double tolerance)
        {
            Objects = objects;
            Tolerance = tolerance;
        }

        public TxObjectList Objects { get; set; }

        public double Tolerance { get; set; }
    }

    /// <summary>The logic behaviour is locked with its password.</summary>
    public class TxLogicBehaviorLockedWithPasswordException : TxException
    {
        public TxLogicBehaviorLockedWithPasswordException(string logicBehaviorName) : base(logicBehaviorName + " is locked with a password.")
        {
        }
    }

    public class TxInvalidObjectException : TxException
    {
        public TxInvalidObjectException(string message) : base(message)
        {
        }
    }

    public class TxCopyLogicResourceTargetNotDeviceException : TxException
    {
        public TxCopyLogicResourceTargetNotDeviceException() : base("The target is not a device.")
        {
        }
    }

    public class TxEmptyLogicBehaviorFailedException : TxException
    {
        public TxEmptyLogicBehaviorFailedException() : base("The target's logic behavior could not be emptied.")
        {
        }
    }

    /// <summary>The source and target of a copy do not fit each other.</summary>
    public class TxCopyLogicMismatchException : TxException
    {
        public TxCopyLogicMismatchException(string message, ITxObject source, ITxObject target) : base(message)
        {
            SourceObject = source;
            TargetObject = target;
        }

        public ITxObject SourceObject { get; private set; }

        public ITxObject TargetObject { get; private set; }
    }

    public class TxJointsDoNotMatchException : TxCopyLogicMismatchException
    {
        public TxJointsDoNotMatchException(ITxObject source, ITxObject target) : base("The joints do not match.", source, target)
        {
        }
    }

    public class TxPosesDoNotMatchException : TxCopyLogicMismatchException
    {
        public TxPosesDoNotMatchException(ITxObject source, ITxObject target) : base("The poses do not match.", source, target)
        {
        }
    }
}

