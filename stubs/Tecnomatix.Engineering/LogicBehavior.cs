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
    }

    public interface ITxPlcLogicBehaviorEntry : ITxPlcLogicBehaviorElement
    {
        TxPlcSignalBase[] ConnectedSignals { get; }
        void ConnectSignal(TxPlcSignalBase signal);
    }

    public interface ITxPlcLogicBehaviorExit : ITxPlcLogicBehaviorElement
    {
        TxPlcSignalBase[] ConnectedSignals { get; }
        void ConnectSignal(TxPlcSignalBase signal);
    }

    public interface ITxPlcLogicBehaviorParameter : ITxPlcLogicBehaviorElement
    {
    }

    public interface ITxPlcLogicBehaviorConstant : ITxPlcLogicBehaviorElement
    {
    }

    public interface ITxPlcLogicBehaviorAction : ITxPlcLogicBehaviorElement
    {
    }

    /// <summary>The stand-in's base for the elements of a logic behaviour.</summary>
    public abstract class TxPlcLogicBehaviorElement : TxObject, ITxPlcLogicBehaviorElement
    {
        private readonly List<TxPlcSignalBase> m_connectedSignals = new List<TxPlcSignalBase>();

        protected TxPlcLogicBehaviorElement(string name) : base(name)
        {
        }

        public TxPlcSignalBase[] ConnectedSignals { get { return m_connectedSignals.ToArray(); } }

        public bool IsConnected { get { return m_connectedSignals.Count > 0; } }

        public TxPlcHardwareType HardwareType { get; set; }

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

        internal void DisconnectSignal(TxPlcSignalBase signal)
        {
            m_connectedSignals.Remove(signal);
            signal.ConnectedElements.Remove(this);
        }

        public override void Delete()
        {
            foreach (TxPlcSignalBase signal in ConnectedSignals)
            {
                DisconnectSignal(signal);
            }
            base.Delete();
        }
    }

    /// <summary>An input of the logic; it reads output signals of the PLC.</summary>
    public class TxPlcLogicBehaviorEntry : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorEntry
    {
        public TxPlcLogicBehaviorEntry(string name) : base(name)
        {
        }

        internal override bool CanConnect(TxPlcSignalBase signal)
        {
            return signal is TxPlcOutputSignalBase;
        }
    }

    /// <summary>An output of the logic, computed by its expression; it writes input signals of the PLC.</summary>
    public class TxPlcLogicBehaviorExit : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorExit
    {
        public TxPlcLogicBehaviorExit(string name) : base(name)
        {
        }

        public TxPlcExpression Expression { get; set; }

        internal override bool CanConnect(TxPlcSignalBase signal)
        {
            return signal is TxPlcInputSignalBase;
        }
    }

    public class TxPlcLogicBehaviorParameter : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorParameter
    {
        public TxPlcLogicBehaviorParameter(string name) : base(name)
        {
        }

        internal virtual TxPlcLogicBehaviorParameterType ParameterType { get { return TxPlcLogicBehaviorParameterType.eGeneral; } }
    }

    /// <summary>A parameter that is true while the device is at the pose.</summary>
    public class TxPlcLogicBehaviorAtPoseSensorParameter : TxPlcLogicBehaviorParameter
    {
        public TxPlcLogicBehaviorAtPoseSensorParameter(string name, TxPlcLogicBehaviorAtPoseSensorData sensorData) : base(name)
        {
            SensorData = sensorData;
        }

        public TxPlcLogicBehaviorAtPoseSensorData SensorData { get; set; }

        internal override TxPlcLogicBehaviorParameterType ParameterType { get { return TxPlcLogicBehaviorParameterType.eAtPose; } }
    }

    public class TxPlcLogicBehaviorConstant : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorConstant
    {
        public TxPlcLogicBehaviorConstant(string name) : base(name)
        {
        }
    }

    /// <summary>An action that moves the device to the pose while its expression is true.</summary>
    public class TxPlcLogicBehaviorMoveToPoseAction : TxPlcLogicBehaviorElement, ITxPlcLogicBehaviorAction
    {
        public TxPlcLogicBehaviorMoveToPoseAction(string name, TxPose pose) : base(name)
        {
            Pose = pose;
        }

        public TxPose Pose { get; set; }

        public TxPlcExpression Expression { get; set; }

        public TxPlcExpression VelocityExpression { get; set; }
    }

    public class TxPlcLogicBehaviorAtPoseSensorData
    {
        /// <param name="lowTolerance">The tolerance below the pose's joint values.</param>
        /// <param name="highTolerance">The tolerance above them.</param>
        public TxPlcLogicBehaviorAtPoseSensorData(TxPose pose, double offset, double lowTolerance, double highTolerance, bool relative)
        {
            Pose = pose;
            Offset = offset;
            LowTolerance = lowTolerance;
            HighTolerance = highTolerance;
            Relative = relative;
        }

        public TxPose Pose { get; set; }

        public double Offset { get; set; }

        public double LowTolerance { get; set; }

        public double HighTolerance { get; set; }

        public bool Relative { get; set; }
    }

    public class TxPlcLogicBehaviorEntryCreationData
    {
        public TxPlcLogicBehaviorEntryCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public TxPlcHardwareType HardwareType { get; set; }
    }

    public class TxPlcLogicBehaviorExitCreationData
    {
        public string Name { get; set; }

        public TxPlcHardwareType HardwareType { get; set; }
    }

    public class TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcLogicBehaviorParameterCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class TxPlcLogicBehaviorAtPoseSensorParameterCreationData : TxPlcLogicBehaviorParameterCreationData
    {
        public TxPlcLogicBehaviorAtPoseSensorParameterCreationData(string name, TxPlcLogicBehaviorAtPoseSensorData sensorData) : base(name)
        {
            SensorData = sensorData;
        }

        public TxPlcLogicBehaviorAtPoseSensorData SensorData { get; set; }
    }

    public class TxPlcLogicBehaviorMoveToPoseActionCreationData
    {
        public string Name { get; set; }

        public TxPose Pose { get; set; }

        public TxPlcExpression Expression { get; set; }

        public TxPlcExpression VelocityExpression { get; set; }
    }

    public class TxPlcLogicBehavior : TxObjectCollection
    {
        public TxPlcLogicBehavior(string name) : base(name)
        {
        }

        internal object LinearUnit { get; set; }

        internal object AngularUnit { get; set; }

        public ITxPlcLogicBehaviorEntry[] Entries { get { return Children<ITxPlcLogicBehaviorEntry>().ToArray(); } }

        public ITxPlcLogicBehaviorExit[] Exits { get { return Children<ITxPlcLogicBehaviorExit>().ToArray(); } }

        public ITxPlcLogicBehaviorParameter[] Parameters { get { return Children<ITxPlcLogicBehaviorParameter>().ToArray(); } }

        public ITxPlcLogicBehaviorConstant[] Constants { get { return Children<ITxPlcLogicBehaviorConstant>().ToArray(); } }

        public ITxPlcLogicBehaviorAction[] Actions { get { return Children<ITxPlcLogicBehaviorAction>().ToArray(); } }

        public bool CanBeDeleted { get { return true; } }

        public ITxPlcLogicBehaviorEntry CreateEntry(TxPlcLogicBehaviorEntryCreationData data)
        {
            return AddObject(new TxPlcLogicBehaviorEntry(data.Name) { HardwareType = data.HardwareType });
        }

        public ITxPlcLogicBehaviorExit CreateExit(TxPlcLogicBehaviorExitCreationData data)
        {
            return AddObject(new TxPlcLogicBehaviorExit(data.Name) { HardwareType = data.HardwareType });
        }

        public ITxPlcLogicBehaviorParameter CreateParameter(TxPlcLogicBehaviorParameterCreationData data)
        {
            TxPlcLogicBehaviorAtPoseSensorParameterCreationData atPose = data as TxPlcLogicBehaviorAtPoseSensorParameterCreationData;
            return atPose != null ? AddObject(new TxPlcLogicBehaviorAtPoseSensorParameter(data.Name, atPose.SensorData))
                : AddObject(new TxPlcLogicBehaviorParameter(data.Name));
        }

        public ITxPlcLogicBehaviorAction CreateAction(TxPlcLogicBehaviorMoveToPoseActionCreationData data)
        {
            TxPlcLogicBehaviorMoveToPoseAction action = AddObject(new TxPlcLogicBehaviorMoveToPoseAction(data.Name, data.Pose));
            action.Expression = data.Expression;
            action.VelocityExpression = data.VelocityExpression;
            return action;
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
                .Concat(from.Children<TxPlcLogicBehaviorAtPoseSensorParameter>().Select(p => p.SensorData.Pose)).ToList();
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
                    TxPlcLogicBehaviorAtPoseSensorData data = atPose.SensorData;
                    to.AddObject(new TxPlcLogicBehaviorAtPoseSensorParameter(atPose.Name, new TxPlcLogicBehaviorAtPoseSensorData(
                        targetPose(data.Pose), data.Offset, data.LowTolerance, data.HighTolerance, data.Relative)));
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
