// Stand-in for the host application's conceptual conveyor API (Tecnomatix.Engineering,
// Tecnomatix.Engineering.DataTypes.Plc, EngineeringInternalExtension): frames, manipulators, skids and
// their ghosts, and the generic conceptual conveyor (its path on a curve, control points, position,
// zero point, limits, snapshot and named positions); not the product's code.
// A conveyor's path runs along its curve from the start point to the end point (see TxCurvePath). Its
// position is the distance its surface has moved, counted from the zero point (a distance along the
// path); moving the zero point shifts the position. A snapshot keeps where the surface is. With auto limit on an open path the zero point may
// travel from the path's start to its end; otherwise the limits are +-999999.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineeringInternalExtension;
using Tecnomatix.Engineering.DataTypes.Plc;

namespace Tecnomatix.Engineering
{
    public class TxApplication_ExitingEventArgs : EventArgs
    {
    }

    public delegate void TxApplication_ExitingEventHandler(object sender, TxApplication_ExitingEventArgs args);

    /// <summary>The host application's own events.</summary>
    public class TxApplicationEvents
    {
#pragma warning disable CS0067
        public event TxApplication_ExitingEventHandler Exiting;
#pragma warning restore CS0067
    }

    public class TxUnitsOptions_LinearUnitsChangedEventArgs : EventArgs
    {
    }

    public delegate void TxUnitsOptions_LinearUnitsChangedEventHandler(object sender, TxUnitsOptions_LinearUnitsChangedEventArgs args);

    public partial class TxUnitsOptions
    {
        /// <summary>Millimetres in one linear unit.</summary>
        public double LinearMultiplier
        {
            get
            {
                switch (LinearUnit)
                {
                    case TxLinearUnit.Centimeter: return 10;
                    case TxLinearUnit.Meter: return 1000;
                    case TxLinearUnit.Inch: return 25.4;
                    case TxLinearUnit.Foot: return 304.8;
                    case TxLinearUnit.Decimeter: return 100;
                    case TxLinearUnit.Micron: return 0.001;
                    case TxLinearUnit.Yard: return 914.4;
                    default: return 1;
                }
            }
        }

        public string LinearUnitName
        {
            get
            {
                switch (LinearUnit)
                {
                    case TxLinearUnit.Centimeter: return "cm";
                    case TxLinearUnit.Meter: return "m";
                    case TxLinearUnit.Inch: return "in";
                    case TxLinearUnit.Foot: return "ft";
                    case TxLinearUnit.Decimeter: return "dm";
                    case TxLinearUnit.Micron: return "micron";
                    case TxLinearUnit.Yard: return "yd";
                    default: return "mm";
                }
            }
        }

        /// <summary>Radians in one angular unit.</summary>
        public double AngularMultiplier { get { return AngularUnit == TxAngularUnit.Degree ? Math.PI / 180 : 1; } }

        public int LinearDigitsAfterDecimalPoint { get; set; } = 2;

        public int AngularDigitsAfterDecimalPoint { get; set; } = 2;

#pragma warning disable CS0067
        public event TxUnitsOptions_LinearUnitsChangedEventHandler LinearUnitsChanged;
#pragma warning restore CS0067
    }

