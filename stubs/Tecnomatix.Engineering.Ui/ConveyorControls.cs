// Stand-in for the host application's controls and pick listener that the conveyor windows use
// (Tecnomatix.Engineering.Ui, Tecnomatix.Engineering.Ui.WPF, Tecnomatix.Engineering); not the product's code.
// A pick is the host's part: it calls TxPickListener.Pick (a location in the 3D view), or Pick on an
// object box. Boxes of numbers keep their value between their bounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Tecnomatix.Engineering.Ui;

namespace Tecnomatix.Engineering
{
    public class TxPickListener_PickedEventArgs : EventArgs
    {
        public TxPickListener_PickedEventArgs(TxTransformation location)
        {
            Location = location;
        }

        /// <summary>Where the user picked; null for a pick that hit nothing.</summary>
        public TxTransformation Location { get; private set; }
    }

    public class TxPickListener_DeactivatedEventArgs : EventArgs
    {
    }

    public delegate void TxPickListener_PickedEventHandler(object sender, TxPickListener_PickedEventArgs args);

    public delegate void TxPickListener_DeactivatedEventHandler(object sender, TxPickListener_DeactivatedEventArgs args);

    /// <summary>Listens to picks in the 3D view while a handler is subscribed to <see cref="Picked"/>.</summary>
    public class TxPickListener
    {
        private static readonly List<TxPickListener> s_armed = new List<TxPickListener>();
        private TxPickListener_PickedEventHandler m_picked;

        public TxPickLevel PickLevel { get; set; }

        public event TxPickListener_PickedEventHandler Picked
        {
            add
            {
                m_picked += value;
                if (!s_armed.Contains(this))
                {
                    s_armed.Add(this);
                }
            }
            remove
            {
                m_picked -= value;
                if (m_picked == null)
                {
                    s_armed.Remove(this);
                }
            }
        }

#pragma warning disable CS0067
        public event TxPickListener_DeactivatedEventHandler Deactivated;
#pragma warning restore CS0067

        /// <summary>The user picks a location (null: nothing) in the 3D view: every armed listener hears it.</summary>
        public static void Pick(TxTransformation location)
        {
            foreach (TxPickListener listener in s_armed.ToList())
            {
                listener.m_picked?.Invoke(listener, new TxPickListener_PickedEventArgs(location));
            }
        }
    }
}

namespace Tecnomatix.Engineering.Ui
{
    public enum TxNumericEditValueType
    {
        Double,
        Linear,
        Angular,
        LINEAR = Linear
    }

    public class TxFrameComboBoxCtrl_ValidFrameSetEventArgs : EventArgs
    {
        public TxFrameComboBoxCtrl_ValidFrameSetEventArgs(TxTransformation location)
        {
            Location = location;
        }

        public TxTransformation Location { get; private set; }
    }

    public delegate void TxFrameComboBoxCtrl_ValidFrameSetEventHandler(object sender, TxFrameComboBoxCtrl_ValidFrameSetEventArgs args);

    /// <summary>A WinForms box that names a frame; choosing one (by name of a study frame) sets it.</summary>
    public class TxFrameComboBoxCtrl : System.Windows.Forms.UserControl
    {
        private readonly System.Windows.Forms.ComboBox m_box = new System.Windows.Forms.ComboBox { Dock = System.Windows.Forms.DockStyle.Fill };

        public TxFrameComboBoxCtrl()
        {
            Controls.Add(m_box);
            m_box.Leave += (sender, e) =>
            {
                TxFrame frame = TxApplication.ActiveDocument.GetObjectsByName(m_box.Text).OfType<TxFrame>().FirstOrDefault();
                if (frame != null)
                {
                    SetCurrentFrame(frame.Name, frame.AbsoluteLocation);
                    ValidFrameSet?.Invoke(this, new TxFrameComboBoxCtrl_ValidFrameSetEventArgs(frame.AbsoluteLocation));
                }
            };
        }

        public event TxFrameComboBoxCtrl_ValidFrameSetEventHandler ValidFrameSet;

        public void SetCurrentFrame(string name, TxTransformation location)
        {
            m_box.Text = name;
        }

        public void LoseFocus()
        {
            m_box.Text = "";
        }
    }

    /// <summary>A WinForms box of three numbers.</summary>
    public class Tx3DVectorCtrl : System.Windows.Forms.UserControl
    {
        private double m_x, m_y, m_z;

        public event EventHandler ValueXChanged;
        public event EventHandler ValueYChanged;
        public event EventHandler ValueZChanged;

        public double StepSize { get; set; }

        public double X { get { return m_x; } set { m_x = value; ValueXChanged?.Invoke(this, EventArgs.Empty); } }

        public double Y { get { return m_y; } set { m_y = value; ValueYChanged?.Invoke(this, EventArgs.Empty); } }

        public double Z { get { return m_z; } set { m_z = value; ValueZChanged?.Invoke(this, EventArgs.Empty); } }

        public TxVector Value
        {
            get { return new TxVector(m_x, m_y, m_z); }
            set
            {
                X = value.X;
                Y = value.Y;
                Z = value.Z;
            }
        }
    }
}

namespace Tecnomatix.Engineering.Ui.WPF
{
    using System.Windows.Controls;

    /// <summary>A WPF box of one number, kept between its bounds; a change raises <see cref="ValueChanged"/>.</summary>
    public class TxNumericEditBoxControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(TxNumericEditBoxControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TxNumericEditBoxControl));

        private readonly TextBox m_text = new TextBox();
        private double m_lowerBound = double.MinValue;
        private double m_upperBound = double.MaxValue;

        public TxNumericEditBoxControl()
        {
            Content = m_text;
            m_text.Text = Format(Value);
            m_text.LostFocus += (sender, e) => ReadText();
            m_text.KeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    ReadText();
                }
            };
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double LowerBound
        {
            get { return m_lowerBound; }
            set { m_lowerBound = value; CoerceValue(ValueProperty); }
        }

        public double UpperBound
        {
            get { return m_upperBound; }
            set { m_upperBound = value; CoerceValue(ValueProperty); }
        }

        public double StepSize { get; set; } = 1;

        public TxNumericEditValueType ValueType { get; set; }

        public TextAlignment TextAlign
        {
            get { return m_text.TextAlignment; }
            set { m_text.TextAlignment = value; }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            TxNumericEditBoxControl box = (TxNumericEditBoxControl)d;
            return Math.Max(box.m_lowerBound, Math.Min(box.m_upperBound, (double)value));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TxNumericEditBoxControl box = (TxNumericEditBoxControl)d;
            box.m_text.Text = Format((double)e.NewValue);
            box.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, box));
        }

        private static string Format(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private void ReadText()
        {
            double value;
            if (double.TryParse(m_text.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                Value = value;
            }
            m_text.Text = Format(Value);
        }
    }
}
