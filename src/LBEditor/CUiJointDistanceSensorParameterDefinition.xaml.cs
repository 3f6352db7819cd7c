using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Tecnomatix.Engineering;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The definition expander of a joint distance sensor: the joint it measures (one that no other such
    /// sensor measures) and the data type the PLC reads the distance in.
    /// </summary>
    public partial class CUiJointDistanceSensorParameterDefinition : UserControl
    {
        /// <summary>
        /// The data types of a joint distance sensor.
        /// </summary>
        private static readonly List<TxPlcHardwareType> m_hardwareTypes = new List<TxPlcHardwareType>()
        {
            TxPlcHardwareType.TxPlcHardwareType_GenericIO,
            TxPlcHardwareType.Byte,
            TxPlcHardwareType.Word,
            TxPlcHardwareType.DWord,
            TxPlcHardwareType.Int,
            TxPlcHardwareType.DInt,
            TxPlcHardwareType.Real
        };

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiJointDistanceSensorParameterDefinition()
        {
            InitializeComponent();
            m_hwTypeComboBox.ItemsSource = m_hardwareTypes;
        }

        /// <summary>
        /// Shows the selected sensor.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null)
            {
                m_grid.DataContext = lbEditorVM.SelectedElement as CApLBEditorJointDistanceSensorParameter;
            }
        }
    }
}
