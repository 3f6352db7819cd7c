/*
 * Window that lists PLC external connections from its view model and lets the user validate a
 * selected connection or export its signals. Grid selection is copied into the view model's
 * current connection. The validate and export buttons are enabled only while a current connection
 * is set, and both button handlers delegate to the view model.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.Controls;
using Tecnomatix.Engineering.Ui.WPF;
using C1.WPF.FlexGrid;
using EngineeringInternalExtension;

namespace SolroTor.ExportPLCSIMSignals
{
    /// <summary>
    /// Interaction logic for CUiExportPlcSimSignals.xaml
    /// </summary>
    public partial class CUiExportPlcSimSignals : TxWindow
    {
        private PlcSimAdvacedViewModel _viewModel;

        #region ctor

        public CUiExportPlcSimSignals()
        {
            this.InitializeComponent();

            // In the designer no view model is created, so DataContext stays unset.
            if (!IsInDesignMode)
            {
                _viewModel = new PlcSimAdvacedViewModel();
                this.DataContext = _viewModel;
            }
        }

        #endregion ctor

        #region public

        public void ShowDlg()
        {
            // The window opens only when at least one connection exists; otherwise a warning box
            // is shown and the window is not displayed.
            if(_viewModel.ConnectionsList.Count > 0)
            {
                this.Show();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(SolroTorResources.NO_CONNECTIONS, SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_NAME, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        #endregion public

        #region privtae

        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsInDesignMode)
            {
                RegisterForEvents();
            }
            // Runs on load so the buttons reflect the view model's current connection before any
            // selection event.
            EnableToolbarButtons();
        }

        private void TxWindow_Closed(object sender, EventArgs e)
        {
            UnregisterForEvents();
        }
        
        private void _connectionsGrid_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            // A selected index of -1 means nothing is selected; clearing the current connection
            // turns both buttons off.
            if(_connectionsGrid.SelectedIndex == -1)
            {
                _viewModel.CurentConnection = null;
            }
            else
            {
                _viewModel.CurentConnection = (TxPlcExternalConnectionEx)_connectionsGrid.SelectedItem;
            }

            EnableToolbarButtons();
        }

        private void _validateBtnn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ValidateConnection();
        }

        private void _exportBtn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ExportS7Singals();
        }

        private void _closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void EnableToolbarButtons()
        {
            // The null check covers design mode, where no view model exists.
            bool connectionSelected = _viewModel != null && _viewModel.CurentConnection != null;
            _validateBtnn.IsEnabled = connectionSelected;
            _exportBtn.IsEnabled = connectionSelected;
        }

        private void RegisterForEvents()
        {
        }

        private void UnregisterForEvents()
        {
        }

        #endregion privtae
    }
}
