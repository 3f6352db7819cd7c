// Stand-in for the host application's WPF window and expression-editor controls
// (Tecnomatix.Engineering.Ui.WPF); not the product's code.
// The syntax provider turns a word of an expression text into an element: an operator, a known
// operand, a literal value or a function-parameter delimiter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Tecnomatix.Engineering.Ui.WPF
{
    public interface ITxExpressionElement
    {
        string Name { get; }
    }

    public interface ITxExpressionOperand : ITxExpressionElement
    {
        object Object { get; set; }
        BitmapSource Image { get; }
        Color TextColor { get; }
        string Caption { get; }
    }

    public interface ITxExpressionFunctionOperand : ITxExpressionOperand
    {
    }

    public interface ITxExpressionOperator : ITxExpressionElement
    {
        int Index { get; }
        Color TextColor { get; }
        string Caption { get; }
    }

    public interface ITxExpressionBuilder
    {
        ITxExpression GetExpression(string displayableExpressionString, out string failedOperand, IEnumerable<ITxPlcSignal> specificSignals);
        ITxExpression GetExpression(IEnumerable<ITxExpressionElement> elements);
    }

    /// <summary>A word of an expression text and where it lies in the text.</summary>
    public class ExpressionWord
    {
        public int StartPosition { get; set; }
        public int EndPosition { get; set; }
        public string Text { get; set; }
    }

    /// <summary>A literal: a bool, a short or int, or a float.</summary>
    public class TxExpressionValueOperand : ITxExpressionOperand
    {
        public string Name { get; set; }
        public object Object { get; set; }
        public BitmapSource Image { get { return null; } }
        public Color TextColor { get { return Colors.Black; } }
        public string Caption { get { return Name; } }
    }

    /// <summary>The comma between the parameters of a function call.</summary>
    public class TxExpressionFunctionParameterDelimiter : ITxExpressionElement
    {
        public string Name { get { return ","; } }
    }

    /// <summary>Knows the operators and operands of an editor and recognises words of a text.</summary>
    public class TxExpressionSyntaxProvider
    {
        private List<ITxExpressionOperator> m_operators = new List<ITxExpressionOperator>();
        private List<ITxExpressionOperand> m_operands = new List<ITxExpressionOperand>();

        public void InitializeOperators(IEnumerable<ITxExpressionOperator> operators)
        {
            m_operators = operators.ToList();
        }

        public void InitializeOperands(IEnumerable<ITxExpressionOperand> operands)
        {
            m_operands = operands.ToList();
        }

        public bool IsOperator(string text)
        {
            return FindOperator(text) != null;
        }

        /// <summary>The operator (names compared without case), the delimiter, the operand of that
        /// name, or the literal that the word is; null for an unknown word.</summary>
        public ITxExpressionElement GetElement(string text)
        {
            if (text == ",")
            {
                return new TxExpressionFunctionParameterDelimiter();
            }
            ITxExpressionElement element = (ITxExpressionElement)FindOperator(text) ?? m_operands.FirstOrDefault(o => o.Name == text);
            if (element != null)
            {
                return element;
            }
            object value = null;
            short shortValue;
            int intValue;
            float floatValue;
            if (string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "FALSE", StringComparison.OrdinalIgnoreCase))
            {
                value = string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase);
            }
            else if (short.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out shortValue))
            {
                value = shortValue;
            }
            else if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out intValue))
            {
                value = intValue;
            }
            else if (text.Contains(".") && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
            {
                value = floatValue;
            }
            return value == null ? null : new TxExpressionValueOperand { Name = text, Object = value };
        }

        private ITxExpressionOperator FindOperator(string text)
        {
            return m_operators.FirstOrDefault(o => string.Equals(o.Name, text, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The host's WPF window.</summary>
    public partial class TxWindow : Window
    {
        public bool IsInDesignMode { get { return System.ComponentModel.DesignerProperties.GetIsInDesignMode(this); } }
    }

    /// <summary>An expression text box: the text is parsed by the expression builder into
    /// <see cref="Expression"/>, and <see cref="IsValid"/> says whether that succeeded.</summary>
    public class TxExpressionEditor : UserControl
    {
        public static readonly DependencyProperty ExpressionProperty =
            DependencyProperty.Register("Expression", typeof(ITxExpression), typeof(TxExpressionEditor), new PropertyMetadata(null, OnExpressionChanged));

        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(TxExpressionEditor), new PropertyMetadata(true));

        public static readonly DependencyProperty OperandsProperty =
            DependencyProperty.Register("Operands", typeof(IEnumerable<ITxExpressionOperand>), typeof(TxExpressionEditor), new PropertyMetadata(null));

        private readonly RichTextBox m_textBox = new RichTextBox { AcceptsReturn = false };
        private bool m_updating;

        public TxExpressionEditor()
        {
            Content = m_textBox;
            m_textBox.TextChanged += (sender, e) => ParseText();
        }

        /// <summary>The text area of the editor.</summary>
        public RichTextBox TextBox
        {
            get { return m_textBox; }
        }

        /// <summary>The operands (besides the signals) that the user may type or drop into the text.</summary>
        public IEnumerable<ITxExpressionOperand> Operands
        {
            get { return (IEnumerable<ITxExpressionOperand>)GetValue(OperandsProperty); }
            set { SetValue(OperandsProperty, value); }
        }

        public List<ITxExpressionOperator> Operators { get; set; }

        public IEnumerable<ITxExpressionOperand> Functions { get; set; }

        /// <summary>Operands offered first while the user types.</summary>
        public IEnumerable<ITxExpressionOperand> OperandsCache { get; set; }

        public ITxExpressionBuilder ExpressionBuilder { get; set; }

        public bool ShouldListenToPick { get; set; }

        public ITxExpression Expression
        {
            get { return (ITxExpression)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidProperty, value); }
        }

        /// <summary>The text of the text area (without the end of its last paragraph).</summary>
        public string Text
        {
            get { return new TextRange(m_textBox.Document.ContentStart, m_textBox.Document.ContentEnd).Text.TrimEnd('\r', '\n'); }
            set { new TextRange(m_textBox.Document.ContentStart, m_textBox.Document.ContentEnd).Text = value ?? ""; }
        }

        /// <summary>Writes the operand's name into the text at the caret, set apart by spaces.</summary>
        public void AddElement(ITxExpressionOperand operand)
        {
            if (operand != null)
            {
                m_textBox.CaretPosition.InsertTextInRun(" " + operand.Name + " ");
            }
        }

        private static void OnExpressionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TxExpressionEditor editor = (TxExpressionEditor)d;
            if (!editor.m_updating)
            {
                editor.Text = e.NewValue == null ? "" : e.NewValue.ToString();
            }
        }

        private void ParseText()
        {
            string failedOperand;
            ITxExpression expression = ExpressionBuilder == null || Text.Trim().Length == 0 ? null : ExpressionBuilder.GetExpression(Text, out failedOperand, null);
            m_updating = true;
            Expression = expression;
            m_updating = false;
            IsValid = expression != null || Text.Trim().Length == 0;
        }
    }
}
