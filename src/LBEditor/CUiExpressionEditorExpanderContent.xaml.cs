using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Tecnomatix.Engineering.Ui.WPF;
using SolroTor.PlcExpression;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// An expander that edits one expression of the selected element: the property of the element that
    /// <see cref="CApLBEditorGenericExpanderData.BindingPropertyName"/> names (IfCondition,
    /// ValueExpression, VelocityExpression, ...). The typed text is parsed by the expression over the
    /// logic behavior's operands, the signals and the functions, and the element's validity follows it.
    /// Operands dragged from the elements bucket can be dropped into the text.
    /// </summary>
    public partial class CUiExpressionEditorExpanderContent : UserControl
    {
        /// <summary>
        /// The selected element.
        /// </summary>
        private CApLBEditorLBElement m_element;

        /// <summary>
        /// The expression of the element that the expander edits.
        /// </summary>
        private CApLBEditorExpression m_expression;

        /// <summary>
        /// Set once the first Loaded has connected the editor.
        /// </summary>
        private bool m_isLoaded;

        /// <summary>
        /// True while the editor's text is set from the expression, so that it is not parsed again.
        /// </summary>
        private bool m_isUpdating;

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiExpressionEditorExpanderContent()
        {
            InitializeComponent();

            m_expressionEditor.Operators = CApPlcExpressionElementsFactory.Instance.Operators;
            m_expressionEditor.Functions = CApPlcExpressionElementsFactory.Instance.Functions;
            m_expressionEditor.ExpressionBuilder = new CApPlcExpressionBuilder();
        }

        /// <summary>
        /// Connects the editor to the expression of the selected element that the expander data names.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_isLoaded)
            {
                CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
                CApLBEditorGenericExpanderData expanderData = this.DataContext as CApLBEditorGenericExpanderData;
                if (lbEditorVM != null && expanderData != null)
                {
                    m_element = lbEditorVM.SelectedElement as CApLBEditorLBElement;
                    m_grid.DataContext = m_element;
                    if (m_element != null)
                    {
                        PropertyInfo property = m_element.GetType().GetProperty(expanderData.BindingPropertyName);
                        m_expression = property == null ? null : property.GetValue(m_element, null) as CApLBEditorExpression;
                    }
                }

                if (m_expression != null)
                {
                    m_isUpdating = true;
                    m_expressionEditor.Text = m_expression.Text;
                    m_isUpdating = false;
                    m_expression.PropertyChanged += Expression_PropertyChanged;
                }

                m_expressionEditor.TextBox.TextChanged += TextBox_TextChanged;
                m_expressionEditor.TextBox.PreviewDragOver += TextBox_PreviewDragOver;
                m_expressionEditor.TextBox.PreviewDrop += TextBox_PreviewDrop;
                m_isLoaded = true;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_isLoaded)
            {
                if (m_expression != null)
                {
                    m_expression.PropertyChanged -= Expression_PropertyChanged;
                }
                m_expressionEditor.TextBox.TextChanged -= TextBox_TextChanged;
                m_expressionEditor.TextBox.PreviewDragOver -= TextBox_PreviewDragOver;
                m_expressionEditor.TextBox.PreviewDrop -= TextBox_PreviewDrop;
                m_isLoaded = false;
            }
        }

        /// <summary>
        /// Gives the typed text to the expression. The expression parses it over the operands it is given
        /// as its elements (with the signals and the functions); the element's validity follows.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_isUpdating || m_expression == null || m_expression.Text == m_expressionEditor.Text)
            {
                return;
            }

            m_isUpdating = true;
            m_expression.SetTypedText(m_expressionEditor.Text, m_expressionEditor.Operands);
            m_isUpdating = false;
            m_element.UpdateValidity();
        }

        /// <summary>
        /// Shows a text that the expression got elsewhere (for example a renamed operand).
        /// </summary>
        private void Expression_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!m_isUpdating && e.PropertyName == "Text" && m_expressionEditor.Text != m_expression.Text)
            {
                m_isUpdating = true;
                m_expressionEditor.Text = m_expression.Text;
                m_isUpdating = false;
            }
        }

        /// <summary>
        /// Adds the dropped operand to the expression editor
        /// </summary>
        private void TextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("LBOperandFormat"))
            {
                ITxExpressionOperand operand = e.Data.GetData("LBOperandFormat") as ITxExpressionOperand;
                m_expressionEditor.AddElement(operand);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the caret to where an operand is dragged over the text area
        /// </summary>
        private void TextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            RichTextBox textBox = sender as RichTextBox;
            Point position = e.GetPosition(textBox.Document);
            textBox.CaretPosition = textBox.GetPositionFromPoint(position, true);
            textBox.Focus();
            e.Handled = true;
        }
    }
}
