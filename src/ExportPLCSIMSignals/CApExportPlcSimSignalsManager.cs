using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using SolroTor.ExportPLCSIMSignals.Resources;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;

using Excel = Microsoft.Office.Interop.Excel;
using Drawing = System.Drawing;
using System.Globalization;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.ExportPLCSIMSignals
{
    /// <summary>
    /// A class that manages the export operation.
    /// </summary>
    class CApExportPlcSimSignalsManager
    {
        /// <summary>
        /// The parameters of the export.
        /// </summary>
        private CApExcelExportParams m_params;
        /// <summary>
        /// The mapping of the columns to their indices in the excel.
        /// </summary>
        private Dictionary<CApGeneralUtils.eColumnDataType, int> m_columnTypeToExcelColIndexMap;
        /// <summary>
        /// Excel application.
        /// </summary>
        protected Excel.Application m_excelApp;
        /// <summary>
        /// The workbook we are working on.
        /// </summary>
        protected Excel.Workbook m_workbook;
        /// <summary>
        /// The worksheet we are working on.
        /// </summary>
        protected Excel.Worksheet m_sheet;
        /// <summary>
        /// The is-culture-info-changed flag.
        /// </summary>
        private bool m_cultureInfoChanged;
        /// <summary>
        /// The old culture info.
        /// </summary>
        private CultureInfo m_oldCultureInfo;
        /// <summary>
        /// The upper-cased names of the PLC hardware types.
        /// </summary>
        private ISet<string> m_plcHardwareDataTypeNames;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CApExportPlcSimSignalsManager()
        {
            m_plcHardwareDataTypeNames = new HashSet<string>();

            foreach (string hardwareTypeName in Enum.GetNames(typeof(TxPlcHardwareType)))
            {
                m_plcHardwareDataTypeNames.Add(hardwareTypeName.ToUpper());
            }
        }

        /// <summary>
        /// The export function.
        /// </summary>
        /// <param name="exportParams">Export parameters</param>
        /// <returns>True if the export was done successfully, false otherwise.</returns>
        internal bool Export(CApExcelExportParams exportParams)
        {
            bool res = false;

            if (Start() == true)
            {
                m_params = exportParams;

                try
                {
                    Cursor previousCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;

                    m_excelApp.Visible = false;
                    m_excelApp.DisplayAlerts = false;

                    res = CreateWorkbookAndSheet();
                    if (res == true)
                    {
                        res = ExportToSheet();
                    }

                    m_excelApp.Visible = true;

                    Cursor.Current = previousCursor;
                }
                catch (COMException exc)
                {
                    int errCode = exc.ErrorCode;
                    res = false;
                }
                finally
                {
                    Release();
                }
            }

            return res;
        }

        /// <summary>
        /// Shows the save-as dialog and gets the user input.
        /// </summary>
        /// <param name="defaultFileName">The default file name.</param>
        /// <param name="info">The data about the desired save flags.</param>
        /// <returns>True if this part of the export operation already succeeded, false otherwise.</returns>
        private bool ShowSaveAsDialog(string defaultFileName, out FileSaveInfo info)
        {
            bool res = false;
            info = null;

            if (m_excelApp != null)
            {
                int excelVer = ExtractFirstPositiveInt(m_excelApp.Version);

                bool isExcel2007Installed = false;
                string filter = String.Empty;
                if (excelVer >= 12)
                {
                    filter = "Microsoft Excel Workbook (*.xls;*.xlsx)|*.xls;*.xlsx";
                    isExcel2007Installed = true;
                }
                else
                {
                    filter = "Microsoft Excel Workbook (*.xls)|*.xls";
                }

                SaveFileDialog saveDlg = new SaveFileDialog();

                saveDlg.Title = m_params.BrowseDialogTitle;
                saveDlg.CheckPathExists = true;
                saveDlg.DefaultExt = "xls";
                saveDlg.FileName = defaultFileName;
                saveDlg.Filter = filter;
                saveDlg.OverwritePrompt = true;
                saveDlg.AddExtension = true;

                res = true;
                info = new FileSaveInfo();
                info.SaveConfirmed = (saveDlg.ShowDialog() == DialogResult.OK);

                if (info.SaveConfirmed == true)
                {
                    info.FilePath = saveDlg.FileName;

                    info.UseDefaultFormat = false;
                    info.UseXlFormat = Excel.XlFileFormat.xlWorkbookNormal;

                    string lowerCaseSaveFileName = saveDlg.FileName.ToLower();
                    if (lowerCaseSaveFileName.EndsWith(".xlsx") == true)
                    {
                        info.UseDefaultFormat = true;
                    }
                    else if (lowerCaseSaveFileName.EndsWith(".xls") == true)
                    {
                        if (isExcel2007Installed == true)
                        {
                            info.UseXlFormat = Excel.XlFileFormat.xlAddIn;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Creates the workbook and the sheet.
        /// </summary>
        /// <returns>True if the operation succeeded, false otherwise.</returns>
        private bool CreateWorkbookAndSheet()
        {
            bool res = false;

            if (m_excelApp != null)
            {
                m_workbook = m_excelApp.Workbooks.Add(Type.Missing);
                if (m_workbook != null)
                {
                    m_sheet = m_workbook.Sheets.get__Default(1) as Excel.Worksheet;
                    if (m_sheet != null)
                    {
                        m_sheet.Name = CUiExportPlcSimSignalsResourceTable.EXPORT_EXCEL_SHEET_NAME;
                        res = true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Export all data to sheet.
        /// </summary>
        /// <returns>True if the export operation succeeded, false otherwise.</returns>
        private bool ExportToSheet()
        {
            long rowsCount = m_params.DataListToExport.Count;
            long columnsCount = m_params.ColumnTypeToColDataMap.Count;

            object[,] values = new object[(int)(rowsCount + 1), (int)columnsCount];

            Dictionary<int, Drawing.Color> rowColors = new Dictionary<int, Drawing.Color>();

            bool status = ProcessHeaders(values);

            // Process the data
            if (status == true)
            {
                status = ExportAllData(values, rowColors);
            }

            if (status == true)
            {
                status = FinalizeExport(values, rowColors);
            }

            return status;
        }

        /// <summary>
        /// Saves the worksheet
        /// </summary>
        /// <param name="saveInfo">The save info.</param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool SaveWorkbook(FileSaveInfo saveInfo)
        {
            bool res = false;

            if ((m_excelApp != null) && (m_workbook != null))
            {
                if (saveInfo.UseDefaultFormat == true)
                {
                    m_workbook._SaveAs(saveInfo.FilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                else
                {
                    m_workbook._SaveAs(saveInfo.FilePath, saveInfo.UseXlFormat, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }

                res = true;
            }

            return res;
        }

        /// <summary>
        /// Proccess the export of the headers.
        /// </summary>
        /// <param name="values">The array of values.</param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool ProcessHeaders(object[,] values)
        {
            bool res = true;

            int columnsCount = m_params.ColumnTypeToColDataMap.Count;
            m_columnTypeToExcelColIndexMap = new Dictionary<CApGeneralUtils.eColumnDataType, int>(columnsCount);

            Dictionary<CApGeneralUtils.eColumnDataType, CApExcelExportParams.ColData>.Enumerator
                colEnum = m_params.ColumnTypeToColDataMap.GetEnumerator();

            int caption_row_index = 0;
            int excelCol = 0;

            while (colEnum.MoveNext() == true)
            {
                // Row 0 contains the captions of the columns
                res = SetCellValue(values, caption_row_index, excelCol, colEnum.Current.Value.Caption);

                if (res == false)
                    break;

                m_columnTypeToExcelColIndexMap.Add(colEnum.Current.Key, excelCol);

                // Next column in excel
                excelCol++;
            }

            return res;
        }

        /// <summary>
        /// Processes the export of all the data.
        /// </summary>
        /// <param name="values">The array of values.</param>
        /// <param name="rowColors">The mapping from rows to their colors (used for mapping).</param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool ExportAllData(object[,] values, Dictionary<int, Drawing.Color> rowColors)
        {
            bool res = true;
            int row = 0;

            int rowStartIndex = row + 1;
            int excelRow = rowStartIndex;
            foreach (PlcSimSignalInfo currData in m_params.DataListToExport)
            {
                bool rowNotExported;
                Drawing.Color color;
                res = ExportData(values, currData, excelRow, out rowNotExported, out color);
                if (res == false)
                {
                    break;
                }

                if(!rowNotExported)
                {
                    if (color != Drawing.Color.Transparent)
                        rowColors.Add(excelRow + 1, color);

                    excelRow++;
                }
            }

            return res;
        }
        /// <summary>
        /// Should tag be exported
        /// </summary>
        /// <param name="signalInfo">Tag name</param>
        /// <returns>True if tags should be exported or false otherwise</returns>
        private bool ShouldExportSignal(PlcSimSignalInfo signalInfo)
        {
            // Unless exporting all signals is enabled, only known hardware types are exported
            if (!TxFeatureManager.CheckFeature(TxDnFeatureToggleContent.EnablePlcSignalExportForAllSignals))
            {
                string hardwareType = signalInfo.HardwareType.ToUpper();

                if (!m_plcHardwareDataTypeNames.Contains(hardwareType))
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Fills the values array with the signal information.
        /// </summary>
        /// <param name="values">The array of values.</param>
        /// <param name="signalInfo">The tag info.</param>
        /// <param name="row"> The sheet row</param>
        /// <param name="skipped">
        /// an out param indicating weather or not he signal was skipped 
        /// (due to collection signal type which should not be exported)
        /// </param>
        /// <param name="color">
        /// an out param indicating weather or not the row needs to be highlighted 
        /// and if so using what color
        /// </param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool ExportData(object[,] values, PlcSimSignalInfo signalInfo,
            int row, out bool skipped, out Drawing.Color color)
        {
            bool result = true;
            skipped = false;
            color = Drawing.Color.Transparent;

            if (!signalInfo.ValidHardwareType)
            {
                color = Drawing.Color.FromArgb(255, 255, 120);
                
                if(String.Compare("STRUCT", signalInfo.HardwareType) == 0)
                    color = Drawing.Color.FromArgb(0, 255, 120);
                else if (String.Compare("ARRAY", signalInfo.HardwareType) == 0)
                    color = Drawing.Color.FromArgb(255, 255, 120);
            }

            Dictionary<CApGeneralUtils.eColumnDataType, int>.Enumerator enumerator = m_columnTypeToExcelColIndexMap.GetEnumerator();
            while (enumerator.MoveNext() == true)
            {
                int excelCol = enumerator.Current.Value;
                object cellValue = null;

                switch (enumerator.Current.Key)
                {
                    case CApGeneralUtils.eColumnDataType.ElectricalName:
                        {
                            cellValue = signalInfo.Name;
                            break;
                        }
                    case CApGeneralUtils.eColumnDataType.HardwareType:
                        {
                            cellValue = signalInfo.HardwareType;
                            break;
                        }
                    case CApGeneralUtils.eColumnDataType.Address:
                        {
                            cellValue = signalInfo.Address;
                            if (cellValue == null)
                            {
                                cellValue = "";
                            }
                            break;
                        }
                    case CApGeneralUtils.eColumnDataType.Comment:
                        {
                            cellValue = signalInfo.Comment;
                            break;
                        }
                    case CApGeneralUtils.eColumnDataType.ExternalConnection:
                        {
                            cellValue = signalInfo.ExternalConnection;
                            break;
                        }
                    case CApGeneralUtils.eColumnDataType.PlcConnection:
                        {
                            cellValue = signalInfo.PlcConnection;
                            break;
                        }
                    case CApGeneralUtils.eColumnDataType.PlcResource:
                        {
                            cellValue = signalInfo.PlcResource;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                if (!signalInfo.ValidHardwareType)
                {
                    // if this is a struct or array we just try to display the basic tag name and type
                    if (enumerator.Current.Key == CApGeneralUtils.eColumnDataType.PlcConnection)
                        cellValue = "";
                }

                if (cellValue != null)
                {
                    result = SetCellValue(values, row, excelCol, cellValue);
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds some finalizing operation on excel.
        /// </summary>
        /// <param name="values">The array of values.</param>
        /// <param name="rowColors">The mapping from rows to their colors (used for mapping).</param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool FinalizeExport(object[,] values, Dictionary<int, Drawing.Color> rowColors)
        {
            if (m_sheet != null)
            {
                // write the values to the excel range
                Excel.Range range = GetRange(1, 1, values.GetLength(0), values.GetLength(1));
                if (range == null)
                {
                    return false;
                }
                else
                {
                    range.Value = values;

                    ReleaseComObject(range);
                }

                // Color the rows of signals with invalid hardware types
                foreach (KeyValuePair<int, Drawing.Color> currMapping in rowColors)
                {
                    range = GetRange(currMapping.Key, 1, currMapping.Key, values.GetLength(1));
                    if (range == null)
                    {
                        return false;
                    }
                    else
                    {
                        range.Interior.Color = currMapping.Value;

                        ReleaseComObject(range);
                    }
                }

                // Set the header font to be bold
                range = GetRange(1, 1, 1, m_params.ColumnTypeToColDataMap.Count);
                if (range == null)
                {
                    return false;
                }
                else
                {
                    range.Font.Bold = true;
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                    range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    range.EntireColumn.AutoFit();
                    range.EntireColumn.NumberFormat = "@"; //Formatting as text
                        

                    ReleaseComObject(range);
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts the excel application.
        /// </summary>
        /// <returns>True if excel was started, false otherwise.</returns>
        private bool Start()
        {
            bool result = false;

            try
            {
                if (m_excelApp == null && TxAssemblyInfoEx.IsExcelInstalled(true, ""))
                {
                    SetThreadCultureInfo(new System.Globalization.CultureInfo("en-US"));

                    m_excelApp = new Excel.Application();
                    if (m_excelApp != null)
                    {
                        result = true;
                    }
                }
            }
            catch (COMException exc)
            {
                int errCode = exc.ErrorCode;

                result = false;

                ResetThreadCultureInfo();
            }

            return result;
        }

        /// <summary>
        /// Releases the excel objects and restores the thread's culture info.
        /// </summary>
        private void Release()
        {
            if (m_sheet != null)
            {
                ReleaseComObject(m_sheet);
                m_sheet = null;
            }

            if (m_workbook != null)
            {
                ReleaseComObject(m_workbook);
                m_workbook = null;
            }

            if (m_excelApp != null)
            {
                ReleaseComObject(m_excelApp);
                m_excelApp = null;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            ResetThreadCultureInfo();
        }

        /// <summary>
        /// Releases an Excel object. An object that is not a COM object holds no COM reference to release.
        /// </summary>
        /// <param name="excelObject">The Excel object.</param>
        private static void ReleaseComObject(object excelObject)
        {
            if (excelObject != null && Marshal.IsComObject(excelObject))
            {
                Marshal.ReleaseComObject(excelObject);
            }
        }

        private void Quit()
        {
            if (m_excelApp != null)
            {
                if (m_sheet != null)
                {
                    ReleaseComObject(m_sheet);
                    m_sheet = null;
                }

                if (m_workbook != null)
                {
                    m_workbook.Close(false, Type.Missing, Type.Missing);

                    ReleaseComObject(m_workbook);
                    m_workbook = null;
                }

                m_excelApp.Workbooks.Close();
                m_excelApp.Quit();

                ReleaseComObject(m_excelApp);
                m_excelApp = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            ResetThreadCultureInfo();
        }

        /// <summary>
        /// Resets the thread's culture info.
        /// </summary>
        private void ResetThreadCultureInfo()
        {
            if (m_cultureInfoChanged == true)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = m_oldCultureInfo;
                m_cultureInfoChanged = false;
            }
        }

        /// <summary>
        /// Sets the thread's culture info.
        /// </summary>
        /// <param name="newCultureInfo">The new culture info.</param>
        protected void SetThreadCultureInfo(CultureInfo newCultureInfo)
        {
            if (m_cultureInfoChanged == false)
            {
                m_oldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                m_cultureInfoChanged = true;
            }

            System.Threading.Thread.CurrentThread.CurrentCulture = newCultureInfo;
        }

        /// <summary>
        /// Gets a range in the sheet.
        /// </summary>
        /// <param name="firstRow">The row of the first entry.</param>
        /// <param name="firstCol">The column of the first entry.</param>
        /// <param name="lastRow">The row of the last entry.</param>
        /// <param name="lastCol">The column of the last entry.</param>
        /// <returns>The range if it succeeded, null otheriwse.</returns>
        private Excel.Range GetRange(int firstRow, int firstCol, int lastRow, int lastCol)
        {
            Excel.Range range = null;

            if ((firstRow >= 1) && (firstCol >= 1) && (lastRow >= firstRow) && (lastCol >= firstCol))
            {
                if ((firstRow == lastRow) && (firstCol == lastCol))
                {
                    range = m_sheet.Cells[firstRow, firstCol] as Excel.Range;
                }
                else
                {
                    string firstCell = ConvertToCell(firstRow, firstCol);
                    string lastCell = ConvertToCell(lastRow, lastCol);

                    if ((firstCell != null) && (lastCell != null))
                    {
                        range = m_sheet.get_Range(firstCell, lastCell);
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Sets the color of a cell.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The col.</param>
        /// <param name="color">The color.</param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool SetCellColor(int row, int col, Drawing.Color color)
        {
            bool res = false;

            if (m_sheet != null)
            {
                Excel.Range range = m_sheet.Cells[row + 1, col] as Excel.Range;
                if (range != null)
                {
                    range.Interior.Color = color;

                    res = true;
                }

                ReleaseComObject(range);
                range = null;
            }

            return res;
        }

        /// <summary>
        /// Sets a cell's value in the array of values.
        /// </summary>
        /// <param name="values">The array of values.</param>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the operation suceeded, false otherwise.</returns>
        private bool SetCellValue(object[,] values, int row, int column, object value)
        {
            bool res = false;

            if ((value != null) && (values != null) &&
                (row >= 0) && (row < values.GetLength(0)) &&
                (column >= 0) && (column < values.GetLength(1)))
            {
                values[row, column] = value;

                res = true;
            }

            return res;
        }

        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column</param>
        /// <returns>The value if the operation suceeded, null otherwise.</returns>
        private object GetCellValue(int row, int column)
        {
            object val = null;

            if (m_sheet != null)
            {
                Excel.Range cellRange = m_sheet.Cells[row, column] as Excel.Range;
                if (cellRange != null)
                {
                    val = cellRange.Value2;
                }

                ReleaseComObject(cellRange);
                cellRange = null;
            }

            return val;
        }

        /// <summary>
        /// Extraxts the first positive integer in a string.
        /// </summary>
        /// <param name="data">The string.</param>
        /// <returns>The first positive integer if it succeeded, -1 otherwise.</returns>
        private int ExtractFirstPositiveInt(string data)
        {
            int res = -1;

            if (data != null)
            {
                string intVal = "";
                bool stopAtFirstFailure = false;

                for (int i = 0; i < data.Length; ++i)
                    if (data[i] >= '0' && data[i] <= '9')
                    {
                        intVal += data[i].ToString();
                        stopAtFirstFailure = true;
                    }
                    else
                    {
                        if (stopAtFirstFailure == true)
                            break;
                    }

                if (stopAtFirstFailure == true)
                {
                    try
                    {
                        res = Int32.Parse(intVal);
                    }
                    catch (System.Exception)
                    {
                        res = -1;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Converts a row and a column to a cell in excel's representation (A1 e.g)
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column.</param>
        /// <returns>The cell's representation, an empty string in case of failure.</returns>
        private string ConvertToCell(int row, int column)
        {
            string res = "";

            if ((row > 0) && (column > 0))
            {
                int lastDigi = column % 26;
                res += "" + ((char)((int)'A' + lastDigi - 1));
                int firstDigit = ((column - lastDigi) / 26) % 26;
                if (firstDigit > 0)
                {
                    res = "" + ((char)((int)'A' + firstDigit - 1)) + res;
                }
                res += "" + row;
            }

            return res;
        }

        /// <summary>
        /// Internal class for file save info.
        /// </summary>
        private class FileSaveInfo
        {
            /// <summary>
            /// True if the user confirmed saving.
            /// </summary>
            internal bool SaveConfirmed;
            /// <summary>
            /// True if default format should be used for the save, false if a member of Excel.XlFileFormat should be used.
            /// </summary>
            internal bool UseDefaultFormat;
            /// <summary>
            /// The desired format for the file.
            /// </summary>
            internal Excel.XlFileFormat UseXlFormat = Excel.XlFileFormat.xlWorkbookNormal;
            /// <summary>
            /// The save file path.
            /// </summary>
            internal string FilePath = string.Empty;
        }
    }
}
