using System;
using Tecnomatix.Engineering;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Passes on the changes of the application's selection while it is registered.
    /// </summary>
    public class CARBCSelectionEvents
    {
        /// <summary>
        /// The selection listened to; null while not registered.
        /// </summary>
        private TxSelection m_selection;

        public CARBCSelectionEvents()
        {
        }

        /// <summary>
        /// Raised after the application's selection changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        public void RegisterForSelectionEvents()
        {
            if (m_selection == null)
            {
                m_selection = TxApplication.ActiveSelection;
                m_selection.ItemsSet += Selection_ItemsSet;
            }
        }

        public void UnRegisterFromSelectionEvents()
        {
            if (m_selection != null)
            {
                m_selection.ItemsSet -= Selection_ItemsSet;
                m_selection = null;
            }
        }

        private void Selection_ItemsSet(object sender, TxSelection_ItemsSetEventArgs args)
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
