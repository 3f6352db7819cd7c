using System.Collections.Generic;

namespace SolroTor.ExportPLCSIMSignals
{
    /// <summary>
    /// parameters of the excel export
    /// </summary>
    internal class CApExcelExportParams
    {
        #region members
        /// <summary>
        /// default name of the exported file
        /// </summary>
        internal string DefaultFileName;

        /// <summary>
        /// the signals to export
        /// </summary>
        internal List<PlcSimSignalInfo> DataListToExport;

        /// <summary>
        /// column type to column data
        /// </summary>
        internal Dictionary<CApGeneralUtils.eColumnDataType, CApExcelExportParams.ColData> ColumnTypeToColDataMap;

        /// <summary>
        /// caption of the browse dialog
        /// </summary>
        internal string BrowseDialogTitle = string.Empty;
        #endregion members

        #region Constructor

        public CApExcelExportParams()
        {
        }

        #endregion Constructor

        /// <summary>
        /// data of a single column
        /// </summary>
        internal class ColData
        {
            internal string Caption;
            internal bool Mandatory;

            internal ColData()
            {
            }

            internal ColData(string caption, bool mandatory)
            {
                Caption = caption;
                Mandatory = mandatory;
            }
        }
    }
}
