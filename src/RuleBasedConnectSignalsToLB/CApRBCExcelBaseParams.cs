namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// The parameters common to the Excel jobs: the workbook's file and the title of the browse dialog.
    /// </summary>
    public class CApRBCExcelBaseParams
    {
        /// <summary>
        /// The workbook's file; empty to let the user browse for it.
        /// </summary>
        public string FilePath { get; set; } = string.Empty;

        /// <summary>
        /// The title of the browse dialog; empty for the dialog's own.
        /// </summary>
        public string BrowseDialogTitle { get; set; } = string.Empty;
    }
}
