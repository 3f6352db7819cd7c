// Stand-in for the host application's WinForms controls (Tecnomatix.Engineering.Ui); not the product's code.
using System.Windows.Forms;

namespace Tecnomatix.Engineering.Ui
{
    /// <summary>The host's base for the plug-in's dialogs: a plain WinForms form.</summary>
    public class TxForm : Form
    {
    }
}
