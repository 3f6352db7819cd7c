using System;
using System.Globalization;
using System.Runtime.InteropServices;
using EngineeringInternalExtension;
using Excel = Microsoft.Office.Interop.Excel;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Drives Excel for the Excel jobs: starts it, reads the cells of a sheet of the open workbook and
    /// quits it. While Excel runs, the thread's culture is the one Excel is given.
    /// </summary>
    public class CApRBCExcelManager
    {
        /// <summary>
        /// The parameters of the job.
        /// </summary>
        protected CApRBCExcelBaseParams _params;
        /// <summary>
        /// Excel; null while it does not run.
        /// </summary>
        protected Excel.Application _excelApp;
        /// <summary>
        /// The open workbook.
        /// </summary>
        protected Excel._Workbook _workbook;
        /// <summary>
        /// The selected sheet of the workbook.
        /// </summary>
        protected Excel.Worksheet m_sheet;

        private bool m_cultureInfoChanged;
        private CultureInfo m_oldCultureInfo;

        /// <summary>
        /// Starts Excel.
        /// </summary>
        /// <returns>True if Excel runs</returns>
        protected bool Start()
        {
            bool result = false;
            try
            {
                if (_excelApp == null && TxAssemblyInfoEx.IsExcelInstalled(true, ""))
                {
                    SetThreadCultureInfo(new CultureInfo("en-US"));
                    _excelApp = new Excel.Application();
                }
                result = _excelApp != null;
            }
            catch (COMException)
            {
                result = false;
                ResetThreadCultureInfo();
            }
            return result;
        }

        /// <summary>
        /// Closes the workbook without saving, quits Excel and gives the thread its culture back.
        /// </summary>
        protected void Quit()
        {
            if (_excelApp != null)
            {
                ReleaseComObject(m_sheet);
                m_sheet = null;

                if (_workbook != null)
                {
                    _workbook.Close(false, Type.Missing, Type.Missing);
                    ReleaseComObject(_workbook);
                    _workbook = null;
                }

                _excelApp.Workbooks.Close();
                _excelApp.Quit();
                ReleaseComObject(_excelApp);
                _excelApp = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            ResetThreadCultureInfo();
        }

        /// <summary>
        /// Selects a sheet of the open workbook.
        /// </summary>
        /// <param name="sheetIndex">The sheet's position, counted from 0</param>
        /// <returns>True if the workbook has that sheet</returns>
        protected bool SelectSheet(int sheetIndex)
        {
            if (_workbook == null || sheetIndex < 0 || sheetIndex >= _workbook.Worksheets.Count)
            {
                return false;
            }

            try
            {
                ReleaseComObject(m_sheet);
                m_sheet = _workbook.Worksheets[sheetIndex + 1] as Excel.Worksheet;
            }
            catch (COMException)
            {
                m_sheet = null;
            }
            return m_sheet != null;
        }

        /// <summary>
        /// The value of a cell of the selected sheet, as Excel gives it; null for an empty cell.
        /// </summary>
        /// <param name="row">The row, counted from 1</param>
        /// <param name="column">The column, counted from 1</param>
        protected object GetCellValue(int row, int column)
        {
            object value = null;
            if (m_sheet != null)
            {
                Excel.Range cell = m_sheet.Cells[row, column] as Excel.Range;
                if (cell != null)
                {
                    value = cell.Value2;
                    ReleaseComObject(cell);
                }
            }
            return value;
        }

        /// <summary>
        /// The name of the selected sheet; empty when none is selected.
        /// </summary>
        protected string GetSheetName()
        {
            return m_sheet != null ? m_sheet.Name : string.Empty;
        }

        /// <summary>
        /// The name of a cell as Excel writes it: row 3 and column 2 give "B3", column 27 gives "AA".
        /// </summary>
        /// <returns>The cell's name; empty for a row or column below 1</returns>
        protected string ConvertToCell(int row, int column)
        {
            if (row < 1 || column < 1)
            {
                return string.Empty;
            }

            string letters = string.Empty;
            for (int rest = column; rest > 0; rest = (rest - 1) / 26)
            {
                letters = (char)('A' + (rest - 1) % 26) + letters;
            }
            return letters + row;
        }

        /// <summary>
        /// Gives the thread a culture; the first call keeps the culture it had, for ResetThreadCultureInfo.
        /// </summary>
        protected void SetThreadCultureInfo(CultureInfo newCultureInfo)
        {
            if (!m_cultureInfoChanged)
            {
                m_oldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                m_cultureInfoChanged = true;
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = newCultureInfo;
        }

        /// <summary>
        /// Gives the thread back the culture it had before SetThreadCultureInfo.
        /// </summary>
        protected void ResetThreadCultureInfo()
        {
            if (m_cultureInfoChanged)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = m_oldCultureInfo;
                m_cultureInfoChanged = false;
            }
        }

        /// <summary>
        /// Releases an Excel object that automation handed out.
        /// </summary>
        private static void ReleaseComObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }
}
