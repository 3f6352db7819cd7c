using System.Windows.Controls;
using System.Windows.Data;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// Interaction logic for CUiTextBoxExpanderContent.xaml
    /// </summary>
    public partial class CUiTextBoxExpanderContent : UserControl
    {
        public CUiTextBoxExpanderContent()
        {
            InitializeComponent();
        }

        private void m_textBox_Loaded( object sender , System.Windows.RoutedEventArgs e )
        {
            CApLBEditorGenericExpanderData oData = this.DataContext as CApLBEditorGenericExpanderData;

            string strPropToBindTo = oData.BindingPropertyName;

            Binding oBinding = new Binding( strPropToBindTo );

            // This will add an option to update the source as soon as the target value changes.
            oBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            m_textBox.SetBinding( TextBox.TextProperty , oBinding );
        }
    }
}
