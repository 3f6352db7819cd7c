// Stand-in for the third-party WPF controls (C1.WPF, assembly C1.WPF.4); not the vendor's code.
// A numeric box is a text box whose text is its value.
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
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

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

        /// <summary>Shows the value in the text part; the typed number becomes the value when the text loses focus.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            C1TextBoxBase text = GetTemplateChild("Text") as C1TextBoxBase;
            if (text != null)
            {
                text.Text = Value.ToString(CultureInfo.CurrentCulture);
                text.LostFocus += (sender, e) =>
                {
                    double value;
                    if (double.TryParse(text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                    {
                        Value = value;
                    }
                    text.Text = Value.ToString(CultureInfo.CurrentCulture);
                };
            }
        }
    }
}
