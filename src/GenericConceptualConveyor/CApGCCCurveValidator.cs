/*
 * Checks whether a picked object, or an object found by its name, can serve as a pick or drop
 * curve. An object passes only if it is a curve, arc, polyline, line or one-dimensional geometry
 * and is not self-intersecting. Plain one-dimensional geometry is tested through a temporary
 * blanked polyline, which is built from its approximation points by the geometry creation
 * component given to the constructor and then deleted. GetObject and IsValidText both resolve
 * names and then apply the same IsValidObject test.
 */
using EngineeringInternalExtension;

namespace SolroTor.GenericConceptualConveyor
{
    /// <summary>
    /// Validates Pick\Drop curves
    /// </summary>
    public class CApGCCCurveValidator : Tecnomatix.Engineering.Ui.ITxValidator
    {
        #region Members

        /// <summary>
        /// Creates the temporary polylines; when null, one-dimensional geometry objects always fail
        /// validation.
        /// </summary>
        private Tecnomatix.Engineering.ITxGeometryCreation _parentComponent;

        #endregion

        #region Ctor

        public CApGCCCurveValidator(Tecnomatix.Engineering.ITxGeometryCreation component)
        {
            _parentComponent = component;
        }

        #endregion

        #region ITxValidator Members

        public Tecnomatix.Engineering.ITxObject GetObject(string str)
        {
            Tecnomatix.Engineering.ITxObject result = null;
            Tecnomatix.Engineering.TxObjectList items = null;
            if (!string.IsNullOrEmpty(str))
            {
                // Several objects can share a name, so every match is collected.
                items = Tecnomatix.Engineering.TxApplication.ActiveDocument.GetObjectsByName(str);
            }
            if (items != null && items.Count > 0)
            {
                string message = null;
                // The first object that passes validation wins, and the error text of rejected
                // candidates is discarded.
                foreach (Tecnomatix.Engineering.ITxObject item in items)
                {
                    if (IsValidObject(item, out message))
                    {
                        result = item;
                        break;
                    }
                }
            }
            return result;
        }

        public string GetText(Tecnomatix.Engineering.ITxObject obj)
        {
            // A null object shows as an empty string.
            string result = string.Empty;
            if (obj != null)
            {
                result = obj.Name;
            }
            return result;
        }

        public bool IsValidObject(Tecnomatix.Engineering.ITxObject obj, out string errorMessage)
        {
            bool result = false;
            errorMessage = null;
            // A null object, such as an unresolved name from IsValidText, gets the invalid-curve
            // message.
            if (obj == null)
            {
                errorMessage = SolroTor.GenericConceptualConveyor.Resources.StringTable.INVALID_CURVE_ERROR;
            }
            else if (obj is Tecnomatix.Engineering.TxCurve || obj is Tecnomatix.Engineering.TxArc || obj is Tecnomatix.Engineering.TxPolyline || obj is Tecnomatix.Engineering.TxLine || obj is Tecnomatix.Engineering.Tx1DimensionalGeometry)
            {
                result = false;
                Tecnomatix.Engineering.ITx1DimensionalGeometry geometryObj = obj as Tecnomatix.Engineering.ITx1DimensionalGeometry;
                // An object that can be displayed is shown for the check and blanked again at the
                // end, so its display state is unchanged afterwards.
                bool isHidden = false;
                if ((geometryObj as Tecnomatix.Engineering.ITxDisplayableObject).Visibility == Tecnomatix.Engineering.TxDisplayableObjectVisibility.CanBeDisplayed)
                {
                    isHidden = true;
                    (geometryObj as Tecnomatix.Engineering.ITxDisplayableObject).Display();
                }
                // Geometry type objects don't know to declare if another level of the geometry is not self intersecting
                if (obj is Tecnomatix.Engineering.Tx1DimensionalGeometry)
                {
                    // Self-intersection is tested on a polyline rebuilt from this geometry's
                    // points.
                    Tecnomatix.Engineering.ITxGeometry tempCurve = CreateTempPolyLine(geometryObj);
                    if (tempCurve != null)
                    {
                        Tecnomatix.Engineering.ITx1DimensionalGeometry realPolyline = tempCurve as Tecnomatix.Engineering.ITx1DimensionalGeometry;
                        if (realPolyline != null)
                        {
                            result = !realPolyline.IsSelfInteresectingCurve();
                        }
                        // The temporary polyline is deleted right after the test so it does not
                        // stay in the document.
                        tempCurve.Delete();
                    }

                }
                else
                {
                    // A self-intersecting curve returns false with a null error message, unlike an
                    // object of the wrong type.
                    result = !geometryObj.IsSelfInteresectingCurve();
                }
                if (isHidden)
                {
                    (geometryObj as Tecnomatix.Engineering.ITxDisplayableObject).Blank();
                }
            }
            else
            {
                // Any other object type is rejected with the invalid-curve message.
                errorMessage = SolroTor.GenericConceptualConveyor.Resources.StringTable.INVALID_CURVE_ERROR;
            }
            return result;
        }

        public bool IsValidText(string text, out string errorMessage)
        {
            Tecnomatix.Engineering.ITxObject obj = GetObject(text);

            return IsValidObject(obj, out errorMessage);
        }

        #endregion

        #region Privates

        /// <summary>
        /// Creates a curve (to be deleted later) from the given curve
        /// </summary>
        /// <param name="obj">Curve to get points from</param>
        /// <returns></returns>
        private Tecnomatix.Engineering.ITxGeometry CreateTempPolyLine(Tecnomatix.Engineering.ITx1DimensionalGeometry obj)
        {
            // Stays null when there is no parent component, which makes the caller treat the
            // geometry as invalid.
            Tecnomatix.Engineering.ITxGeometry result = null;

            // The approximation points are copied into an unnamed polyline.
            Tecnomatix.Engineering.TxVector[] points = obj.Approximation.Points;
            Tecnomatix.Engineering.TxPolylineCreationData polyData = new Tecnomatix.Engineering.TxPolylineCreationData("", new System.Collections.ArrayList(points));
            if (_parentComponent != null)
            {
                // The new polyline is blanked and moved to the source object's absolute location
                // before it is returned.
                result = _parentComponent.CreatePolylineAsGeometry(polyData);
                (result as Tecnomatix.Engineering.ITxDisplayableObject).Blank();
                (result as Tecnomatix.Engineering.ITxLocatableObject).AbsoluteLocation = (obj as Tecnomatix.Engineering.ITxLocatableObject).AbsoluteLocation;
            }
            return result;
        }

        #endregion
    }
}
