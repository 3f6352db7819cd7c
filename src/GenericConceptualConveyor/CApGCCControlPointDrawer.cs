/*
 * Shows a conveyor control point in the 3D display as a manipulator holding two spheres at the
 * point, plus a display frame for its orientation when it has one, colored by state. The
 * constructor creates the manipulator and draws at once. Invalidate redraws everything,
 * UpdateOrientation only moves, creates or deletes the frame and recolors, and Clear removes the
 * spheres and deletes the frame. State holds the shown state, while a second field keeps the last
 * state set other than Selected, so RecoverState can restore it.
 */
using Tecnomatix.Engineering;

namespace SolroTor.GenericConceptualConveyor
{
    internal class CApGCCControlPointDrawer
    {
        #region Types

        public enum ControlPointDrawerState
        {
            Active,
            Disabled,
            Selected
        }

        #endregion

        #region Members
        /// <summary>
        /// Holds the sphere elements; SetColor relies on indexes 0 and 1 being the two spheres
        /// added in AddSphereElements.
        /// </summary>
        private TxManipulator _manipulator = null;
        private CApGenericConceptualConveyorControlPoint _controlPoint = null;
        private ControlPointDrawerState _state = ControlPointDrawerState.Active;
        /// <summary>
        /// Exists only while the control point has an orientation and is null otherwise.
        /// </summary>
        private TxFrame _orientationFrame = null;
        /// <summary>
        /// Last state set other than Selected; RecoverState copies it back into _state.
        /// </summary>
        private ControlPointDrawerState _currentState = ControlPointDrawerState.Active;

        private const double SPHERE_RADIUS_A = 3.0;
        private const double SPHERE_RADIUS_B = 8.0;
        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controlPoint"></param>
        /// <param name="state"></param>
        public CApGCCControlPointDrawer(CApGenericConceptualConveyorControlPoint controlPoint, ControlPointDrawerState state)
        {
            _controlPoint = controlPoint;
            _state = state;
            _currentState = state;
            // The manipulator is created with a default TxTransformation; the spheres carry their
            // own location.
            TxManipulatorCreationData data = new TxManipulatorCreationData(controlPoint.Name, new TxTransformation());
            _manipulator = TxApplication.ActiveDocument.PhysicalRoot.CreateManipulator(data);
            Draw();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Control point to draw, if changed invalidates drawing
        /// </summary>
        public CApGenericConceptualConveyorControlPoint ControlPoint
        {
            get
            {
                return _controlPoint;
            }
            set
            {
                _controlPoint = value;
                // Redraws and refreshes the display right away.
                this.Invalidate();
            }
        }

        /// <summary>
        /// State of drawing, if changed does not invalidate drawing
        /// </summary>
        public ControlPointDrawerState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Only the field changes here, and colors follow on the next Draw or
                // UpdateOrientation. Selected is never remembered: setting Active and then
                // Selected leaves the remembered state at Active.
                _state = value;
                if (_state != ControlPointDrawerState.Selected)
                {
                    _currentState = value;
                }
            }
        }

        /// <summary>
        /// The drawing Name
        /// </summary>
        public string Name
        {
            get
            {
                return _manipulator.Name;
            }
            set
            {
                _manipulator.Name = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Clear the drawing
        /// </summary>
        public void Clear()
        {
            if (_orientationFrame != null)
            {
                _orientationFrame.Delete();
                _orientationFrame = null;
            }
            // The manipulator itself is kept, so a later Invalidate can draw into it again.
            _manipulator.RemoveAllElements();
        }

        /// <summary>
        ///  If the drawing has already been created, update it orientation (if created) and color based on status
        /// </summary>
        public void UpdateOrientation()
        {
            this.CreateUpdateOrientationFrame();
            this.SetColor();
        }

        /// <summary>
        /// Invalidate the drawing
        /// </summary>
        /// <param name="invalidate">refresh the drawing</param>
        public void Invalidate(bool invalidate = true)
        {
            // Passing false redraws the elements without refreshing the display, so several
            // redraws can share one refresh.
            Draw();
            if (invalidate)
            {
                TxApplication.RefreshDisplay();
            }
        }

        /// <summary>
        /// Recover the drawing's state
        /// </summary>
        public void RecoverState()
        {
            // Only the state field changes; call Invalidate or UpdateOrientation to apply the
            // matching color.
            _state = _currentState;
        }
        #endregion

        #region Helper

        /// <summary>
        /// create the drawing
        /// </summary>
        private void Draw()
        {
            AddSphereElements();
            CreateUpdateOrientationFrame();
            SetColor();
        }

        /// <summary>
        /// Add the control point drawing's elements
        /// </summary>
        private void AddSphereElements()
        {
            TxTransformation sphereLocation = new TxTransformation();
            sphereLocation.Translation = _controlPoint.Point;

            // Old elements are removed first so that repeated draws do not stack spheres.
            _manipulator.RemoveAllElements();
            _manipulator.Name = _controlPoint.Name;

            // The smaller sphere is added with Unzoomable false and becomes element 0.
            TxManipulatorSphereElementData sphere = new TxManipulatorSphereElementData(sphereLocation, SPHERE_RADIUS_A);
            sphere.Emphasizable = false;
            sphere.Pickable = true;
            sphere.AntiAlias = true;
            sphere.Unzoomable = false;
            _manipulator.AddElement(sphere);

            // The larger sphere reuses the same location, is added with Unzoomable true and
            // becomes element 1.
            sphere = new TxManipulatorSphereElementData(sphereLocation, SPHERE_RADIUS_B);
            sphere.Emphasizable = false;
            sphere.Pickable = true;
            sphere.AntiAlias = true;
            sphere.Unzoomable = true;
            _manipulator.AddElement(sphere);
        }

        /// <summary>
        /// Create or update the drawings orientation arrow
        /// </summary>
        private void CreateUpdateOrientationFrame()
        {
            // A null orientation means there should be no frame, so any existing frame is deleted.
            if (_controlPoint.Orientation != null)
            {
                TxTransformation frameLocation = new TxTransformation();
                frameLocation.Translation = _controlPoint.Point;
                frameLocation.RotationRPY_XYZ = _controlPoint.Orientation;

                if (_orientationFrame != null)
                {
                    // An existing frame is moved rather than recreated on each update.
                    _orientationFrame.AbsoluteLocation = frameLocation;
                }
                else
                {
                    TxFrameCreationData frameData = new TxFrameCreationData(string.Empty, frameLocation);
                    frameData.SetAsDisplay();
                    _orientationFrame = TxApplication.ActiveDocument.PhysicalRoot.CreateFrame(frameData);
                }
            }
            else
            {
                if (_orientationFrame != null)
                {
                    _orientationFrame.Delete();
                    _orientationFrame = null;
                }
            }
        }

        /// <summary>
        /// Update the drawing's colors
        /// </summary>
        private void SetColor()
        {
            // The green start value is replaced in each of the three enum cases, so it only
            // applies to a value outside the enum.
            TxColor color = new TxColor(0, 144, 0);
            switch (_state)
            {
                case ControlPointDrawerState.Active:
                    color = TxColor.TxColorOrange;
                    break;
                case ControlPointDrawerState.Disabled:
                    color = TxColor.TxColorGray;
                    break;
                case ControlPointDrawerState.Selected:
                    color = TxColor.TxColorGreen;
                    break;
            }
            // Indexes 0 and 1 match the order in which AddSphereElements adds the spheres.
            _manipulator.SetElementColor(0, color);
            _manipulator.SetElementColor(1, color);

            if (_orientationFrame != null)
            {
                _orientationFrame.Color = color;
            }
        }
        #endregion

    }
}
