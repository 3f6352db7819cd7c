using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.WPF;

using EngineeringInternalExtension;

using SolroTor.PlcExpression;

using APIOBJLib;

namespace SolroTor.LBEditor
{
    public partial class CUiMoveToPoseVelExprExpanderContent : UserControl
    {

        bool m_isLoaded;

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiMoveToPoseVelExprExpanderContent()
        {
            InitializeComponent();

            m_expressionEditor.Operators = CApPlcExpressionElementsFactory.Instance.Operators;
            m_expressionEditor.Functions = CApPlcExpressionElementsFactory.Instance.Functions;
            m_expressionEditor.ExpressionBuilder = new CApPlcExpressionBuilder();
        }

        private void m_expressionEditor_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_isLoaded)
            {
                // Get the VM
                CApLBEditorLBEditor lbEditorVm = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;

                if (lbEditorVm != null)
                {
                    CApLBEditorAction lbEditorAction = lbEditorVm.SelectedElement as CApLBEditorAction;

                    // The editor shows the action's velocity expression, and the typed text is parsed by it
                    // over the logic behavior's operands.
                    m_grid.DataContext = lbEditorAction;
                    if (lbEditorAction != null)
                    {
                        m_expressionEditor.Text = lbEditorAction.VelocityExpression.Text;
                        m_expressionEditor.TextBox.TextChanged += (s, args) =>
                        {
                            lbEditorAction.VelocityExpression.SetTypedText(m_expressionEditor.Text, m_expressionEditor.Operands);
                            lbEditorAction.UpdateValidity();
                        };
                    }

                    if (lbEditorAction != null && lbEditorAction.VelocityExpression.Expression != null)
                    {

                        try
                        {
                            // Get LB Operands
                            IEnumerable<ITxPlcLogicBehaviorElement> elements = lbEditorAction.VelocityExpression.Expression.GetLogicBehaviorElementsFromExpression(lbEditorAction.LB.ModelElement);

                            // Create operands cache
                            IEnumerable<ITxExpressionOperand> operandsCache = m_expressionEditor.Operands.Where(x => x is CApLBEditorLBElement && elements.Contains((x as CApLBEditorLBElement).ModelElement));

                            // Set operands cache
                            m_expressionEditor.OperandsCache = operandsCache;
                        }
                        catch
                        {

                        }
                    }
                }
                m_isLoaded = true;
            }
            // The unloaded handler takes these off, so each load puts them back.
            m_expressionEditor.TextBox.PreviewDragOver += TextBox_PreviewDragOver;
            m_expressionEditor.TextBox.PreviewDrop += TextBox_PreviewDrop;
        }

        private void m_expressionEditor_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVm = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;

            if (lbEditorVm != null)
            {
                // Update 
                (lbEditorVm.SelectedElement as CApLBEditorLBElement).UpdateValidity();
            }
        }

        private void m_expressionEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            m_expressionEditor.TextBox.PreviewDragOver -= TextBox_PreviewDragOver;
            m_expressionEditor.TextBox.PreviewDrop -= TextBox_PreviewDrop;
        }

        /// <summary>
        /// Adds the dropped operand to the expression editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewDrop(object sender, DragEventArgs e)
        {
            // Checks if we are dropping an operand
            if (e.Data.GetDataPresent("LBOperandFormat"))
            {
                // Gets the dragged element
                ITxExpressionOperand operand = e.Data.GetData("LBOperandFormat") as ITxExpressionOperand;

                // Adds the element to the expression editor
                m_expressionEditor.AddElement(operand);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the caret if we are dragging and operand over the text area
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Get the text area
            RichTextBox textBox = sender as RichTextBox;

            // Get the mouse position
            Point position = e.GetPosition(textBox.Document);

            // Move the caret to the new position
            textBox.CaretPosition = textBox.GetPositionFromPoint(position, true);

            // Focus the text area
            textBox.Focus();

            e.Handled = true;
        }
    }
}
