// Stand-in for the host application's internal WPF controls (UiInternalControls.WPF); not the product's code.
// A wheel holds a value; a change tells its handlers (the user's drags are not simulated here).
using System;
using System.Windows;
using System.Windows.Controls;

namespace UiInternalControls.WPF
{
    /// <summary>A toolbar button with a drop-down of further buttons.</summary>
    public class TxToolbarSplitButton : Button
    {
    }
}

namespace UiInternalControls.WPF.JointJogControls
{
    public class TxWheel_ValueChangedEventArgs : EventArgs
    {
    }

    public class TxWheel : Control
    {
        public delegate void TxWheel_ValueChangedEventHandler(object sender, TxWheel_ValueChangedEventArgs e);

        public delegate void TxWheel_DragWheelEventHandler(object sender, EventArgs e);

        private double m_value;

        public event TxWheel_ValueChangedEventHandler ValueChanged;
#pragma warning disable CS0067
        public event TxWheel_DragWheelEventHandler DragWheelStart;
        public event TxWheel_DragWheelEventHandler DragWheelEnd;
#pragma warning restore CS0067

        public double Value
        {
            get { return m_value; }
            set
            {
                if (m_value != value)
                {
                    m_value = value;
                    ValueChanged?.Invoke(this, new TxWheel_ValueChangedEventArgs());
                }
            }
        }
    }

    /// <summary>A wheel for a joint, with its soft limits and sensitivity.</summary>
    public class TxKinematicJointSlider : TxWheel
    {
        public enum LimitType
        {
            Infinite,
            LimitSwitch
        }

        public bool IsLinear { get; set; }
        public LimitType LeftLimit { get; set; }
        public LimitType RightLimit { get; set; }
        public double LowLimit { get; private set; }
        public double HighLimit { get; private set; }
        public double ValueSensitivityMultiplier { get; set; } = 1;
        public bool AutomaticSensitivity { get; set; } = true;
        public double Sensitivity { get; set; }

        public void SetSoftLimits(double low, double high, bool limited)
        {
            LowLimit = low;
            HighLimit = high;
            if (!limited)
            {
                LeftLimit = LimitType.Infinite;
                RightLimit = LimitType.Infinite;
            }
        }
    }
}
