using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The settings expander of the logic behavior (overview): its units, whether it is time critical and
    /// whether it has error parameters. The first unit of each list adjusts the logic behavior to the
    /// global unit of the options.
    /// </summary>
    public partial class CUiLBSettingsExpanderContent : UserControl
    {
        /// <summary>
        /// The logic behavior of the editor.
        /// </summary>
        private CApLBEditorLB m_lb;

        /// <summary>
        /// True while the unit lists are filled, so that their selection is not written back.
        /// </summary>
        private bool m_isUpdating;

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiLBSettingsExpanderContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the logic behavior of the editor and selects its units.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null && lbEditorVM.Element != null)
            {
                m_lb = lbEditorVM.Element;
                m_grid.DataContext = m_lb;

                m_isUpdating = true;
                m_linearUnitComboBox.ItemsSource = Enum.GetValues(typeof(LinearUnits)).Cast<LinearUnits>().Select(x => CApLBEditorServices.GetName(x)).ToList();
                m_linearUnitComboBox.SelectedIndex = (int)m_lb.LinearUnit + 1;
                m_angularUnitComboBox.ItemsSource = Enum.GetValues(typeof(AngularUnits)).Cast<AngularUnits>().Select(x => CApLBEditorServices.GetName(x)).ToList();
                m_angularUnitComboBox.SelectedIndex = (int)m_lb.AngularUnit + 1;
                m_isUpdating = false;
            }
        }

        /// <summary>
        /// Gives the logic behavior the chosen linear unit (the global one for the first item).
        /// </summary>
        private void m_linearUnitComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_isUpdating && m_lb != null && m_linearUnitComboBox.SelectedIndex >= 0)
            {
                LinearUnits unit = (LinearUnits)m_linearUnitComboBox.SelectedIndex;
                if (unit == LinearUnits.ResetToGlobal)
                {
                    unit = (LinearUnits)TxApplication.Options.Units.LinearUnit + 1;
                }
                m_lb.LinearUnit = (TxLinearUnitEnumEx)((int)unit - 1);
            }
        }

        /// <summary>
        /// Gives the logic behavior the chosen angular unit (the global one for the first item).
        /// </summary>
        private void m_angularUnitComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_isUpdating && m_lb != null && m_angularUnitComboBox.SelectedIndex >= 0)
            {
                AngularUnits unit = (AngularUnits)m_angularUnitComboBox.SelectedIndex;
                if (unit == AngularUnits.ResetToGlobal)
                {
                    unit = (AngularUnits)TxApplication.Options.Units.AngularUnit + 1;
                }
                m_lb.AngularUnit = (TxAngularUnitEnumEx)((int)unit - 1);
            }
        }
    }
}
