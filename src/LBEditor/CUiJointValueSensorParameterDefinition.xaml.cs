using System.Windows;
using System.Windows.Controls;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The definition expander of a joint value sensor: the joint or the pose it watches, how it compares
    /// the value with its range, and the range (in the logic behavior's units).
    /// </summary>
    public partial class CUiJointValueSensorParameterDefinition : UserControl
    {
        /// <summary>
        /// The sensor that the expander shows.
        /// </summary>
        private CApLBEditorJointValueSensorParameter m_sensor;

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiJointValueSensorParameterDefinition()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the selected sensor.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            m_sensor = lbEditorVM == null ? null : lbEditorVM.SelectedElement as CApLBEditorJointValueSensorParameter;
            if (m_sensor != null)
            {
                m_grid.DataContext = m_sensor;
                m_jointRadioButton.IsChecked = m_sensor.SensorApplyToType == SensorApplyToType.ToJoint;
                m_poseRadioButton.IsChecked = m_sensor.SensorApplyToType == SensorApplyToType.ToPose;
                m_jointRadioButton.IsEnabled = m_sensor.LB.Joints.Count > 0;
                m_poseRadioButton.IsEnabled = m_sensor.LB.Poses.Count > 0;
                UpdateRangeBoxes();
            }
        }

        /// <summary>
        /// The sensor watches the joint or the pose.
        /// </summary>
        private void ApplyTo_RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (m_sensor != null)
            {
                m_sensor.SensorApplyToType = sender == m_poseRadioButton ? SensorApplyToType.ToPose : SensorApplyToType.ToJoint;
            }
        }

        private void m_sensorTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateRangeBoxes();
        }

        /// <summary>
        /// Enables the ends of the range that the sensor type uses: both for a range, the high end for a step
        /// to it, the low end for a step from it or a pulse at it.
        /// </summary>
        private void UpdateRangeBoxes()
        {
            if (m_sensor != null)
            {
                m_rangeLowNumericBox.IsEnabled = m_sensor.SensorType != SensorType.StepTo;
                m_rangeHighNumericBox.IsEnabled = m_sensor.SensorType == SensorType.Range || m_sensor.SensorType == SensorType.StepTo;
            }
        }
    }
}
