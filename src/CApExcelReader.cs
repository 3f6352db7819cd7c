/*
 * Reads a connection mapping from an Excel workbook into a list of ConnectionMapping rows and a
 * list of MappingError entries. GetConnectionMapping opens the workbook named by PathToExcel
 * read-only and takes its first visible worksheet. IsValidSheet matches the header names in row 1
 * and builds a map from field id to sheet column. ParseSheet runs only if the headers pass; it
 * uses that map to read data rows from row 2 on, adding each good row to the results and each bad
 * row to the errors. The static path must be set before the call, and the finally block closes the
 * workbook and quits Excel even when reading throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using System.Collections;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;
using System.Threading;
using EngineeringInternalExtension;

namespace SolroTor
{
    /******************************************
     * This class was developed to gain high speed reading data from EXCEL. 
     * Always use ExcelReader.GetConnectionMapping(out mappingRows, out errors); 
     * to gain connection mapping.
     ******************************************/
    internal sealed class CApExcelReader
    {
        /// <summary>
        /// Describes one problem found while reading. For InvalidRow, Data holds the partly filled
        /// ConnectionMapping; for the header kinds, Data holds the header name as a string.
        /// </summary>
        internal class MappingError 
        {

            /// <summary>
            /// InvalidRow is a data row that failed validation, MissingHeader is a mandatory column
            /// with no header, and DuplicatedHeader is a field whose header appears twice.
            /// </summary>
            internal enum eType
            {
                InvalidRow,
                MissingHeader,
                DuplicatedHeader
            }

            internal readonly object Data;
            internal readonly eType Type;

            /// <summary>
            /// Used by ParseSheet for a row that is not empty but fails validation, so callers can
            /// show what was read.
            /// </summary>
            internal MappingError(ConnectionMapping mapping)
            {
                Type = eType.InvalidRow;
                Data = mapping;
            }

            /// <summary>
            /// Used by IsValidSheet; for a missing header the name given is the first spelling of
            /// that field.
            /// </summary>
            internal MappingError(string headerName, eType errorType)
            {
                Type = errorType;
                Data = headerName;
            }
        }


        /// <summary>
        /// Static, so one path is shared by every call in the process until PathToExcel sets it
        /// again.
        /// </summary>
        static private string m_pathtoExcel;
        /// <summary>
        /// Four mandatory fields (resource, category provider, pin, signal wire) plus four optional
        /// ones give the hash table its starting size and the limit on how many fields the header
        /// scan collects.
        /// </summary>
        private const int _NUMBER_OF_COLUMNS = 4;
        private const int _NUMBER_OF_OPTIONAL_COLUMNS = 4;
        /// <summary>
        /// A row or column counts as empty here when its cells are null or blank, as each scanning
        /// loop checks.
        /// </summary>
        private const int _MAX_CONSECUTIVE_EMPTY_ROWS = 5;
        private const int _MAX_CONSECUTIVE_EMPTY_COLUMNS = 5;
        /// <summary>
        /// These are field ids used as keys in the header map, not sheet column numbers; the real
        /// column for each field is whatever IsValidSheet finds in row 1.
        /// </summary>
        private const int _COL_RESOURCE_NAME_INDEX = 1;
        private const int _COL_CATEGORY_NAME_PROVIDER_INDEX = 2;
        private const int _COL_PIN_NAME_INDEX = 3;
        private const int _COL_SIGNAL_WIRE_NAME_INDEX = 4;
        private const int _COL_SIGNAL_TYPE_INDEX = 5;
        private const int _COL_ADDRESS_INDEX = 6;
        //Optional columns

        private const int _COL_EXTERNAL_CONNECTION_INDEX = 7;
        private const int _COL_COMMENT_INDEX = 8;

        // Column header names
        private const string _COL_RESOURCE_NAME = "ResourceName";
        private const string _COL_RESOURCENAME = "Resource Name";
        private const string _COL_CATEGORY_NAME_PROVIDER = "CategoryNameProvider";
        private const string _COL_CATEGORYNAMEPROVIDER = "Category Name Provider";
        private const string _COL_PIN_NAME = "PinName";
        private const string _COL_PINNAME = "Pin Name";
        private const string _COL_SIGNAL_WIRE_NAME = "SignalWireName";
        private const string _COL_SIGNALWIRENAME = "Signal Wire Name";
        private const string _COL_SIGNAL_TYPE = "SignalType";
        private const string _COL_SIGNALTYPE = "Type";
        private const string _COL_ADDRESS = "Address";

        /// <summary>
        /// All four external connection spellings map to the same field and are only recognised
        /// when external connections are available.
        /// </summary>
        private const string _COL_OPC_CONNECTION = "OPC_Connection";
        private const string _COL_OPCCONNECTION = "OPC connection";
        private const string _COL_EXTERNAL_CONNECTION = "External_Connection";
        private const string _COL_EXTERNALCONNECTION = "External connection";

        private const string _COL_COMMENT = "Comment";

        //PLC resource name
        private const int _COL_PLC_RESOURCE_NAME_INDEX = 7;
        /// <summary>
        /// Recognised only when PLC resources are available.
        /// </summary>
        private const string _COL_PLC_RESOURCE_NAME = "PLC_Resource";
        private const string _COL_PLCRESOURCENAME = "PLC Resource";

        /// <summary>
        /// Private constructor: the class is used only through its static members.
        /// </summary>
        private CApExcelReader() { }
        // -= from Controller =- 
        // determines the excel now open only if this is true
        public static string PathToExcel
        {
            set
            {
                m_pathtoExcel = value;
            }
        }

        /// <summary>
        /// Both out lists are always created, so callers get empty lists rather than null when
        /// Excel is missing, no sheet is visible or the headers are rejected.
        /// </summary>
        public static void GetConnectionMapping(out ArrayList mappingRows, out List<MappingError> errors)
        {
            mappingRows = new ArrayList();
            errors = new List<MappingError>();
            Excel.Application xlApp = null;
            Excel.Workbook xlWorkbook = null;

            // Excel is required because the workbook is read through COM interop.
            if (!TxAssemblyInfoEx.IsExcelInstalled(false, ""))
                return;

            // The caller's culture is saved so it can be restored both right after opening and in
            // finally if anything throws.
            CultureInfo currCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                xlApp = new Excel.Application();
                //Fix ATD to set culture to English US in order to read the file correctly 
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // The workbook is opened read-only, so nothing is written back to it. The other
                // positional arguments follow the order of Workbooks.Open.
                xlWorkbook = xlApp.Workbooks.Open(
                                                m_pathtoExcel,
                                                Type.Missing,
                                                true,                           //Read Only
                                                5,
                                                "",
                                                "",
                                                true,
                                                Excel.XlPlatform.xlWindows,
                                                "\t",
                                                false,
                                                false,
                                                0,
                                                true,
                                                Type.Missing,
                                                Type.Missing);
                // The rest of the read runs in the caller's own culture; only opening the workbook
                // uses en-US.
                Thread.CurrentThread.CurrentCulture = currCulture; //reset, just so that we would not leave this function with different targt then source
                if (xlWorkbook.Worksheets.Count >= 1)
                {
                    Excel.Worksheet mappingSheet = null;
                    if (xlWorkbook.Worksheets.Count > 0)
                    {
                        // The loop stops at the first visible sheet, so hidden sheets are skipped.
                        // If none is visible, mappingSheet stays null and IsValidSheet returns
                        // false without adding an error.
                        for (int i = 1; i <= xlWorkbook.Worksheets.Count && mappingSheet == null; i++)
                        {
                            if (((Excel.Worksheet)xlWorkbook.Worksheets[i]).Visible == Excel.XlSheetVisibility.xlSheetVisible)
                            {
                                mappingSheet = (Excel.Worksheet)xlWorkbook.Worksheets[i];
                            }
                        }
                    }
                    Hashtable idToColumnIndexMap;
                    if (IsValidSheet(ref mappingSheet, out idToColumnIndexMap, ref errors))
                    {
                        ParseSheet(ref mappingSheet, ref idToColumnIndexMap, ref mappingRows, ref errors);
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currCulture;
                // The workbook is closed without saving. A failure is only written to debug
                // output, so that Quit below still runs.
                if (xlWorkbook != null && !string.IsNullOrEmpty(m_pathtoExcel))
                {
                    try
                    {
                        xlWorkbook.Close(false, m_pathtoExcel, Type.Missing);
                    }
                    catch (System.Exception)
                    {
                        Debug.WriteLine("Didn't close the excel workbook");
                    }
                }
                if (xlApp != null)
                {
                    try
                    {
                        // Quit runs even when closing failed, so the Excel process started above
                        // is asked to end in every path that created it.
                        xlApp.Quit();
                    }
                    catch (System.Exception)
                    {
                        Debug.WriteLine("xlApp.Quit failed");
                    }
                }
            }
        }



        /// <summary>
        /// Scans row 1 from column 1, maps each recognised header to its sheet column, and rejects
        /// the sheet on a duplicated field or on any mandatory field left unmatched. On success the
        /// map goes on to ParseSheet.
        /// </summary>
        private static bool IsValidSheet(ref Excel.Worksheet sheet, out Hashtable idToColumnIndexMap, ref List<MappingError> errors)
        {
            bool retValue = false;
            // Both callers pass a list that already exists, but a null list is replaced so that
            // errors can always be added.
            if (errors == null)
            {
                errors = new List<MappingError>();
            }
            idToColumnIndexMap = null;
            if (sheet != null)
            {
                retValue = true;
                //Sets the number of mandatory and optional columns allowed to exist in the Excel file (8)
                int numberOfColumns = _NUMBER_OF_COLUMNS + _NUMBER_OF_OPTIONAL_COLUMNS;


                // Create a new Hashtable with the same size as the number of columns
                idToColumnIndexMap = new Hashtable(numberOfColumns);

                // Sets the column size of the sheet (i.e max columns)
                int maxColumns = (numberOfColumns > 255) ? numberOfColumns : 255;

                //number of specific columns counter (for mandatory columns only)
                int nRelevantColumnCount = 0;

               int nConsecutiveEmptyColumns = 0;
                // Checks if there are more columns in the excel sheet than the requested + once empty row
                for (int thisColumn = 1; thisColumn < maxColumns && idToColumnIndexMap.Count < numberOfColumns && retValue; thisColumn++)
                {

                    //Gets the values from the cells in order to compare the values with the configuration xml file 
                    object objValue = sheet.Cells[1, thisColumn].Value2;

                    if (objValue != null && objValue.ToString().Length > 0)
                    {

                        //sets counter back to zero, because the current column contains data and
                        //the number of consecutive empty columns should not be counted any more
                        //no limitation on empty columns at the grand end
                        nConsecutiveEmptyColumns = 0;

                        string thisHeader = objValue.ToString().Trim();
                        int nField = -1;

                        // Only the four mandatory fields count toward nRelevantColumnCount;
                        // optional fields are mapped but never required.
                        bool isMandatory = true;
                        // Check if the current column is the requested to write the data to
                        if (thisHeader.Equals(_COL_RESOURCE_NAME, StringComparison.InvariantCultureIgnoreCase) || thisHeader.Equals(_COL_RESOURCENAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            nField = _COL_RESOURCE_NAME_INDEX;
                        }
                        else if (thisHeader.Equals(_COL_CATEGORY_NAME_PROVIDER, StringComparison.InvariantCultureIgnoreCase) || thisHeader.Equals(_COL_CATEGORYNAMEPROVIDER, StringComparison.InvariantCultureIgnoreCase))
                        {
                            nField = _COL_CATEGORY_NAME_PROVIDER_INDEX;
                        }
                        else if (thisHeader.Equals(_COL_PIN_NAME, StringComparison.InvariantCultureIgnoreCase) || thisHeader.Equals(_COL_PINNAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            nField = _COL_PIN_NAME_INDEX;
                        }
                        else if (thisHeader.Equals(_COL_SIGNAL_WIRE_NAME, StringComparison.InvariantCultureIgnoreCase) || thisHeader.Equals(_COL_SIGNALWIRENAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            nField = _COL_SIGNAL_WIRE_NAME_INDEX;
                        }
                        else
                        {

                            isMandatory = false;

                            if (thisHeader.Equals(_COL_SIGNAL_TYPE, StringComparison.InvariantCultureIgnoreCase) || thisHeader.Equals(_COL_SIGNALTYPE, StringComparison.InvariantCultureIgnoreCase))
                            {
                                nField = _COL_SIGNAL_TYPE_INDEX;
                            }
                            else if (thisHeader.Equals(_COL_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                            {
                                nField = _COL_ADDRESS_INDEX;
                            }
                            else if (CApSignalGeneralUtils.ExternalConnectionAvailability && 
                                (thisHeader.Equals(_COL_OPC_CONNECTION, StringComparison.InvariantCultureIgnoreCase)
                                || thisHeader.Equals(_COL_OPCCONNECTION, StringComparison.InvariantCultureIgnoreCase)
                                || thisHeader.Equals(_COL_EXTERNALCONNECTION, StringComparison.InvariantCultureIgnoreCase)
                                || thisHeader.Equals(_COL_EXTERNAL_CONNECTION, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                nField = _COL_EXTERNAL_CONNECTION_INDEX;
                            }
                            else if (thisHeader.Equals(_COL_COMMENT, StringComparison.InvariantCultureIgnoreCase))
                            {
                                nField = _COL_COMMENT_INDEX;
                            }
                            else if (CApSignalGeneralUtils.PlcResourceAvailability &&
                                (thisHeader.Equals(_COL_PLC_RESOURCE_NAME, StringComparison.InvariantCultureIgnoreCase)
                                || thisHeader.Equals(_COL_PLCRESOURCENAME, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                nField = _COL_PLC_RESOURCE_NAME_INDEX;
                            }
                        }

                        //all other columns are ignored


                        if (nField > 0)
                        {
                            // The map is keyed by field, so two spellings of the same field also
                            // clash. For example, columns "PinName" and "Pin Name" both map to
                            // field 3, and the second one rejects the sheet with a
                            // DuplicatedHeader error.
                            if (!idToColumnIndexMap.ContainsKey(nField))
                            {
                                if (isMandatory)
                                {
                                    nRelevantColumnCount++;
                                }

                                idToColumnIndexMap.Add(nField, thisColumn);
                            }
                            else
                            {
                                // Duplicate Column header
                                retValue = false;
                                errors.Add(new MappingError(thisHeader, MappingError.eType.DuplicatedHeader));
                            }
                        }
                    }
                    else
                    {
                        nConsecutiveEmptyColumns++;
                        // For example, with headers in columns 1 to 4 and the next header in
                        // column 11, columns 5 to 10 are six empty cells in a row, so the scan
                        // stops at column 10 and column 11 is never read.
                        if (nConsecutiveEmptyColumns > _MAX_CONSECUTIVE_EMPTY_COLUMNS)
                        {
                            break;
                        }
                    }
                }
                // Check if have all the requested columns
                if (retValue && (nRelevantColumnCount < _NUMBER_OF_COLUMNS))
                {
                    retValue = false;
                    if (!idToColumnIndexMap.Contains(_COL_RESOURCE_NAME_INDEX))
                    {
                        errors.Add(new MappingError(_COL_RESOURCE_NAME, MappingError.eType.MissingHeader));
                    }
                    if (!idToColumnIndexMap.Contains(_COL_CATEGORY_NAME_PROVIDER_INDEX))
                    {
                        errors.Add(new MappingError(_COL_CATEGORY_NAME_PROVIDER, MappingError.eType.MissingHeader));
                    }
                    if (!idToColumnIndexMap.Contains(_COL_PIN_NAME_INDEX))
                    {
                        errors.Add(new MappingError(_COL_PIN_NAME, MappingError.eType.MissingHeader));
                    }
                    if (!idToColumnIndexMap.Contains(_COL_SIGNAL_WIRE_NAME_INDEX))
                    {
                        errors.Add(new MappingError(_COL_SIGNAL_WIRE_NAME, MappingError.eType.MissingHeader));
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reads rows from row 2 downward. Each row is validated and becomes either a
        /// ConnectionMapping in mappingRows or an InvalidRow error, until enough empty rows have
        /// been seen.
        /// </summary>
        private static void ParseSheet(ref Excel.Worksheet sheet, ref Hashtable idToColumnIndexMap, ref ArrayList mappingRows, ref List<MappingError> errors)
        {
            // create a new array list for the mapping lines
            mappingRows = new ArrayList();

            // create error list fro each error
            if (errors == null)
            {
                errors = new List<MappingError>();
            }
            // Define counter for ignored empty rows
            int ignoredEmptyRows = 0;

            // We start reading the excel sheet from the second row (Skipping the excel header)
            int nRow = 2;
            // Only valid rows reset the counter, and invalid rows that are not empty leave it
            // unchanged. For example, if rows 2 and 3 are valid and rows 4 to 8 are empty, the
            // loop reads row 8 and stops.
            while (ignoredEmptyRows < _MAX_CONSECUTIVE_EMPTY_ROWS)
            {
                // A field with no mapped column reads as null, the same as a blank cell, so all
                // the checks below treat a missing column like an empty value.
                object objResourceName = idToColumnIndexMap.ContainsKey(_COL_RESOURCE_NAME_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_RESOURCE_NAME_INDEX]].Value2 : null;
                object objManufacturerName = idToColumnIndexMap.ContainsKey(_COL_CATEGORY_NAME_PROVIDER_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_CATEGORY_NAME_PROVIDER_INDEX]].Value2 : null;
                object objPinName = idToColumnIndexMap.ContainsKey(_COL_PIN_NAME_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_PIN_NAME_INDEX]].Value2 : null;
                object objWireName = idToColumnIndexMap.ContainsKey(_COL_SIGNAL_WIRE_NAME_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_SIGNAL_WIRE_NAME_INDEX]].Value2 : null;
                object objSignalType = idToColumnIndexMap.ContainsKey(_COL_SIGNAL_TYPE_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_SIGNAL_TYPE_INDEX]].Value2 : null;
                object objAddress = idToColumnIndexMap.ContainsKey(_COL_ADDRESS_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_ADDRESS_INDEX]].Value2 : null;
                object objExternalConnection = (CApSignalGeneralUtils.ExternalConnectionAvailability && idToColumnIndexMap.ContainsKey(_COL_EXTERNAL_CONNECTION_INDEX)) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_EXTERNAL_CONNECTION_INDEX]].Value2 : null;
                object objComment = idToColumnIndexMap.ContainsKey(_COL_COMMENT_INDEX) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_COMMENT_INDEX]].Value2 : null;
                object objPlcResourceName = (CApSignalGeneralUtils.PlcResourceAvailability && idToColumnIndexMap.ContainsKey(_COL_EXTERNAL_CONNECTION_INDEX)) ? sheet.Cells[nRow, idToColumnIndexMap[_COL_EXTERNAL_CONNECTION_INDEX]].Value2 : null;

                bool valid;
                // Resource, pin and wire names are required for a valid row; the category provider
                // is optional for validity.
                valid = (objResourceName != null && objPinName != null && objWireName != null);

                // A missing type becomes an empty string, which GetSignalTypeByName maps to
                // UNDEFINED, so a blank type still passes.
                if (objSignalType == null)
                {
                    objSignalType = string.Empty;
                }

                valid = valid && (objResourceName != null && !string.IsNullOrEmpty(objResourceName.ToString().Trim()));
                valid = valid && (objPinName != null && !string.IsNullOrEmpty(objPinName.ToString().Trim()));
                valid = valid && (objWireName != null && !string.IsNullOrEmpty(objWireName.ToString().Trim()));
                // Only "I", "Q" (in any case) or a blank type pass; any other text gives ILLEGAL
                // and marks the row invalid.
                valid = valid && (objSignalType != null && !(GetSignalTypeByName(objSignalType.ToString().Trim()) == CApConnectionMappingManager.SignalType.ILLEGAL));

                //check the case that address is supplied (but is not mandet vatory
                if (valid && objAddress != null)
                {
                    bool isNoAddress;
                    valid = CApConnectionMappingManager.IsValidSignalAddress(objAddress.ToString(), out isNoAddress);
                }

                if (!valid)
                {
                    // Row contains invalid or no data
                    // Check if all cells are empty
                    bool empty = objResourceName == null && objManufacturerName == null && objPinName == null && objWireName == null;

                    if (!empty)
                    {
                        // The error keeps whatever fields could be read, so the caller can point
                        // out the bad row by its contents.
                        ConnectionMapping map = new ConnectionMapping();
                        if (objResourceName != null)
                        {
                            map.ResourceName = objResourceName.ToString().Trim();
                        }
                        if (objPinName != null)
                        {
                            map.PinName = objPinName.ToString().Trim();
                        }
                        if (objWireName != null)
                        {
                            map.SignalName = objWireName.ToString().Trim();
                        }
                        if (objSignalType != null)
                        {
                            map.SignalType = GetSignalTypeByName(objSignalType.ToString().Trim());
                        }
                        if (idToColumnIndexMap.ContainsKey(_COL_ADDRESS_INDEX))
                        {
                            map.Address = (objAddress != null) ? objAddress.ToString().Trim() : string.Empty;
                        }
                        if (CApSignalGeneralUtils.ExternalConnectionAvailability && idToColumnIndexMap.ContainsKey(_COL_EXTERNAL_CONNECTION_INDEX))
                        {
                            map.ExternalConnection = (objExternalConnection != null) ? objExternalConnection.ToString() : string.Empty;
                        }
                        if (idToColumnIndexMap.ContainsKey(_COL_COMMENT_INDEX))
                        {
                            map.Comment = (objComment != null) ? objComment.ToString().Trim() : string.Empty;
                        }
                        if (CApSignalGeneralUtils.PlcResourceAvailability && idToColumnIndexMap.ContainsKey(_COL_PLC_RESOURCE_NAME_INDEX))
                        {
                            map.PlcResourceName = (objPlcResourceName != null) ? objPlcResourceName.ToString() : string.Empty;
                        }

                        errors.Add(new MappingError(map));
                    }
                    else
                    {
                        ignoredEmptyRows++;
                    }
                }
                else
                {
                    // Valid row
                    ignoredEmptyRows = 0;

                    // Get connection data 
                    ConnectionMapping mapping = new ConnectionMapping();
                    mapping.ResourceName = objResourceName.ToString().Trim();
                    mapping.PinName = objPinName.ToString().Trim();
                    mapping.SignalName = objWireName.ToString().Trim();
                    mapping.SignalType = GetSignalTypeByName(objSignalType.ToString().Trim());

                    if (objManufacturerName != null)
                    {
                        mapping.CategoryName = objManufacturerName.ToString().Trim();
                    }
                  
                    // Set address if column exists
                    if (idToColumnIndexMap.ContainsKey(_COL_ADDRESS_INDEX))
                    {
                        mapping.Address = (objAddress != null) ? objAddress.ToString().Trim() : string.Empty;
                    }
                    else
                    {
                        // Clear data in case it is not empty (in XMAP0 case)
                        mapping.Address = null;
                    }
                    // Set external connection column if exists
                    if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                    {
                        if (idToColumnIndexMap.ContainsKey(_COL_EXTERNAL_CONNECTION_INDEX))
                        {
                            mapping.ExternalConnection = (objExternalConnection != null) ? objExternalConnection.ToString() : string.Empty;
                        }
                        else
                        {
                            // Clear data in case it is not empty (in XMAP0 case)
                            mapping.ExternalConnection = null;
                        }
                    }
                    // Set comment column if exists
                    if (idToColumnIndexMap.ContainsKey(_COL_COMMENT_INDEX))
                    {
                        mapping.Comment = (objComment != null) ? objComment.ToString().Trim() : string.Empty;
                    }
                    else
                    {
                        // Clear data in case it is not empty (in XMAP case)
                        mapping.Comment = null;
                    }
                    // Set PLC resource column if exists
                    if (CApSignalGeneralUtils.PlcResourceAvailability)
                    {
                        if (idToColumnIndexMap.ContainsKey(_COL_PLC_RESOURCE_NAME_INDEX))
                        {
                            mapping.PlcResourceName = (objPlcResourceName != null) ? objPlcResourceName.ToString() : string.Empty;
                        }
                        else
                        {
                            // Clear data in case it is not empty (in XMAP0 case)
                            mapping.PlcResourceName = null;
                        }
                    }

                    // Add to Rows
                    mappingRows.Add(mapping);
                }

                nRow++;
            }
        }

        // getting the signalakind in a string version


        private static CApConnectionMappingManager.SignalType GetSignalTypeByName(string signalName)
        {

            switch (signalName.ToUpper())
            {
                case "I":
                    return CApConnectionMappingManager.SignalType.INPUT;
                case "Q":
                    return CApConnectionMappingManager.SignalType.OUTPUT;
                case "":
                    return CApConnectionMappingManager.SignalType.UNDEFINED;
                default:
                    return CApConnectionMappingManager.SignalType.ILLEGAL;
            }
        }
    }
}
