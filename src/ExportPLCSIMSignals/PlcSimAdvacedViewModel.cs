/*
 * Collects the configured external connections whose data is TxPlcSimAdvConnectionDataEx, sorted
 * by name, and exposes them with a selected connection for binding. Both setters raise
 * PropertyChanged so a bound view refreshes. ValidateConnection and ExportS7Singals both act on
 * the selected connection, so CurentConnection must be set before either is called.
 */
using EngineeringInternalExtension;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Tecnomatix.Engineering;

namespace SolroTor.ExportPLCSIMSignals
{
    public class PlcSimAdvacedViewModel : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Filled once in the constructor; replacing it through ConnectionsList notifies the view.
        /// </summary>
        private ObservableCollection<TxPlcExternalConnectionEx> _connectionsList;
        /// <summary>
        /// Null until the view sets CurentConnection.
        /// </summary>
        private TxPlcExternalConnectionEx _currentConnection;
        #endregion

        #region Constructor
        public PlcSimAdvacedViewModel()
        {
            _connectionsList = new ObservableCollection<TxPlcExternalConnectionEx>();

            List<TxPlcExternalConnectionEx> allConnections = TxApplicationEx.ExternalConnectionsManager().Connections;
            // Sorting before filtering keeps the retained connections in ascending name order.
            allConnections.Sort(ConnectionsComparison_AscendingName);
            foreach (TxPlcExternalConnectionEx connection in allConnections)
            {
                // The as cast yields null for other connection data types, so those connections
                // are left out.
                TxPlcSimAdvConnectionDataEx connectionData = connection.Data as TxPlcSimAdvConnectionDataEx;
                if (connectionData != null)
                {
                    _connectionsList.Add(connection);
                }
            }
        }
        #endregion

        #region Properties

        public TxPlcExternalConnectionEx CurentConnection
        {
            get
            {
                return _currentConnection;
            }
            set
            {
                _currentConnection = value;
                NotifyPropertyChanged("CurentConnection");
            }
        }

        public ObservableCollection<TxPlcExternalConnectionEx> ConnectionsList
        {
            get
            {
                return _connectionsList;
            }
            set
            {
                _connectionsList = value;
                NotifyPropertyChanged("ConnectionsList");
            }
        }

        #endregion

        #region Methods
        public void ValidateConnection()
        {
            List<TxPlcExternalConnectionEx> listConnections = new List<TxPlcExternalConnectionEx>();
            // A one-item list makes the first result and first message belong to the selected
            // connection.
            listConnections.Add(_currentConnection);
            List<bool> listResults = null;
            List<string> listMessages = null;
            TxApplicationEx.ExternalConnectionsManager().ValidateConnections(listConnections, out listResults, out listMessages);
            // A missing or empty result list counts as invalid and shows the error icon.
            bool valid = listResults != null && listResults.Count > 0 && listResults[0];
            var putMessageIcon = valid ? MessageBoxIcon.Information : MessageBoxIcon.Error;
            TxMessageBox.Show(listMessages[0], SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_NAME, MessageBoxButtons.OK, putMessageIcon);
        }

        public void ExportS7Singals()
        {
            CApExportPlcSimSignalsApp exportApp = new CApExportPlcSimSignalsApp();
            // Initialize runs before ExportSignals on the same export object.
            exportApp.Initialize();
            exportApp.ExportSignals(_currentConnection);
        }
        #endregion

        #region Helper Functions
        private int ConnectionsComparison_AscendingName(TxPlcExternalConnectionEx first, TxPlcExternalConnectionEx second)
        {
            // Uses culture-sensitive string comparison; a negative result places first earlier, so
            // "Line1" sorts before "Line2".
            return first.Data.Name.CompareTo(second.Data.Name);
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {
            // The event is raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

}
