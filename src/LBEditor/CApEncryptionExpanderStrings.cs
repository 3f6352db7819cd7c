/*
 * Holds five password strings for an encryption panel, each starting empty, and defines a C1
 * numeric box that rewrites a bare ".00" entry as "0.00".
 */
using System.Windows.Controls;
using System.Windows;

namespace SolroTor.LBEditor
{
    internal class CApEncryptionExpanderStrings
    {
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string UnlockPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmNewPassword { get; set; }

        public CApEncryptionExpanderStrings()
        {
            Password = "";
            ConfirmPassword = "";
            UnlockPassword = "";
            NewPassword = "";
            ConfirmNewPassword = "";
        }
    }

    public class CustomNumericBox : C1.WPF.C1NumericBox
    {
        //Overring OnApplyTemplate for accessing sub-elements
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template parts exist only after base.OnApplyTemplate has run, so the text-change
            // handler is attached here to the part named Text.
            DependencyObject mybutton = GetTemplateChild("Text");
            (mybutton as C1.WPF.C1TextBoxBase).TextChanged += new System.Windows.Controls.TextChangedEventHandler(CustomNumericBox_TextChanged);
        }

        void CustomNumericBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Only the exact text ".00" is rewritten, to "0.00"; any other text, such as ".50",
            // stays as typed.
            if (((System.Windows.Controls.TextBox)e.OriginalSource).Text == ".00")
            {
                (e.OriginalSource as C1.WPF.C1TextBoxBase).C1Text = "0.00";
            }
        }
    }
}
