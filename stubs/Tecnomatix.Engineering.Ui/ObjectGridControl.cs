// Stand-in for the host application's WPF object grid (Tecnomatix.Engineering.Ui.WPF); not the product's code.
// A list of objects, one a row, with a box below it to type the name of a new row; the Delete key deletes
// the selected row. A typed name or a pick (the host's part calls Pick) goes through the validator that the
// view sets.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Tecnomatix.Engineering.Ui
{
    /// <summary>Where the user may pick objects for a grid.</summary>
    public enum TxPickProvider
    {
        Active3DViewports,
        TxManagersTreeControl
    }
}

namespace Tecnomatix.Engineering.Ui.WPF
{
    /// <summary>The WPF grid of objects.</summary>
    public class TxObjectGridControl : UserControl
    {
        private readonly List<ITxObject> m_objects = new List<ITxObject>();
        private readonly ListBox m_rows = new ListBox();
        private readonly TextBox m_newRow = new TextBox();
        private ITxValidator m_validator;

        public TxObjectGridControl()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(m_newRow, Dock.Bottom);
            panel.Children.Add(m_newRow);
            panel.Children.Add(m_rows);
            Content = panel;
            m_newRow.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    TypeObject(m_newRow.Text);
                }
            };
            m_rows.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Delete && m_rows.SelectedIndex >= 0)
                {
                    DeleteRow(m_rows.SelectedIndex);
                }
            };
        }

        public event TxObjGridCtrl_PickedEventHandler Picked;
        public event TxObjGridCtrl_RowDeletedEventHandler RowDeleted;
        public event TxObjGridCtrl_ObjectInsertedEventHandler ObjectInserted;

        /// <summary>The objects of the rows. Setting it fills the rows and raises no event.</summary>
        public TxObjectList Objects
        {
            get { return new TxObjectList(m_objects); }
            set
            {
                m_objects.Clear();
                m_rows.Items.Clear();
                if (value != null)
                {
                    foreach (ITxObject obj in value)
                    {
                        AppendObject(obj);
                    }
                }
            }
        }

        public void Init(TxGridDescription description)
        {
        }

        public void SetValidator(ITxValidator validator)
        {
            m_validator = validator;
        }

        /// <summary>The places the user picks in; the host's part hands every pick to <see cref="Pick"/>.</summary>
        public void SetPickProviders(TxPickProvider[] pickProviders)
        {
        }

        /// <summary>Ends the typing of a new row and leaves the grid.</summary>
        public void LoseFocus()
        {
            m_newRow.Text = "";
            Keyboard.ClearFocus();
        }

        /// <summary>The user picks the object in the host: a valid object that is not in the grid yet becomes a new row.</summary>
        public void Pick(ITxObject obj)
        {
            string errorMessage;
            if ((m_validator != null && !m_validator.IsValidObject(obj, out errorMessage)) || m_objects.Contains(obj))
            {
                return;
            }
            AppendObject(obj);
            Picked?.Invoke(this, new TxObjGridCtrl_PickedEventArgs { Object = obj });
            ObjectInserted?.Invoke(this, new TxObjGridCtrl_ObjectInsertedEventArgs { Object = obj });
        }

        private void AppendObject(ITxObject obj)
        {
            m_objects.Add(obj);
            m_rows.Items.Add(m_validator != null ? m_validator.GetText(obj) : obj.Name);
        }

        private void DeleteRow(int row)
        {
            m_objects.RemoveAt(row);
            m_rows.Items.RemoveAt(row);
            RowDeleted?.Invoke(this, new TxObjGridCtrl_RowDeletedEventArgs { Row = row });
        }

        private void TypeObject(string text)
        {
            string errorMessage;
            ITxObject obj = m_validator != null && m_validator.IsValidText(text, out errorMessage) ? m_validator.GetObject(text) : null;
            if (obj == null || m_objects.Contains(obj))
            {
                return;
            }
            m_newRow.Text = "";
            AppendObject(obj);
            ObjectInserted?.Invoke(this, new TxObjGridCtrl_ObjectInsertedEventArgs { Object = obj });
        }
    }
}
