/*
 * Holds a conveyor's editable settings and keeps its direction frame and control point lists
 * consistent as they change. Setting CurveObject picks the path: a one-dimensional object is used
 * directly, and any other geometry is approximated into a hidden polyline that this class owns and
 * later deletes. Changes to the start point, end point and the two direction flags all recalculate
 * Direction. Control points live in two parallel lists: an editable list and a snapshot of the
 * last applied state. ApplyControlPointsChanges copies the edit list into the snapshot, and
 * CancelControlPointChanges copies the snapshot back. Hidden ghost skids are created for pallet
 * points and deleted by ClearControlPoints.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.DataTypes.Plc;
using EngineeringInternalExtension;
using System.Collections.ObjectModel;
using System;
using SolroTor.GenericConceptualConveyor;

namespace SolroTor.GenericConceptualConveyor
{
    /// <summary>
    /// Data from a conceptual conveyor that user can edit in the UI
    /// </summary>
    public class CApGCCGenericConceptualConveyorData : INotifyPropertyChanged
    {
        #region Properties
        private string _name;
        /// <summary>
        /// The object the user picked, which need not be one-dimensional; _curve is the path
        /// actually used.
        /// </summary>
        private ITxObject _curveObject;
        private ITx1Dimensional _curve;
        private TxVector _startPoint;
        private TxVector _endPoint;
        private TxTransformation _direction;
        private double _conveyingTolerance;
        private double _collisionTolerance;
        private double _speed;
        private bool _isSkid;
        private bool _reverseDirection;
        private bool _invertSegment;
        private ITxGeometryCreation _parentComponent;
        /// <summary>
        /// True when _curve is a polyline built by GenerateExactGeometryForApproximateCurve,
        /// meaning this class must delete it when the curve is replaced.
        /// </summary>
        private bool _isTemporaryCurve;
        private ObservableCollection<CApGenericConceptualConveyorControlPoint> _controlPointsList;
        /// <summary>
        /// Snapshot of the last applied control points, restored by CancelControlPointChanges. Its
        /// entries share skid and ghost lists with the edit list.
        /// </summary>
        private ObservableCollection<CApGenericConceptualConveyorControlPoint> _tempControlPointsList;
        private CApGenericConceptualConveyorControlPoint _currentCotrolPoint;

        public CApGenericConceptualConveyorControlPoint CurrentCotrolPoint
        {
            get { return _currentCotrolPoint; }
            set
            {
                _currentCotrolPoint = value;
                NotifyPropertyChanged("CurrentCotrolPoint");
            }
        }
        /// <summary>
        /// parent conveyor component that has the data
        /// </summary>
        public ITxGeometryCreation ParentComponent
        {
            get { return _parentComponent; }
        }

        /// <summary>
        /// name of the component
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// curve the object runs on
        /// </summary>
        public ITxObject CurveObject
        {
            get { return _curveObject; }
            set
            {
                _curveObject = value;
                // A polyline built for the previous selection is deleted before the new selection
                // is processed, so replaced approximations do not pile up.
                if (IsTemporaryCurve)
                {
                    ClearExactGeometryForApproximateCurve();
                }

                ITx1Dimensional curveObject = _curveObject as ITx1Dimensional;
                if (curveObject == null)
                {
                    Curve = GenerateExactGeometryForApproximateCurve();
                    if (Curve != null)
                    {
                        IsTemporaryCurve = true;
                    }
                }
                else
                {
                    Curve = curveObject;
                    IsTemporaryCurve = false;
                }
            
                // A new curve resets both flags, because they only describe the old curve's
                // points.
                _reverseDirection = false;
                _invertSegment = false;
                if (Curve != null)
                {
                    // The fields are written directly so each point does not trigger its own
                    // direction recalculation; Direction is computed once below with both points
                    // set.
                    _startPoint = Curve.StartPoint;
                    _endPoint = Curve.EndPoint;
                }
                else
                {
                    // These go through the setters, which leave Direction null because
                    // CalculateDirection needs the curve and both points.
                    StartPoint = null;
                    EndPoint = null;
                }

                _direction = CalculateDirection();

                NotifyPropertyChanged("CurveObject");
                NotifyPropertyChanged("StartPoint");
                NotifyPropertyChanged("EndPoint");
                NotifyPropertyChanged("ReverseDirection");
                NotifyPropertyChanged("InvertSegment");
            }
        }

        public ITx1Dimensional Curve
        {
            get { return _curve; }
            private set
            {
                _curve = value;
                NotifyPropertyChanged("Curve");
            }
        }

        /// <summary>
        /// Plain setter with no notification; only the CurveObject setter changes it.
        /// </summary>
        public bool IsTemporaryCurve
        {
            get { return _isTemporaryCurve; }
            set { _isTemporaryCurve = value; }
        }

        public TxVector StartPoint
        {
            get { return _startPoint; }
            // Every change rebuilds Direction, which stays null until the curve and both points
            // are set.
            set
            {
                _startPoint = value;
                _direction = CalculateDirection();
                NotifyPropertyChanged("StartPoint");
            }
        }

        public TxVector EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
                _direction = CalculateDirection();
                NotifyPropertyChanged("EndPoint");
            }
        }

        public TxTransformation Direction
        {
            get { return _direction; }
        }

        public bool ReverseDirection
        {
            get { return _reverseDirection; }
            set
            {
                // The flag is stored before the swap, so the recalculations done by the StartPoint
                // and EndPoint setters already use the new sign. Each assignment swaps the points,
                // whatever value is given.
                _reverseDirection = value;
                TxVector tempPoint = StartPoint;
                StartPoint = EndPoint;
                EndPoint = tempPoint;
                NotifyPropertyChanged("ReverseDirection");
            }
        }

        public bool InvertSegment
        {
            get { return _invertSegment; }
            set
            {
                // Unlike ReverseDirection, this keeps the points and only flips the sign that
                // CalculateDirection applies.
                _invertSegment = value;
                _direction = CalculateDirection();
                NotifyPropertyChanged("InvertSegment");
            }
        }
        public double ConveyingTolerance
        {
            get { return _conveyingTolerance; }
            set
            {
                _conveyingTolerance = value;
                NotifyPropertyChanged("ConveyingTolerance");
            }
        }
        public double CollisionTolerance
        {
            get { return _collisionTolerance; }
            set
            {
                _collisionTolerance = value;
                NotifyPropertyChanged("CollisionTolerance");
            }
        }
        public double Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                NotifyPropertyChanged("Speed");
            }
        }
        public bool IsSkid
        {
            get { return _isSkid; }
            set 
            { 
                _isSkid = value;
                NotifyPropertyChanged("IsSkid");             
            }
        }
        public ObservableCollection<CApGenericConceptualConveyorControlPoint> ControlPointsList
        {
            // The setter replaces the list without notifying, and Apply and Cancel keep using the
            // field.
            get { return _controlPointsList; }
            set { _controlPointsList = value; }
        }

        #endregion


        #region Operations

        /// <summary>
        /// Initializes the data from the parent component
        /// </summary>
        /// <param name="parentComponent">parent component of the data</param>
        public CApGCCGenericConceptualConveyorData(ITxGeometryCreation parentComponent)
        {
            // In the conveyor branch the order matters: CurveObject fills _curve and the default
            // points first, then the stored points override them. The stored Direction then
            // replaces the recalculated one. PopulateControlPoints needs _curve already set.
            _parentComponent = parentComponent;
            _controlPointsList = new ObservableCollection<CApGenericConceptualConveyorControlPoint>();
            _tempControlPointsList = new ObservableCollection<CApGenericConceptualConveyorControlPoint>();

            if (parentComponent is ITxPlcGenericConveyor)
            {
                ITxPlcGenericConveyor conveyorComponent = parentComponent as ITxPlcGenericConveyor;

                TxPlcGenericConveyorPathCurve pathCurve = conveyorComponent.PathCurve;
                if (pathCurve != null)
                {
                    CurveObject = pathCurve.Curve;
                    StartPoint = pathCurve.StartPoint.Translation;
                    EndPoint = pathCurve.EndPoint.Translation;
                    _direction = conveyorComponent.Direction;
                    PopulateControlPoints();
                }

                CollisionTolerance = conveyorComponent.MovingSurfaceCollisionTolerance;
                ConveyingTolerance = conveyorComponent.MovingSurfaceSensitivity;
                IsSkid = conveyorComponent.IsSkidSurfaceType;
                Speed = conveyorComponent.MaxSpeed;
                // Created with _curve after it is known; only the conveyor branch sets a current
                // control point.
                _currentCotrolPoint = new CApGenericConceptualConveyorControlPoint(_curve);

            }
            else
            {
                _parentComponent = parentComponent;
                // Defaults for a parent that is not a generic conveyor. The chained assignment
                // sets CollisionTolerance to 0.1 first, then ConveyingTolerance.
                Speed = 10;
                ConveyingTolerance = CollisionTolerance = 0.1;
                _reverseDirection = false;
                _invertSegment = false;
            }
        }

        /// <summary>
        /// clear the list of control points
        /// </summary>
        public void ClearControlPoints()
        {
            // delete the ghost skid objects
            foreach (CApGenericConceptualConveyorControlPoint conveyorPoint in _controlPointsList)
            {
                // Ghost objects are deleted from the model, not just dropped from the list.
                if (conveyorPoint.GhostSkidObjectsList != null)
                {
                    foreach (ITxObject obj in conveyorPoint.GhostSkidObjectsList)
                    {
                        obj.Delete();
                    }
                    conveyorPoint.GhostSkidObjectsList.Clear();
                }
            }

            // clear the list
            _controlPointsList.Clear();

            //delete the object in the temporary list
            foreach (CApGenericConceptualConveyorControlPoint conveyorPoint in _tempControlPointsList)
            {
                // Snapshot entries usually hold the same ghost list objects as the edit list,
                // which the loop above already emptied. Only lists that are not shared still have
                // objects left to delete here.
                if (conveyorPoint.GhostSkidObjectsList != null)
                {
                    foreach (ITxObject obj in conveyorPoint.GhostSkidObjectsList)
                    {
                        obj.Delete();
                    }
                    conveyorPoint.GhostSkidObjectsList.Clear();
                }
            }

            // clear the list
            _tempControlPointsList.Clear();
        }

        /// <summary>
        /// cancel changes in the control points
        /// </summary>
        public void CancelControlPointChanges()
        {
            // Each snapshot entry is rebuilt as a new control point bound to the current curve.
            // Orientation gets a new vector, but skid and ghost lists are the same objects, so
            // both lists keep sharing them.
            _controlPointsList.Clear();
            foreach (CApGenericConceptualConveyorControlPoint cp in _tempControlPointsList)
            {
                CApGenericConceptualConveyorControlPoint tempCp = new CApGenericConceptualConveyorControlPoint(_curve);
                tempCp.Name = cp.Name;
                tempCp.Speed = cp.Speed;
                tempCp.Point = cp.Point;
                if (cp.Orientation != null)
                {
                    TxVector tempVector = new TxVector(cp.Orientation);
                    tempCp.Orientation = tempVector;
                }
                tempCp.IsStopper = cp.IsStopper;
                tempCp.ConditionExpression = cp.ConditionExpression;
                tempCp.SkidObjectsList = cp.SkidObjectsList;
                tempCp.GhostSkidObjectsList = cp.GhostSkidObjectsList;
                tempCp.ControlPointType = cp.ControlPointType;
                _controlPointsList.Add(tempCp);
            }

        }

        /// <summary>
        /// called when changes in the control points are applied
        /// </summary>
        public void ApplyControlPointsChanges()
        {
            // Mirror of CancelControlPointChanges: it rebuilds the snapshot from the edit list so
            // that a later cancel restores this state.
            _tempControlPointsList.Clear();
            foreach (CApGenericConceptualConveyorControlPoint cp in _controlPointsList)
            {
                CApGenericConceptualConveyorControlPoint tempCp = new CApGenericConceptualConveyorControlPoint(_curve);
                tempCp.Name = cp.Name;
                tempCp.Speed = cp.Speed;
                tempCp.Point = cp.Point;
                if (cp.Orientation != null)
                {
                    TxVector tempVector = new TxVector(cp.Orientation);
                    tempCp.Orientation = tempVector;
                }
                tempCp.IsStopper = cp.IsStopper;
                tempCp.ConditionExpression = cp.ConditionExpression;
                tempCp.SkidObjectsList = cp.SkidObjectsList;
                tempCp.GhostSkidObjectsList = cp.GhostSkidObjectsList;
                tempCp.ControlPointType = cp.ControlPointType;
                _tempControlPointsList.Add(tempCp);
            }
        }
        /// <summary>
        /// delete an approximate curve that was replaced by an exact curve
        /// </summary>
        public void ClearExactGeometryForApproximateCurve()
        {
            // Only a polyline this class created is deleted; a curve the user picked is never
            // touched here.
            if (IsTemporaryCurve && Curve != null)
            {
                (Curve as ITxObject).Delete();
                Curve = null;
            }
        }

        /// <summary>
        /// calculates the direction from the curve, start and end points
        /// </summary>
        /// <returns>the direction</returns>
        private TxTransformation CalculateDirection()
        {
            TxTransformation direction = null;
            // Returns null when any input is missing, so callers and bindings must handle a null
            // Direction.
            if (_curve != null && _startPoint != null && _endPoint != null)
            {
                direction = new TxTransformation();
                // The frame is placed at the end point and oriented by the curve tangent found
                // there.
                direction.Translation = _endPoint;

                // Cosider the I,J,K axis direction in the coordinate system
                TxParameterizedPoint param = CApGCCUtils.GetParameterizedPointOnCurve(_curve, _endPoint);
                TxVector normDirection = _curve.GetTangentByParameter(param.TParam);
                normDirection.Normalize();

                // The two flags multiply. For example, reverse only gives K = (0,0,-1), while
                // reverse plus invert gives (0,0,1), the same as neither flag.
                int dir = _reverseDirection ? -1 : 1;
                int inv = _invertSegment ? -1 : 1;

                // Calculate the normal for calculating the orientation
                TxVector kVector = new TxVector(0, 0, dir * inv);

                // Calculate the rotation between the normal's
                TxRotation rotation = kVector.GetRotation(normDirection);

                // Apply the rotation to the direction
                direction *= rotation.ToMatrix();
            }

            return direction;
        }

        /// <summary>
        /// create an exact object from the approximate created object
        /// </summary>
        private ITx1Dimensional GenerateExactGeometryForApproximateCurve()
        {
            ClearExactGeometryForApproximateCurve();

            ITx1Dimensional approximatedCurve = null;
            // Returns null for non-geometry objects or when there is no parent, and the
            // CurveObject setter then leaves the temporary flag unchanged.
            if (CurveObject is ITxGeometry)
            {
                ITx1DimensionalGeometry geometryOj = CurveObject as ITx1DimensionalGeometry;

                // approximate creation will ignore hidden objects, so display it temporarily
                bool wasHidden = false;
                // The original visibility is saved so it can be restored once the points have been
                // read.
                if ((geometryOj as ITxDisplayableObject).Visibility == TxDisplayableObjectVisibility.Hidden)
                {
                    wasHidden = true;
                    (geometryOj as ITxDisplayableObject).Display();
                }

                TxVector[] points = geometryOj.Approximation.Points;

                // geometry approximation always creates the curve in the NULL coordinates
                // we need an approximated curve with exactly the same points, and thus we need to
                // close it if the original was closed
                if (geometryOj.IsApproximateCurveClosed())
                {
                    // Example: a closed 4-point approximation becomes 5 points, with point 4 equal
                    // to point 0.
                    Array.Resize(ref points, points.Length + 1);
                    points[points.Length - 1] = points[0];
                }

                // convert to world coordinates
                for (int i = 0; i < points.Count(); ++i)
                {
                    // Each point is moved from the object's local frame to world coordinates with
                    // the object's absolute location.
                    points[i] = (CurveObject as ITxLocatableObject).AbsoluteLocation.Transform(points[i]);
                }

                // return the object to hidden if that was its state
                if (wasHidden)
                {
                    (geometryOj as ITxDisplayableObject).Blank();
                }

                // The polyline is created under the parent component and then blanked, so it
                // serves only as a hidden path.
                TxPolylineCreationData polylineCreationData = new TxPolylineCreationData("", new ArrayList(points));
                polylineCreationData.SetAsDisplay();
                if (_parentComponent != null)
                {
                    approximatedCurve = _parentComponent.CreatePolyline(polylineCreationData);
                    (approximatedCurve as ITxDisplayableObject).Blank();
                }
            }

            return approximatedCurve;
        }

        /// <summary>
        /// populate the list of control points
        /// </summary>
        public void PopulateControlPoints()
        {
            // if the parent is a conveyor component fille the list
            ITxPlcGenericConveyor conveyor = _parentComponent as ITxPlcGenericConveyor;
            // Only a generic conveyor parent has stored control points; other parents leave both
            // lists untouched.
            if (conveyor != null)
            {
                TxPlcGenericConveyorPathCurve pathCurve = conveyor.PathCurve;

                // Only the edit list is cleared here; each stored point then adds one entry to
                // both lists.
                _controlPointsList.Clear();
                if (pathCurve.ControlPoints != null)
                {
                    foreach (TxPlcGenericConceptualConveyorControlPoint cp in pathCurve.ControlPoints)
                    {
                        CApGenericConceptualConveyorControlPoint conveyorCp = new CApGenericConceptualConveyorControlPoint(_curve);
                        CApGenericConceptualConveyorControlPoint conveyorTempCp = new CApGenericConceptualConveyorControlPoint(_curve);
                        conveyorCp.Name = cp.Name;
                        // With a negative stored speed the control point keeps its own default
                        // speed instead.
                        if (cp.Speed >= 0)    // when converting from tecnomatix negative value signifies null
                        {
                            conveyorCp.Speed = cp.Speed;
                        }
                        conveyorCp.Point = cp.RelativePosition.Translation;
                        if (cp.ConveyedObjectRelativeOrientation != null)
                        {
                            conveyorCp.Orientation = cp.ConveyedObjectRelativeOrientation.RotationRPY_XYZ;
                        }
                        conveyorCp.IsStopper = cp.IsStopper;
                        conveyorCp.ConditionExpression = cp.ConditionExpression;
                        if (cp.SkidsData != null)
                        {
                            // The edit copy always gets a list for pallet and conveyed object
                            // position points, even if none is stored. The snapshot copy below
                            // receives SkidsData as is, which may be null.
                            conveyorCp.SkidObjectsList = cp.SkidsData;
                        }
                        else if (cp.ControlPointType == TxConveyorControlPointType.Pallet || cp.ControlPointType == TxConveyorControlPointType.ConveyedObjectPosition)
                        {
                            conveyorCp.SkidObjectsList = new List<TxPlcControlPointSkidData>();
                        }
                        if (cp.ControlPointType == TxConveyorControlPointType.Pallet)     // advanced ghost skid handling
                        {
                            // Ghosts are created only for pallet points; other types keep their
                            // default ghost list.
                            conveyorCp.GhostSkidObjectsList = GenerateGhostSkidList(cp.SkidsData);
                        }
                        conveyorCp.ControlPointType = cp.ControlPointType;
                        conveyorTempCp.Name = cp.Name;
                        if (cp.Speed >= 0)    // when converting from tecnomatix negative value signifies null
                        {
                            conveyorTempCp.Speed = cp.Speed;
                        }
                        conveyorTempCp.Point = cp.RelativePosition.Translation;
                        if (cp.ConveyedObjectRelativeOrientation != null)
                        {
                            conveyorTempCp.Orientation = cp.ConveyedObjectRelativeOrientation.RotationRPY_XYZ;
                        }
                        conveyorTempCp.IsStopper = cp.IsStopper;
                        conveyorTempCp.ConditionExpression = cp.ConditionExpression;
                        conveyorTempCp.SkidObjectsList = cp.SkidsData;
                        conveyorTempCp.ControlPointType = cp.ControlPointType;
                        // Both copies share one ghost list, so deleting ghosts through either list
                        // affects the other.
                        conveyorTempCp.GhostSkidObjectsList = conveyorCp.GhostSkidObjectsList;

                        _controlPointsList.Add(conveyorCp);
                        _tempControlPointsList.Add(conveyorTempCp);


                    }
                }
            }
        
        }

        private List<ITxObject> GenerateGhostSkidList(List<TxPlcControlPointSkidData> skidObjectsList)
        {
            // Never returns null. A null input gives an empty list, and otherwise there is one
            // ghost for each skid entry, in order.
            List<ITxObject> ghostSkidList = null;
            ghostSkidList = new List<ITxObject>();
            if (skidObjectsList != null)
            { TxGhostSkidEx ghostSkid = new TxGhostSkidEx();
                foreach (TxPlcControlPointSkidData skidObject in skidObjectsList)
                {
                    ITxObject ghost = ghostSkid.CreateGhostSkid(skidObject.SkidObject, skidObject.RelativeSkidFrame);
                    ITxDisplayableObject ghostDisplayableObject = ghost as ITxDisplayableObject;
                    if (ghostDisplayableObject != null)
                    {
                        // Ghosts start hidden; only objects that are displayable can be blanked.
                        ghostDisplayableObject.Blank();
                    }
                    ghostSkidList.Add(ghost);
                }
            }
            return ghostSkidList;
        }
        #endregion

        #region PropertyChanged and NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {
            // Raised only when a handler is attached; the property name must match the public
            // property for bindings to refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
