/*
 * Keeps the editable state of one control point on a conveyor curve and raises PropertyChanged on
 * most edits so a bound view can refresh. Setting Point also projects it onto the curve passed to
 * the constructor, which keeps ParameterizedPoint in step with the coordinates. Skids should be
 * added one at a time through AddItemToSkidObjectsList, because only that path creates previews.
 * The control point type must be set first, since a preview is built only when the skid is added.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.DataTypes;
using Tecnomatix.Engineering.DataTypes.Plc;
using EngineeringInternalExtension;

namespace SolroTor.GenericConceptualConveyor
{
    public class CApGenericConceptualConveyorControlPoint : INotifyPropertyChanged
    {
        private TxVector _point;
        private TxVector _orientation;
        private ITx1Dimensional _curve;
        private TxParameterizedPoint _parameterizedPoint;
        private double? _speed;
        private bool _isStopper;
        private bool _isOutOfCurve;
        private TxPlcExpression _conditionExpression;
        private List<TxPlcControlPointSkidData> _skidObjectsList;
        private TxConveyorControlPointType _controlPointType;
        private string _name = "";
        /// <summary>
        /// Holds one preview per skid added while the type was Skid, so its count can be lower than
        /// the skid list's.
        /// </summary>
        private List<ITxObject> _ghostSkidObjectsList = new List<ITxObject>();

        /// <summary>
        /// The curve may be null, and then setting Point never computes a parameterized point.
        /// </summary>
        public CApGenericConceptualConveyorControlPoint(ITx1Dimensional curve)
        {
            _curve = curve;
        }
        public TxParameterizedPoint ParameterizedPoint
        {
            get
            {
                return _parameterizedPoint;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }
        public TxVector Point
        {
            get
            {
                return _point;
            }
            set
            {
                _point = value;
                // Without a curve the previous ParameterizedPoint is kept, which is null until a
                // curve-based projection has run once.
                if (_curve != null)
                    _parameterizedPoint = CApGCCUtils.GetParameterizedPointOnCurve(_curve, _point);
                NotifyPropertyChanged("Point");
            }
        }
        public TxVector Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                _orientation = value;
                NotifyPropertyChanged("Orientation");
            }
        }
        public double? Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
                NotifyPropertyChanged("Speed");
            }
        }
        public bool IsStopper
        {
            get
            {
                return _isStopper;
            }
            set
            {
                _isStopper = value;
                NotifyPropertyChanged("IsStopper");
            }
        }
        public TxPlcExpression ConditionExpression
        {
            get
            {
                return _conditionExpression;
            }
            set
            {
                _conditionExpression = value;
                NotifyPropertyChanged("ConditionExpression");
            }
        }
        public bool IsOutOfCurve
        {
            get
            {
                return _isOutOfCurve;
            }
            set
            {
                _isOutOfCurve = value;
            }
        }
        public List<TxPlcControlPointSkidData> SkidObjectsList
        {
            get
            {
                return _skidObjectsList;
            }
            // Replacing the whole list leaves GhostSkidObjectsList untouched, so previews for the
            // old entries remain.
            set
            {
                _skidObjectsList = value;
                NotifyPropertyChanged("SkidObjectsList");
            }
        }
        /// <summary>
        /// The skids as the grid's Objects column shows them (see PointSkidConverter).
        /// </summary>
        public string Objects
        {
            get
            {
                return (string)new PointSkidConverter().Convert(_skidObjectsList, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            }
        }
        /// <summary>
        /// Appends one skid and, for Skid-type points, builds its preview from the skid object and
        /// the frame relative to the point.
        /// </summary>
        public void AddItemToSkidObjectsList(TxPlcControlPointSkidData item)
        {
            // The list is created lazily even when the item is null, so a null call can still
            // change SkidObjectsList from null to empty, without a notification.
            if (_skidObjectsList == null)
                _skidObjectsList = new List<TxPlcControlPointSkidData>();
            if (item != null)
            {
                _skidObjectsList.Add(item);
                // The type is read at add time only, so changing it later neither creates nor
                // removes previews for skids already in the list.
                if (_controlPointType == TxConveyorControlPointType.Skid)
                {
                    TxGhostSkidEx ghostSkid = new TxGhostSkidEx();
                    ITxObject ghost = ghostSkid.CreateGhostSkid(item.SkidObject, item.RelativeSkidFrame);
                    this.GhostSkidObjectsList.Add(ghost);
                }
                NotifyPropertyChanged("SkidObjectsList");
            }
        }
        public TxConveyorControlPointType ControlPointType
        {
            get
            {
                return _controlPointType;
            }
            // Changing the type does not rebuild previews for the existing skids.
            set
            {
                _controlPointType = value;
                NotifyPropertyChanged("SkidObjectsList");
            }
        }
        public List<ITxObject> GhostSkidObjectsList
        {
            get
            {
                return _ghostSkidObjectsList;
            }
            set
            {
                _ghostSkidObjectsList = value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The null check covers the case where nothing has subscribed yet, which would
            // otherwise raise a null reference exception.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                if (propertyName == "SkidObjectsList")
                    PropertyChanged(this, new PropertyChangedEventArgs("Objects"));
            }
        }
    }
}
