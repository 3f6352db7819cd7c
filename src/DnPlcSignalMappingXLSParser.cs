/*
 * Reads PLC signal mapping rows from every worksheet of an Excel workbook into
 * DnPlcSignalMappingEntry objects. ParseMapping opens the workbook read-only through Excel interop
 * and passes each sheet to parseWorkSheet. That method loads the used range as a 1-based array,
 * builds a header map with GenerateHeadersMap, and turns each row after the header into an entry
 * through GetNonEmptyEntry. The header map translates fixed column ids to the sheet's physical
 * columns, so headers may come in any order, and ids with no matching header fall back to the
 * column of their own number. Which optional columns count depends on CApSignalGeneralUtils
 * availability flags and on the IsTcAnyPlatform check in the constructor.
 */
using System;
using System.Collections;
using System.Globalization;

using Excel = Microsoft.Office.Interop.Excel;

namespace SolroTor
{
    // Class that is responsible to parse the Excel files
    public class DnPlcSignalMappingXLSParser
    {
        /// <summary>
        /// Row 1 holds the headers and data reading begins at row 2. Post-processing also uses this
        /// value as the header row number when it reads header cells.
        /// </summary>
        private const int HEADERS_ROW_TO_IGNORE = 1;

        // How many empty rows until we quit file iteration (this decision is supported by the fact that we can't use EOF token).
        private const int MAX_CONSECUTIVE_EMPTY_ROWS = 20;

        // EOF token, this is our 'safe' for the end of file . on this column.
        private const int EOF_TOKEN_COLUMN = 1;
        private const string EOF_TOKEN = "EOF";

        // Fixed store for columns
        private const int MECHANICAL_NAME_COLUMN = 1;
        /// <summary>
        /// These values are keys of the header map, not physical columns. GenerateHeadersMap maps
        /// each one to the column where its header was found, and the positional fallback uses the
        /// key itself as the column when no header matched.
        /// </summary>
        private const int ELECTRICAL_NAME_COLUMN = 2;
        private const int TYPE_COLUMN = 3;
        private const int ADDRESS_COLUMN = 4;
        private const int COMMENT_COLUMN = 5;
        private const int EXTERNAL_CONNECTION_COLUMN = 6;
        private const int PLC_RESOURCE_NAME_COLUMN = 6;
        private const int PLC_CONNECTION_COLUMN = 7;

        // This definitions are also used to write the headers to the xls.
        private const string HC_COLUMN_NAME_MECHANICAL_NAME         = "Signal Name";
        /// <summary>
        /// Header texts are compared ignoring case under the invariant culture, so "TYPE" or "Type"
        /// also match. Both electrical name spellings map to the same id.
        /// </summary>
        private const string HC_COLUMN_NAME_ELECTRICAL_NAME         = "Electrical-name";
        private const string HC_COLUMN_NAME_ELECTRICAL_NAME_NEW     = "Electrical Name";
        private const string HC_COLUMN_NAME_TYPE                    = "type";
        private const string HC_COLUMN_NAME_ADDRESS                 = "address";
        private const string HC_COLUMN_NAME_COMMENT                 = "comment";
        private const string HC_COLUMN_NAME_OPC_CONNECTION          = "opc connection";
        private const string HC_COLUMN_NAME_EXTERNAL_CONNECTION     = "external connection";
        private const string HC_COLUMN_NAME_PLC_RESOURCE_NAME       = "plc resource";
        private const string HC_COLUMN_NAME_PLC_CONNECTION_NAME     = "PLC Connection";
        private const string HC_COLUMN_NAME_INTERNAL_NAME           = "Internal Name";
        private const string HC_COLUMN_NAME_IGNORED                 = "Ignored";
        private const string HC_COLUMN_NAME_FUNCTION                = "Function";

