// Stand-in for the host application's dialogs (Tecnomatix.Engineering, Tecnomatix.Engineering.Utilities);
// not the product's code. They write their text to standard output and answer without a user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Tecnomatix.Engineering
{
    public static class TxMessageBox
    {
        /// <summary>Answers the host's part sets beforehand, used in turn; with none left a box
        /// answers with its first button.</summary>
        public static Queue<DialogResult> Answers { get; } = new Queue<DialogResult>();

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            DialogResult answer = Answers.Count > 0 ? Answers.Dequeue() : FirstButton(buttons);
            Console.WriteLine("[{0}] {1} -> {2}", caption, text, answer);
            return answer;
        }

        public static DialogResult ShowModal(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, caption, buttons, icon);
        }

        private static DialogResult FirstButton(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return DialogResult.OK;
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel:
                    return DialogResult.Yes;
                case MessageBoxButtons.AbortRetryIgnore:
                    return DialogResult.Abort;
                case MessageBoxButtons.RetryCancel:
                    return DialogResult.Retry;
                default:
                    return DialogResult.OK;
            }
        }
    }
}

namespace Tecnomatix.Engineering.Utilities
{
    public static class TxErrorWindow
    {
        /// <summary>The lines of the last window shown.</summary>
        public static string[] LastMessages { get; private set; }

        public static void Show(string title, string message, string[] messages, bool modal)
        {
            LastMessages = messages;
            Console.WriteLine("[{0}] {1}", title, message);
            foreach (string line in messages)
            {
                Console.WriteLine("  " + line);
            }
        }

        /// <summary>Shows the errors and warnings: each key with the items listed under it.</summary>
        public static void ShowDialog(string title, string message, System.Collections.Hashtable errors, System.Collections.Hashtable warnings, bool modal)
        {
            List<string> lines = new List<string>();
            foreach (System.Collections.Hashtable table in new[] { errors, warnings })
            {
                foreach (System.Collections.DictionaryEntry entry in table)
                {
                    lines.Add(entry.Key + ": " + string.Join(", ", ((System.Collections.IEnumerable)entry.Value).Cast<object>()));
                }
            }
            Show(title, message, lines.ToArray(), modal);
        }
    }

}
