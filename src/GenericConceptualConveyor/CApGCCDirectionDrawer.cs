using EngineeringInternalExtension;

namespace SolroTor.GenericConceptualConveyor
{
    /// <summary>
    /// Draws conveyor's direction using curved arrow
    /// </summary>
    internal class CApGCCDirectionDrawer
    {
        #region Members

        private Tecnomatix.Engineering.TxManipulator _manipulator;
        private Tecnomatix.Engineering.ITx1Dimensional _curve;
        private Tecnomatix.Engineering.TxColor _arrowColor;
        private const int STEP_SENSITIVITY_FACTOR = 800;
        private System.Collections.Generic.List<Tecnomatix.Engineering.TxVector> _approxPoints;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates an instance of the direction drawing resource
        /// </summary>
        public CApGCCDirectionDrawer()
        {
            Tecnomatix.Engineering.TxManipulatorCreationData manipulatorData = new Tecnomatix.Engineering.TxManipulatorCreationData("ConveyorDirection", new Tecnomatix.Engineering.TxTransformation());
            _manipulator = Tecnomatix.Engineering.TxApplication.ActiveDocument.PhysicalRoot.CreateManipulator(manipulatorData);
            _arrowColor = new Tecnomatix.Engineering.TxColor(255, 255, 0);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Draws a curved arrow on the given curve between the given points
        /// </summary>
        /// <param name="curve">Curve to draw the arrow on</param>
        /// <param name="startPoint">Start point on the given curve</param>
        /// <param name="endPoint">End point on the given curve</param>
        /// <param name="reverseDirection">Shows if direcdtion of order of points should be reversed</param>
        /// <param name="invertSegment">Shows if start and end points are on the inverted segment of the cyclic curve</param>
        public void CreateCurvedArrow(Tecnomatix.Engineering.ITx1Dimensional curve, Tecnomatix.Engineering.TxVector startPoint, Tecnomatix.Engineering.TxVector endPoint, bool reverseDirection, bool invertSegment, Tecnomatix.Engineering.TxTransformation direction)
        {
            RemoveCurvedArrow();

            if (curve != null)
            {
                _curve = curve;
                _approxPoints = GetAproximationPoints(curve, startPoint, endPoint, direction);
                bool needToAddPoints = reverseDirection ^ invertSegment;
                for (int i = 0; i < _approxPoints.Count - 1; i++)
                {
                    AddLineElement(_approxPoints[i], _approxPoints[i + 1]);
                }
                double maxParam = GetMaxTParam(curve);

                Tecnomatix.Engineering.TxParameterizedPoint endPointParam = CApGCCUtils.GetParameterizedPointOnCurve(curve, endPoint);
                Tecnomatix.Engineering.TxVector startConeTranslation = null;
                if (needToAddPoints)
                {
                    startConeTranslation = curve.GetPointByParameter(endPointParam.TParam + 0.01 <= maxParam ? endPointParam.TParam + 0.01 : (endPointParam.TParam + 0.01 - maxParam));

                }
                else
                {
                    startConeTranslation = curve.GetPointByParameter(endPointParam.TParam - 0.01 >= 0 ? endPointParam.TParam - 0.01 : (maxParam + (endPointParam.TParam - 0.01)));

                }
                Tecnomatix.Engineering.TxTransformation startConeTransformation = new Tecnomatix.Engineering.TxTransformation();
                startConeTransformation.Translation = startConeTranslation;

                double curveLength = curve.Length();
                Tecnomatix.Engineering.TxVector endConeTranslation = endPointParam.Point;
                Tecnomatix.Engineering.TxVector connection = endConeTranslation - startConeTranslation;
                connection.Normalize();

                AddConeElement(endConeTranslation - connection * curveLength / 30.0, endConeTranslation);

                Tecnomatix.Engineering.TxApplication.RefreshDisplay();
            }
        }

        /// <summary>
        /// Removes cone and curve objects
        /// </summary>
        public void RemoveCurvedArrow()
        {
            if (_curve != null)
            {
                (_curve as Tecnomatix.Engineering.ITxDisplayableObject).StopEmphasizeObject(_arrowColor, EngineeringInternalExtension.TxColorEmphasizePriority.TX_CEP_CRITICAL);
                _manipulator.RemoveAllElements();
                Tecnomatix.Engineering.TxApplication.RefreshDisplay();
            }
        }

        /// <summary>
        /// Checks if current point is on the part of the curve to be drawn
        /// </summary>
        /// <param name="curve">Curve to check</param>
        /// <param name="startPoint">Start point of the curve interval</param>
        /// <param name="endPoint">End point of the curve interval</param>
        /// <param name="currentPoint">Point to check</param>
        /// <param name="reverseDirection">Show if direction should be reversed</param>
        /// <param name="invertSegment">Shows if start and end point are on the inverted segment of the cyclic curve</param>
        /// <returns>true if current point is on the curve interval</returns>
        public bool CheckIfPointsOnCurve(Tecnomatix.Engineering.ITx1Dimensional curve, Tecnomatix.Engineering.TxVector startPoint, Tecnomatix.Engineering.TxVector endPoint, Tecnomatix.Engineering.TxVector currentPoint, bool reverseDirection, bool invertSegment, Tecnomatix.Engineering.TxTransformation direction)
        {
            bool pointOnCurve = false;
            Tecnomatix.Engineering.TxParameterizedPoint currentParameterizedPoint = curve.GetPointProjection(currentPoint);
            for (int i = 0; i < _approxPoints.Count - 1; i++)
            {
                Tecnomatix.Engineering.TxParameterizedPoint startAproxPoint = curve.GetPointProjection(_approxPoints[i]);
                Tecnomatix.Engineering.TxParameterizedPoint endAproxPoint = curve.GetPointProjection(_approxPoints[i + 1]);
                if ((reverseDirection && !invertSegment) || (invertSegment && !reverseDirection))
                {
                    Tecnomatix.Engineering.TxParameterizedPoint temp = startAproxPoint;
                    startAproxPoint = endAproxPoint;
                    endAproxPoint = temp;
                }
                if (startAproxPoint.TParam <= currentParameterizedPoint.TParam && endAproxPoint.TParam >= currentParameterizedPoint.TParam)
                {
                    pointOnCurve = true;
                }
            }
            return pointOnCurve;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds line element into manipulator
        /// </summary>
        /// <param name="startPoint">Start point for line</param>
        /// <param name="endPoint">End point for line</param>
        private void AddLineElement(Tecnomatix.Engineering.TxVector startPoint, Tecnomatix.Engineering.TxVector endPoint)
        {
            Tecnomatix.Engineering.TxManipulatorLineElementData lineElement = new Tecnomatix.Engineering.TxManipulatorLineElementData(new Tecnomatix.Engineering.TxTransformation(), startPoint, endPoint);
            lineElement.Color = _arrowColor;
            lineElement.LineWidth = 3;
            lineElement.AlwaysOnTop = false;
            lineElement.Pickable = false;
            _manipulator.AddElement(lineElement);
        }

        /// <summary>
        /// Adds cone element into manipulator
        /// </summary>
        /// <param name="startPoint">Start point of the cone</param>
        /// <param name="endPoint">End point of the cone</param>
        private void AddConeElement(Tecnomatix.Engineering.TxVector startPoint, Tecnomatix.Engineering.TxVector endPoint)
        {
            double height = CApGCCUtils.CalculateDistance(startPoint, endPoint);

            double radiusWidth = height / 3;
            Tecnomatix.Engineering.TxManipulatorConeElementData coneElement = new Tecnomatix.Engineering.TxManipulatorConeElementData(new Tecnomatix.Engineering.TxTransformation(), startPoint, endPoint, radiusWidth);
            coneElement.Color = _arrowColor;
            coneElement.AlwaysOnTop = false;
            _manipulator.AddElement(coneElement);
        }

        /// <summary>
        /// Approximates curve point coordinates from the given start and end points
        /// </summary>
        /// <param name="curve">Curve to approximate from</param>
        /// <param name="startPoint">Start point on the given curve</param>
        /// <param name="endPoint">End point on the given curve</param>
        public System.Collections.Generic.List<Tecnomatix.Engineering.TxVector> GetAproximationPoints(Tecnomatix.Engineering.ITx1Dimensional curve, Tecnomatix.Engineering.TxVector startPoint, Tecnomatix.Engineering.TxVector endPoint, Tecnomatix.Engineering.TxTransformation direction)
        {
            Tecnomatix.Engineering.TxTransformation pickPointTransformation = new Tecnomatix.Engineering.TxTransformation();
            pickPointTransformation.Translation = startPoint;
            Tecnomatix.Engineering.TxTransformation dropPointTransformation = new Tecnomatix.Engineering.TxTransformation();
            dropPointTransformation.Translation = endPoint;
            Tecnomatix.Engineering.DataTypes.Plc.TxPlcGenericConveyorPathCurve pointsVertices = new Tecnomatix.Engineering.DataTypes.Plc.TxPlcGenericConveyorPathCurve(curve as Tecnomatix.Engineering.ITx1DimensionalGeometry, pickPointTransformation, dropPointTransformation, direction);
            System.Collections.Generic.List<Tecnomatix.Engineering.TxVector> aproximatedPoints = pointsVertices.GetCalculatedOrderedVertices();
            System.GC.KeepAlive(pointsVertices);
            return aproximatedPoints;
        }

        /// <summary>
        /// Gets maximum index of the curve
        /// </summary>
        /// <param name="curve">Curve to get index from</param>
        /// <returns>Maximum index for the given curve</returns>
        private double GetMaxTParam(Tecnomatix.Engineering.ITx1Dimensional curve)
        {
            Tecnomatix.Engineering.TxParameterizedPoint paramPoint = CApGCCUtils.GetParameterizedPointOnCurve(curve, curve.GetPointByLengthAlongTheCurve(curve.StartPoint, curve.Length() * 0.98));
            return paramPoint.TParam;
        }

        #endregion
    }
}