    public class TxSimulationPlayer_StartedEventArgs : EventArgs { }
    public class TxSimulationPlayer_SimulationStartedForwardEventArgs : EventArgs { }
    public class TxSimulationPlayer_SimulationStartedBackwardEventArgs : EventArgs { }
    public class TxSimulationPlayer_SimulationClearedEventArgs : EventArgs { }
    public class TxSimulationPlayer_SegmentSimulationClearedEventArgs : EventArgs { }
    public class TxSimulationPlayer_SimulationEndedForwardEventArgs : EventArgs { }
    public class TxSimulationPlayer_SimulationEndedBackwardEventArgs : EventArgs { }
    public delegate void TxSimulationPlayer_StartedEventHandler(object sender, TxSimulationPlayer_StartedEventArgs args);
    public delegate void TxSimulationPlayer_SimulationStartedForwardEventHandler(object sender, TxSimulationPlayer_SimulationStartedForwardEventArgs args);
    public delegate void TxSimulationPlayer_SimulationStartedBackwardEventHandler(object sender, TxSimulationPlayer_SimulationStartedBackwardEventArgs args);
    public delegate void TxSimulationPlayer_SimulationClearedEventHandler(object sender, TxSimulationPlayer_SimulationClearedEventArgs args);
    public delegate void TxSimulationPlayer_SegmentSimulationClearedEventHandler(object sender, TxSimulationPlayer_SegmentSimulationClearedEventArgs args);
    public delegate void TxSimulationPlayer_SimulationEndedForwardEventHandler(object sender, TxSimulationPlayer_SimulationEndedForwardEventArgs args);
    public delegate void TxSimulationPlayer_SimulationEndedBackwardEventHandler(object sender, TxSimulationPlayer_SimulationEndedBackwardEventArgs args);

    /// <summary>The stand-in's player starts, plays and clears no segments; these events are declared
    /// for their handlers.</summary>
    public partial class TxSimulationPlayer
    {
#pragma warning disable CS0067
        public event TxSimulationPlayer_StartedEventHandler Started;
        public event TxSimulationPlayer_SimulationStartedForwardEventHandler SimulationStartedForward;
        public event TxSimulationPlayer_SimulationStartedBackwardEventHandler SimulationStartedBackward;
        public event TxSimulationPlayer_SimulationClearedEventHandler SimulationCleared;
        public event TxSimulationPlayer_SegmentSimulationClearedEventHandler SegmentSimulationCleared;
        public event TxSimulationPlayer_SimulationEndedForwardEventHandler SimulationEndedForward;
        public event TxSimulationPlayer_SimulationEndedBackwardEventHandler SimulationEndedBackward;
#pragma warning restore CS0067
    }

    /// <summary>A command the host runs by its identifier.</summary>
    public interface ITxExecutableCommand : ITxCommand
    {
        ITxCommandEnabler CommandEnabler { get; }
        bool Connect();
        void Disconnect();
        bool Expose { get; }
        string Identifier { get; }
    }

    /// <summary>An enabler with a fixed answer.</summary>
    public class TxCommandEnabler : ITxCommandEnabler
    {
        public TxCommandEnabler(bool enable)
        {
            Enable = enable;
        }

        public bool Enable { get; private set; }
    }

    /// <summary>A human model.</summary>
    public class TxHuman : TxComponent
    {
        public TxHuman(string name) : base(name)
        {
        }
    }

    /// <summary>A component creates geometry under itself and can be defined as a conveyor.</summary>
    public partial class TxComponent : ITxGeometryCreation
    {
        public TxPolyline CreatePolyline(TxPolylineCreationData data)
        {
            TxPolyline polyline = AddObject(new TxPolyline(data.Name, data.Points));
            polyline.Visibility = data.IsDisplay ? TxDisplayableObjectVisibility.Displayed : TxDisplayableObjectVisibility.Hidden;
            return polyline;
        }

        public ITxGeometry CreatePolylineAsGeometry(TxPolylineCreationData data)
        {
            return CreatePolyline(data);
        }
    }

    public static class TxComponentConveyorEx
    {
        /// <summary>Turns the component into a generic conceptual conveyor: the conveyor takes the
        /// component's place (its name, id, children and selection) in the study.</summary>
        public static ITxPlcGenericConveyor DefineAsGenericConceptualConveyor(this ITxComponent component, TxPlcGenericConceptualCreationData data)
        {
            TxComponent resource = component as TxComponent;
            TxObjectCollection parent = resource == null ? null : resource.Collection as TxObjectCollection;
            if (parent == null || resource is ITxPlcGenericConveyor || data.PathData.Curve == null)
            {
                throw new TxException("Cannot define " + component.Name + " as a conveyor.");
            }
            TxPlcGenericConveyor conveyor = new TxPlcGenericConveyor(resource.Name, resource.Id, data);
            conveyor.IsOpenForModeling = resource.IsOpenForModeling;
            foreach (TxObject child in resource.Children<TxObject>().ToList())
            {
                resource.RemoveObject(child);
                conveyor.AddObject(child);
            }
            parent.RemoveObject(resource);
            parent.AddObject(conveyor);
            TxApplication.ActiveSelection.SetItems(TxApplication.ActiveSelection.GetItems().Select(o => o == resource ? conveyor : o).ToList());
            return conveyor;
        }
    }

