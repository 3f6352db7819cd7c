// Stand-in for the host application's WinForms object controls (Tecnomatix.Engineering.Ui); not the
// product's code. A user types an object's name, or picks the object (the host's part calls Pick);
// either goes through the validator that the dialog sets.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tecnomatix.Engineering.Ui
{
    /// <summary>The stand-in's base for the events about one object.</summary>
    public class TxObjectEventArgs : EventArgs
    {
        public ITxObject Object { get; internal set; }
    }

    public class TxObjGridCtrl_PickedEventArgs : TxObjectEventArgs
    {
    }

    public class TxObjGridCtrl_RowDeletedEventArgs : EventArgs
    {
        public int Row { get; internal set; }
    }

    public class TxObjGridCtrl_InvalidObjectTypedEventArgs : EventArgs
    {
        public string Text { get; internal set; }
    }

    public class TxObjGridCtrl_ValidObjectTypedEventArgs : TxObjectEventArgs
    {
    }

    public class TxObjGridCtrl_ObjectInsertedEventArgs : TxObjectEventArgs
    {
    }

    public class TxObjEditBoxCtrl_PickedEventArgs : TxObjectEventArgs
    {
        public bool IsValidObjectPicked { get; internal set; }
    }

    public delegate void TxObjGridCtrl_PickedEventHandler(object sender, TxObjGridCtrl_PickedEventArgs args);
    public delegate void TxObjGridCtrl_RowDeletedEventHandler(object sender, TxObjGridCtrl_RowDeletedEventArgs args);
    public delegate void TxObjGridCtrl_InvalidObjectTypedEventHandler(object sender, TxObjGridCtrl_InvalidObjectTypedEventArgs args);
    public delegate void TxObjGridCtrl_ValidObjectTypedEventHandler(object sender, TxObjGridCtrl_ValidObjectTypedEventArgs args);
    public delegate void TxObjGridCtrl_ObjectInsertedEventHandler(object sender, TxObjGridCtrl_ObjectInsertedEventArgs args);
    public delegate void TxObjEditBoxCtrl_PickedEventHandler(object sender, TxObjEditBoxCtrl_PickedEventArgs args);

    /// <summary>A list of objects, one a row, with a box below it to type the name of a new row.
    /// The Delete key deletes the selected row.</summary>
    public class TxObjGridCtrl : UserControl
    {
        private readonly List<ITxObject> m_objects = new List<ITxObject>();
        private readonly ListBox m_rows = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox m_newRow = new TextBox { Dock = DockStyle.Bottom };
        private ITxValidator m_validator;

        public TxObjGridCtrl()
        {
            Controls.Add(m_rows);
            Controls.Add(m_newRow);
            m_newRow.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    TypeObject(m_newRow.Text);
                }
            };
            m_rows.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Delete && m_rows.SelectedIndex >= 0 && !ReadOnly)
                {
                    DeleteRow(m_rows.SelectedIndex);
                }
            };
        }

        public event TxObjGridCtrl_PickedEventHandler Picked;
        public event TxObjGridCtrl_RowDeletedEventHandler RowDeleted;
        public event TxObjGridCtrl_InvalidObjectTypedEventHandler InvalidObjectTyped;
        public event TxObjGridCtrl_ValidObjectTypedEventHandler ValidObjectTyped;
        public event TxObjGridCtrl_ObjectInsertedEventHandler ObjectInserted;

        public bool ChangeGeneralSelection { get; set; }
        public int CurrentRow { get; set; }
        public bool EnableMultipleSelection { get; set; }
        public bool EnableRecurringObjects { get; set; }
        public bool ListenToPick { get; set; }
        public TxPickLevel PickLevel { get; set; }
        public bool ReadOnly { get; set; }
        public TxValidatorType ValidatorType { get; set; }

        public int Count { get { return m_objects.Count; } }

        /// <summary>
        /// In this stub, Init ignores the description, so each row shows only the object's name;
        /// the host's grid builds its columns from the description it is given.
        /// </summary>
        public void Init(TxGridDescription description)
        {
        }

        public void SetValidator(ITxValidator validator)
        {
            m_validator = validator;
        }

        public ITxObject GetObject(int row)
        {
            return m_objects[row];
        }

        public void AppendObject(ITxObject obj)
        {
            m_objects.Add(obj);
            m_rows.Items.Add(obj.Name);
        }

        public void DeleteRow(int row)
        {
            m_objects.RemoveAt(row);
            m_rows.Items.RemoveAt(row);
            RowDeleted?.Invoke(this, new TxObjGridCtrl_RowDeletedEventArgs { Row = row });
        }

        /// <summary>The user picks the object in the host while the grid listens to picks.</summary>
        public void Pick(ITxObject obj)
        {
            string errorMessage;
            if (!ListenToPick || (m_validator != null && !m_validator.IsValidObject(obj, out errorMessage)) || !CanInsert(obj))
            {
                return;
            }
            AppendObject(obj);
            Picked?.Invoke(this, new TxObjGridCtrl_PickedEventArgs { Object = obj });
            ObjectInserted?.Invoke(this, new TxObjGridCtrl_ObjectInsertedEventArgs { Object = obj });
        }

        private bool CanInsert(ITxObject obj)
        {
            return EnableRecurringObjects || !m_objects.Contains(obj);
        }

        private void TypeObject(string text)
        {
            string errorMessage;
            ITxObject obj = m_validator != null && m_validator.IsValidText(text, out errorMessage) ? m_validator.GetObject(text) : null;
            if (obj == null || !CanInsert(obj))
            {
                InvalidObjectTyped?.Invoke(this, new TxObjGridCtrl_InvalidObjectTypedEventArgs { Text = text });
                return;
            }
            m_newRow.Text = "";
            AppendObject(obj);
            ValidObjectTyped?.Invoke(this, new TxObjGridCtrl_ValidObjectTypedEventArgs { Object = obj });
            ObjectInserted?.Invoke(this, new TxObjGridCtrl_ObjectInsertedEventArgs { Object = obj });
        }
    }

    /// <summary>A box that holds one object: typed by name (checked when the box is left or Enter
    /// is pressed) or picked.</summary>
    public class TxObjEditBoxCtrl : UserControl
    {
        private readonly TextBox m_text = new TextBox { Dock = DockStyle.Fill };
        private ITxValidator m_validator;
        private ITxObject m_object;

        public TxObjEditBoxCtrl()
        {
            Controls.Add(m_text);
            m_text.Leave += (sender, e) => TypeObject();
            m_text.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    TypeObject();
                }
            };
        }

        public event TxObjEditBoxCtrl_PickedEventHandler Picked;
        public event EventHandler TypeValid;
        public event EventHandler TypeInvalid;

        public bool ListenToPick { get; set; }
        public TxPickLevel PickLevel { get; set; }
        public bool ReadOnly { get { return m_text.ReadOnly; } set { m_text.ReadOnly = value; } }
        public TxValidatorType ValidatorType { get; set; }

        public ITxObject Object
        {
            get { return m_object; }
            set
            {
                m_object = value;
                m_text.Text = value == null ? "" : TextOf(value);
            }
        }

        public void SetValidator(ITxValidator validator)
        {
            m_validator = validator;
        }

        private string TextOf(ITxObject obj)
        {
            return m_validator != null ? m_validator.GetText(obj) : obj.Name;
        }

        public bool IsValid()
        {
            string errorMessage;
            return m_object != null && (m_validator == null || m_validator.IsValidObject(m_object, out errorMessage));
        }

        /// <summary>The user picks the object in the host while the box listens to picks.</summary>
        public void Pick(ITxObject obj)
        {
            string errorMessage;
            if (!ListenToPick || (m_validator != null && !m_validator.IsValidObject(obj, out errorMessage)))
            {
                return;
            }
            Object = obj;
            Picked?.Invoke(this, new TxObjEditBoxCtrl_PickedEventArgs { Object = obj });
        }

        private void TypeObject()
        {
            string errorMessage;
            if (m_object != null && m_text.Text == TextOf(m_object))
            {
                return;
            }
            if (m_validator != null && m_validator.IsValidText(m_text.Text, out errorMessage))
            {
                m_object = m_validator.GetObject(m_text.Text);
                TypeValid?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                m_object = null;
                TypeInvalid?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
