// Stand-in for the host application's object model (Tecnomatix.Engineering); not the product's code.
// Objects live in an in-memory study: each has a name, an id (its tID) and the collection that holds it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tecnomatix.Engineering
{
    public interface ITxObject
    {
        string Name { get; set; }
        string Id { get; }
        ITxObjectCollection Collection { get; }
        void Delete();
    }

    public interface ITxObjectCollection : ITxObject
    {
        TxObjectList GetAllDescendants(ITxTypeFilter filter);
    }

    public interface ITxTypeFilter
    {
        bool DoesPassFilter(ITxObject obj);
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

        public TxObjectList(IEnumerable<ITxObject> objects) : base(objects)
        {
        }
    }

    /// <summary>The stand-in's base for the study's objects.</summary>
    public class TxObject : ITxObject
    {
        private static int s_lastId;

        /// <param name="id">The object's tID; a new unique one when null.</param>
        public TxObject(string name, string id = null)
        {
            Name = name;
            Id = id ?? "obj" + (++s_lastId);
        }

        public virtual string Name { get; set; }

        public string Id { get; private set; }

        public ITxObjectCollection Collection { get; internal set; }

        /// <summary>Removes the object from the collection that holds it.</summary>
        public virtual void Delete()
        {
            TxObjectCollection collection = Collection as TxObjectCollection;
            if (collection != null)
            {
                collection.RemoveObject(this);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The stand-in's base for objects that hold other objects.</summary>
    public class TxObjectCollection : TxObject, ITxObjectCollection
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
            return obj;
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

    public class TxPhysicalRoot : TxObjectCollection
    {
        public TxPhysicalRoot() : base("Resources")
        {
        }
    }

    public interface ITxComponent : ITxObjectCollection
    {
    }

    public class TxComponent : TxObjectCollection, ITxComponent
    {
        public TxComponent(string name, string id = null) : base(name, id)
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

    public interface ITxDevice : ITxComponent
    {
        TxObjectList PoseList { get; }
        TxObjectList Sensors { get; }
    }

    /// <summary>A kinematic device with its poses and sensors.</summary>
    public class TxDevice : TxComponent, ITxDevice
    {
        public TxDevice(string name, string id = null) : base(name, id)
        {
        }

        public TxObjectList PoseList { get { return new TxObjectList(Children<TxPose>()); } }

        public TxObjectList Sensors { get { return new TxObjectList(Children<TxPlcDevicePoseSensor>()); } }

        /// <summary>Adds a pose (the host's part of building a study).</summary>
        public TxPose AddPose(string name)
        {
            return AddObject(new TxPose(name));
        }

        public TxPlcDevicePoseSensor CreatePoseSensor(TxPlcDevicePoseSensorCreationData data)
        {
            return AddObject(new TxPlcDevicePoseSensor(data.Name, data.Pose));
        }
    }

    public class TxPose : TxObject
    {
        public TxPose(string name) : base(name)
        {
        }

        public ITxDevice Device { get { return Collection as ITxDevice; } }

        public TxPlcMoveToPoseSignal MoveToPoseSignal { get; internal set; }
    }

    public class TxPlcDevicePoseSensorCreationData
    {
        public TxPlcDevicePoseSensorCreationData(TxPose pose, string name)
        {
            Pose = pose;
            Name = name;
        }

        public TxPose Pose { get; private set; }

        public string Name { get; private set; }
    }

    public class TxPlcDevicePoseSensor : TxObject
    {
        public TxPlcDevicePoseSensor(string name, TxPose pose) : base(name)
        {
            Pose = pose;
        }

        public TxPose Pose { get; private set; }
    }

    public interface ITxRobot : ITxDevice
    {
    }

    public class TxRobot : TxDevice, ITxRobot
    {
        public TxRobot(string name, string id = null) : base(name, id)
        {
        }

        /// <summary>The robotic operations of the active study that this robot runs.</summary>
        public TxObjectList SimulatingOperations
        {
            get
            {
                TxObjectList operations = TxApplication.ActiveDocument.OperationRoot.GetAllDescendants(
                    new TxTypeFilter(typeof(ITxRoboticOrderedCompoundOperation)));
                return new TxObjectList(operations.Where(o => ((ITxRoboticOrderedCompoundOperation)o).Robot == this));
            }
        }
    }

    public interface ITxOperation : ITxObject
    {
    }

    public class TxOperationRoot : TxObjectCollection
    {
        public TxOperationRoot() : base("Operations")
        {
        }
    }

    public class TxCompoundOperation : TxObjectCollection, ITxOperation
    {
        public TxCompoundOperation(string name, string id = null) : base(name, id)
        {
        }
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

    /// <summary>Converts between objects and their tIDs.</summary>
    public static class TxConvertor
    {
        public static string Object2tID(ITxObject obj)
        {
            return obj.Id;
        }
    }
}
