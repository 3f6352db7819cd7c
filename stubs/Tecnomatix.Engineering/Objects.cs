// Stand-in for the host application's object model (Tecnomatix.Engineering); not the product's code.
// Objects live in an in-memory study: each has a name, an id (its tID) and the collection that holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace Tecnomatix.Engineering
{
    public interface ITxObject
    {
        string Name { get; set; }
        string Id { get; }
        ITxObjectCollection Collection { get; }
        void Delete();
        bool IsValid();
        event TxObject_NameChangedEventHandler NameChanged;
        event TxObject_DeletedEventHandler Deleted;
    }

    public class TxObject_NameChangedEventArgs : EventArgs
    {
    }

    public class TxObject_DeletedEventArgs : EventArgs
    {
    }

    public delegate void TxObject_NameChangedEventHandler(object sender, TxObject_NameChangedEventArgs args);

    public delegate void TxObject_DeletedEventHandler(object sender, TxObject_DeletedEventArgs args);

    public interface ITxObjectCollection : ITxObject
    {
        TxObjectList GetAllDescendants(ITxTypeFilter filter);
    }

    public interface ITxTypeFilter
    {
        bool DoesPassFilter(ITxObject obj);
        void AddIncludedType(Type includedType);
    }

    /// <summary>Passes the objects that are instances of any of its included types.</summary>
    public class TxTypeFilter : ITxTypeFilter
    {
        private readonly List<Type> m_includedTypes = new List<Type>();

        public TxTypeFilter()
        {
        }

        public TxTypeFilter(Type includedType)
        {
            m_includedTypes.Add(includedType);
        }

        public TxTypeFilter(Type[] includedTypes)
        {
            m_includedTypes.AddRange(includedTypes);
        }

        public void AddIncludedType(Type includedType)
        {
            m_includedTypes.Add(includedType);
        }

        public bool DoesPassFilter(ITxObject obj)
        {
            return m_includedTypes.Any(t => t.IsInstanceOfType(obj));
        }
    }

    public class TxObjectList : List<ITxObject>
    {
        public TxObjectList()
        {
        }

        public TxObjectList(int capacity) : base(capacity)
        {
        }

        public TxObjectList(IEnumerable<ITxObject> objects) : base(objects)
        {
        }

        /// <summary>The planning objects of the listed objects that have one.</summary>
        public TxObjectList PlanningRepresentations
        {
            get
            {
                return new TxObjectList(this.OfType<ITxProcessModelObject>()
                    .Where(o => o.PlanningRepresentation != null).Select(o => (ITxObject)o.PlanningRepresentation));
            }
        }
    }

    /// <summary>The stand-in's base for the data of new objects: their name.</summary>
    public class TxObjectCreationData
    {
        public string Name { get; set; }
    }

    /// <summary>A resource made of other resources.</summary>
    public class TxCompoundResource : TxObjectCollection
    {
        public TxCompoundResource(string name, string id = null) : base(name, id)
        {
        }
    }

    /// <summary>A typed list of objects.</summary>
    public class TxObjectList<T> : List<T>
    {
    }

    /// <summary>The stand-in's base for the study's objects.</summary>
    public class TxObject : ITxObject
    {
        private static int s_lastId;

        /// <param name="id">The object's tID; a new unique one when null.</param>
        private string m_name;
        private bool m_deleted;

        public TxObject(string name, string id = null)
        {
            m_name = name;
            Id = id ?? "obj" + (++s_lastId);
        }

        /// <summary>The object's name; a change raises <see cref="NameChanged"/>.</summary>
        public virtual string Name
        {
            get { return m_name; }
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    NameChanged?.Invoke(this, new TxObject_NameChangedEventArgs());
                }
            }
        }

        public string Id { get; private set; }

        public ITxObjectCollection Collection { get; internal set; }

        public event TxObject_NameChangedEventHandler NameChanged;

        public event TxObject_DeletedEventHandler Deleted;

        /// <summary>False once the object is deleted.</summary>
        public bool IsValid()
        {
            return !m_deleted;
        }

        /// <summary>Removes the object from the collection that holds it and raises <see cref="Deleted"/>.</summary>
        public virtual void Delete()
        {
            TxObjectCollection collection = Collection as TxObjectCollection;
            if (collection != null)
            {
                collection.RemoveObject(this);
            }
            m_deleted = true;
            Deleted?.Invoke(this, new TxObject_DeletedEventArgs());
        }
    }

    /// <summary>The stand-in's base for objects that hold other objects.</summary>
    public class TxObjectCollection : TxObject, ITxObjectCollection, IEnumerable<ITxObject>
    {
        private readonly List<TxObject> m_children = new List<TxObject>();

        public TxObjectCollection(string name, string id = null) : base(name, id)
        {
        }

        /// <summary>Puts the object into this collection (the host's part of building a study).</summary>
        public T AddObject<T>(T obj) where T : TxObject
        {
            m_children.Add(obj);
            obj.Collection = this;
            OnObjectAdded(obj);
            return obj;
        }

        /// <summary>Called when an object is put into the collection.</summary>
        protected virtual void OnObjectAdded(TxObject obj)
        {
        }

        internal void RemoveObject(TxObject obj)
        {
            m_children.Remove(obj);
            obj.Collection = null;
        }

        internal IEnumerable<T> Children<T>()
        {
            return m_children.OfType<T>();
        }

        public IEnumerator<ITxObject> GetEnumerator()
        {
            return m_children.Cast<ITxObject>().ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public TxObjectList GetAllDescendants(ITxTypeFilter filter)
        {
            TxObjectList descendants = new TxObjectList();
            foreach (TxObject child in m_children)
            {
                if (filter.DoesPassFilter(child))
                {
                    descendants.Add(child);
                }
                TxObjectCollection collection = child as TxObjectCollection;
                if (collection != null)
                {
                    descendants.AddRange(collection.GetAllDescendants(filter));
                }
            }
            return descendants;
        }
    }

    public partial class TxPhysicalRoot : TxObjectCollection, ITxObjectRoot
    {
        public TxPhysicalRoot() : base("Resources")
        {
        }
    }

    public interface ITxComponent : ITxObjectCollection
    {
        bool IsOpenForModeling { get; }
        bool IsEquipment { get; }
        bool CanOpenForModeling { get; }
        void SetModelingScope();
    }

    public interface ITxStorable
    {
        object StorageObject { get; }
        string Get3DDataFullPath();
    }

    public interface ITxProcessModelObject : ITxObject
    {
        TxPlanningObject PlanningRepresentation { get; }
    }

    public interface ITxCable : ITxObject
    {
    }

    /// <summary>A resource of the study. It can hold a logic behaviour, and its 3D data lies in a
    /// folder under <see cref="TxApplication.SystemRootDirectory"/>.</summary>
    public partial class TxComponent : TxObjectCollection, ITxComponent, ITxStorable, ITxProcessModelObject,
        ITxPlcLogicResource, ITxPlcLogicBehaviorCreation, ITxPlcLogicResourceCreation
    {
        public TxComponent(string name, string id = null) : base(name, id)
        {
        }

        /// <summary>Whether the component is open for modeling (the host's part sets it).</summary>
        public bool IsOpenForModeling { get; set; }

        /// <summary>Opens the component for modeling.</summary>
        public void SetModelingScope()
        {
            IsOpenForModeling = true;
        }

        /// <summary>Whether the component is equipment (the host's part sets it).</summary>
        public bool IsEquipment { get; set; }

        /// <summary>The component's planning object, if the host's part gave it one.</summary>
        public TxPlanningObject PlanningRepresentation { get; set; }

        public object StorageObject { get { return null; } }

        /// <summary>The file name of the 3D data as the study's database holds it.</summary>
        internal string ThreeDFileName { get { return "#Library#" + Id + ".cojt"; } }

        /// <summary>The folder of the component's 3D data; it is made when missing.</summary>
        public string Get3DDataFullPath()
        {
            string path = System.IO.Path.Combine(TxApplication.SystemRootDirectory, ThreeDFileName.Replace('#', '/').TrimStart('/'));
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        public TxPlcLogicBehavior LogicBehavior { get { return Children<TxPlcLogicBehavior>().FirstOrDefault(); } }

        public TxPlcLogicBehavior CreateLogicBehavior(TxPlcLogicBehaviorCreationData data)
        {
            if (LogicBehavior != null)
            {
                throw new TxException(Name + " already has a logic behavior.");
            }
            return AddObject(new TxPlcLogicBehavior(data.Name));
        }

        public void CopySelfLogicToOtherLogicResource(ITxPlcLogicResource target)
        {
            TxPlcLogicBehavior.Copy(this, (TxComponent)target);
        }
    }

    /// <summary>A conveyor driven by PLC signals.</summary>
    public class TxPlcConveyor : TxComponent
    {
        public TxPlcConveyor(string name, string id = null) : base(name, id)
        {
        }
    }

    public interface ITxGroup : ITxObjectCollection
    {
    }

    public class TxGroup : TxObjectCollection, ITxGroup
    {
        public TxGroup(string name, string id = null) : base(name, id)
        {
        }
    }

    public interface ITxSimulatedObject : ITxObject
    {
        TxObjectList SimulatingOperations { get; }
    }

    public interface ITxDevice : ITxComponent
    {
        TxObjectList PoseList { get; }
        TxObjectList Sensors { get; }
        TxObjectList PoseSensors { get; }
        TxObjectList Signals { get; }
        TxObjectList DrivingJoints { get; }
        TxJoint[] AllJointsAfterCompilation { get; }
        TxObjectList Links { get; }
        TxPoseData CurrentPose { get; set; }
        TxPlcDevicePoseSensor CreatePoseSensor(TxPlcDevicePoseSensorCreationData data);
    }

    /// <summary>A kinematic device with its joints, poses and sensors.</summary>
    public class TxDevice : TxComponent, ITxDevice, ITxSimulatedObject
    {
        public TxDevice(string name, string id = null) : base(name, id)
        {
        }

        public TxObjectList PoseList { get { return new TxObjectList(Children<TxPose>()); } }

        public TxObjectList Sensors { get { return new TxObjectList(Children<TxPlcDevicePoseSensor>()); } }

        public TxObjectList PoseSensors { get { return new TxObjectList(Children<TxPlcRobotPoseSensor>()); } }

        /// <summary>The signals that belong to the device.</summary>
        public TxObjectList Signals { get { return this.GetResourceSignals(); } }

        public TxObjectList DrivingJoints { get { return new TxObjectList(Children<TxJoint>()); } }

        public TxJoint[] AllJointsAfterCompilation { get { return Children<TxJoint>().ToArray(); } }

        public TxObjectList Links { get { return new TxObjectList(Children<TxLink>()); } }

        public TxPoseData CurrentPose { get; set; }

        /// <summary>The operations of the active study that move this device.</summary>
        public TxObjectList SimulatingOperations
        {
            get
            {
                TxObjectList operations = TxApplication.ActiveDocument.OperationRoot.GetAllDescendants(new TxTypeFilter(typeof(ITxOperation)));
                return new TxObjectList(operations.Where(o =>
                    (o as ITxRoboticOrderedCompoundOperation)?.Robot == this || (o as TxDeviceOperation)?.Device == this));
            }
        }

        /// <summary>Adds a pose (the host's part of building a study).</summary>
        public TxPose AddPose(string name)
        {
            return AddObject(new TxPose(name));
        }

        public TxPlcDevicePoseSensor CreatePoseSensor(TxPlcDevicePoseSensorCreationData data)
        {
            TxPlcDevicePoseSensor sensor = AddObject(new TxPlcDevicePoseSensor(data.Name, data.Pose));
            sensor.LowRange = data.LowRange;
            sensor.HighRange = data.HighRange;
            return sensor;
        }
    }

    public class TxDevice_DeviceCompiledEventArgs : EventArgs
    {
    }

    public class TxJoint : TxObject
    {
        public enum TxJointType
        {
            Revolute,
            Prismatic,
            eRevolute = Revolute,
            ePrismatic = Prismatic,
            TxJointType_Angular = Revolute,
            TxJointType_Prismatic = Prismatic
        }

        public TxJoint(string name, TxJointType type) : base(name)
        {
            Type = type;
        }

        public TxJointType Type { get; private set; }
    }

    public class TxLink : TxObject
    {
        public TxLink(string name) : base(name)
        {
        }
    }

    /// <summary>The joint values of a pose.</summary>
    public class TxPoseData
    {
    }

    public interface ITxPose : ITxObject
    {
    }

    public class TxPose : TxObject, ITxPose
    {
        public TxPose(string name) : base(name)
        {
            PoseData = new TxPoseData();
        }

        public ITxDevice Device { get { return Collection as ITxDevice; } }

        public TxPoseData PoseData { get; private set; }

        public TxPlcMoveToPoseSignal MoveToPoseSignal { get; internal set; }

        /// <summary>Whether the pose belongs to this instance of the device only (the host's part sets it).</summary>
        public bool IsAtInstance { get; set; }
    }

    /// <summary>A frame: a named location under a resource.</summary>
    public partial class TxFrame : TxObject
    {
        public TxFrame(string name) : base(name)
        {
        }
    }

    public interface ITxGripper : ITxDevice
    {
    }

    /// <summary>A gripper: a device that grips and releases parts at its frames.</summary>
    public class TxGripper : TxDevice, ITxGripper
    {
        public TxGripper(string name, string id = null) : base(name, id)
        {
        }
    }

    /// <summary>The stand-in's base for the settings of a new pose sensor.</summary>
    public abstract class TxPlcPoseSensorCreationData
    {
        protected TxPlcPoseSensorCreationData(TxPose pose, string name)
        {
            Pose = pose;
            Name = name;
        }

        public TxPose Pose { get; private set; }

        public string Name { get; private set; }

        public double LowRange { get; set; }

        public double HighRange { get; set; }
    }

    public class TxPlcDevicePoseSensorCreationData : TxPlcPoseSensorCreationData
    {
        public TxPlcDevicePoseSensorCreationData(TxPose pose, string name) : base(pose, name)
        {
        }
    }

    public class TxPlcDevicePoseSensor : TxObject
    {
        public TxPlcDevicePoseSensor(string name, TxPose pose) : base(name)
        {
            Pose = pose;
        }

        public TxPose Pose { get; private set; }

        public double LowRange { get; set; }

        public double HighRange { get; set; }
    }

    public interface ITxPlcRobotPoseSensor : ITxObject
    {
    }

    public class TxPlcRobotPoseSensorCreationData : TxPlcPoseSensorCreationData
    {
        public TxPlcRobotPoseSensorCreationData(TxPose pose, string name) : base(pose, name)
        {
        }
    }

    /// <summary>A sensor that is on while the robot is at the pose; it drives its own signal.</summary>
    public class TxPlcRobotPoseSensor : TxObject, ITxPlcRobotPoseSensor
    {
        public TxPlcRobotPoseSensor(string name, TxPose pose, TxPlcRobotPoseSensorSignal signal) : base(name)
        {
            Pose = pose;
            Signal = signal;
        }

        public TxPose Pose { get; private set; }

        public TxPlcRobotPoseSensorSignal Signal { get; private set; }
    }

    public static class TxPlcSensorEx
    {
        public static ITxPose GetPose(ITxObject sensor)
        {
            return ((TxPlcRobotPoseSensor)sensor).Pose;
        }

        public static ITxPlcSignal GetSignal(ITxPlcRobotPoseSensor sensor)
        {
            return ((TxPlcRobotPoseSensor)sensor).Signal;
        }
    }

    public interface ITxRobot : ITxDevice
    {
        TxPlcToRobotSignal StartProgramSignal { get; set; }
        TxPlcToRobotSignal ProgramElementNumberSignal { get; set; }
        TxPlcToRobotSignal EmergencyStopSignal { get; set; }
        TxPlcToRobotSignal ProgramPauseSignal { get; set; }
        TxPlcFromRobotSignal ProgramEndedSignal { get; set; }
        TxPlcFromRobotSignal ProgramElementNumberMirrorSignal { get; set; }
        TxPlcFromRobotSignal ErrorInProgramElementNumberSignal { get; set; }
        TxPlcFromRobotSignal RobotReadySignal { get; set; }
        TxPlcToRobotSignal GetConveyorTriggerSignal(int conveyor);
        void SetConveyorTriggerSignal(TxPlcToRobotSignal signal, int conveyor);
        TxPlcToRobotSignal GetConveyorPositionSignal(int conveyor);
        void SetConveyorPositionSignal(TxPlcToRobotSignal signal, int conveyor);
        void AddToRobotSignal(TxPlcToRobotSignal signal);
        void AddFromRobotSignal(TxPlcFromRobotSignal signal);
        ITxPlcRobotPoseSensor CreateRobotPoseSensor(TxPlcRobotPoseSensorCreationData data);
    }

    /// <summary>A robot with its signals by function; a signal given a function belongs to the robot.</summary>
    public class TxRobot : TxDevice, ITxRobot
    {
        private readonly Dictionary<string, TxPlcSignalBase> m_signals = new Dictionary<string, TxPlcSignalBase>();

        public TxRobot(string name, string id = null) : base(name, id)
        {
        }

        private T Get<T>(string function) where T : TxPlcSignalBase
        {
            TxPlcSignalBase signal;
            return m_signals.TryGetValue(function, out signal) && signal.Collection != null ? (T)signal : null;
        }

        private void Set(string function, TxPlcSignalBase signal)
        {
            m_signals[function] = signal;
            if (signal != null)
            {
                signal.Resource = this;
            }
        }

        public TxPlcToRobotSignal StartProgramSignal { get { return Get<TxPlcToRobotSignal>("StartProgram"); } set { Set("StartProgram", value); } }
        public TxPlcToRobotSignal ProgramElementNumberSignal { get { return Get<TxPlcToRobotSignal>("ProgramNumber"); } set { Set("ProgramNumber", value); } }
        public TxPlcToRobotSignal EmergencyStopSignal { get { return Get<TxPlcToRobotSignal>("EmergencyStop"); } set { Set("EmergencyStop", value); } }
        public TxPlcToRobotSignal ProgramPauseSignal { get { return Get<TxPlcToRobotSignal>("ProgramPause"); } set { Set("ProgramPause", value); } }
        public TxPlcFromRobotSignal ProgramEndedSignal { get { return Get<TxPlcFromRobotSignal>("ProgramEnded"); } set { Set("ProgramEnded", value); } }
        public TxPlcFromRobotSignal ProgramElementNumberMirrorSignal { get { return Get<TxPlcFromRobotSignal>("MirrorProgramNumber"); } set { Set("MirrorProgramNumber", value); } }
        public TxPlcFromRobotSignal ErrorInProgramElementNumberSignal { get { return Get<TxPlcFromRobotSignal>("ErrorProgramNumber"); } set { Set("ErrorProgramNumber", value); } }
        public TxPlcFromRobotSignal RobotReadySignal { get { return Get<TxPlcFromRobotSignal>("RobotReady"); } set { Set("RobotReady", value); } }

        public TxPlcToRobotSignal GetConveyorTriggerSignal(int conveyor)
        {
            return Get<TxPlcToRobotSignal>("ConveyorTrigger" + conveyor);
        }

        public void SetConveyorTriggerSignal(TxPlcToRobotSignal signal, int conveyor)
        {
            Set("ConveyorTrigger" + conveyor, signal);
        }

        public TxPlcToRobotSignal GetConveyorPositionSignal(int conveyor)
        {
            return Get<TxPlcToRobotSignal>("ConveyorPosition" + conveyor);
        }

        public void SetConveyorPositionSignal(TxPlcToRobotSignal signal, int conveyor)
        {
            Set("ConveyorPosition" + conveyor, signal);
        }

        public void AddToRobotSignal(TxPlcToRobotSignal signal)
        {
            signal.Resource = this;
        }

        public void AddFromRobotSignal(TxPlcFromRobotSignal signal)
        {
            signal.Resource = this;
        }

        /// <summary>Creates the sensor under the robot and its signal in the current PLC program.</summary>
        public ITxPlcRobotPoseSensor CreateRobotPoseSensor(TxPlcRobotPoseSensorCreationData data)
        {
            TxPlcRobotPoseSensorSignal signal = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram
                .AddObject(new TxPlcRobotPoseSensorSignal(data.Name) { Resource = this });
            return AddObject(new TxPlcRobotPoseSensor(data.Name, data.Pose, signal));
        }
    }

    public interface ITxOperation : ITxObject
    {
    }

    public interface ITxOperationCreation
    {
        TxCompoundOperation CreateCompoundOperation(TxCompoundOperationCreationData data);
    }

    public class TxCompoundOperationCreationData
    {
        public TxCompoundOperationCreationData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class TxOperationRoot : TxObjectCollection, ITxOperationCreation
    {
        public TxOperationRoot() : base("Operations")
        {
        }

        public TxCompoundOperation CreateCompoundOperation(TxCompoundOperationCreationData data)
        {
            return AddObject(new TxCompoundOperation(data.Name));
        }
    }

    public class TxCompoundOperation : TxObjectCollection, ITxOperation, ITxOperationCreation
    {
        public TxCompoundOperation(string name, string id = null) : base(name, id)
        {
        }

        public TxCompoundOperation CreateCompoundOperation(TxCompoundOperationCreationData data)
        {
            return AddObject(new TxCompoundOperation(data.Name));
        }

        /// <summary>A device operation needs a device and two poses of it.</summary>
        public bool CanCreateDeviceOperation(TxDeviceOperationCreationData data)
        {
            return data.Device != null && data.Device.PoseList.Contains(data.SourcePose) && data.Device.PoseList.Contains(data.TargetPose);
        }

        public TxDeviceOperation CreateDeviceOperation(TxDeviceOperationCreationData data)
        {
            if (!CanCreateDeviceOperation(data))
            {
                throw new TxException("Cannot create the device operation " + data.Name + ".");
            }
            TxDeviceOperation operation = AddObject(new TxDeviceOperation(data.Name));
            operation.Device = data.Device;
            operation.SourcePose = data.SourcePose;
            operation.TargetPose = data.TargetPose;
            operation.Duration = data.Duration;
            return operation;
        }
    }

    /// <summary>An operation of the team-center platform.</summary>
    public class TxTcOperation : TxCompoundOperation
    {
        public TxTcOperation(string name) : base(name)
        {
        }
    }

    public class TxDeviceOperationCreationData
    {
        public string Name { get; set; }

        public TxPose SourcePose { get; set; }

        public TxPose TargetPose { get; set; }

        public ITxDevice Device { get; set; }

        public double Duration { get; set; }
    }

    /// <summary>The stand-in's base for operations that a PLC signal starts.</summary>
    public abstract class TxStartedOperation : TxObjectCollection, ITxOperation
    {
        protected TxStartedOperation(string name) : base(name)
        {
        }

        public ITxPlcSignal StartingSignal { get; set; }
    }

    public class TxDeviceOperation : TxStartedOperation
    {
        public TxDeviceOperation(string name) : base(name)
        {
        }

        public ITxDevice Device { get; set; }

        public TxPose SourcePose { get; set; }

        public TxPose TargetPose { get; set; }

        public double Duration { get; set; }
    }

    public class TxGripperOperation : TxStartedOperation
    {
        public TxGripperOperation(string name) : base(name)
        {
        }
    }

    public class TxNonSimOperation : TxStartedOperation
    {
        public TxNonSimOperation(string name) : base(name)
        {
        }
    }

    public class TxObjectFlowOperation : TxStartedOperation
    {
        public TxObjectFlowOperation(string name) : base(name)
        {
        }
    }

    public interface ITxRoboticOrderedCompoundOperation : ITxOperation
    {
        ITxRobot Robot { get; }
    }

    public interface ITxWeldOperation : ITxRoboticOrderedCompoundOperation
    {
        ITxPlcSignal StartingSignal { get; set; }
    }

    public interface ITxContinuousOperation : ITxRoboticOrderedCompoundOperation
    {
        ITxPlcSignal StartingSignal { get; set; }
    }

    /// <summary>A robotic operation run by its robot; it holds location operations.</summary>
    public class TxGenericRoboticOperation : TxObjectCollection, ITxRoboticOrderedCompoundOperation
    {
        public TxGenericRoboticOperation(string name, ITxRobot robot, string id = null) : base(name, id)
        {
            Robot = robot;
        }

        public ITxRobot Robot { get; private set; }

        public ITxPlcSignal StartingSignal { get; set; }
    }

    public interface ITxLocationOperation : ITxOperation
    {
    }

    public class TxLocationOperation : TxObject, ITxLocationOperation
    {
        public TxLocationOperation(string name, string id = null) : base(name, id)
        {
        }
    }

    /// <summary>Gives the string id of an object.</summary>
    public static class TxObjectToStringConvertor
    {
        public static string GetStringId(this ITxObject obj)
        {
            return obj.Id;
        }
    }
}

namespace EngineeringInternalExtension
{
    using Tecnomatix.Engineering;

    /// <summary>Converts between objects and their tIDs.</summary>
    public static class TxConvertor
    {
        public static string Object2tID(ITxObject obj)
        {
            return obj.Id;
        }

        /// <summary>The object of the active study with that tID; null when none has it.</summary>
        public static ITxObject tID2Object(string id)
        {
            return TxApplication.ActiveDocument.GetObjectById(id);
        }
    }
}