    public partial class TxPhysicalRoot
    {
        public TxManipulator CreateManipulator(TxManipulatorCreationData data)
        {
            TxManipulator manipulator = AddObject(new TxManipulator(data.Name));
            manipulator.Location = new TxTransformation(data.Location);
            return manipulator;
        }

        public TxFrame CreateFrame(TxFrameCreationData data)
        {
            TxFrame frame = AddObject(new TxFrame(data.Name));
            frame.AbsoluteLocation = data.Location;
            frame.Visibility = data.IsDisplay ? TxDisplayableObjectVisibility.Displayed : TxDisplayableObjectVisibility.Hidden;
            return frame;
        }
    }

    public class TxFrameCreationData : TxObjectCreationData
    {
        public TxFrameCreationData(string name, TxTransformation location)
        {
            Name = name;
            Location = new TxTransformation(location);
        }

        public TxTransformation Location { get; private set; }

        public bool IsDisplay { get; private set; }

        public void SetAsDisplay()
        {
            IsDisplay = true;
        }
    }

    /// <summary>A frame is placed, shown and coloured; it follows the object it is attached to.</summary>
    public partial class TxFrame : ITxDisplayableObject, ITxLocatableObject
    {
        private readonly TxLocation m_location = new TxLocation();

        public TxTransformation AbsoluteLocation
        {
            get { return m_location.Absolute; }
            set { m_location.Absolute = value; }
        }

        public TxColor Color { get; set; }

        public TxDisplayableObjectVisibility Visibility { get; set; }

        public void Display()
        {
            Visibility = TxDisplayableObjectVisibility.Displayed;
        }

        public void Blank()
        {
            Visibility = TxDisplayableObjectVisibility.Hidden;
        }

        public void StopEmphasizeObject(TxColor color, TxColorEmphasizePriority priority)
        {
        }

        public void AttachTo(TxFrame frame)
        {
            m_location.AttachTo(frame);
        }

        internal void AttachTo(ITxLocatableObject parent)
        {
            m_location.AttachTo(parent);
        }

        public void Detach()
        {
            m_location.Detach();
        }
    }

    public class TxManipulatorCreationData : TxObjectCreationData
    {
        public TxManipulatorCreationData(string name, TxTransformation location)
        {
            Name = name;
            Location = location;
        }

        public TxTransformation Location { get; private set; }
    }

    /// <summary>The stand-in's base for the shapes a manipulator draws.</summary>
    public abstract class TxManipulatorElementData
    {
        protected TxManipulatorElementData(TxTransformation location)
        {
            Location = location;
        }

        public TxTransformation Location { get; private set; }

        public TxColor Color { get; set; }

        public bool AlwaysOnTop { get; set; }

        public bool Pickable { get; set; }
    }

    public class TxManipulatorSphereElementData : TxManipulatorElementData
    {
        public TxManipulatorSphereElementData(TxTransformation location, double radius) : base(location)
        {
            Radius = radius;
        }

        public double Radius { get; private set; }
        public bool Emphasizable { get; set; }
        public bool AntiAlias { get; set; }
        public bool Unzoomable { get; set; }
    }

    public class TxManipulatorLineElementData : TxManipulatorElementData
    {
        public TxManipulatorLineElementData(TxTransformation location, TxVector start, TxVector end) : base(location)
        {
            Start = start;
            End = end;
        }