        // Dynamic store for columns.
        // For TC there are only 6 supported columns, because the 6th supports the function of external connection and pLc resource.
        // For EMS there are 7 supported columns, the 6th is for pLc resource and the 7th is for plc connection.
        private int NUMBER_OF_COLUMNS = 6;
        private readonly int NUMBER_OF_COLUMNS_TC = 6;     
        private readonly int NUMBER_OF_COLUMNS_EMS = 7;
        /// <summary>
        /// These three ids are reset in the constructor and are optional: the positional fallback
        /// in GenerateHeadersMap never assigns them.
        /// </summary>
        private readonly int INTERNAL_NAME_COLUMN = -1;
        private readonly int IGNORED_COLUMN = -2;
        private readonly int FUNCTION_COLUMN = -3;

        public DnPlcSignalMappingXLSParser()
        {
            // for the first three columns
            NUMBER_OF_COLUMNS += 3;
            NUMBER_OF_COLUMNS_TC += 3;
            NUMBER_OF_COLUMNS_EMS += 3;

            // Example: with IsTcAnyPlatform true, start is 6, giving internal name 7, ignored 8
            // and function 9. Otherwise the ids are 8, 9 and 10. The counts above become 9, 9 and
            // 10.
            int start = Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform ? 6 : 7;
            INTERNAL_NAME_COLUMN = start + 1;
            IGNORED_COLUMN = start + 2;
            FUNCTION_COLUMN = start + 3;
        }

