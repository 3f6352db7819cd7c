/*
 * Drives a dialog that either defines the first selected component as a generic conceptual
 * conveyor or edits one that already is. The constructor loads that selection into a
 * CApGCCGenericConceptualConveyorData object, and that object's PropertyChanged events redraw the
 * direction arrow and rebuild the control-point drawers. PickPoint arms picking in the 3D view and
 * records which point is being set. The next valid pick is projected onto the curve and used to
 * set the start or end, add one of three kinds of control point, or move the current one.
 * CreateUpdateConveyor writes everything in one undo transaction, and OnWindowClosing removes all
 * temporary graphics and subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using EngineeringInternalExtension;

namespace SolroTor.GenericConceptualConveyor
{
    using SolroTor.GenericConceptualConveyor.ConveyorJog;
    using SolroTor.GenericConceptualConveyor.Resources;
    using Tecnomatix.Engineering.DataTypes.Plc;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// View model for Generic conceptual conveyor UI.
    /// </summary>
    public class CApGCCGenericConceptualConveyorViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each notification delegate that takes an argument receives the affected control point as
        /// that argument, not the view model.
        /// </summary>
        public delegate void ControlPointAddedEventHandler(Object sender);
        public delegate void ControlPointEditedEventHandler(Object sender);
        public delegate void SkidControlPointAddedEventHandler(Object sender);
        public delegate void DeleteSkidsControlPointAddedEventHandler(Object sender);
        public delegate void PickListenerDeactivatedEventHandler();

        /// <summary>
        /// PickPoint turns its integer command parameter straight into this enum, so the declared
        /// order is part of the contract: 0 is Start, 2 is AddControl and 5 is
        /// AddDeleteSkidControl. Reordering or inserting values changes what existing parameters
        /// select.
        /// </summary>
        public enum CurvePoint
        {
            Start,
            End,
            AddControl,
            UpdateControl,
            AddSkidControl,
            AddDeleteSkidControl
        }

        /// <summary>
        /// The first item of the active selection when the dialog opened. It is renamed in create
        /// mode and cast to ITxPlcGenericConveyor in edit mode.
        /// </summary>
        private ITxObject _resource = null;
        private CApGCCGenericConceptualConveyorData _conveyorData = null;
        private ICommand _createUpdateCommand;
        private ICommand _setEndAsStartCommand;
        /// <summary>
        /// Like the other command fields, it is built on first access and then reused.
        /// </summary>
        private ICommand _pickPointCommand;
        /// <summary>
        /// The mode chosen by the last PickPoint call. The pick handler and CreateCurvedArrow read
        /// it to decide what the next picked point means.
        /// </summary>
        private CurvePoint _currentCurvePoint;
        private TxPickListener _pickListener;
        private CApGCCDirectionDrawer _directionDrawer;
        /// <summary>
        /// True when the selected resource already was an ITxPlcGenericConveyor at construction. It
        /// chooses between updating that conveyor and defining a new one.
        /// </summary>
        private bool _isEditMode;
        /// <summary>
        /// Holds one drawer per entry of ConveyorData.ControlPointsList. Entries are matched by
        /// FindControlPointDrawer, so every add or remove of a point must add or remove its drawer
        /// too.
        /// </summary>
        private List<CApGCCControlPointDrawer> _controlPointsDrawerList;
        /// <summary>
        /// Guards the pick listener handlers so they are never attached twice or detached when
        /// absent.
        /// </summary>
        private bool _isPickListenerSubscribed = false;

        /// <summary>
        /// The data of the conveyor being created or edited.
        /// </summary>
        public CApGCCGenericConceptualConveyorData ConveyorData
        {
            get
            {
                return _conveyorData;
            }
            set
            {
                _conveyorData = value;
                NotifyPropertyChanged("ConveyorData");
            }
        }

        /// <summary>
        /// Action to execute when closing the window.
        /// </summary>
        public System.Action CloseAction { get; set; }

        /// <summary>
        /// Command for create Update button.
        /// </summary>
        public ICommand CreateUpdateCommand
        {
            get
            {
                // The lambda ignores any command parameter and runs CreateUpdateConveyor.
                return _createUpdateCommand ?? (_createUpdateCommand = new CommandHandler(() => CreateUpdateConveyor(), true));
            }
        }

        public ICommand PickPointCommand
        {
            get
            {
                // The command parameter is forwarded unchanged to PickPoint, which expects
                // something Convert.ToInt32 can read as a CurvePoint ordinal.
                return _pickPointCommand ?? (_pickPointCommand = new CommandHandler(point => PickPoint(point), true));
            }
        }

        public ICommand SetEndAsStartCommand
        {
            get
            {
                return _setEndAsStartCommand ?? (_setEndAsStartCommand = new CommandHandler(() => SetEndAsStart(), true));
            }
        }

        /// <summary>
        /// raised when the pick Point method is executed
        /// </summary>
        public event ControlPointAddedEventHandler ControlPointAdded;

        /// <summary>
        /// raised when the control point is edited
        /// </summary>
        public event ControlPointEditedEventHandler ControlPointEdited;

        /// <summary>
        /// raised when the skid control point is being added
        /// </summary>
        public event SkidControlPointAddedEventHandler SkidControlPointAdded;

        /// <summary>
        /// raised when the delete skid control point is being added
        /// </summary>
        public event DeleteSkidsControlPointAddedEventHandler DeleteSkidsControlPointAdded;

        /// <summary>
        /// raised when the pick listener is deactivated
        /// </summary>
        public event PickListenerDeactivatedEventHandler PickListenerDeactivated;

        /// <summary>
        /// Constructor. Loads the conveyor data of the selected resource.
        /// </summary>
        public CApGCCGenericConceptualConveyorViewModel()
        {
            // Picks are taken at item level. The raw pick location is projected onto the curve
            // later in the Picked handler.
            _pickListener = new TxPickListener();
            _pickListener.PickLevel = TxPickLevel.TxPickLevel_Item;
            _directionDrawer = new CApGCCDirectionDrawer();

            // Only the first selected item is used, so the selection must hold at least one item
            // when the dialog opens.
            _resource = TxApplication.ActiveSelection.GetItems()[0];
            if (_resource is ITxPlcGenericConveyor)
            {
                // Both branches build the data the same way. Only edit mode also draws the
                // direction arrow at once from the stored start, end and direction.
                ConveyorData = new CApGCCGenericConceptualConveyorData(_resource as ITxGeometryCreation);

                _isEditMode = true;
                _directionDrawer.CreateCurvedArrow(ConveyorData.Curve, ConveyorData.StartPoint, ConveyorData.EndPoint, ConveyorData.ReverseDirection, ConveyorData.InvertSegment, ConveyorData.Direction);
            }
            else
            {
                ConveyorData = new CApGCCGenericConceptualConveyorData(_resource as ITxGeometryCreation);
                _isEditMode = false;
            }

            // Drawers are created Active for every loaded point. They are not checked against the
            // curve here.
            DrawControlPointsOnCurve();

            // The name is copied from the resource after construction, so in create mode the model
            // object's own name is the default.
            ConveyorData.Name = _resource.Name;
            // The handler is attached last, so the initial ConveyorData and Name assignments above
            // do not trigger arrow redraws or control-point rebuilds.
            _conveyorData.PropertyChanged += _ConveyorData_PropertyChanged;
        }
        /// <summary>
        /// Converts the dialog's control points into API control points in list order. When
        /// allPoints is false, points flagged IsOutOfCurve are left out, so they are dropped when
        /// the conveyor is written.
        /// </summary>
        private IEnumerable<TxPlcGenericConceptualConveyorControlPoint> GetConveyorDataControlPointsDefinition(bool allPoints = false)
        {
            List<TxPlcGenericConceptualConveyorControlPoint> resultControlPoints = new List<TxPlcGenericConceptualConveyorControlPoint>();
            if (ConveyorData.ControlPointsList.Count > 0)
            {
                foreach (CApGenericConceptualConveyorControlPoint controlpoint in ConveyorData.ControlPointsList)
                {
                    if ((!controlpoint.IsOutOfCurve) || allPoints)
                    {
                        TxTransformation controlPointTransformation = new TxTransformation();
                        // Only the point's position is carried in the transformation. Its rotation
                        // is left at the TxTransformation default.
                        controlPointTransformation.Translation = controlpoint.Point;

                        // When Speed has no value, the fixed number -999999 is passed in its
                        // place. The type given here is replaced further down by the point's own
                        // ControlPointType.
                        TxPlcGenericConceptualConveyorControlPoint cp = new TxPlcGenericConceptualConveyorControlPoint(controlpoint.Name, controlPointTransformation,
                            controlpoint.Speed.HasValue ? controlpoint.Speed.Value : -999999, TxConveyorControlPointType.TxConveyorControlPointType_StandardControlPoint);

                        // The conveyed-object orientation is assigned only when the point has one.
                        // Otherwise the property keeps whatever the API constructor set.
                        if (controlpoint.Orientation != null)
                        {
                            TxTransformation conveyedObjectRelativeOrientation = new TxTransformation();
                            conveyedObjectRelativeOrientation.RotationRPY_XYZ = controlpoint.Orientation;
                            cp.ConveyedObjectRelativeOrientation = conveyedObjectRelativeOrientation;
                        }
                        cp.IsStopper = controlpoint.IsStopper;
                        cp.ConditionExpression = controlpoint.ConditionExpression;
                        // The skid list is assigned as the same reference the dialog point holds,
                        // not a copy made here.
                        cp.SkidsData = controlpoint.SkidObjectsList;
                        cp.ControlPointType = controlpoint.ControlPointType;

                        

                        resultControlPoints.Add(cp);
                    }
                }
            }
            return resultControlPoints;
        }
        /// <summary>
        /// Creates or updates the conveyor with values in viewmodel.
        /// </summary>
        private void CreateUpdateConveyor()
        {
            // Proceeds when no simulation is running (result None) or when the user chose OK and
            // the simulation was paused. Cancel leaves the conveyor untouched and the dialog open.
            if (CheckForRunningSimulation() != MessageBoxResult.Cancel)
            {
                CApGCCGenericConceptualConveyorData conveyorData = _conveyorData;

                // Start and end are passed to the API as pure translations built from the picked
                // points.
                TxTransformation startTransformation = new TxTransformation();
                startTransformation.Translation = ConveyorData.StartPoint;

                TxTransformation endTransformation = new TxTransformation();
                endTransformation.Translation = ConveyorData.EndPoint;

                // Edit mode changes the existing conveyor's properties in place. Create mode turns
                // the component into a new conveyor. Both write inside a transaction that ends in
                // finally, so a failure still closes the undo step.
                if (_isEditMode)
                {

                    // Close the JOG window associated to the conveyor
                    CApConveyorJogManager.CloseWindowIfOpened(_resource as ITxPlcGenericConveyor);

                    TxApplication.ActiveUndoManager.StartTransaction();
                    try
                    {
                        // The whole path curve is replaced, including its control points, rather
                        // than patched point by point.
                        ITxPlcGenericConveyor conveyor = _resource as ITxPlcGenericConveyor;
                        // Casting CurveObject to ITx1DimensionalGeometry throws if the chosen
                        // curve object does not implement it.
                        TxPlcGenericConveyorPathCurve pathCurve = new TxPlcGenericConveyorPathCurve((ITx1DimensionalGeometry)ConveyorData.CurveObject, startTransformation, endTransformation, ConveyorData.Direction);
                        IEnumerable<TxPlcGenericConceptualConveyorControlPoint> cps = GetConveyorDataControlPointsDefinition();
                        pathCurve.ControlPoints = cps;
                        conveyor.PathCurve = pathCurve;
                        conveyor.Name = ConveyorData.Name;
                        // Which tolerance is assigned first depends on which Can-check passes. If
                        // neither check passes, both tolerances keep their current values, while
                        // speed and skid type below are still written.
                        if (conveyor.CanSetConveyorMovingSurfaceCollisionTolerance(ConveyorData.CollisionTolerance)) // The collision fault is supported
                        {
                            conveyor.MovingSurfaceCollisionTolerance = ConveyorData.CollisionTolerance;
                            conveyor.MovingSurfaceSensitivity = ConveyorData.ConveyingTolerance;
                        }
                        else if (conveyor.CanSetConveyorMovingSurfaceSensitivity(ConveyorData.ConveyingTolerance)) // Only the conveyor fault is supported
                        {
                            conveyor.MovingSurfaceSensitivity = ConveyorData.ConveyingTolerance;
                            conveyor.MovingSurfaceCollisionTolerance = ConveyorData.CollisionTolerance;
                        }
                        conveyor.MaxSpeed = ConveyorData.Speed;
                        
                        // Speed and the skid surface flag are written regardless of which
                        // tolerance branch ran.
                        conveyor.IsSkidSurfaceType = ConveyorData.IsSkid;
                    }
                    finally
                    {
                        TxApplication.ActiveUndoManager.EndTransaction();
                    }
                }
                else
                {
                    TxApplication.ActiveUndoManager.StartTransaction();
                    try
                    {
                        // The name is written only when it differs, so an unchanged name adds no
                        // rename to the transaction.
                        if (_resource.Name != ConveyorData.Name)
                        {
                            _resource.Name = ConveyorData.Name;
                        }
                        TxPlcGenericConceptualCurvePathData pathCurve = new TxPlcGenericConceptualCurvePathData((ITx1DimensionalGeometry)ConveyorData.CurveObject, startTransformation, endTransformation, ConveyorData.Direction);
                        IEnumerable<TxPlcGenericConceptualConveyorControlPoint> cps = GetConveyorDataControlPointsDefinition();
                        pathCurve.ControlPoints = cps;

                        // Besides the two tolerances and the skid flag, the surface data is given
                        // two fixed values, 100.0 and 10.0, taken as they stand.
                        TxPlcGenericConceptualSurfaceData surfaceData = new TxPlcGenericConceptualSurfaceData(100.0, 10.0, ConveyorData.ConveyingTolerance, ConveyorData.CollisionTolerance, ConveyorData.IsSkid);
                        TxPlcGenericConceptualCreationData conveyorCreationData = new TxPlcGenericConceptualCreationData(pathCurve, surfaceData, ConveyorData.Speed);

                        // Requires the resource to be an ITxComponent. The returned conveyor is
                        // not used further in this method.
                        ITxPlcGenericConveyor conveyor = (_resource as ITxComponent).DefineAsGenericConceptualConveyor(conveyorCreationData);
                    }
                    finally
                    {
                        TxApplication.ActiveUndoManager.EndTransaction();
                    }
                }

                // Closes the window only after the transaction has ended. OnWindowClosing then
                // removes the temporary graphics.
                CloseAction();
            }
        }

        private void ClearControlPointsDrawerList(bool refresh = true)
        {
            // Clears each drawer's graphics before emptying the list, so no drawn marker is left
            // without an owner.
            foreach (CApGCCControlPointDrawer drawer in _controlPointsDrawerList)
            {
                drawer.Clear();
            }

            _controlPointsDrawerList.Clear();
        }

        private void SetEndAsStart()
        {
            // Copies the start point to the end. The arrow is then rebuilt and every control point
            // is re-checked against the new segment.
            ConveyorData.EndPoint = ConveyorData.StartPoint;

            //re-calculate curved arrow 
            _directionDrawer.CreateCurvedArrow(_conveyorData.Curve, _conveyorData.StartPoint, _conveyorData.EndPoint, _conveyorData.ReverseDirection, _conveyorData.InvertSegment, _conveyorData.Direction);
            
            DisableControlPointsOutOfCurve();
        }

        private void DrawControlPointsOnCurve()
        {
            // Replaces the drawer list with a new one. Callers clear the old drawers first so
            // their graphics are removed.
            _controlPointsDrawerList = new List<CApGCCControlPointDrawer>();

            foreach (CApGenericConceptualConveyorControlPoint controlPoint in _conveyorData.ControlPointsList)
            {
                CApGCCControlPointDrawer controlPointDrawer = new CApGCCControlPointDrawer(controlPoint, CApGCCControlPointDrawer.ControlPointDrawerState.Active);
                _controlPointsDrawerList.Add(controlPointDrawer);
            }

            // One display refresh follows all drawers being created.
            TxApplication.RefreshDisplay();
        }


        /// <summary>
        /// Invalidate Curved Arrow, Control Points and unsubscribe for events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            //Delete the ghosts skids
            DeleteGhosSkidControlPoint(_conveyorData.ControlPointsList.ToList());
            _directionDrawer.RemoveCurvedArrow();
            // Teardown removes the arrow and approximate-curve helper geometry, then detaches both
            // event sources and clears all point drawers. One refresh at the end shows the result.
            _conveyorData.ClearExactGeometryForApproximateCurve();
            _conveyorData.PropertyChanged -= _ConveyorData_PropertyChanged;
            UnsubscribeForPickListener();
            ClearControlPointsDrawerList();
            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// Checks all points to see if they are all on curve.
        /// </summary>
        public void CheckAllControlPointsOnCurve()
        {
            // Assumes the Curve object also implements ITx1DimensionalGeometry and
            // ITxDisplayableObject. If it is not displayable, no point's IsOutOfCurve flag
            // changes.
            ITx1Dimensional newcurve = _conveyorData.Curve;
            ITx1DimensionalGeometry curveToCheck = newcurve as ITx1DimensionalGeometry;

            TxTransformation startCurvePoint = new TxTransformation();
            startCurvePoint.Translation = _conveyorData.StartPoint;

            TxTransformation endCurvePoint = new TxTransformation();
            endCurvePoint.Translation = _conveyorData.EndPoint;

            IEnumerable<TxPlcGenericConceptualConveyorControlPoint> controlpoints = GetConveyorDataControlPointsDefinition(true);
            // Holds each point's position in list order. The results from ArePointsOnCurve are
            // read back by the same index.
            TxTransformation[] cPoints = new TxTransformation[_conveyorData.ControlPointsList.Count];

            int index = 0;
            foreach (CApGenericConceptualConveyorControlPoint controlPoint in _conveyorData.ControlPointsList)
            {
                TxTransformation point = new TxTransformation();
                point.Translation = controlPoint.Point;
                cPoints[index] = point;
                ++index;
            }

            // Starts as Hidden so the restore step at the end only runs when the curve really was
            // hidden and was shown here.
            TxDisplayableObjectVisibility visibility = TxDisplayableObjectVisibility.Hidden;

            ITxDisplayableObject visibleCurveToCheck = curveToCheck as ITxDisplayableObject;
            if (visibleCurveToCheck != null)
            {
                visibility = visibleCurveToCheck.Visibility;

                // The curve is shown only for the duration of the check and then blanked again, so
                // its visibility is the same after the call as before.
                if (visibility == TxDisplayableObjectVisibility.Hidden)
                {
                    // Make the object visible so that you can pick it.
                    visibleCurveToCheck.Display();
                }

                // The check is limited to the segment from StartPoint to EndPoint in the current
                // Direction, not to the whole curve.
                List<bool> areOnCurve = curveToCheck.ArePointsOnCurve(startCurvePoint, endCurvePoint, _conveyorData.Direction, cPoints);

                // Flags are updated only when one result came back for each point. On a count
                // mismatch every point keeps its previous IsOutOfCurve value.
                if (_conveyorData.ControlPointsList.Count == areOnCurve.Count())
                {
                    index = 0;
                    foreach (CApGenericConceptualConveyorControlPoint controlPoint in _conveyorData.ControlPointsList)
                    {
                        if (areOnCurve[index])
                        {
                            controlPoint.IsOutOfCurve = false;
                        }
                        else
                        {
                            controlPoint.IsOutOfCurve = true;
                        }
                        ++index;
                    }
                }

                if (visibility == TxDisplayableObjectVisibility.Hidden)
                {
                    // Hide it back
                    visibleCurveToCheck.Blank();
                }
            }
        }

        /// <summary>
        /// Checks a control point to see if it is on curve or not.
        /// </summary>
        /// <param name="cp"> The control point to check </param>
        public void CheckControlPointOnCurve(CApGenericConceptualConveyorControlPoint cp)
        {
            // Same method as CheckAllControlPointsOnCurve, applied to the single point cp: it
            // shows a hidden curve temporarily, tests against the start–end segment, and changes
            // the flag only if a result came back.
            ITx1Dimensional newcurve = _conveyorData.Curve;
            ITx1DimensionalGeometry curveToCheck = newcurve as ITx1DimensionalGeometry;

            TxTransformation startCurvePoint = new TxTransformation();
            startCurvePoint.Translation = _conveyorData.StartPoint;

            TxTransformation endCurvePoint = new TxTransformation();
            endCurvePoint.Translation = _conveyorData.EndPoint;

            TxTransformation[] cPoints = new TxTransformation[1];
            TxTransformation point = new TxTransformation();
            point.Translation = cp.Point;
            cPoints[0] = point;

            TxDisplayableObjectVisibility visibility = TxDisplayableObjectVisibility.Hidden;

            ITxDisplayableObject visibleCurveToCheck = curveToCheck as ITxDisplayableObject;
            if (visibleCurveToCheck != null)
            {
                visibility = visibleCurveToCheck.Visibility;

                if (visibility == TxDisplayableObjectVisibility.Hidden)
                {
                    // Make the object visible so that you can pick it.
                    visibleCurveToCheck.Display();
                }

                List<bool> areOnCurve = curveToCheck.ArePointsOnCurve(startCurvePoint, endCurvePoint, _conveyorData.Direction, cPoints);

                if (areOnCurve.Count > 0)
                {
                    if (areOnCurve[0])
                    {
                        cp.IsOutOfCurve = false;
                    }
                    else
                    {
                        cp.IsOutOfCurve = true;
                    }
                }

                if (visibility == TxDisplayableObjectVisibility.Hidden)
                {
                    // Hide it back
                    visibleCurveToCheck.Blank();
                }
            }
        }

        /// <summary>
        /// Disables the control point if is out of curve.
        /// </summary>
        /// <param name="cp"></param>
        protected void DisableControlPointIfOutOfCurve(CApGenericConceptualConveyorControlPoint cp, bool invalidate = true)
        {
            // A point with no drawer is ignored. Otherwise the drawer becomes Active when the
            // point is on the segment and Disabled when it is off it.
            CApGCCControlPointDrawer controlPointDrawer = FindControlPointDrawer(cp);
            if (controlPointDrawer != null)
            {
                if (!cp.IsOutOfCurve)
                {
                    controlPointDrawer.State = CApGCCControlPointDrawer.ControlPointDrawerState.Active;
                }
                else
                {
                    controlPointDrawer.State = CApGCCControlPointDrawer.ControlPointDrawerState.Disabled;
                }

                controlPointDrawer.Invalidate(invalidate);
            }
        }

        /// <summary>
        /// Checks CPs on curves and enables/disables them respectively.
        /// </summary>
        protected void DisableControlPointsOutOfCurve()
        {
            // Flags all points first and then restyles every drawer with invalidate set to false.
            // The display is refreshed once after the loop.
            CheckAllControlPointsOnCurve();
            foreach (CApGenericConceptualConveyorControlPoint controlPoint in _conveyorData.ControlPointsList)
            {
                DisableControlPointIfOutOfCurve(controlPoint, false);
            }

            TxApplication.RefreshDisplay();
        }


        protected void _ConveyorData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new curve or a change to either direction flag alters the arrow's shape, so it is
            // redrawn from the current start, end and flags.
            if (e.PropertyName == "CurveObject" || e.PropertyName == "ReverseDirection" || e.PropertyName == "InvertSegment")
            {
                _directionDrawer.CreateCurvedArrow(_conveyorData.Curve, _conveyorData.StartPoint, _conveyorData.EndPoint, _conveyorData.ReverseDirection, _conveyorData.InvertSegment, _conveyorData.Direction);
            }

            // A direction change can move points onto or off the active segment, so every point is
            // re-checked. A curve change clears the points instead, below.
            if (e.PropertyName == "ReverseDirection" || e.PropertyName == "InvertSegment")
            {
                DisableControlPointsOutOfCurve();
            }

            if (e.PropertyName == "CurveObject")
            {
                // A new curve drops all existing points and their drawers. The stored points of
                // the conveyor are restored only when the new curve has the same Id as the curve
                // already on the parent conveyor.
                ClearControlPointsDrawerList();
                _conveyorData.ClearControlPoints();

                // In create mode the parent is not an ITxPlcGenericConveyor, so after a curve
                // change the point list stays empty.
                ITxPlcGenericConveyor conveyor = _conveyorData.ParentComponent as ITxPlcGenericConveyor;
                CApGCCGenericConceptualConveyorData conveyorData = sender as CApGCCGenericConceptualConveyorData;
                if (conveyorData != null && conveyor != null)
                {
                    if (conveyor.PathCurve.Curve.Id == conveyorData.Curve.Id)
                    {
                        _conveyorData.PopulateControlPoints();
                    }
                }

                // Rebuilds drawers for whatever points remain. After a curve change that is either
                // none or the conveyor's restored points.
                DrawControlPointsOnCurve();
            }
        }

        /// <summary>
        /// Notifies whoever is subscribed that the pick listener was deactivated.
        /// </summary>
        protected void NotifyPickListenerDeactivated()
        {
            if (PickListenerDeactivated != null)
            {
                PickListenerDeactivated();
            }
        }

        /// <summary>
        /// Subscribes for pick events and sets the curve point currently being edited.
        /// </summary>
        /// <param name="point"> Curve point being edited (Start, End, ControlPoint) </param>
        public void PickPoint(object point)
        {
            // The parameter is an ordinal, for example 2 becomes AddControl. Unsubscribing before
            // subscribing leaves exactly one set of handlers attached whatever the previous state.
            _currentCurvePoint = (CurvePoint)Convert.ToInt32(point);
            UnsubscribeForPickListener();
            SubscribeForPickListener();
        }

        /// <summary>
        /// Subscribes for pick events.
        /// </summary>
        private void SubscribeForPickListener()
        {
            if (!_isPickListenerSubscribed)
            {
                _pickListener.Picked += _pickListener_Picked;
                _pickListener.Deactivated += _pickListener_Deactivated;
                _isPickListenerSubscribed = true;
            }
        }

        /// <summary>
        /// Unsubscribes from pick events.
        /// </summary>
        public void UnsubscribeForPickListener()
        {
            if (_isPickListenerSubscribed)
            {
                _pickListener.Picked -= _pickListener_Picked;
                _pickListener.Deactivated -= _pickListener_Deactivated;
                _isPickListenerSubscribed = false;
            }
        }

        protected void _pickListener_Picked(object sender, TxPickListener_PickedEventArgs args)
        {
            // Picks without a location are ignored, and the listener stays armed.
            if (args.Location != null)
            {
                // The pick is snapped to the nearest curve point. A null projection or a pick that
                // fails IsValidPick keeps the listener armed so the user can pick again.
                TxVector pointOnCurve = CApGCCUtils.GetPointOnCurve(_conveyorData.Curve, args.Location.Translation);

                if (pointOnCurve != null && IsValidPick(pointOnCurve))
                {
                    // For every mode that adds a point, the point is created, subscribers are
                    // notified and then the point is moved into curve order. Subscribers therefore
                    // see the point before it takes its sorted position.
                    switch (_currentCurvePoint)
                    {
                        case CurvePoint.AddControl:
                            {
                                CreateControlPoint(pointOnCurve);
                                NotifyControlPointAdded(_conveyorData.CurrentCotrolPoint);
                                PutItemInSortedSource(_conveyorData.CurrentCotrolPoint);
                            }
                            break;
                        case CurvePoint.AddSkidControl:
                            {
                                CreateSkidControlPoint(pointOnCurve);
                                NotifySkidControlPointAdded(_conveyorData.CurrentCotrolPoint);
                                PutItemInSortedSource(_conveyorData.CurrentCotrolPoint);
                            }
                            break;
                        case CurvePoint.AddDeleteSkidControl:
                            {
                                CreateDeleteSkidsControlPoint(pointOnCurve);
                                NotifyDeleteSkidsControlPointAdded(_conveyorData.CurrentCotrolPoint);
                                PutItemInSortedSource(_conveyorData.CurrentCotrolPoint);
                            }
                            break;
                        case CurvePoint.UpdateControl:
                            {
                                UpdateControlPointCoordinates(pointOnCurve);
                            }
                            break;
                        case CurvePoint.Start:
                        case CurvePoint.End:
                            {
                                CreateCurvedArrow(pointOnCurve);
                            }
                            break;
                    }

                    // The listener is unsubscribed after each accepted pick, so each PickPoint
                    // call yields at most one accepted point.
                    UnsubscribeForPickListener();
                }
            }
        }

        private void _pickListener_Deactivated(object sender, TxPickListener_DeactivatedEventArgs args)
        {
            // Only forwards the event. The handlers stay attached until an accepted pick, the next
            // PickPoint call or window closing.
            NotifyPickListenerDeactivated();
        }

        private MessageBoxResult CheckForRunningSimulation()
        {
            // None means no simulation was running. Otherwise the user's OK or Cancel is returned,
            // and OK also pauses the player.
            MessageBoxResult result = MessageBoxResult.None;

            TxSimulationPlayer simulationPlayer = TxApplication.ActiveDocument.SimulationPlayer;
            if (simulationPlayer.IsSimulationRunning())
            {
                result = MessageBox.Show(StringTable.SIMULATION_PAUSE_WARNING_MESSAGE, StringTable.SIMULATION_PAUSE_WARNING_CAPTION, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);

                if (result == MessageBoxResult.OK)
                {
                    simulationPlayer.Pause();
                }
            }

            return result;
        }

        #region Conveyor Data Control Points methods

        /// <summary>
        /// Creates a control point at the given point.
        /// </summary>
        /// <param name="pointOnCurve"></param>
        private void CreateControlPoint(TxVector pointOnCurve)
        {
            // The new point becomes CurrentCotrolPoint. The name uses the count before the add, so
            // three existing points give "CP_3".
            _conveyorData.CurrentCotrolPoint = new CApGenericConceptualConveyorControlPoint(_conveyorData.Curve);
            _conveyorData.CurrentCotrolPoint.Name = "CP_" + _conveyorData.ControlPointsList.Count.ToString();
            _conveyorData.CurrentCotrolPoint.Point = pointOnCurve;
            _conveyorData.CurrentCotrolPoint.Speed = null;

            // The drawer is registered before the point joins the list, so
            // DisableControlPointIfOutOfCurve below can find it.
            CApGCCControlPointDrawer controlPointDrawer = new CApGCCControlPointDrawer(_conveyorData.CurrentCotrolPoint, CApGCCControlPointDrawer.ControlPointDrawerState.Active);
            _controlPointsDrawerList.Add(controlPointDrawer);


            _conveyorData.ControlPointsList.Add(_conveyorData.CurrentCotrolPoint);

            // The new point is checked at once, so a pick outside the start–end segment is added
            // but drawn as Disabled.
            CheckControlPointOnCurve(_conveyorData.CurrentCotrolPoint);
            DisableControlPointIfOutOfCurve(_conveyorData.CurrentCotrolPoint, true);
        }

        /// <summary>
        /// Creates a skid control point at the given point.
        /// </summary>
        /// <param name="pointOnCurve"></param>
        private void CreateSkidControlPoint(TxVector pointOnCurve)
        {
            // Same steps as CreateControlPoint, except the point starts with an empty skid list
            // and is typed as a start-load point.
            _conveyorData.CurrentCotrolPoint = new CApGenericConceptualConveyorControlPoint(_conveyorData.Curve);
            _conveyorData.CurrentCotrolPoint.Name = "CP_" + _conveyorData.ControlPointsList.Count.ToString();
            _conveyorData.CurrentCotrolPoint.Point = pointOnCurve;
            _conveyorData.CurrentCotrolPoint.Speed = null;
            _conveyorData.CurrentCotrolPoint.SkidObjectsList = new List<TxPlcControlPointSkidData>();
            _conveyorData.CurrentCotrolPoint.ControlPointType = TxConveyorControlPointType.TxConveyorControlPointType_StartLoadPoint;

            CApGCCControlPointDrawer controlPointDrawer = new CApGCCControlPointDrawer(_conveyorData.CurrentCotrolPoint, CApGCCControlPointDrawer.ControlPointDrawerState.Active);
            _controlPointsDrawerList.Add(controlPointDrawer);


            _conveyorData.ControlPointsList.Add(_conveyorData.CurrentCotrolPoint);

            CheckControlPointOnCurve(_conveyorData.CurrentCotrolPoint);
            DisableControlPointIfOutOfCurve(_conveyorData.CurrentCotrolPoint, true);
        }
        private void CreateDeleteSkidsControlPoint(TxVector pointOnCurve)
        {
            // Same steps as CreateSkidControlPoint, except the point is typed as an end-load
            // point.
            _conveyorData.CurrentCotrolPoint = new CApGenericConceptualConveyorControlPoint(_conveyorData.Curve);
            _conveyorData.CurrentCotrolPoint.Name = "CP_" + _conveyorData.ControlPointsList.Count.ToString();
            _conveyorData.CurrentCotrolPoint.Point = pointOnCurve;
            _conveyorData.CurrentCotrolPoint.Speed = null;
            _conveyorData.CurrentCotrolPoint.SkidObjectsList = new List<TxPlcControlPointSkidData>();
            _conveyorData.CurrentCotrolPoint.ControlPointType = TxConveyorControlPointType.TxConveyorControlPointType_EndLoadPoint;

            CApGCCControlPointDrawer controlPointDrawer = new CApGCCControlPointDrawer(_conveyorData.CurrentCotrolPoint, CApGCCControlPointDrawer.ControlPointDrawerState.Active);
            _controlPointsDrawerList.Add(controlPointDrawer);


            _conveyorData.ControlPointsList.Add(_conveyorData.CurrentCotrolPoint);

            CheckControlPointOnCurve(_conveyorData.CurrentCotrolPoint);
            DisableControlPointIfOutOfCurve(_conveyorData.CurrentCotrolPoint, true);
        }
        /// <summary>
        /// Orders points by their curve parameter TParam, in descending order when ReverseDirection
        /// is set. InvertSegment plays no part in this order.
        /// </summary>
        private List<CApGenericConceptualConveyorControlPoint> getSortedControlPointsByCurveOrientation()
        {
            if (_conveyorData.ReverseDirection)
            {
                return _conveyorData.ControlPointsList.OrderByDescending(c => c.ParameterizedPoint.TParam).ToList();
            }
            return _conveyorData.ControlPointsList.OrderBy(c => c.ParameterizedPoint.TParam).ToList();
        }
        private void PutItemInSortedSource(CApGenericConceptualConveyorControlPoint item)
        {
            // Moves one item straight to its sorted index. For example, with A(0.1), B(0.5) and a
            // new C(0.3) at index 2, the sorted order A, C, B puts C at 1, so Move(2, 1) is
            // called. Only this item moves, which assumes the rest of the list was already in
            // order.
            int currentPosition = _conveyorData.ControlPointsList.IndexOf(item);
            int finalPosition = getSortedControlPointsByCurveOrientation().IndexOf(item);
            _conveyorData.ControlPointsList.Move(currentPosition, finalPosition);
        }
        /// <summary>
        /// Updates a control point coordinates.
        /// </summary>
        /// <param name="pointOnCurve"> The new coordinates for the control point. </param>
        private void UpdateControlPointCoordinates(TxVector pointOnCurve)
        {
            // Requires CurrentCotrolPoint to be set before an UpdateControl pick. The point is
            // moved, re-sorted, re-checked and restyled with no per-drawer invalidation, and the
            // display is refreshed once before subscribers are told.
            _conveyorData.CurrentCotrolPoint.Point = pointOnCurve;
            //Items must be sorted to update his position and directionDrawer arrow
            PutItemInSortedSource(_conveyorData.CurrentCotrolPoint);

            CheckControlPointOnCurve(_conveyorData.CurrentCotrolPoint);
            DisableControlPointIfOutOfCurve(_conveyorData.CurrentCotrolPoint, false);
            UpdateControlPointDrawer(_conveyorData.CurrentCotrolPoint, false);

            TxApplication.RefreshDisplay();

            NotifyControlPointEdited(_conveyorData.CurrentCotrolPoint);

        }

        #endregion

        /// <summary>
        /// Set a specific point on curve (start or end);
        /// </summary>
        /// <param name="pointOnCurve"> The point to set. </param>
        private void CreateCurvedArrow(TxVector pointOnCurve)
        {
            // Only the Start and End modes change a point. Other modes leave both points as they
            // are but still redraw the arrow and re-check every control point.
            switch (_currentCurvePoint)
            {
                case CurvePoint.Start:
                    _conveyorData.StartPoint = pointOnCurve;
                    break;
                case CurvePoint.End:
                    _conveyorData.EndPoint = pointOnCurve;
                    break;
            }

            //calculate curved arrow 
            _directionDrawer.CreateCurvedArrow(_conveyorData.Curve, _conveyorData.StartPoint, _conveyorData.EndPoint, _conveyorData.ReverseDirection, _conveyorData.InvertSegment, _conveyorData.Direction);
            
            DisableControlPointsOutOfCurve();
        }

        /// <summary>
        /// Checks if a pick point is valid.
        /// </summary>
        /// <param name="pointOnCurve"> The coordinates of the pick point.</param>
        /// <returns></returns>
        private bool IsValidPick(TxVector pointOnCurve)
        {
            bool isValid = true;

            // On a closed curve every pick is accepted. On an open curve the start must stay
            // before the end in parameter order, and that order flips when exactly one of
            // ReverseDirection and InvertSegment is set.
            if (!CApGCCUtils.IsClosedCurve(_conveyorData.Curve))
            {
                bool shouldInvertPoints = _conveyorData.ReverseDirection ^ _conveyorData.InvertSegment;
                TxParameterizedPoint newPoint = CApGCCUtils.GetParameterizedPointOnCurve(_conveyorData.Curve, pointOnCurve);
                switch (_currentCurvePoint)
                {
                    case CurvePoint.Start:
                    {
                        TxParameterizedPoint endPoint = CApGCCUtils.GetParameterizedPointOnCurve(_conveyorData.Curve, _conveyorData.EndPoint);
                        // With no inversion and the end at TParam 0.8, a start picked at 0.3 gives
                        // false ^ true, so it is valid. With inversion the same pick is rejected.
                        // A start at exactly the end's TParam is rejected without inversion and
                        // accepted with it.
                        isValid = shouldInvertPoints ^ (endPoint.TParam > newPoint.TParam);
                        break;
                    }

                    case CurvePoint.End:
                    {
                        TxParameterizedPoint startPoint = CApGCCUtils.GetParameterizedPointOnCurve(_conveyorData.Curve, _conveyorData.StartPoint);
                        // With no inversion and the start at 0.2, an end picked at 0.6 gives false
                        // ^ true, so it is valid. With inversion only ends at or before the start
                        // pass.
                        isValid = shouldInvertPoints ^ (startPoint.TParam < newPoint.TParam);
                        break;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Deletes control points.
        /// </summary>
        /// <param name="controlPoints"> A list of control points.</param>
        public void DeleteControlPoints(List<CApGenericConceptualConveyorControlPoint> controlPoints)
        {
            // Each point's ghost skid objects are deleted and its ghost list set to null. The
            // point and its drawer are then removed if the point is still in the data list. Points
            // not in the list only lose their ghosts.
            foreach (CApGenericConceptualConveyorControlPoint controlPoint in controlPoints)
            {
                if (controlPoint.GhostSkidObjectsList != null)
                {
                    foreach (ITxObject ghostSkidObject in controlPoint.GhostSkidObjectsList)
                    {
                        ghostSkidObject.Delete();
                    }

                    controlPoint.GhostSkidObjectsList.Clear();
                    controlPoint.GhostSkidObjectsList = null;
                }

                if (_conveyorData.ControlPointsList.Contains(controlPoint))
                {
                    DeleteControlPointDrawer(controlPoint);
                    _conveyorData.ControlPointsList.Remove(controlPoint);
                }
            }

            TxApplication.RefreshDisplay();
        }


        /// <summary>
        /// Deletes Ghos Skid control point.
        /// </summary>
        public void DeleteGhosSkidControlPoint(List<CApGenericConceptualConveyorControlPoint> controlPoints)
        {
            // Deletes the ghost skid objects and empties each list, but keeps the list object and
            // the points themselves. OnWindowClosing relies on this to clean up without changing
            // the data.
            foreach (CApGenericConceptualConveyorControlPoint controlPoint in controlPoints)
            {
                if (controlPoint.GhostSkidObjectsList != null)
                {
                    foreach (ITxObject ghostSkidObject in controlPoint.GhostSkidObjectsList)
                    {
                        ghostSkidObject.Delete();
                    }

                    controlPoint.GhostSkidObjectsList.Clear();
                }
            }

            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// Sets the selected control point to selected status.
        /// </summary>
        /// <param name="controlPoint"> Control point selected. </param>
        public void SetControlPointSelectionState(CApGenericConceptualConveyorControlPoint controlPoint, bool invalidate = true)
        {
            // Marks the drawer Selected. RestoreControlPointsSelectionState later undoes this
            // through RecoverState.
            CApGCCControlPointDrawer controlPointDrawer = FindControlPointDrawer(controlPoint);
            if (controlPointDrawer != null)
            {
                controlPointDrawer.State = CApGCCControlPointDrawer.ControlPointDrawerState.Selected;
                controlPointDrawer.Invalidate(invalidate);
            }
        }

        /// <summary>
        /// Updates the control point name.
        /// </summary>
        /// <param name="controlPoint"> Control point with the new name. </param>
        public void UpdateControlPointDrawerName(CApGenericConceptualConveyorControlPoint controlPoint)
        {
            CApGCCControlPointDrawer controlPointDrawer = FindControlPointDrawer(controlPoint);
            if (controlPointDrawer != null)
            {
                // Only the drawer's label changes here. The point's own Name must already hold the
                // new value.
                controlPointDrawer.Name = controlPoint.Name;
            }
        }

        /// <summary>
        /// Restores selected control points state.
        /// </summary>
        public void RestoreControlPointsSelectionState(bool invalidate = true)
        {
            // Only drawers currently Selected are restored, so Disabled or Active drawers are left
            // as they are.
            foreach (CApGCCControlPointDrawer controlPointDrawer in _controlPointsDrawerList)
            {
                if (controlPointDrawer.State == CApGCCControlPointDrawer.ControlPointDrawerState.Selected)
                {                    
                    controlPointDrawer.RecoverState();
                    controlPointDrawer.Invalidate(invalidate);
                }
            }
        }

        /// <summary>
        /// Calls the validate control points function.
        /// </summary>
        public void ApplyControlPointsChanges()
        {
            _conveyorData.ApplyControlPointsChanges();
        }

        /// <summary>
        /// Cancels the control points changes and fetches data from the curve.
        /// </summary>
        public void RestoreControlPointsfromCurve()
        {
            // Reverts the points in the data, drops the current point, then rebuilds all drawers
            // as Active. Off-segment points are disabled again by the final re-check.
            _conveyorData.CancelControlPointChanges();
            _conveyorData.CurrentCotrolPoint = null;
            ClearControlPointsDrawerList(false);
            DrawControlPointsOnCurve();
            DisableControlPointsOutOfCurve();
        }

        /// <summary>
        /// Invalidates the drawer of a control point.
        /// </summary>
        /// <param name="controlPoint"> Control point whose drawer is invalidated. </param>
        public void UpdateControlPointDrawer(CApGenericConceptualConveyorControlPoint controlPoint, bool invalidate = true)
        {
            // Does nothing when the point has no drawer.
            CApGCCControlPointDrawer controlPointDrawer = FindControlPointDrawer(controlPoint);
            if (controlPointDrawer != null)
            {
                controlPointDrawer.Invalidate(invalidate);
            }
        }

        /// <summary>
        /// Updates the orientation arrow.
        /// </summary>
        /// <param name="controlPoint"> Control point with an updated orientation. </param>
        public void UpdateControlPointOrientationDrawer(CApGenericConceptualConveyorControlPoint controlPoint)
        {
            CApGCCControlPointDrawer controlPointDrawer = FindControlPointDrawer(controlPoint);
            if (controlPointDrawer != null)
            {
                // Only refreshes the drawn orientation. The new orientation must already be on the
                // control point.
                controlPointDrawer.UpdateOrientation();
            }
        }

        /// <summary>
        /// Fixes positions front to back. When item k is moved, items 0 to k-1 are already in
        /// place, so the move only shifts later items. For example, C, A, B sorted to A, B, C gives
        /// Move(1, 0) and then Move(2, 1).
        /// </summary>
        public void SortControlPointsList()
        {
            List<CApGenericConceptualConveyorControlPoint> sortedControlPointsList;
            sortedControlPointsList = getSortedControlPointsByCurveOrientation();

            foreach (CApGenericConceptualConveyorControlPoint controlPoint in sortedControlPointsList)
            {
                int currentPosition = _conveyorData.ControlPointsList.IndexOf(controlPoint);
                int finalPosition = sortedControlPointsList.IndexOf(controlPoint);
                _conveyorData.ControlPointsList.Move(currentPosition, finalPosition);
            }
        }

        /// <summary>
        /// Deletes control point drawer.
        /// </summary>
        /// <param name="controlPoint"> Control point to delete. </param>
        private void DeleteControlPointDrawer(CApGenericConceptualConveyorControlPoint controlPoint)
        {
            // Clears the drawer's graphics before removing it, so nothing stays drawn. A point
            // with no drawer is ignored.
            CApGCCControlPointDrawer controlPointDrawer = FindControlPointDrawer(controlPoint);

            if (controlPointDrawer != null)
            {
                controlPointDrawer.Clear();
                _controlPointsDrawerList.Remove(controlPointDrawer);
            }
        }

        /// <summary>
        /// Finds the control point drawer corresponding to a control point.
        /// </summary>
        /// <param name="controlPoint"> The control point to be searched for. </param>
        /// <returns> The control point drawer, null if not found. </returns>
        private CApGCCControlPointDrawer FindControlPointDrawer(CApGenericConceptualConveyorControlPoint controlPoint)
        {
            // Returns the first drawer whose ControlPoint compares equal with ==, or null. The
            // cost grows linearly with the number of points.
            foreach (CApGCCControlPointDrawer controlPointDrawer in _controlPointsDrawerList)
            {
                if (controlPointDrawer.ControlPoint == controlPoint)
                {
                    return controlPointDrawer;
                }
            }

            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies whoever is subscribed for a specific property change.
        /// </summary>
        /// <param name="propertyName">The property that changed.</param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Raising is skipped when nobody has subscribed, so setting ConveyorData in the
            // constructor is safe before any view binds.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Notifies whoever is subscribed to create a new control point with a name editing.
        /// </summary>
        /// <param name="point"></param>
        protected void NotifyControlPointAdded(CApGenericConceptualConveyorControlPoint point)
        {
            // Each of these notifiers passes the control point as the single argument and does
            // nothing when there are no subscribers.
            if (ControlPointAdded != null)
            {
                ControlPointAdded(point);
            }
        }

        /// <summary>
        /// Notifies whoever is subscribed when a control point was edited. 
        /// </summary>
        /// <param name="point"></param>
        protected void NotifyControlPointEdited(CApGenericConceptualConveyorControlPoint point)
        {
            if (ControlPointEdited != null)
            {
                ControlPointEdited(point);
            }
        }

        /// <summary>
        /// Notifies whoever is subscribed to create a new skid control point with a name editing.
        /// </summary>
        /// <param name="point"></param>
        protected void NotifySkidControlPointAdded(CApGenericConceptualConveyorControlPoint point)
        {
            if (SkidControlPointAdded != null)
            {
                SkidControlPointAdded(point);
            }
        }
        /// <summary>
        /// Raised after an end-load point is created by a pick. As with the other add
        /// notifications, it fires before the point is moved into curve order.
        /// </summary>
        protected void NotifyDeleteSkidsControlPointAdded(CApGenericConceptualConveyorControlPoint point)
        {
            if (DeleteSkidsControlPointAdded != null)
            {
                DeleteSkidsControlPointAdded(point);
            }
        }
    }
}
