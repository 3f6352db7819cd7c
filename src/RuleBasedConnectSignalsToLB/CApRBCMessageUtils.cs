using System.Windows.Forms;
using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Shows the messages of the rule-based connection.
    /// </summary>
    public interface IApRBCMessageUtils
    {
        DialogResult ShowModal(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }

    /// <summary>
    /// Shows the messages in the host's message box.
    /// </summary>
    public class CApRBCMessageUtils : IApRBCMessageUtils
    {
        public DialogResult ShowModal(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return TxMessageBox.ShowModal(message, caption, buttons, icon);
        }
    }
}