        public TxVector Start { get; private set; }
        public TxVector End { get; private set; }
        public double LineWidth { get; set; }
    }

    public class TxManipulatorConeElementData : TxManipulatorElementData
    {
        public TxManipulatorConeElementData(TxTransformation location, TxVector start, TxVector end, double radius) : base(location)
        {
            Start = start;
            End = end;
            Radius = radius;
        }

        public TxVector Start { get; private set; }
        public TxVector End { get; private set; }
        public double Radius { get; private set; }
    }

    /// <summary>Temporary graphics: the shapes it holds, in order.</summary>
    public class TxManipulator : TxObject
    {
        public TxManipulator(string name) : base(name)
        {
        }

        public TxTransformation Location { get; set; }

        public List<TxManipulatorElementData> Elements { get; } = new List<TxManipulatorElementData>();

        public void AddElement(TxManipulatorElementData element)
        {
            Elements.Add(element);
        }

        public void RemoveAllElements()
        {
            Elements.Clear();
        }

        public void SetElementColor(int index, TxColor color)
        {
            Elements[index].Color = color;
        }
    }

    /// <summary>A skid: a component placed in the study, carried by conveyors at its conveying frame.</summary>
    public class TxConceptualSkid : TxComponent, ITxDisplayableObject, ITxLocatableObject
    {
        private readonly TxLocation m_location = new TxLocation();

        public TxConceptualSkid(string name) : base(name)
        {
        }

        public TxTransformation AbsoluteLocation
        {
            get { return m_location.Absolute; }
            set { m_location.Absolute = value; }
        }

        public TxDisplayableObjectVisibility Visibility { get; set; }

        /// <summary>The frame the skid is carried at; none until the host's part adds one.</summary>
        public TxFrame ConveyingFrame { get; internal set; }

        /// <summary>Adds the conveying frame at the location; it moves with the skid.</summary>
        public TxFrame AddConveyingFrame(TxTransformation location)
        {
            ConveyingFrame = AddObject(new TxFrame(Name + "_ConveyingFrame"));
            ConveyingFrame.AbsoluteLocation = location;
            ConveyingFrame.AttachTo((ITxLocatableObject)this);
            return ConveyingFrame;
        }

        public void Display()
        {
            Visibility = TxDisplayableObjectVisibility.Displayed;
        }

        public void Blank()
        {
            Visibility = TxDisplayableObjectVisibility.Hidden;
        }

        public void StopEmphasizeObject(TxColor color, TxColorEmphasizePriority priority)
        {
        }

        public void AttachTo(TxFrame frame)
        {
            m_location.AttachTo(frame);
        }

        public void Detach()
        {
            m_location.Detach();
        }
    }

    /// <summary>The image of a skid, shown where a conveyor will create it; it has the skid's conveying frame.</summary>
    public class TxGhostSkid : TxLocatableObject
    {
        internal TxGhostSkid(TxConceptualSkid skid, TxTransformation conveyingLocation) : base(skid.Name + "_Ghost")
        {
            Skid = skid;
            TxTransformation offset = skid.ConveyingFrame == null ? new TxTransformation() : skid.AbsoluteLocation.Inverse * skid.ConveyingFrame.AbsoluteLocation;
            AbsoluteLocation = conveyingLocation * offset.Inverse;
            ConveyingFrame = new TxFrame(Name + "_ConveyingFrame") { AbsoluteLocation = conveyingLocation };
            ConveyingFrame.AttachTo((ITxLocatableObject)this);
        }

        public TxConceptualSkid Skid { get; private set; }

        internal TxFrame ConveyingFrame { get; private set; }
    }

    public class TxPlcGenericConveyor_CurrentPositionChangedEventArgs : EventArgs
    {
    }

    public delegate void TxPlcGenericConveyor_CurrentPositionChangedEventHandler(object sender, TxPlcGenericConveyor_CurrentPositionChangedEventArgs args);