        /// <summary>
        /// Appends entries from every worksheet to mappingEntries in sheet order, and existing
        /// items are kept. Excel is started for this call and closed in the finally block whether
        /// parsing succeeds or throws. Exceptions from opening or parsing still reach the caller
        /// after the cleanup.
        /// </summary>
        public void ParseMapping(string filePath, ref ArrayList mappingEntries)
        {
            Excel.Application excel = null;
            Excel.Workbook workbook = null;

            if (mappingEntries == null)
            {
                mappingEntries = new ArrayList();
            }

            // It's mandatory to release ALL the excel instances in order to clelanly get out of th app.
            // If not Excel will remain running even after the app is closed.
            try
            {
                excel = new Excel.Application();

                CultureInfo originalCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // Workbooks.Open runs under en-US. The inner finally restores the caller's culture
                // even when Open throws.
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                try
                {
                    // The third argument opens the workbook read-only.
                    workbook = excel.Workbooks.Open(filePath, System.Reflection.Missing.Value, true, 5, "", "", true,
                        Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = originalCulture;
                }

                Excel.Worksheet sheet = null;
                
                // Parse all the workshhets
                Excel.Sheets sheets = workbook.Worksheets;
                int numSheets = sheets.Count;
                
                // NOTE: Indexes are 1 based!!!
                for (int sheetIndex = 1; sheetIndex <= numSheets; sheetIndex++)
                {
                    sheet = (Excel.Worksheet)sheets[sheetIndex];
                    parseWorkSheet(ref sheet, ref mappingEntries);
                }
            }
            finally
            {
                // SaveChanges is false, so nothing is written back. Failures in Close or Quit are
                // swallowed, so they cannot replace an exception already thrown by parsing.
                if ( workbook != null && filePath != null )
                {
                    try
                    {
                        workbook.Close(false, filePath, Type.Missing);
                    }
                    catch (Exception)
                    {
                    }
                }

                if ( excel != null )
                {
                    try
                    {
                        excel.Quit();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads one sheet. Rows from 2 to the end of the used range become entries, and reading
        /// stops early after MAX_CONSECUTIVE_EMPTY_ROWS empty rows in a row. A sheet rejected by
        /// GenerateHeadersMap adds nothing. Afterwards, optional columns that had an empty header
        /// cell and no value in any row of this sheet are set to null on this sheet's entries.
        /// </summary>
        private void parseWorkSheet(ref Excel.Worksheet sheet, ref ArrayList mappingEntries)
        {
            int numEmptyRows = 0;

            // Iterate over sheet to find the first valid row (second row in most physical cases) .
            int row = 1 + HEADERS_ROW_TO_IGNORE;

            // Range.Value gives a 1-based 2-D array. A used range of a single cell gives a scalar
            // instead, so values becomes null and GenerateHeadersMap rejects the sheet.
            object[,] values = sheet.UsedRange.get_Value(Type.Missing) as object[,];
            Hashtable headerIdToColumnIndexMap;

            // Validate is it's one of our files.
            if (!GenerateHeadersMap(values, out headerIdToColumnIndexMap))
            {
                return;
            }

            DnPlcSignalMappingEntry entry;
            
            // Index where this sheet's entries begin in the shared list. The post-processing below
            // touches only items from here on, so entries from earlier sheets are left alone.
            int num = mappingEntries.Count;

            // Iterate over all the rows until last or until we see lots of consecutive empty rows.
            while (!IsLastRow(values, row) && numEmptyRows < MAX_CONSECUTIVE_EMPTY_ROWS)
            {
                try
                {
                    // When this throws, the catch drops the row, and numEmptyRows is neither
                    // raised nor reset.
                    GetNonEmptyEntry(row, values, sheet.Name, ref headerIdToColumnIndexMap, out entry);

                    if (entry == null)
                    {
                        numEmptyRows++;
                    }
                    else
                    {
                        numEmptyRows = 0;
                        // Any non-empty row resets the counter, so only an unbroken run of empty
                        // rows ends the sheet early.
                        mappingEntries.Add(entry);
                    }
                }
                catch (Exception)
                {
                    // Do not handle this line.
                }

                row++;
            }

            // Only sheets that added at least one entry are post-processed.
            if (mappingEntries.Count > num)
            {
                // A mapped column whose header cell is empty can only come from the positional
                // fallback, because header matches need text. If no entry of this sheet has a
                // value there, each entry gets null instead of the empty string GetCellValue
                // returned, so the field reads as absent rather than blank.
                if (CApSignalGeneralUtils.ExternalConnectionAvailability && headerIdToColumnIndexMap.ContainsKey(EXTERNAL_CONNECTION_COLUMN) && string.IsNullOrEmpty(GetCellValue(values, HEADERS_ROW_TO_IGNORE, (int)headerIdToColumnIndexMap[EXTERNAL_CONNECTION_COLUMN])))
                {
                    bool hasUserInput = false;
                    for (int i = num; i < mappingEntries.Count; i++)
                    {
                        if (mappingEntries[i] is DnPlcSignalMappingEntry && !String.IsNullOrEmpty((mappingEntries[i] as DnPlcSignalMappingEntry).ExternalConnection))
                        {
                            hasUserInput = true;
                            break;
                        }
                    }

                    if (!hasUserInput)
                    {
                        for (int i = num; i < mappingEntries.Count; i++)
                        {
                            if (mappingEntries[i] is DnPlcSignalMappingEntry)
                            {
                                (mappingEntries[i] as DnPlcSignalMappingEntry).ExternalConnection = null;
                            }
                        }
                    }
                }

                // The same rule applies to the PLC resource name column, under the PLC resource
                // availability flag.
                if (CApSignalGeneralUtils.PlcResourceAvailability && headerIdToColumnIndexMap.ContainsKey(PLC_RESOURCE_NAME_COLUMN) && string.IsNullOrEmpty(GetCellValue(values, HEADERS_ROW_TO_IGNORE, (int)headerIdToColumnIndexMap[PLC_RESOURCE_NAME_COLUMN])))
                {
                    bool hasUserInput = false;
                    for (int i = num; i < mappingEntries.Count; i++)
                    {
                        if (mappingEntries[i] is DnPlcSignalMappingEntry && !String.IsNullOrEmpty((mappingEntries[i] as DnPlcSignalMappingEntry).PlcResourceName))
                        {
                            hasUserInput = true;
                            break;
                        }
                    }

                    if (!hasUserInput)
                    {
                        for (int i = num; i < mappingEntries.Count; i++)
                        {
                            if (mappingEntries[i] is DnPlcSignalMappingEntry)
                            {
                                (mappingEntries[i] as DnPlcSignalMappingEntry).PlcResourceName = null;
                            }
                        }
                    }
                }

                // The PLC connection column gets the same rule only when the EnablePlcSupport
                // feature is on, and only under the external connection flag.
                if (Tecnomatix.Engineering.PrivateImplementationDetails.TxFeatureManager.CheckFeature(Tecnomatix.Engineering.PrivateImplementationDetails.TxDnFeatureToggleContent.EnablePlcSupport) )
                {
                    if (CApSignalGeneralUtils.ExternalConnectionAvailability && headerIdToColumnIndexMap.ContainsKey(PLC_CONNECTION_COLUMN) && string.IsNullOrEmpty(GetCellValue(values, HEADERS_ROW_TO_IGNORE, (int)headerIdToColumnIndexMap[PLC_CONNECTION_COLUMN])))
                    {
                        bool hasUserInput = false;
                        for (int i = num; i < mappingEntries.Count; i++)
                        {
                            if (mappingEntries[i] is DnPlcSignalMappingEntry && !String.IsNullOrEmpty((mappingEntries[i] as DnPlcSignalMappingEntry).PlcConnection))
                            {
                                hasUserInput = true;
                                break;
                            }
                        }

                        if (!hasUserInput)
                        {
                            for (int i = num; i < mappingEntries.Count; i++)
                            {
                                if (mappingEntries[i] is DnPlcSignalMappingEntry)
                                {
                                    (mappingEntries[i] as DnPlcSignalMappingEntry).PlcConnection = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool IsLastRow(object[,] values, int row)
        {
            // True only one row past the array's last row. Example: with a used range of 5 rows,
            // row 6 is the last row, so rows 2 to 5 are read.
            return (row == values.GetLength(0) + 1);    
        }

        /// <summary>
        /// Builds an entry from one row, or leaves it null when the row is the header, is not
        /// positive, or has no non-empty mapped cell. Ids missing from the header map stay null.
        /// The external connection, PLC resource and PLC connection cells are read only when their
        /// availability flag is set, and missing cells read as empty strings.
        /// </summary>
        private void GetNonEmptyEntry(int row, object[,] values, String sheetName, ref Hashtable headerIdToColumnIndexMap, out DnPlcSignalMappingEntry entry)
        {
            entry = null;

            // Row 1 is the header row, and rows below 1 cannot index the 1-based array.
            if (row <= 0 || row == HEADERS_ROW_TO_IGNORE)
            {
                return; // Invalid row
            }

            // IMPORTANT: The order in which these are taken from the XLS doesn't metter.
            // It only metter their order in the new array (mechanicalName, electricalName, type, address, comment, signalFlags, category, externalConnection).
            string mechanicalName           = headerIdToColumnIndexMap.ContainsKey(MECHANICAL_NAME_COLUMN)   ? GetCellValue(values, row, (int)headerIdToColumnIndexMap[MECHANICAL_NAME_COLUMN], false) : null;
            // The signal name above is read untrimmed, while this cell and every other cell are
            // trimmed.
            string electricalName           = headerIdToColumnIndexMap.ContainsKey(ELECTRICAL_NAME_COLUMN)   ? GetCellValue(values, row, (int)headerIdToColumnIndexMap[ELECTRICAL_NAME_COLUMN]) : null;
            string type                     = headerIdToColumnIndexMap.ContainsKey(TYPE_COLUMN)              ? GetCellValue(values, row, (int)headerIdToColumnIndexMap[TYPE_COLUMN]) : null;
            string address                  = headerIdToColumnIndexMap.ContainsKey(ADDRESS_COLUMN)           ? GetCellValue(values, row, (int)headerIdToColumnIndexMap[ADDRESS_COLUMN]) : null;
            string comment                  = headerIdToColumnIndexMap.ContainsKey(COMMENT_COLUMN)           ? GetCellValue(values, row, (int)headerIdToColumnIndexMap[COMMENT_COLUMN]) : null;
            string externalConnection       = null;
            string plcResourceName          = null;
            string plcConnection            = null;
            string internalName             = null;
            string ignored                  = null;
            string function                 = null;

            if (CApSignalGeneralUtils.ExternalConnectionAvailability && headerIdToColumnIndexMap.ContainsKey(EXTERNAL_CONNECTION_COLUMN))
            {
                externalConnection = GetCellValue(values, row, (int)headerIdToColumnIndexMap[EXTERNAL_CONNECTION_COLUMN]);
            }
            if (CApSignalGeneralUtils.PlcResourceAvailability && headerIdToColumnIndexMap.ContainsKey(PLC_RESOURCE_NAME_COLUMN))
            {
                plcResourceName = GetCellValue(values, row, (int)headerIdToColumnIndexMap[PLC_RESOURCE_NAME_COLUMN]);
            }
            if (CApSignalGeneralUtils.ExternalConnectionAvailability && headerIdToColumnIndexMap.ContainsKey(PLC_CONNECTION_COLUMN))
            {
                plcConnection = GetCellValue(values, row, (int)headerIdToColumnIndexMap[PLC_CONNECTION_COLUMN]);
            }
            if (headerIdToColumnIndexMap.ContainsKey(INTERNAL_NAME_COLUMN))
            {
                internalName = GetCellValue(values, row, (int)headerIdToColumnIndexMap[INTERNAL_NAME_COLUMN]);
            }
            if (headerIdToColumnIndexMap.ContainsKey(IGNORED_COLUMN))
            {
                ignored = GetCellValue(values, row, (int)headerIdToColumnIndexMap[IGNORED_COLUMN]);
            }
            if (headerIdToColumnIndexMap.ContainsKey(FUNCTION_COLUMN))
            {
                function = GetCellValue(values, row, (int)headerIdToColumnIndexMap[FUNCTION_COLUMN]);
            }

            // Only create a new entry if the current line has at least one non-empty value
            bool entryIsNotEmpty = (!String.IsNullOrEmpty(mechanicalName) ||
                                    !String.IsNullOrEmpty(electricalName) ||
                                    !String.IsNullOrEmpty(type) ||
                                    !String.IsNullOrEmpty(address) ||
                                    !String.IsNullOrEmpty(comment) ||
                                    (CApSignalGeneralUtils.ExternalConnectionAvailability && !String.IsNullOrEmpty(externalConnection)) ||
                                    (CApSignalGeneralUtils.PlcResourceAvailability && !String.IsNullOrEmpty(plcResourceName)) ||
                                    (CApSignalGeneralUtils.ExternalConnectionAvailability && !String.IsNullOrEmpty(plcConnection)) ||
                                    !String.IsNullOrEmpty(internalName) ||
                                    !String.IsNullOrEmpty(function) ||
                                    !String.IsNullOrEmpty(ignored) ||
                                    !String.IsNullOrEmpty(function));
            // Trimmed cells that hold only spaces count as empty. Spaces alone in the signal name
            // cell still make the row non-empty, because that cell isn't trimmed.
            if (entryIsNotEmpty)
            {
                entry = new DnPlcSignalMappingEntry();
                entry.MechanicalName = mechanicalName;
                entry.MechanicalNameFlags = GeneralSignalMappingUtils.GetMechanicalNameFlags(entry.MechanicalName);
                entry.ElectricalName = electricalName;
                entry.ElectricalNameFlags = GeneralSignalMappingUtils.GetElectricalNameFlags(entry.ElectricalName);

                entry.Type = type;
                entry.Address = address;
                entry.Comment = comment;
                entry.Ignored = ignored;
                entry.Function = function;

                // Function, should be set before the SignalAddressInfo.
                Nullable<eRobotSignalFunction> functionAsEnum = RobotSignalUtils.GetFunction(entry.Function);
                // Function text that RobotSignalUtils doesn't recognise, or finds invalid, leaves
                // RobotSignalFunctionInfo unset.
                if (functionAsEnum.HasValue && RobotSignalUtils.IsValidFunction(functionAsEnum.Value))
                {
                    entry.RobotSignalFunctionInfo = new RobotSignalFunctionInfo(functionAsEnum.Value);
                }

                // Address info, must be before the SignalDataTypeInfo (might call the SignalAddressInfo).
                entry.SignalAddressInfo = new SignalAddressInfo(entry.Address);

                // Data type info
                entry.SignalDataTypeInfo = new SignalDataTypeInfo(entry.Type);

                if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                {
                    entry.ExternalConnection = externalConnection;
                }

                if (CApSignalGeneralUtils.PlcResourceAvailability)
                {
                    entry.PlcResourceName = plcResourceName;
                }

                if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                {
                    entry.PlcConnection = plcConnection;
                }

                entry.InternalName = internalName;
                // The flags are computed from the stored internal name, which may be null when the
                // column is absent.
                entry.InternalNameFlags = GeneralSignalMappingUtils.GetInternalNameFlags(entry.InternalName);
             
                // Row index - needed for error reporting, & for iterating only signals from XLS (not created by logic behavior).
                entry.Row = row;

                // Location
                entry.Location = sheetName + ", line " + row;
            }
        }

        // Returns a trimmed version of the value.
        private string GetCellValue(object[,] values, int row, int column, bool trimValue)
        {
            // Returns the empty string, never null, for out-of-range indexes, null cells or any
            // exception. Indexes are 1-based, like the array from Range.Value.
            string result = String.Empty;

            try
            {
                // Because the array starts at 1, GetLength equals the highest valid index in each
                // dimension.
                if (row > 0 && row <= values.GetLength(0) && column > 0 && column <= values.GetLength(1))
                {
                    object value = values[row, column];

                    if (value != null)
                    {
                        if (trimValue)
                        {
                            result = value.ToString().Trim();
                        }
                        else
                        {
                            result = value.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = String.Empty;
            }

            return result;
        }

        /// <summary>
        /// This trimming form is used for every cell except the signal name.
        /// </summary>
        private string GetCellValue(object[,] values, int row, int column)
        {
            return GetCellValue(values, row, column, true);
        }

        /// <summary>
        /// Maps one of the three known table options into unified indexes.
        /// </summary>
        private bool GenerateHeadersMap(object[,] values, out Hashtable headerIdToColumnIndexMap)
        {
            // Returns false when values is null or when two headers resolve to the same id, and
            // the caller then skips the sheet. Otherwise the map holds a 1-based column for each
            // recognised header, plus positional fallbacks.
            bool result = false;
            headerIdToColumnIndexMap = null;

            if (values != null)
            {
                result = true;

                // We need 7 rows for the EMS scenario
                if (CApSignalGeneralUtils.ExternalConnectionAvailability)
                {
                    // The field keeps this value for later sheets and later calls on the same
                    // parser.
                    NUMBER_OF_COLUMNS = NUMBER_OF_COLUMNS_EMS;
                }

                // 1 based, that's why we add 1
                headerIdToColumnIndexMap = new Hashtable(NUMBER_OF_COLUMNS + 1);

                // Defensy, just don't go too far . No more than 10 columns extra.
                // Also make sure we comply with out conditions
                int extraColumns = 10;
                // Scans header row 1 across NUMBER_OF_COLUMNS plus 10 columns, for example 19 or
                // 20. The scan ends early on a duplicate id or once the map holds
                // NUMBER_OF_COLUMNS ids.
                for (int col = 0, numCols = NUMBER_OF_COLUMNS + extraColumns; col < numCols && result; col++)
                {
                    string header = GetCellValue(values, 1, col + 1);

                    if (header != null && header.Length > 0)
                    {
                        // Unmatched headers keep -1 and are ignored. External connection, PLC
                        // resource and PLC connection headers are matched only while their
                        // availability flags are set.
                        int colId = -1; // Undefined

                        // Convert to one before last category
                        if (header.Equals(HC_COLUMN_NAME_MECHANICAL_NAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = MECHANICAL_NAME_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_ELECTRICAL_NAME, StringComparison.InvariantCultureIgnoreCase) ||
                            header.Equals( HC_COLUMN_NAME_ELECTRICAL_NAME_NEW, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = ELECTRICAL_NAME_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_TYPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = TYPE_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = ADDRESS_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_COMMENT, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = COMMENT_COLUMN;
                        }
                        else if (CApSignalGeneralUtils.ExternalConnectionAvailability && (header.Equals(HC_COLUMN_NAME_OPC_CONNECTION, StringComparison.InvariantCultureIgnoreCase) || header.Equals(HC_COLUMN_NAME_EXTERNAL_CONNECTION, StringComparison.InvariantCultureIgnoreCase) ))
                        {
                            colId = EXTERNAL_CONNECTION_COLUMN;
                        }
                        else if (CApSignalGeneralUtils.PlcResourceAvailability && header.Equals(HC_COLUMN_NAME_PLC_RESOURCE_NAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = PLC_RESOURCE_NAME_COLUMN;
                        }
                        else if (CApSignalGeneralUtils.ExternalConnectionAvailability && header.Equals(HC_COLUMN_NAME_PLC_CONNECTION_NAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = PLC_CONNECTION_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_INTERNAL_NAME, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = INTERNAL_NAME_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_IGNORED, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = IGNORED_COLUMN;
                        }
                        else if (header.Equals(HC_COLUMN_NAME_FUNCTION, StringComparison.InvariantCultureIgnoreCase))
                        {
                            colId = FUNCTION_COLUMN;
                        }

                        if (colId >= 0)
                        {

                            // Some xls may have doubles, we need to know
                            if (!headerIdToColumnIndexMap.Contains(colId))
                            {
                                headerIdToColumnIndexMap.Add(colId, col + 1);

                                // Break if we found the requested number of columns
                                if (headerIdToColumnIndexMap.Count == NUMBER_OF_COLUMNS) 
                                {    
                                    break; 
                                }
                            }
                            else
                            {
                                // A duplicate id rejects the whole sheet, and the loop condition
                                // ends the scan.
                                result = false; // We don't handle this case
                            }
                        }
                    }
                }

                // Sanity, make sure we got all the columns we need
                if (result && headerIdToColumnIndexMap.Count < NUMBER_OF_COLUMNS) 
                {
                    // Runs only when fewer ids than NUMBER_OF_COLUMNS were found. Each id from 1
                    // upward that is not one of the three optional ids, is not yet mapped, and
                    // whose own column number no header uses is mapped to the column of the same
                    // number. Example: if the only known header is "type" in column 1, 3 maps to
                    // 1. Id 1 is then skipped because column 1 is taken, 2 maps to 2, 3 is kept,
                    // and 4, 5 and 6 map to themselves.
                    for (int col = 1; col <= NUMBER_OF_COLUMNS; col++) 
                    {
                        if (col != INTERNAL_NAME_COLUMN && col != IGNORED_COLUMN && col != FUNCTION_COLUMN &&
                            !headerIdToColumnIndexMap.ContainsKey(col) && 
                            !headerIdToColumnIndexMap.ContainsValue(col))
                        {
                            headerIdToColumnIndexMap.Add(col, col);
                        }
                    }
                }
            }

            return result;
        }
    }
}
