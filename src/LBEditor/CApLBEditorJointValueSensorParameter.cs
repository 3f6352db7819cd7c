using System;
using System.Text;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace SolroTor.LBEditor
{ /// <summary>
    /// Represents an joint or pose sensor
    /// </summary>
    class CApLBEditorJointValueSensorParameter : CApLBEditorParameter
    {
        public CApLBEditorJointValueSensorParameter(CApLBEditorLB lb, string name, int index)
            : base(lb, name, index, TxPlcHardwareType.TxPlcHardwareType_DigitalInput)
        {
            if (lb.Joints != null && lb.Joints.Count > 0)
                Joint = lb.Joints[0];

            if (lb.Poses != null && lb.Poses.Count > 0)
                Pose = lb.Poses[0];

            string rangeLowDftValStr = CApLBEditorServices.GetResourceManager().GetString("JVS_RANGE_LOW_DEFAULT_VALUE");
            string rangeHighDftValStr = CApLBEditorServices.GetResourceManager().GetString("JVS_RANGE_HIGH_DEFAULT_VALUE");

            m_rangeLow = Double.Parse(rangeLowDftValStr); 
            m_rangeHigh = Double.Parse(rangeHighDftValStr);

            if (Joint == null)
                SensorApplyToType = SolroTor.LBEditor.SensorApplyToType.ToPose;
            else if (Joint.Type == TxJoint.TxJointType.TxJointType_Angular)
            {
                m_rangeLow = (m_rangeLow * System.Math.PI) / 180;
                m_rangeHigh = (m_rangeHigh * System.Math.PI ) / 180;
            }
        }

        public CApLBEditorJointValueSensorParameter(CApLBEditorLB lb, TxPlcLogicBehaviorAtPoseSensorParameter parameter, int index)
            : base(lb, parameter, index)
        {
            // init values
            if (parameter.SensorData.Joint != null)
                Joint = parameter.SensorData.Joint;
            else if (lb.Joints != null && lb.Joints.Count > 0)
                Joint = lb.Joints[0];

            if (parameter.SensorData.Pose != null)
                Pose = parameter.SensorData.Pose;
            else if (lb.Poses != null && lb.Poses.Count > 0)
                Pose = lb.Poses[0];

            SensorApplyToType = SolroTor.LBEditor.SensorApplyToType.ToJoint;
            if (parameter.SensorData.Joint == null)
                SensorApplyToType = SolroTor.LBEditor.SensorApplyToType.ToPose;

            m_rangeLow = (parameter.SensorData.RangeLow == null) ? 0 : (double)parameter.SensorData.RangeLow;
            m_rangeHigh = (parameter.SensorData.RangeHigh == null) ? 0 : (double)parameter.SensorData.RangeHigh;
            SensorType = GetTypesByValues(parameter.SensorData.RangeLow, parameter.SensorData.RangeHigh);
        }

        /// <summary>
        /// Returns a string that represents the parameter type caption
        /// </summary>
        override public string TypeCaption
        {
            get
            {
                return CApLBEditorServices.GetName(SensorsTypes.JointValueSensor) + " (" + HWType.ToString() + ")";
            }
        }

        /// <summary>
        /// Gets or sets the sensor type
        /// </summary>
        public SensorApplyToType SensorApplyToType { get; set; }

        /// <summary>
        /// Gets or sets the pose
        /// </summary>
        public TxPose Pose { get; set; }
        
        /// <summary>
        /// Gets or sets the joint
        /// </summary>
        public TxJoint Joint { get; set; }

        /// <summary>
        /// member for SensorType property
        /// </summary>
        private SensorType m_sensorType ;
        
        /// <summary>
        /// Gets or sets the sensor type
        /// </summary>
        public SensorType SensorType
        {
            get { return m_sensorType; }
            set 
            { 
                m_sensorType = value;
                // make sure high value is updated if needed
                if (SensorType == SolroTor.LBEditor.SensorType.Range && RangeLow > RangeHigh)
                    RangeLow = RangeHigh;

                NotifyPropertyChanged("SensorType");
            }
        }

        /// <summary>
        /// member for RangeLow property
        /// </summary>
        private double m_rangeLow;

        /// <summary>
        /// Gets or sets range low value
        /// </summary>
        public double RangeLow
        {
            get { return m_rangeLow / GetUnitsMultiplier(); }
            set
            {
                m_rangeLow = value * GetUnitsMultiplier();
                NotifyPropertyChanged("RangeLow");
            }
        }

        /// <summary>
        /// member for RangeHigh property
        /// </summary>
        private double m_rangeHigh;

        /// <summary>
        /// Gets or sets range high value
        /// </summary>
        public double RangeHigh
        {
            get { return m_rangeHigh / GetUnitsMultiplier(); }
            set
            {
                m_rangeHigh = value * GetUnitsMultiplier();
                NotifyPropertyChanged("RangeHigh");
            }
        }

        /// <summary>
        /// init the model element with param data. Called when ok is pressed
        /// </summary>
        override public void UpdateModel()
        {
            TxPlcLogicBehaviorAtPoseSensorParameter modelElement = (ModelElement as TxPlcLogicBehaviorAtPoseSensorParameter);


            base.UpdateModel();

            double? lowVal = m_rangeLow;
            double? highVal = m_rangeHigh;

            // set the value of high and low accourding to sensor type
            if (SensorType == SolroTor.LBEditor.SensorType.StepTo)
            {
                lowVal = null;
            }
            if (SensorType == SolroTor.LBEditor.SensorType.StepFrom)
            {
                highVal = null;
            }
            if (SensorType == SolroTor.LBEditor.SensorType.Pulse)
            {
                highVal = lowVal;
            }

            // check if need update
            if (modelElement.SensorData.Joint == Joint && modelElement.SensorData.Pose == Pose 
                && modelElement.SensorData.RangeLow == lowVal && modelElement.SensorData.RangeHigh == highVal)
                return;

            TxPlcLogicBehaviorAtPoseSensorData data = new TxPlcLogicBehaviorAtPoseSensorData();
            data.RangeLow = lowVal;
            data.RangeHigh = highVal;

            if (SensorApplyToType == SolroTor.LBEditor.SensorApplyToType.ToJoint)
                data.Joint = Joint;
            else
                data.Pose = Pose;

            data.RangeValue = 0.0;

            modelElement.SensorData = data;
        }

        /// <summary>
        /// Gets a value indicating whether model element need to be updated
        /// </summary>
        override public bool NeedUpdateModel
        {
            get
            {
                bool bNeedUpdate = base.NeedUpdateModel;

                if (!bNeedUpdate && LB.IsInModeling) // Try to update only if the parameter was added to the model
                {
                    TxPlcLogicBehaviorAtPoseSensorParameter modelElement = (ModelElement as TxPlcLogicBehaviorAtPoseSensorParameter);
                    if (modelElement != null)
                    {
                        double? lowVal = m_rangeLow;
                        double? highVal = m_rangeHigh;

                        // set the value of high and low accourding to sensor type
                        if (SensorType == SolroTor.LBEditor.SensorType.StepTo)
                        {
                            lowVal = null;
                        }
                        if (SensorType == SolroTor.LBEditor.SensorType.StepFrom)
                        {
                            highVal = null;
                        }
                        if (SensorType == SolroTor.LBEditor.SensorType.Pulse)
                        {
                            highVal = lowVal;
                        }

                        if ((SensorApplyToType == SolroTor.LBEditor.SensorApplyToType.ToJoint && modelElement.SensorData.Joint != Joint)
                            || (SensorApplyToType == SolroTor.LBEditor.SensorApplyToType.ToPose && modelElement.SensorData.Pose != Pose)
                            || modelElement.SensorData.RangeLow != lowVal || modelElement.SensorData.RangeHigh != highVal)
                            bNeedUpdate = true;
                    }
                }

                return bNeedUpdate;
            }
        }

        /// <summary>
        /// Return the SensorType by given values
        /// </summary>
        /// <param name="rangeLow">Low value</param>
        /// <param name="rangeHigh">High value</param>
        /// <returns></returns>
        private SensorType GetTypesByValues(double? rangeLow, double? rangeHigh)
        {
            SensorType ret;
            if (rangeLow == rangeHigh)
                ret = SolroTor.LBEditor.SensorType.Pulse;
            else
            {
                if (!rangeLow.HasValue)
                    ret = SolroTor.LBEditor.SensorType.StepTo;
                else
                {
                    if (!rangeHigh.HasValue)
                        ret = SolroTor.LBEditor.SensorType.StepFrom;
                    else
                        ret = SolroTor.LBEditor.SensorType.Range;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the multiplier value of current unit relevant to millimeter/degree.
        /// For example, if current linear unit is inch, the multiplier will be 25.4 since 1 inch equals to 25.4 mm
        /// If current angular unit is degree, the multiplier will be PI/180
        /// </summary>
        /// <returns></returns>
        private double GetUnitsMultiplier()
        {
            double ret = 1.0;

            if (this.SensorApplyToType == SolroTor.LBEditor.SensorApplyToType.ToJoint)
            {
                if (Joint.Type == TxJoint.TxJointType.TxJointType_Angular)
                    ret = GetAngularMultiplier(LB.AngularUnit);
                else
                    ret = GetLinearMultiplier(LB.LinearUnit);
            }
            else if (this.SensorApplyToType == SolroTor.LBEditor.SensorApplyToType.ToPose)
            {
                bool bHasAngular = false, bHasPrismatic = false;
                foreach (TxJoint curJoint in Pose.Device.AllJointsAfterCompilation)
                {
                    if (curJoint.Type == TxJoint.TxJointType.TxJointType_Angular)
                        bHasAngular = true;
                    else if (curJoint.Type == TxJoint.TxJointType.TxJointType_Prismatic)
                        bHasPrismatic = true;
                }

                // if pose has angular joint use angular unit
                if (bHasAngular)
                    ret = GetAngularMultiplier(LB.AngularUnit);
                else if (bHasPrismatic)
                    ret = GetLinearMultiplier(LB.LinearUnit);
                // otherwise default
            }

            return ret;
        }

        /// <summary>
        /// Returns the multiplier of given linear unit
        /// </summary>
        /// <param name="linearUnit"></param>
        /// <returns></returns>
        private double GetLinearMultiplier(TxLinearUnitEnumEx linearUnit)
        {
            double ret = 1.0;
            switch (linearUnit)
            {
                case TxLinearUnitEnumEx.TxLinearUnitEx_Millimeter:
                    ret = 1.0;
                    break;
                case TxLinearUnitEnumEx.TxLinearUnitEx_Centimeter:
                    ret = 10.0;
                    break;
                case TxLinearUnitEnumEx.TxLinearUnitEx_Meter:
                    ret = 1000.0;
                    break;
                case TxLinearUnitEnumEx.TxLinearUnitEx_Inch:
                    ret = 25.4;
                    break;
                case TxLinearUnitEnumEx.TxLinearUnitEx_Foot:
                    ret = 304.799988;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the multiplier of given angular unit
        /// </summary>
        /// <param name="angularUnit"></param>
        /// <returns></returns>
        private double GetAngularMultiplier(TxAngularUnitEnumEx angularUnit)
        {
            double ret = 1.0;
            switch (angularUnit)
            {
                case TxAngularUnitEnumEx.TxAngularUnitEx_Degree:
                    ret = (System.Math.PI) / 180;
                    break;
                case TxAngularUnitEnumEx.TxAngularUnitEx_Radian:
                    ret = 1.0;
                    break;
            }
            return ret;
        }
    }
}
