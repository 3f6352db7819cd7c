/*
 * Opens the PLC expression editor window for one command invocation and passes the window's close
 * and add-new notifications on to this command's own events, always with the same parameters
 * object. Execute takes the parameters, creates the window, wires its events, initializes it and
 * shows it without blocking. CloseCommandDlg closes whichever window was created last.
 */
using System;
using System.Text;
using System.Windows.Controls;
using COMMANDPARAMSLib;
using Tecnomatix.Engineering;

namespace SolroTor.ExpressionEditors
{
    public class CCoEditPlcExpressionCmd : TxButtonCommand
    {
        private ICoPlcExpressionEditorCommandParams expEditorParams;
        private const string resFileName = "SolroTor.SolroTorResources";
        /// <summary>
        /// Holds only the window from the latest Execute, so each call replaces it and
        /// CloseCommandDlg acts on that one.
        /// </summary>
        private CUiPlcExpressionEditorWindow _dlg;

        public void CloseCommandDlg()
        {
            if (null != _dlg)
            {
                _dlg.Close();
            }
        }

        #region TxCommand Members

        public override string Category
        {
            get { throw new NotSupportedException(); }
        }

        public override void Execute(object cmdParams)
        {
            // With null parameters no window is created and the events never fire.
            if (cmdParams != null)
            {
                expEditorParams = cmdParams as ICoPlcExpressionEditorCommandParams;

                _dlg = new CUiPlcExpressionEditorWindow(this);
                _dlg.Closed += new EventHandler(dlg_Closed);
                _dlg.AddNewEntry += new Action(dlg_AddNewEntry);
                _dlg.Initialize(expEditorParams);
                _dlg.Show();
            }
        }

        public event Action<ICoPlcExpressionEditorCommandParams> Closed;
        public event Action<ICoPlcExpressionEditorCommandParams> AddNewEntry;
        
        void dlg_Closed(object sender, EventArgs e)
        {
            if (Closed != null)
                Closed(expEditorParams);            
        }

        void dlg_AddNewEntry()
        {
            if (AddNewEntry != null)
                AddNewEntry(expEditorParams);
        }

        public override string Name
        {
            get
            {
                // A new ResourceManager is built on every read of Name, and the string is looked
                // up in this assembly's embedded resources.
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(resFileName, GetType().Assembly);
                return rm.GetString("PLC_EXP_EXPRESSION_EDITOR");
            }
        }

        #endregion
    }
}