    public interface ITxPlcGenericConveyor : ITxObject
    {
        TxPlcGenericConveyorPathCurve PathCurve { get; set; }
        TxTransformation Direction { get; }
        double CurrentPosition { get; set; }
        bool IsClosed { get; }
        double Length { get; }
        bool AutoLimit { get; }
        double LowerLimit { get; }
        double UpperLimit { get; }
        double MovingSurfaceCollisionTolerance { get; set; }
        double MovingSurfaceSensitivity { get; set; }
        bool IsSkidSurfaceType { get; set; }
        double MaxSpeed { get; set; }
        bool CanSetConveyorMovingSurfaceCollisionTolerance(double value);
        bool CanSetConveyorMovingSurfaceSensitivity(double value);
        event TxPlcGenericConveyor_CurrentPositionChangedEventHandler CurrentPositionChanged;
    }

    /// <summary>A generic conceptual conveyor: a resource whose surface moves along a path on a curve.</summary>
    public class TxPlcGenericConveyor : TxPlcConveyor, ITxPlcGenericConveyor
    {
        internal const double NoLimit = 999999.0;
        private double m_position;
        private double? m_snapshot;

        internal TxPlcGenericConveyor(string name, string id, TxPlcGenericConceptualCreationData data) : base(name, id)
        {
            TxPlcGenericConceptualCurvePathData path = data.PathData;
            PathCurve = new TxPlcGenericConveyorPathCurve(path.Curve, path.StartPoint, path.EndPoint, path.Direction) { ControlPoints = path.ControlPoints };
            MovingSurfaceSensitivity = data.SurfaceData.Sensitivity;
            MovingSurfaceCollisionTolerance = data.SurfaceData.CollisionTolerance;
            IsSkidSurfaceType = data.SurfaceData.IsSkid;
            SurfaceWidth = data.SurfaceData.Width;
            SurfaceThickness = data.SurfaceData.Thickness;
            MaxSpeed = data.Speed;
            AutoLimit = true;
            UpdateLimits();
        }

        public TxPlcGenericConveyorPathCurve PathCurve { get; set; }

        public TxTransformation Direction { get { return PathCurve.Direction; } }

        internal TxCurvePath Path { get { return PathCurve.Path; } }

        public double CurrentPosition
        {
            get { return m_position; }
            set
            {
                if (m_position != value)
                {
                    m_position = value;
                    CurrentPositionChanged?.Invoke(this, new TxPlcGenericConveyor_CurrentPositionChangedEventArgs());
                }
            }
        }

        public bool IsClosed { get { return Path.IsFullLoop; } }

        public double Length { get { return Path.Length; } }

        public bool AutoLimit { get; internal set; }

        public double LowerLimit { get; private set; }

        public double UpperLimit { get; private set; }

        public double MovingSurfaceCollisionTolerance { get; set; }

        public double MovingSurfaceSensitivity { get; set; }

        public bool IsSkidSurfaceType { get; set; }

        public double MaxSpeed { get; set; }

        public double SurfaceWidth { get; private set; }

        public double SurfaceThickness { get; private set; }

        /// <summary>The zero point: a distance along the path.</summary>
        internal double ZeroPosition { get; private set; }

        /// <summary>The named positions (the host's part adds them).</summary>
        public List<TxPlcGenericConceptualConveyorPositionData> Positions { get; } = new List<TxPlcGenericConceptualConveyorPositionData>();

        public event TxPlcGenericConveyor_CurrentPositionChangedEventHandler CurrentPositionChanged;

        /// <summary>Tolerances are lengths: none is negative.</summary>
        public bool CanSetConveyorMovingSurfaceCollisionTolerance(double value)
        {
            return value >= 0;
        }

        public bool CanSetConveyorMovingSurfaceSensitivity(double value)
        {
            return value >= 0;
        }

