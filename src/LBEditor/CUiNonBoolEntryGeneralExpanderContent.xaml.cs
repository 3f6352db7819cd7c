using System.Windows;
using System.Windows.Controls;
using Tecnomatix.Engineering;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The general expander of an entry that is not boolean: its connected signals and internals (as for
    /// any entry) and, inside compound equipment, whether it reads the signals or the internal exits.
    /// </summary>
    public partial class CUiNonBoolEntryGeneralExpanderContent : UserControl
    {
        /// <summary>
        /// The entry that the expander shows.
        /// </summary>
        private CApLBEditorEntry m_entry;

        /// <summary>
        /// True while the radio buttons show the entry, so that their change is not written back.
        /// </summary>
        private bool m_isUpdating;

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiNonBoolEntryGeneralExpanderContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the choice of the connected objects for an entry of equipment inside compound equipment
        /// (a software entry reads both).
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            m_entry = lbEditorVM == null ? null : lbEditorVM.SelectedElement as CApLBEditorEntry;
            if (m_entry != null && m_entry.LB.IsSubEquipment && m_entry.HWType != TxPlcHardwareType.Software)
            {
                m_isUpdating = true;
                m_internalsRadioButton.IsChecked = m_entry.ConnectedObjectsType == ConnectedObjectsTypes.InternalLBElements;
                m_signalsRadioButton.IsChecked = !m_internalsRadioButton.IsChecked;
                m_isUpdating = false;
                m_connectedObjectsPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The entry reads the chosen objects only.
        /// </summary>
        private void ConnectedObjects_RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!m_isUpdating && m_entry != null)
            {
                m_entry.ConnectedObjectsType = sender == m_internalsRadioButton ? ConnectedObjectsTypes.InternalLBElements : ConnectedObjectsTypes.Signals;
            }
        }
    }
}
