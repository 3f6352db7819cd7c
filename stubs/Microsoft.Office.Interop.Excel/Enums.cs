// Stand-in for the Excel automation library (Microsoft.Office.Interop.Excel), handed on to ClosedXML;
// not the product's code. The enums carry Excel's own values, only the members that the code names.

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The platform a text file comes from (Workbooks.Open's Origin); ignored for .xlsx.</summary>
    public enum XlPlatform
    {
        xlWindows = 2
    }

    /// <summary>Whether a sheet is shown.</summary>
    public enum XlSheetVisibility
    {
        xlSheetVisible = -1,
        xlSheetHidden = 0,
        xlSheetVeryHidden = 2
    }

    /// <summary>The file format asked of SaveAs; the stand-in always writes .xlsx.</summary>
    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143,
        xlAddIn = 18
    }

    /// <summary>The access mode asked of SaveAs; the stand-in ignores it.</summary>
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    /// <summary>Horizontal alignment of cells.</summary>
    public enum XlHAlign
    {
        xlHAlignLeft = -4131
    }

    /// <summary>Vertical alignment of cells.</summary>
    public enum XlVAlign
    {
        xlVAlignCenter = -4108
    }
}
