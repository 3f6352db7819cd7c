/*
 * Editor-side copy of a logic behavior's position-sensor parameter, holding the sensor's object
 * list and tolerance next to the base parameter data. It is built either fresh, with Bool hardware
 * type, an empty list and a default tolerance, or from a model parameter whose sensor data it
 * copies. NeedUpdateModel compares these values with the model, and UpdateModel writes them back
 * as a new sensor data object when they differ.
 */
using System;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using Tecnomatix.Engineering.Ui;
using System.Resources;

namespace SolroTor.LBEditor
{
    internal class CApLBEditorPositionSensorParameter : CApLBEditorParameter
    {
        /// <summary>
        /// Used only by the name-based constructor; loaded parameters take their tolerance from the
        /// model.
        /// </summary>
        readonly double ToleranceDefaultValue = 1000.0;

        #region [Initialization Properties and Methods]

        public CApLBEditorPositionSensorParameter(CApLBEditorLB lb, string name, int index)
            : base(lb, name, index, TxPlcHardwareType.Bool)
        {
            //Empty the objects in the list
            ObjectsList = new TxObjectList();
            Tolerance = ToleranceDefaultValue;
        }

        public CApLBEditorPositionSensorParameter(CApLBEditorLB lb, TxPlcLogicBehaviorPositionSensorParameter parameter, int index)
            : base(lb, parameter, index)
        {
            InitFromSensorParameter(parameter);
        }

        private void InitFromSensorParameter(TxPlcLogicBehaviorPositionSensorParameter parameter)
        {
            TxPlcLogicBehaviorPositionSensorData data = parameter.SensorData;
            ObjectsList = data.Objects;
            Tolerance = data.Tolerance;
        }

        #endregion

        #region [CApLBEditorParameter Properties and Methods]

        public override string TypeCaption
        {
            // Shows the localized position-sensor name followed by the hardware type in
            // parentheses, such as "<name> (Bool)".
            get { return CApLBEditorServices.GetName(SensorsTypes.PositionSensor) + " (" + HWType.ToString() + ")"; }
        }

        public TxObjectList ObjectsList
        {
            get;
            set;
        }

        private double m_tolerance;
        public double Tolerance
        {
            get { return m_tolerance; }
            set
            { 
                m_tolerance = value;
                NotifyPropertyChanged("Tolerance");
            }
        }


        /// <summary>
        /// Update the LB model
        /// </summary>
        public override void UpdateModel()
        {
            // The model element is taken before the base update runs and is used only when an
            // update is needed.
            TxPlcLogicBehaviorPositionSensorParameter parameter = ModelElement as TxPlcLogicBehaviorPositionSensorParameter;
            base.UpdateModel();

            if (NeedUpdateModel)
            {
                parameter.SensorData = new TxPlcLogicBehaviorPositionSensorData(ObjectsList, Tolerance);
            }
        }

        #endregion

        #region [CApLBEditorLBElement Properties and Parameters]

        /// <summary>
        /// Check if the Sensor has been changed from its corresponding LB's parameter.
        /// </summary>
        public override bool NeedUpdateModel
        {
            get
            {
                bool needUpdateModel = base.NeedUpdateModel;
                TxPlcLogicBehaviorPositionSensorParameter pParam = ModelElement as TxPlcLogicBehaviorPositionSensorParameter;

                if (!needUpdateModel && pParam != null)
                {
                    var data = pParam.SensorData;
                    var objs = data.Objects;
                    // SequenceEqual depends on order: the same objects in a different order count
                    // as a change and trigger an update.
                    if (!Enumerable.SequenceEqual(objs, ObjectsList))
                    {
                        needUpdateModel = true;
                    }

                    // Tolerance is checked only while the logic behavior is in modeling mode, and
                    // the comparison is exact, so 1000.0 against 1000.0001 counts as changed.
                    if (!needUpdateModel && LB.IsInModeling && data.Tolerance != Tolerance)
                    {
                        needUpdateModel = true;
                    }
                }

                return needUpdateModel;
            }
        }

        #endregion
    }
}
