using System.Windows;
using System.Windows.Controls;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The delay expander of a boolean exit: whether the exit triggers after a delay, and the delay.
    /// </summary>
    public partial class CUiDelayExitExpanderContent : UserControl
    {
        /// <summary>
        /// CTor.
        /// </summary>
        public CUiDelayExitExpanderContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the selected exit.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null)
            {
                m_grid.DataContext = lbEditorVM.SelectedElement as CApLBEditorExit;
            }
        }
    }
}