        /// <summary>Moves the zero point; the position, counted from it, shifts by as much.</summary>
        internal void SetZeroPosition(double zero)
        {
            double shift = zero - ZeroPosition;
            ZeroPosition = zero;
            m_position -= shift;
            CurrentPositionChanged?.Invoke(this, new TxPlcGenericConveyor_CurrentPositionChangedEventArgs());
        }

        internal double[] ComputeLimits()
        {
            return IsClosed || !AutoLimit ? new[] { -NoLimit, NoLimit } : new[] { -ZeroPosition, Length - ZeroPosition };
        }

        internal void UpdateLimits()
        {
            double[] limits = ComputeLimits();
            LowerLimit = limits[0];
            UpperLimit = limits[1];
        }

        /// <summary>Keeps where the surface is (its position plus the zero point).</summary>
        internal void StoreSnapshot()
        {
            m_snapshot = m_position + ZeroPosition;
        }

        /// <summary>Moves the surface back to where it was; the zero point stays.</summary>
        internal void ApplySnapshot()
        {
            if (m_snapshot != null)
            {
                CurrentPosition = m_snapshot.Value - ZeroPosition;
            }
        }

        internal void RemoveSnapshot()
        {
            m_snapshot = null;
        }
    }
}

namespace Tecnomatix.Engineering.DataTypes.Plc
{
    /// <summary>The kinds of control points; the plug-in names each kind several ways.</summary>
    public enum TxConveyorControlPointType
    {
        ControlPoint = 0,
        TxConveyorControlPointType_StandardControlPoint = ControlPoint,
        SkidCreate = 1,
        NewSkidPoint = SkidCreate,
        Skid = SkidCreate,
        Pallet = SkidCreate,
        TxConveyorControlPointType_StartLoadPoint = SkidCreate,
        SkidDelete = 2,
        DestroySkidPoint = SkidDelete,
        ConveyedObjectPosition = SkidDelete,
        TxConveyorControlPointType_EndLoadPoint = SkidDelete
    }

    /// <summary>A skid of a control point and the frame it is created or deleted at.</summary>
    public class TxPlcControlPointSkidData
    {
        public TxPlcControlPointSkidData(TxTransformation relativeSkidFrame, ITxObject skidObject)
        {
            RelativeSkidFrame = relativeSkidFrame;
            SkidObject = skidObject;
        }

        public ITxObject SkidObject { get; private set; }

        public TxTransformation RelativeSkidFrame { get; set; }
    }

    /// <summary>A point of a conveyor's path where its surface changes speed, stops, or creates or deletes skids.</summary>
    public class TxPlcGenericConceptualConveyorControlPoint
    {
        public TxPlcGenericConceptualConveyorControlPoint(string name, TxTransformation relativePosition, double speed, TxConveyorControlPointType type)
        {
            Name = name;
            RelativePosition = relativePosition;
            Speed = speed;
            ControlPointType = type;
        }

        public string Name { get; set; }
        public TxTransformation RelativePosition { get; set; }
        /// <summary>Negative when the point keeps the conveyor's speed.</summary>
        public double Speed { get; set; }
        public TxTransformation ConveyedObjectRelativeOrientation { get; set; }
        public bool IsStopper { get; set; }
        public TxPlcExpression ConditionExpression { get; set; }
        public List<TxPlcControlPointSkidData> SkidsData { get; set; }
        public TxConveyorControlPointType ControlPointType { get; set; }
    }

    /// <summary>The path of a conveyor: a curve, the start and end points on it and the direction
    /// (a frame at the end point whose axis Z runs with the path), and the control points.</summary>
    public class TxPlcGenericConceptualCurvePathData
    {
        public TxPlcGenericConceptualCurvePathData(ITx1DimensionalGeometry curve, TxTransformation startPoint, TxTransformation endPoint, TxTransformation direction)
        {
            if (curve == null || startPoint == null || endPoint == null)
            {
                throw new TxException("A conveyor path needs a curve, a start point and an end point.");
            }
            Curve = curve;
            StartPoint = new TxTransformation(startPoint);
            EndPoint = new TxTransformation(endPoint);
            Direction = direction == null ? null : new TxTransformation(direction);
        }

