namespace SolroTor.LBEditor
{
    using System.Collections.Generic;

    /// <summary>
    /// The state of an elements grid that is kept between showings: the selected rows and the order and widths of the columns.
    /// </summary>
    public class CApLBEditorGridInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the indexes of the selected rows.
        /// </summary>
        public List<int> SelectedRows { get; set; } = new List<int>();

        /// <summary>
        /// Gets or sets the bound property names of the columns, in their shown order.
        /// </summary>
        public List<string> ColumnsOrder { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the widths of the columns.
        /// </summary>
        public List<double> ColumnsWidth { get; set; } = new List<double>();

        #endregion
    }
}
