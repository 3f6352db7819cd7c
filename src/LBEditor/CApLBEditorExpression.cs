using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolroTor.PlcExpression;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The editor's view model of one expression of an element: the model expression, its text, the parsed
    /// expression elements (when the expression was built from elements of the editor) and its validity.
    /// </summary>
    public class CApLBEditorExpression : INotifyPropertyChanged
    {
        #region Members

        TxPlcExpression m_expression;
        string m_text;
        bool m_isValid;
        IEnumerable<ITxExpressionElement> m_elements;

        #endregion

        #region C'tor

        /// <summary>
        /// An empty expression.
        /// </summary>
        public CApLBEditorExpression()
            : this(null)
        {
        }

        /// <summary>
        /// The expression of a model element.
        /// </summary>
        /// <param name="expression">The model expression; null for none</param>
        public CApLBEditorExpression(TxPlcExpression expression)
        {
            m_expression = expression;
            m_text = expression == null ? string.Empty : expression.ToString();
            m_isValid = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the expression. A new expression gives its text; the elements it was parsed from are
        /// no longer known.
        /// </summary>
        public TxPlcExpression Expression
        {
            get { return m_expression; }
            set
            {
                m_expression = value;
                m_elements = null;
                if (value != null)
                {
                    m_text = value.ToString();
                    NotifyPropertyChanged("Text");
                }
                NotifyPropertyChanged("Expression");
                NotifyPropertyChanged("Elements");
            }
        }

        /// <summary>
        /// Gets or sets the text of the expression. A new text is parsed again over the operands that the
        /// elements hold, the signals and the functions, and the elements, the validity and the expression
        /// follow it. An expression whose elements are not known keeps its expression.
        /// </summary>
        public string Text
        {
            get { return m_text; }
            set
            {
                string text = value ?? string.Empty;
                if (text != m_text)
                {
                    m_text = text;
                    NotifyPropertyChanged("Text");
                    if (m_elements != null)
                    {
                        Parse();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the text is a valid expression.
        /// </summary>
        public bool IsValid
        {
            get { return m_isValid; }
            set
            {
                if (m_isValid != value)
                {
                    m_isValid = value;
                    NotifyPropertyChanged("IsValid");
                }
            }
        }

        /// <summary>
        /// Gets or sets the elements the expression was parsed into; null when they are not known.
        /// </summary>
        public IEnumerable<ITxExpressionElement> Elements
        {
            get { return m_elements; }
            set
            {
                m_elements = value;
                NotifyPropertyChanged("Elements");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets a text typed in an expression editor: it is parsed over the given operands (none when
        /// null), the signals and the functions.
        /// </summary>
        /// <param name="text">The typed text</param>
        /// <param name="operands">The operands the editor offers</param>
        public void SetTypedText(string text, IEnumerable<ITxExpressionOperand> operands)
        {
            Elements = (operands ?? Enumerable.Empty<ITxExpressionOperand>()).Cast<ITxExpressionElement>().ToList();
            Text = text;
        }

        /// <summary>
        /// Parses the text into elements and builds the expression from them.
        /// </summary>
        void Parse()
        {
            CApPlcExpressionElementsFactory factory = CApPlcExpressionElementsFactory.Instance;
            IEnumerable<ITxExpressionOperand> operands = m_elements.OfType<ITxExpressionOperand>().Where(x => !(x is TxExpressionValueOperand));
            if (factory.Signals != null)
            {
                operands = operands.Concat(factory.Signals);
            }
            TxExpressionSyntaxProvider syntaxProvider = new TxExpressionSyntaxProvider();
            syntaxProvider.InitializeOperators(factory.Operators);
            syntaxProvider.InitializeOperands(operands.Concat(factory.Functions).ToList());

            CApPlcExpressionBuilder builder = new CApPlcExpressionBuilder();
            List<ITxExpressionElement> elements = new List<ITxExpressionElement>();
            bool valid = true;
            foreach (ExpressionWord word in builder.ParseExpressionToWords(m_text))
            {
                ITxExpressionElement element = syntaxProvider.GetElement(word.Text);
                if (element == null)
                {
                    valid = false;
                    break;
                }
                elements.Add(element);
            }

            TxPlcExpression expression = null;
            if (valid && elements.Count > 0)
            {
                expression = builder.GetExpression(elements) as TxPlcExpression;
                valid = expression != null;
            }
            if (valid)
            {
                m_elements = elements;
                m_expression = expression;
                NotifyPropertyChanged("Elements");
                NotifyPropertyChanged("Expression");
            }
            IsValid = valid;
        }

        /// <summary>
        /// Tells bindings that a property changed.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