        public ITx1DimensionalGeometry Curve { get; private set; }
        public TxTransformation StartPoint { get; private set; }
        public TxTransformation EndPoint { get; private set; }
        public TxTransformation Direction { get; private set; }
        public IEnumerable<TxPlcGenericConceptualConveyorControlPoint> ControlPoints { get; set; }

        internal TxCurvePath Path
        {
            get { return new TxCurvePath(((TxPointsGeometry)Curve).Math, StartPoint.Translation, EndPoint.Translation, Direction); }
        }
    }

    public class TxPlcGenericConveyorPathCurve : TxPlcGenericConceptualCurvePathData
    {
        public TxPlcGenericConveyorPathCurve(ITx1DimensionalGeometry curve, TxTransformation startPoint, TxTransformation endPoint, TxTransformation direction)
            : base(curve, startPoint, endPoint, direction)
        {
        }

        /// <summary>The start point, the curve's points on the path in order, and the end point.</summary>
        public List<TxVector> GetCalculatedOrderedVertices()
        {
            return Path.OrderedVertices();
        }
    }

    /// <summary>The moving surface of a conveyor.</summary>
    public class TxPlcGenericConceptualSurfaceData
    {
        public TxPlcGenericConceptualSurfaceData(double width, double thickness, double sensitivity, double collisionTolerance, bool isSkid)
        {
            Width = width;
            Thickness = thickness;
            Sensitivity = sensitivity;
            CollisionTolerance = collisionTolerance;
            IsSkid = isSkid;
        }

        public double Width { get; private set; }
        public double Thickness { get; private set; }
        public double Sensitivity { get; private set; }
        public double CollisionTolerance { get; private set; }
        public bool IsSkid { get; private set; }
    }

    public class TxPlcGenericConceptualCreationData
    {
        public TxPlcGenericConceptualCreationData(TxPlcGenericConceptualCurvePathData pathData, TxPlcGenericConceptualSurfaceData surfaceData, double speed)
        {
            PathData = pathData;
            SurfaceData = surfaceData;
            Speed = speed;
        }

        public TxPlcGenericConceptualCurvePathData PathData { get; private set; }
        public TxPlcGenericConceptualSurfaceData SurfaceData { get; private set; }
        public double Speed { get; private set; }
    }

    /// <summary>A named position of a conveyor.</summary>
    public class TxPlcGenericConceptualConveyorPositionData
    {
        public TxPlcGenericConceptualConveyorPositionData(string name, double position)
        {
            Name = name;
            Position = position;
        }

        public string Name { get; set; }

        public double Position { get; private set; }
    }
}

namespace Tecnomatix.Engineering.Visualization
{
    // A namespace that the plug-in imports but takes nothing from.
    internal static class NamespaceHolder
    {
    }
}

namespace EngineeringInternalExtension
{
    using Tecnomatix.Engineering;

    public enum TxColorEmphasizePriority
    {
        TX_CEP_CRITICAL
    }

    public static partial class TxEngineeringDataInternal
    {
        /// <summary>The frame a skid (or its ghost) is carried at; null when it has none.</summary>
        public static TxFrame GetConceptualSkidConveyingFrame(ITxObject obj)
        {
            TxConceptualSkid skid = obj as TxConceptualSkid;
            TxGhostSkid ghost = obj as TxGhostSkid;
            return skid != null ? skid.ConveyingFrame : ghost != null ? ghost.ConveyingFrame : null;
        }
    }

    /// <summary>Creates ghosts of skids, in the physical root.</summary>
    public class TxGhostSkidEx
    {
        /// <summary>A ghost of the skid whose conveying frame is at the location.</summary>
        public ITxObject CreateGhostSkid(ITxObject skid, TxTransformation location)
        {
            TxConceptualSkid conceptualSkid = skid as TxConceptualSkid;
            if (conceptualSkid == null)
            {
                throw new TxException(skid.Name + " is not a skid.");
            }
            TxGhostSkid ghost = TxApplication.ActiveDocument.PhysicalRoot.AddObject(new TxGhostSkid(conceptualSkid, location));
            ghost.Display();
            return ghost;
        }
    }

