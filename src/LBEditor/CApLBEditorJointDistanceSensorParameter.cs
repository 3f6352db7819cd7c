using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// Represents an joint sensor
    /// </summary>
    class CApLBEditorJointDistanceSensorParameter : CApLBEditorParameter
    {
        public CApLBEditorJointDistanceSensorParameter(CApLBEditorLB lb, String name, int index)
            : base(lb, name, index, TxPlcHardwareType.TxPlcHardwareType_GenericIO)
        {
            if (lb.Joints != null && NonOccupiedJoints.Count > 0)
                Joint = NonOccupiedJoints[0];
        }

        public CApLBEditorJointDistanceSensorParameter(CApLBEditorLB lb, TxPlcLogicBehaviorJointDistanceSensorParameter parameter, int index)
            : base(lb, parameter, index)
        {
            if (parameter.SensorData.Joint != null)
                this.Joint = parameter.SensorData.Joint;

            this.HWType = parameter.SensorData.HardwareType;            
        }

        /// <summary>
        /// member for HWType property
        /// </summary>
        private TxPlcHardwareType m_hwType;

        /// <summary>
        /// Gets or sets the hardware type
        /// </summary>
        override public TxPlcHardwareType HWType
        {
            get { return m_hwType; }
            set 
            {
                m_hwType = value;
                NotifyPropertyChanged("TypeCaption");
            }
        }
        
        /// <summary>
        /// Returns a string that represents the parameter type caption
        /// </summary>
        override public string TypeCaption
        {
            get
            {
                return CApLBEditorServices.GetName(SensorsTypes.JointDistanceSensor) + " (" + HWType.ToString() + ")";
            }
        }

        /// <summary>
        /// Returns the list of joint that can be occupied
        /// </summary>
        public List<TxJoint> NonOccupiedJoints
        {
            get
            {
                List<TxJoint> joints = new List<TxJoint>(LB.Joints);

                foreach (CApLBEditorParameter param in LB.Parameters)
                {
                    if (param is CApLBEditorJointDistanceSensorParameter && param != this)
                        joints.RemoveAll(x => x == (param as CApLBEditorJointDistanceSensorParameter).Joint);
                }

                return joints;
            }
        }

        /// <summary>
        /// Gets or sets the joint
        /// </summary>
        public TxJoint Joint { get; set; }

        /// <summary>
        /// init the model element with param data. Called when ok is pressed
        /// </summary>
        override public void UpdateModel()
        {
            TxPlcLogicBehaviorJointDistanceSensorParameter modelElement = (ModelElement as TxPlcLogicBehaviorJointDistanceSensorParameter);

            base.UpdateModel();

            // check if need update
            if (modelElement.SensorData.Joint == Joint && modelElement.SensorData.HardwareType == HWType)
                return;

            modelElement.SensorData = new TxPlcLogicBehaviorJointDistanceSensorData(Joint, HWType);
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
                    TxPlcLogicBehaviorJointDistanceSensorParameter modelElement = (ModelElement as TxPlcLogicBehaviorJointDistanceSensorParameter);
                    if (modelElement != null)
                    {
                        if (modelElement.SensorData.Joint != Joint ||
                            modelElement.SensorData.HardwareType != HWType)
                            bNeedUpdate = true;
                   }
                }

                return bNeedUpdate;
            }
        }
    }
}
