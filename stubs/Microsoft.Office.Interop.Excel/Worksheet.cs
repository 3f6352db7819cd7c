// Stand-in for the Excel automation library (Microsoft.Office.Interop.Excel), handed on to ClosedXML;
// not the product's code.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A worksheet of a workbook.</summary>
    public class Worksheet
    {
        private readonly _Workbook m_workbook;
        private readonly IXLWorksheet m_sheet;

        internal Worksheet(_Workbook workbook, IXLWorksheet sheet)
        {
            m_workbook = workbook;
            m_sheet = sheet;
        }

        /// <summary>The sheet's name. An invalid name raises a COMException, as in Excel.</summary>
        public string Name
        {
            get { return m_sheet.Name; }
            set
            {
                try
                {
                    m_sheet.Name = value;
                }
                catch (ArgumentException e)
                {
                    throw Application.Error("You typed an invalid name for a sheet: " + e.Message);
                }
                Changed();
            }
        }

        /// <summary>Whether the sheet is shown, hidden or very hidden.</summary>
        public XlSheetVisibility Visible
        {
            get
            {
                switch (m_sheet.Visibility)
                {
                    case XLWorksheetVisibility.Hidden:
                        return XlSheetVisibility.xlSheetHidden;
                    case XLWorksheetVisibility.VeryHidden:
                        return XlSheetVisibility.xlSheetVeryHidden;
                    default:
                        return XlSheetVisibility.xlSheetVisible;
                }
            }
        }

        /// <summary>All the cells of the sheet; <c>Cells[row, column]</c> (1-based) is one cell.</summary>
        public Range Cells
        {
            get { return new Range(this, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber); }
        }

        /// <summary>The smallest block that holds every cell with content; A1 on an empty sheet.</summary>
        public Range UsedRange
        {
            get
            {
                IXLRange used = m_sheet.RangeUsed();
                if (used == null)
                {
                    return new Range(this, 1, 1, 1, 1);
                }

                IXLRangeAddress address = used.RangeAddress;
                return new Range(this, address.FirstAddress.RowNumber, address.FirstAddress.ColumnNumber,
                    address.LastAddress.RowNumber, address.LastAddress.ColumnNumber);
            }
        }

        internal IXLWorksheet Sheet
        {
            get { return m_sheet; }
        }

        /// <summary>The block from the cell Cell1 to the cell Cell2 (A1-style addresses), or the block
        /// that the address Cell1 alone names when Cell2 is missing.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            string address = Cell1 as string;
            if (Application.IsGiven(Cell2))
            {
                address = address + ":" + (Cell2 as string);
            }

            IXLRangeAddress bounds;
            try
            {
                bounds = m_sheet.Range(address).RangeAddress;
            }
            catch (Exception e)
            {
                throw Application.Error("Exception from HRESULT: 0x800A03EC (address '" + address + "': " + e.Message + ")");
            }
            return new Range(this, bounds.FirstAddress.RowNumber, bounds.FirstAddress.ColumnNumber,
                bounds.LastAddress.RowNumber, bounds.LastAddress.ColumnNumber);
        }

        internal void Changed()
        {
            m_workbook.Changed();
        }
    }
}