    public class TxFrameCreationDataEx : TxFrameCreationData
    {
        public TxFrameCreationDataEx(string name, TxTransformation location, bool display) : base(name, location)
        {
            if (display)
            {
                SetAsDisplay();
            }
        }
    }

    public static class TxFrameEx
    {
        public static TxFrame CreateFrame(TxFrameCreationDataEx data)
        {
            return TxApplication.ActiveDocument.PhysicalRoot.CreateFrame(data);
        }
    }

    public static class TxGraphicViewerEx
    {
        /// <summary>The stand-in has no display to synchronise.</summary>
        public static void RequireRefreshSynchronization()
        {
        }
    }
}

namespace EngineeringInternalExtension.DataTypes.Plc
{
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.DataTypes.Plc;

    /// <summary>The conveyor's zero point, limits, position snapshot (kept on the conveyor) and named
    /// positions, and conversions between points and distances along its path.</summary>
    public class TxPlcGenericConceptualConveyorEx
    {
        private readonly TxPlcGenericConveyor m_conveyor;

        public TxPlcGenericConceptualConveyorEx(ITxPlcGenericConveyor conveyor)
        {
            m_conveyor = (TxPlcGenericConveyor)conveyor;
        }

        /// <summary>Whether parts on skids move with them (a setting of the host session).</summary>
        public static bool AttachCompoundToSkidsMode { get; set; }

        /// <summary>The zero point, a distance along the path; moving it raises the conveyor's
        /// position change.</summary>
        public double ZeroPosition
        {
            get { return m_conveyor.ZeroPosition; }
            set { m_conveyor.SetZeroPosition(value); }
        }

        /// <summary>Whether the conveyor's limits differ from those its path, zero point and auto limit give.</summary>
        public bool NeedToUpdateLimits
        {
            get { return !m_conveyor.ComputeLimits().SequenceEqual(new[] { m_conveyor.LowerLimit, m_conveyor.UpperLimit }); }
        }

        /// <summary>The conveyor's named positions (its own list).</summary>
        public List<TxPlcGenericConceptualConveyorPositionData> Positions
        {
            get { return m_conveyor.Positions; }
        }

        public void UpdateLimits()
        {
            m_conveyor.UpdateLimits();
        }

        public void InitAutoLimit(bool autoLimit)
        {
            m_conveyor.AutoLimit = autoLimit;
        }

        public void StorePositionSnapshot()
        {
            m_conveyor.StoreSnapshot();
        }

        public void ApplyPositionSnapshot()
        {
            m_conveyor.ApplySnapshot();
        }

        public void RemovePositionSnapshot()
        {
            m_conveyor.RemoveSnapshot();
        }

        /// <summary>The distance along the path to the point of the path nearest the given one.</summary>
        public double GenericConceptualConveyorGetPositionOnCurve(TxVector point)
        {
            TxCurvePath path = m_conveyor.Path;
            List<TxVector> vertices = path.OrderedVertices();
            double best = double.MaxValue, distance = 0, along = 0;
            for (int i = 1; i < vertices.Count; i++)
            {
                TxVector a = vertices[i - 1], ab = vertices[i] - a;
                double length = ab.Norm;
                double f = length > 0 ? Math.Max(0, Math.Min(1, TxVector.DotProduct(point - a, ab) / (length * length))) : 0;
                double gap = (point - (a + ab * f)).Norm;
                if (gap < best)
                {
                    best = gap;
                    distance = along + f * length;
                }
                along += length;
            }
            return distance;
        }

        public TxVector GenericConceptualConveyorGetPointOnCurve(double distance)
        {
            return m_conveyor.Path.PointAt(distance);
        }
    }
}
