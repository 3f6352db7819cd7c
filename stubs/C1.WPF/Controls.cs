// Stand-in for the third-party WPF controls (C1.WPF, assembly C1.WPF.4); not the vendor's code.
// A numeric box is a text box whose text is its value, kept between its minimum and maximum.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>A text box whose text can be set from code as <see cref="C1Text"/>.</summary>
    public class C1TextBoxBase : TextBox
    {
        public string C1Text
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>A box that edits a number. Its template holds the text box as the part "Text".</summary>
    [TemplatePart(Name = "Text", Type = typeof(C1TextBoxBase))]
    public class C1NumericBox : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(C1NumericBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private C1TextBoxBase m_text;

        static C1NumericBox()
        {
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(C1TextBoxBase), "Text");
            TemplateProperty.OverrideMetadata(typeof(C1NumericBox), new FrameworkPropertyMetadata(new ControlTemplate(typeof(C1NumericBox)) { VisualTree = text }));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>The smallest value; a smaller typed number becomes this value.</summary>
        public double Minimum { get; set; } = double.MinValue;

        /// <summary>The largest value; a larger typed number becomes this value.</summary>
        public double Maximum { get; set; } = double.MaxValue;

        /// <summary>The numeric format of the shown value; none shows it as it is.</summary>
        public string Format { get; set; }

        /// <summary>Shows the value in the text part; the typed number becomes the value when the text loses focus.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            C1TextBoxBase text = GetTemplateChild("Text") as C1TextBoxBase;
            m_text = text;
            if (text != null)
            {
                text.Text = Value.ToString(Format, CultureInfo.CurrentCulture);
                text.LostFocus += (sender, e) =>
                {
                    double value;
                    if (double.TryParse(text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                    {
                        Value = System.Math.Min(System.Math.Max(value, Minimum), Maximum);
                    }
                    text.Text = Value.ToString(Format, CultureInfo.CurrentCulture);
                };
            }
        }

        /// <summary>Shows a value set from code or a binding in the text part.</summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox box = (C1NumericBox)d;
            if (box.m_text != null)
            {
                box.m_text.Text = box.Value.ToString(box.Format, CultureInfo.CurrentCulture);
            }
        }
    }
}
