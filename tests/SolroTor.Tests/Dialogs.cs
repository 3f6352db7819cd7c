using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SolroTor.Tests
{
    /// <summary>Drives the plug-in's WinForms dialogs as a user would.</summary>
    internal static class Dialogs
    {
        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Single();
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string button)
        {
            Find<Button>(form, button).PerformClick();
        }

        /// <summary>Types the text into the control's text box and presses Enter.</summary>
        public static void Type(Control control, string text)
        {
            TextBox box = control.Controls.OfType<TextBox>().Single();
            box.Text = text;
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        /// <summary>Runs the action; a file dialog it shows gets the path typed in and Open (or Save) clicked.</summary>
        public static void ChoosingFile(string path, Action action)
        {
            using (ModalAnswers answers = new ModalAnswers())
            {
                answers.OnDialog = form =>
                {
                    form.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).Last().Text = path;
                    form.Controls.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                };
                action();
            }
        }

        /// <summary>Runs the action and gives what it printed (the host's message boxes, the shown workbook).</summary>
        public static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static void CloseAll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
        }
    }

    /// <summary>While it lives, answers the modal message boxes in turn (OK once the answers run out)
    /// and keeps their texts; it can also act on a modal dialog once it is shown.</summary>
    internal sealed class ModalAnswers : IDisposable
    {
        private static readonly FieldInfo s_messageText = typeof(MessageBox).Assembly
            .GetType("System.Windows.Forms.MessageBox+MessageBoxForm").GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly Timer m_timer = new Timer { Interval = 20 };
        private readonly Queue<DialogResult> m_answers;
        private readonly List<Form> m_handled = new List<Form>();

        public ModalAnswers(params DialogResult[] answers)
        {
            m_answers = new Queue<DialogResult>(answers);
            m_timer.Tick += (sender, e) => Answer();
            m_timer.Start();
        }

        public List<string> Texts { get; } = new List<string>();

        /// <summary>Runs once on each modal dialog (not a message box) that is shown, from the
        /// dialog's own message loop.</summary>
        public Action<Form> OnDialog { get; set; }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !m_handled.Contains(f)).ToList())
            {
                m_handled.Add(form);
                if (s_messageText.DeclaringType.IsInstanceOfType(form))
                {
                    Texts.Add((string)s_messageText.GetValue(form));
                    form.DialogResult = m_answers.Count > 0 ? m_answers.Dequeue() : DialogResult.OK;
                }
                else if (OnDialog != null)
                {
                    form.BeginInvoke(OnDialog, form);
                }
            }
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
