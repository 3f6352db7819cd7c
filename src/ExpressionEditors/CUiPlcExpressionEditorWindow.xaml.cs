/*
 * Hosts the PLC expression editor dialog. Initialize copies the expression text, its format flag,
 * the title and, for module-call parameters, a result signal from the command parameters into the
 * editor, then sets the default exit status to cancel. OK writes the expression and signal back
 * through UpdateToParams and closes. Add as New writes them back, notifies the command manager and
 * AddNewEntry subscribers, then sets the exit status back to cancel and keeps the window open.
 * Closing always reports the command as executed with whatever status was set last. OutputSignal
 * and ForceInput are dependency properties, so bindings can observe them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using COMMANDPARAMSLib;

using EngineeringInternalExtension;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.WPF;

using SolroTor.PlcExpression;

namespace SolroTor.ExpressionEditors
{
    /// <summary>
    /// Interaction logic for CUiPlcExpressionEditorWindow.xaml
    /// </summary>
    public partial class CUiPlcExpressionEditorWindow : TxWindow
    {
        // Using a DependencyProperty as the backing store for OutputSignal.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OutputSignalProperty =
            DependencyProperty.Register("OutputSignal", typeof(ITxPlcSignal), typeof(CUiPlcExpressionEditorWindow), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for ForceInput.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ForceInputProperty =
            DependencyProperty.Register("ForceInput", typeof(bool), typeof(CUiPlcExpressionEditorWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// This command is passed to the command manager on close and on Add as New.
        /// </summary>
        private ITxCommand m_command;
        private ICoPlcExpressionEditorCommandParams m_cmdParams;
        /// <summary>
        /// The initial text and its format flag are kept so UpdateToParams can tell whether the
        /// user changed the expression.
        /// </summary>
        private string m_initExprText;
        private bool m_initIsPersistencyString;
        
        public event Action AddNewEntry;

        public CUiPlcExpressionEditorWindow(ITxCommand command)
        {            
            m_command = command;

            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
            }

            // Restricts the signal box to PLC signal objects and turns on picking for both the box
            // and the expression editor.
            TxTypeFilter pltypeFilter = new TxTypeFilter(typeof(ITxPlcSignal));
            m_signalEditBox.SetValidator(new TxTypeFilterValidator(pltypeFilter));

            m_signalEditBox.ListenToPick = true;
            m_signalEditBox.Focus();

            m_expressionEditor.ShouldListenToPick = true;                        
        }

        public ITxPlcSignal OutputSignal
        {
            get { return (ITxPlcSignal)GetValue(OutputSignalProperty); }
            set { SetValue(OutputSignalProperty, value); }
        }

        public bool ForceInput
        {
            get { return (bool)GetValue(ForceInputProperty); }
            set { SetValue(ForceInputProperty, value); }
        }

        /// <summary>
        /// expParams must be non-null, because it is used right away. Each call adds another set of
        /// handlers to the signal edit box.
        /// </summary>
        public void Initialize(ICoPlcExpressionEditorCommandParams expParams)
        {
            m_cmdParams = expParams;

            UpdateFromParams();


            // extract the existing signals the expression is using
            // and filter the signal operand cache to show  those first
            // since their presence will likely cause a cyclic execution loop
            TxPlcExpression exp = m_expressionEditor.Expression as TxPlcExpression;
            if (exp != null)
            {
                TxObjectList signals = exp.GetSignalsFromExpression();
                
                // Keeps only the signal operands whose object appears in the loaded expression.
                // For example, an expression that reads two signals gives a cache of those two.
                // Each element of Signals is treated as a CApPlcExpressionSignalOperand, and the
                // query runs when OperandsCache enumerates it.
                var filtSignals = from sig in CApPlcExpressionElementsFactory.Instance.Signals
                                  where signals.Contains((sig as CApPlcExpressionSignalOperand).Object as ITxObject)
                                  select sig;

                m_expressionEditor.OperandsCache = filtSignals;
            }

            // Cancel is the default, so closing through the title bar reports cancel. The OK and
            // Add as New handlers overwrite it.
            m_cmdParams.SetExitStatus(COMMANDPARAMSLib.CoCommandExitStatus.CoES_Exit_Cancel);

            // OutputSignal is set only for module-call parameters, so the Add as New button
            // appears only in that case and only when a signal was found.
            if (OutputSignal != null)
            {
                m_button_AddAsNew.Visibility = Visibility.Visible;
            }

            // All three events set OutputSignal from the box. A missing object or one that is not
            // a signal gives null.
            m_signalEditBox.TypeInvalid += UpdateOutputSignal;
            m_signalEditBox.TypeValid += UpdateOutputSignal;
            m_signalEditBox.Picked += UpdateOutputSignal;
        }

        void UpdateOutputSignal(object sender, EventArgs e)
        {
            OutputSignal = m_signalEditBox.Object as ITxPlcSignal;
        }

        private void UpdateFromParams()
        {
            TxPlcExpression expResult = null;

            m_cmdParams.GetExpressionText(ref m_initExprText);
            int isPersistencyStringIntVal;
            m_cmdParams.GetIsPersistencyString(out isPersistencyStringIntVal);
            // Any nonzero value counts as persistent-string format. Text that is not persistent is
            // loaded as plain text further down.
            m_initIsPersistencyString = isPersistencyStringIntVal != 0 ? true : false;

            if (m_initIsPersistencyString == true)
            {
                expResult = TxPlcExpressionEx.GetExpressionFromPersistentString(m_initExprText);
            }

            string dialogTitle = null;
            // If GetDialogTitle fails it is ignored, and the window keeps its default title.
            try
            {
                m_cmdParams.GetDialogTitle(ref dialogTitle);
            }
            catch {}
            
            if (dialogTitle != null)
            {
                Title = dialogTitle;
            }

            // check whether the Editor was invoked with ability to 
            // specify an output signal in which to store the result of the expression...
            if (m_cmdParams is ICoPlcModuleCallEditorCommandParams)
            {
                // Module-call parameters carry a result signal, so its grid is shown, the box is
                // filled from the stored signal and ForceInput is set to true.
                m_resultSignalGrid.Visibility = Visibility.Visible;

                ITApiObj resultSignalAPIObj;                
                (m_cmdParams as ICoPlcModuleCallEditorCommandParams).GetSignal(out resultSignalAPIObj);

                m_signalEditBox.Object = GetTxObjectFromApiObj(resultSignalAPIObj);
                OutputSignal = m_signalEditBox.Object as ITxPlcSignal;

                ForceInput = true;                
            }

            // Operators, functions and the builder are assigned before the expression or text is
            // loaded below.
            m_expressionEditor.Operators = CApPlcExpressionElementsFactory.Instance.Operators;
            m_expressionEditor.Functions = CApPlcExpressionElementsFactory.Instance.Functions;
            
            // We do need to set the expression builder
            m_expressionEditor.ExpressionBuilder = new CApPlcExpressionBuilder();

            // A decoded persistent expression takes priority. Otherwise raw text is loaded: with
            // flag 0 and text "A AND B", the string goes into Text as it is.
            if (expResult != null)
            {
                m_expressionEditor.Expression = expResult;
            }
            else if (m_initExprText != null)
            {
                m_expressionEditor.Text = m_initExprText;
            }
        }

        private void UpdateToParams()
        {
            // Written results always use persistent-string format.
            TxPlcExpression expResult = m_expressionEditor.Expression as TxPlcExpression;
            string expText = m_expressionEditor.Text;

            if (expResult != null)
            {
                // The text is rewritten only if the original was persistent, was absent, or
                // differs after trimming. For example, original plain "a" and current " a " give
                // the same trimmed text, so the parameters stay untouched.
                if (m_initIsPersistencyString == true || m_initExprText == null || expText.Trim().Equals(m_initExprText.Trim()) == false)
                {
                    // If Expression is persistent-string format OR 
                    // Expression text changed (we need to update the persistent string)
                    string persistencyString = expResult.GetPersistentStringFromExpression();
                    m_cmdParams.SetExpressionText(persistencyString);
                    m_cmdParams.SetIsPersistencyString(1);
                }
            }
            else
            {
                // Expression not valid            
                m_cmdParams.SetExpressionText("");
                m_cmdParams.SetIsPersistencyString(1);
            }

            // store output signal in command params if the command params allow it...
            if (m_cmdParams is ICoPlcModuleCallEditorCommandParams)
            {
                // If the box is empty, nothing is written, so the parameters keep any earlier
                // signal.
                if (m_signalEditBox.Object != null)
                {
                    ITApiObj resultSignalAPIObj = GetApiObjFromTxObject(m_signalEditBox.Object);
                    (m_cmdParams as ICoPlcModuleCallEditorCommandParams).SetSignal(resultSignalAPIObj);
                }
            }
        }

        /// <summary>
        /// Converts through the object's string ID and returns null when the dump gives no ID.
        /// </summary>
        private static ITxObject GetTxObjectFromApiObj(ITApiObj apiObj)
        {
            string strId = null;
            apiObj.DumpToString(ref strId);
            ITxObject obj = null;

            if (strId != null)
            {
                obj = TxConvertor.tID2Object(strId);
            }

            return obj;
        }

        /// <summary>
        /// If LoadFromString throws, the error is swallowed and the new, unloaded API object is
        /// returned.
        /// </summary>
        private ITApiObj GetApiObjFromTxObject(ITxObject txObj)
        {
            string strId = txObj.GetStringId();
            ITApiObj apiObj = (ITApiObj)new APIOBJLib.TApiObjClass();

            try
            {
                apiObj.LoadFromString(strId);
            }
            catch (Exception ex)
            {}

            return apiObj;
        }
        
        private void TxWindow_Closed(object sender, EventArgs e)
        {
            // The command manager is notified with the exit status in effect at close time: cancel
            // by default, OK after the OK button.
            TxCommandManager cmdMngr = new TxCommandManager();
            cmdMngr.NotifyCommandExecuted(m_command, m_cmdParams);
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            m_cmdParams.SetExitStatus(COMMANDPARAMSLib.CoCommandExitStatus.CoES_Exit_Cancel);
            Close();
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            m_cmdParams.SetExitStatus(COMMANDPARAMSLib.CoCommandExitStatus.CoES_Exit_OK);
            UpdateToParams();
            Close();
        }

        private void AddAsNew_Button_Click(object sender, RoutedEventArgs e)
        {
            // Steps: set status to New_Command, write the parameters, notify the manager, raise
            // AddNewEntry, then restore cancel so a later close does not report a new command
            // again. Any exception skips the remaining steps silently.
            m_cmdParams.SetExitStatus(COMMANDPARAMSLib.CoCommandExitStatus.CoES_New_Command);
            UpdateToParams();

            try
            {
                TxCommandManager cmdMngr = new TxCommandManager();
                cmdMngr.NotifyCommandExecuted(m_command, m_cmdParams);
                if (AddNewEntry != null)
                    AddNewEntry();
                this.Focus();
                m_cmdParams.SetExitStatus(COMMANDPARAMSLib.CoCommandExitStatus.CoES_Exit_Cancel);
            }
            catch
            {
                // do nothing...
            }
        }

        void m_editorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // When the window loads, focus moves to its first focusable element.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }                
    }
}
