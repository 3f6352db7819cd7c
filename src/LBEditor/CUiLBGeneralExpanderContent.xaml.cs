using System.Windows;
using System.Windows.Controls;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The general expander of the logic behavior (overview): its name and its description.
    /// </summary>
    public partial class CUiLBGeneralExpanderContent : UserControl
    {
        /// <summary>
        /// CTor.
        /// </summary>
        public CUiLBGeneralExpanderContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the logic behavior of the editor.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null)
            {
                m_grid.DataContext = lbEditorVM.Element;
            }
        }
    }
}
