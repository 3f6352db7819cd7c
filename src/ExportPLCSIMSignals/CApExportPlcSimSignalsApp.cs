/*
 * Reads the tags of a PLCSIM Advanced connection through a simulation runtime, turns each tag into
 * a signal row and hands the rows, with column captions, to a manager for the Excel export.
 * ExportSignals calls PrepareExportParams, which builds the column map and default file name and
 * then calls GetSignalsFromPLCSIMProgram. That method asks the runtime for tags and converts each
 * one through GetSignalInfoParse, GetSignalAddress, GetSignalType and IsSignalHardwareTypeValid. A
 * null signal list stops the export before the manager is called; this happens with a wrong
 * connection kind, no tag list or a handled connection exception. Runtime connection exceptions
 * are shown to the user in a message box rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;
using EngineeringInternalExtension.DataTypes;
using SolroTor.ExportPLCSIMSignals.Resources;

namespace SolroTor.ExportPLCSIMSignals
{
    class CApExportPlcSimSignalsApp
    {
        #region members
        /// <summary>
        /// the file name of the excel file.
        /// </summary>
        internal const string EXCEL_EXPORT_DEFAULT_FILE_NAME = "Signal list.xls";

        /// <summary>
        /// Constants for column names
        /// </summary>
        internal const string COL_HARDCODED_NAME_SIGNAL_NAME = "Signal Name";

        /// <summary>
        /// Captions of the exported columns, which PrepareExportParams assigns to the matching
        /// column types.
        /// </summary>
        internal const string COL_HARDCODED_NAME_ELECTRICAL = "Electrical Name";
        internal const string COL_HARDCODED_NAME_INTERNAL = "Internal Name";
        internal const string COL_HARDCODED_TYPE = "Type";
        internal const string COL_HARDCODED_ADDRESS = "Address";
        internal const string COL_HARDCODED_COMMENT = "Comment";
        internal const string COL_HARDCODED_EXTERNAL_CONNECTION = "External Connection";
        internal const string COL_HARDCODED_PLC_CONNECTION = "PLC Connection";
        internal const string COL_HARDCODED_PLC_RESOURCE = "PLC Resource";
        internal const string COL_HARDCODED_NAME_FUNCTION = "Function";

        // offset index of hardware type
        internal const int COL_NUMBER_TC = 8;

        // offset index of ems type
        internal const int COL_NUMBER_eMS = 9;

        // error codes of the simulation instance
        private const int ERROR_INSTANCE_NOT_CONNECTED = -15;
        private const int ERROR_INSTANCE_OFFLINE = -14;
        private const int ERROR_COMMUNICATION_TIMED_OUT = -11;

        /// <summary>
        /// Receives the prepared parameters in ExportSignals and performs the export with them.
        /// </summary>
        CApExportPlcSimSignalsManager m_CApExportPlcSimSignalsManager;
        /// <summary>
        /// The same runtime serves both the program path check and the reading of a connection's
        /// tags.
        /// </summary>
        TxSimaticSimulationRuntime m_instance;

        /// <summary>
        /// Keys are upper-case type names and values are sizes; Initialize fills it, and
        /// construction leaves it empty.
        /// </summary>
        private Hashtable m_dataTypesToSize;

        #endregion members

        #region Constructor

        /// <summary>
        /// Creates the collaborators only; the size table stays empty until Initialize runs.
        /// </summary>
        public CApExportPlcSimSignalsApp()
        {
            m_CApExportPlcSimSignalsManager = new CApExportPlcSimSignalsManager();
            m_instance = new TxSimaticSimulationRuntime();
            m_dataTypesToSize = new Hashtable();
        }

        #endregion Constructor

        #region Methods

        internal void Initialize()
        {
            // Clearing first lets Initialize run more than once, because Hashtable.Add throws on a
            // key that is already present.
            m_dataTypesToSize.Clear();

            // type: TC
            m_dataTypesToSize.Add(TxPlcSignalDataType.BOOL.ToString().ToUpper(), 1);
            m_dataTypesToSize.Add(TxPlcSignalDataType.BYTE.ToString().ToUpper(), 1);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.INT8.ToString().ToUpper(), 1);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.UINT8.ToString().ToUpper(), 1);
            m_dataTypesToSize.Add(TxPlcSignalDataType.CHAR.ToString().ToUpper(), 2);
            m_dataTypesToSize.Add(TxPlcSignalDataType.WORD.ToString().ToUpper(), 4);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.INT64.ToString().ToUpper(), 8);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.BCD8.ToString().ToUpper(), 1);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.BCD16.ToString().ToUpper(), 2);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.BCD32.ToString().ToUpper(), 4);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.BCD64.ToString().ToUpper(), 8);
            m_dataTypesToSize.Add(TxPlcSignalDataType.DWORD.ToString().ToUpper(), 4);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.UINT64.ToString().ToUpper(), 8);
            m_dataTypesToSize.Add(TxPlcSignalDataType.INT16.ToString().ToUpper(), 2);
            m_dataTypesToSize.Add(TxPlcSignalDataType.INT32.ToString().ToUpper(), 4);
            m_dataTypesToSize.Add(TxPlcSignalDataTypeEx.LWORD.ToString().ToUpper(), 8);
        }

        /// <summary>
        /// exports the signals
        /// </summary>
        /// <param name="connectionData"></param>
        public void ExportSignals(TxPlcExternalConnectionEx connectionData)
        {
            // PrepareExportParams always returns an object, but its signal list is null when the
            // tags could not be read, and then nothing is exported.
            CApExcelExportParams excelParams = PrepareExportParams(connectionData);
            if (excelParams != null && excelParams.DataListToExport != null)
            {
                m_CApExportPlcSimSignalsManager.Export(excelParams);
            }
        }

        /// <summary>
        /// Checks if PLCSIM program is already set
        /// </summary>
        /// <returns></returns>
        internal bool CheckIfPLCProgramIsSet()
        {
            bool plcProgramSet = false;

            // A program counts as set when the runtime reports a non-empty path.
            if (!m_instance.GetPLCProgramPath().Equals(String.Empty))
            {
                plcProgramSet = true;
            }
            return plcProgramSet;
        }

        /// <summary>
        /// prepares the export params
        /// </summary>
        /// <param name="connectionData"></param>
        /// <returns></returns>
        private CApExcelExportParams PrepareExportParams(TxPlcExternalConnectionEx connectionData)
        {
            // The map holds only the columns written for the current PLC resource mode;
            // DataListToExport is filled last and may be null.
            CApExcelExportParams excelParams = new CApExcelExportParams();

            // caption label of browse dialog
            excelParams.BrowseDialogTitle = CUiExportPlcSimSignalsResourceTable.EXPORT_TO_EXCEL_CAPTION;

            // create dictionary. since we know the enumerator we set the initial capacity to prevent internal resizing.
            if (CApSignalGeneralUtils.PlcResourceAvailability)
            {
                excelParams.ColumnTypeToColDataMap = new Dictionary<CApGeneralUtils.eColumnDataType, CApExcelExportParams.ColData>(8); // with PLC Resource
            }
            else
            {
                excelParams.ColumnTypeToColDataMap = new Dictionary<CApGeneralUtils.eColumnDataType, CApExcelExportParams.ColData>(9); // without PLC Resource
            }

            //fill the columns info dictionary
            foreach (CApGeneralUtils.eColumnDataType item in Enum.GetValues(typeof(CApGeneralUtils.eColumnDataType)))
            {
                // A caption left null keeps the column out of the map; this happens to None, which
                // has no case, and to the columns excluded by the resource mode.
                string colDataCaptionString = null;
                // Every column is mandatory except PlcResource, which is optional when it is
                // shown.
                bool colDataMandatory = true;

                switch (item)
                {
                    case CApGeneralUtils.eColumnDataType.MechanicalName:
                        colDataCaptionString = COL_HARDCODED_NAME_SIGNAL_NAME;
                        break;

                    case CApGeneralUtils.eColumnDataType.ElectricalName:
                        colDataCaptionString = COL_HARDCODED_NAME_ELECTRICAL;
                        break;

                    case CApGeneralUtils.eColumnDataType.InternalName:
                        colDataCaptionString = COL_HARDCODED_NAME_INTERNAL;
                        break;

                    case CApGeneralUtils.eColumnDataType.HardwareType:
                        colDataCaptionString = COL_HARDCODED_TYPE;
                        break;

                    case CApGeneralUtils.eColumnDataType.Address:
                        colDataCaptionString = COL_HARDCODED_ADDRESS;
                        break;

                    case CApGeneralUtils.eColumnDataType.Comment:
                        colDataCaptionString = COL_HARDCODED_COMMENT;
                        break;

                    case CApGeneralUtils.eColumnDataType.ExternalConnection:
                        // External Connection and PLC Connection appear only when PLC resources
                        // are unavailable, and PLC Resource appears only when they are available,
                        // so the two column sets never appear together.
                        if (!CApSignalGeneralUtils.PlcResourceAvailability)
                        {
                            colDataCaptionString = COL_HARDCODED_EXTERNAL_CONNECTION;
                        }
                        break;

                    case CApGeneralUtils.eColumnDataType.PlcConnection:
                        if (!CApSignalGeneralUtils.PlcResourceAvailability)
                        {
                            colDataCaptionString = COL_HARDCODED_PLC_CONNECTION;
                        }
                        break;

                    case CApGeneralUtils.eColumnDataType.PlcResource:
                        if (CApSignalGeneralUtils.PlcResourceAvailability)
                        {
                            colDataCaptionString = COL_HARDCODED_PLC_RESOURCE;
                            colDataMandatory = false;
                        }
                        break;

                    case CApGeneralUtils.eColumnDataType.Function:
                        colDataCaptionString = COL_HARDCODED_NAME_FUNCTION;
                        break;
                }

                // check if eDataTypeColumn was given a caption - if not, then it is viewed as not important.
                if (colDataCaptionString != null)
                {
                    CApExcelExportParams.ColData colData = new CApExcelExportParams.ColData(colDataCaptionString, colDataMandatory);
                    // Each enum value is visited once, so Add never meets a duplicate key.
                    excelParams.ColumnTypeToColDataMap.Add(item, colData);
                }
            }

            // default file name
            excelParams.DefaultFileName = EXCEL_EXPORT_DEFAULT_FILE_NAME;
            // connection data
            excelParams.DataListToExport = GetSignalsFromPLCSIMProgram(connectionData);

            return excelParams;
        }

        /// <summary>
        /// Get signals
        /// </summary>
        /// <param name="connectionData"></param>
        /// <returns></returns>
        private List<PlcSimSignalInfo> GetSignalsFromPLCSIMProgram(TxPlcExternalConnectionEx connectionData)
        {
            // Only PLCSIM Advanced connection data can be read; any other kind yields null, which
            // skips the export.
            if (!(connectionData.Data is TxPlcSimAdvConnectionDataEx))
            {
                return null;
            }

            try
            {
                List<PlcSimSignalInfo> plcSimulationSignal = null;

                // Connection failures surface here as TxPlcSimAdvConnectionException and are
                // handled by the catch below.
                var tagList = m_instance.GetListTagInfo(connectionData.Data as TxPlcSimAdvConnectionDataEx);
                if (tagList == null) return null;

                // An empty tag list gives an empty, non-null list, so the export still runs with
                // no rows.
                plcSimulationSignal = new List<PlcSimSignalInfo>();

                if (tagList != null)
                {
                    foreach (var tag in tagList)
                    {
                        // Each tag contributes one row to the result.
                        List<PlcSimSignalInfo> signalInfoList = GetSignalInfoParse(tag);
                        plcSimulationSignal.AddRange(signalInfoList);
                    }
                }

                return plcSimulationSignal;
            }
            catch (TxPlcSimAdvConnectionException e)
            {
                int errorCode = e.ErrorCode;
                string errorMessage = string.Empty;
                string endPoint = (connectionData.Data as TxPlcSimAdvConnectionDataEx).EndpointName;
                // Example: code -14 picks the not-running message, formatted with the endpoint and
                // the connection name; an unlisted code such as -3 uses the generic message, which
                // also receives the code.
                switch (errorCode)
                {
                    case ERROR_INSTANCE_NOT_CONNECTED:
                        errorMessage = string.Format(CUiExportPlcSimSignalsResourceTable.EXPORT_PLC_SIM_INSTANCE_NOT_CONNECTED, endPoint, connectionData.Data.Name);
                        break;

                    case ERROR_INSTANCE_OFFLINE:
                        errorMessage = string.Format(CUiExportPlcSimSignalsResourceTable.EXPORT_PLC_SIM_INSTANCE_NOT_RUNNING, endPoint, connectionData.Data.Name);
                        break;

                    case ERROR_COMMUNICATION_TIMED_OUT:
                        errorMessage = string.Format(CUiExportPlcSimSignalsResourceTable.EXPORT_PLC_SIM_TIMEOUT, endPoint, connectionData.Data.Name);
                        break;

                    default:
                        errorMessage = string.Format(CUiExportPlcSimSignalsResourceTable.EXPORT_PLC_SIM_ERROR, endPoint, connectionData.Data.Name, errorCode);
                        break;
                }

                // The error is shown instead of rethrown, and control falls through to the final
                // return of null.
                TxMessageBox.Show(errorMessage, SolroTorResources.EXPORT_PLC_SIM_SIGNALS_CMD_NAME, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Reached only after a handled connection exception, since every path inside the try
            // returns.
            return null;
        }

        /// <summary>
        /// Wraps GetSignalInfo in a list; GetSignalInfo always returns an object, so each tag
        /// yields exactly one entry.
        /// </summary>
        private List<PlcSimSignalInfo> GetSignalInfoParse(TxSimaticSimulationRuntimeTagInfo tag)
        {
            List<PlcSimSignalInfo> plcSimulationSignalsList = new List<PlcSimSignalInfo>();

            string name = tag.TagName;
            // Array tags get a plain address here too, but GetSignalInfo does not store it for
            // them.
            string address = GetSignalAddress(tag);
            PlcSimSignalInfo plcSimulationSignalInfo = GetSignalInfo(tag, name, address);
            if (plcSimulationSignalInfo != null)
            plcSimulationSignalsList.Add(plcSimulationSignalInfo);

            return plcSimulationSignalsList;
        }

        /// <summary>
        /// Builds one row: the name and the upper-cased type are always set, and the address only
        /// when type and area are valid and the tag is not an array. The remaining columns get
        /// fixed values.
        /// </summary>
        private PlcSimSignalInfo GetSignalInfo(TxSimaticSimulationRuntimeTagInfo tag, string name, string address)
        {
            PlcSimSignalInfo signalInfo = new PlcSimSignalInfo();
            signalInfo.Name = name;

            // Type
            string hardwareType = GetSignalType(tag).ToUpper();
            
            // Upper-casing turns enum names such as Int or Bool into INT or BOOL, which matches
            // the ARRAY marker tested next.
            signalInfo.HardwareType = hardwareType;

            // Array tags fail here even when their element type passes IsSignalHardwareTypeValid,
            // because GetSignalType returns ARRAY for any tag with Dimension above zero.
            bool validHardwareType = IsSignalHardwareTypeValid(tag) && hardwareType != "ARRAY";

            if (validHardwareType) // if hardware type is not "Array", get address
            {
                // Address
                signalInfo.Address = address;
            }

            // Comment
            signalInfo.Comment = "";
            // External Connection
            signalInfo.ExternalConnection = "";
            // PLC Connection
            signalInfo.PlcConnection = "TRUE";

            // PLC Resource
            signalInfo.PlcResource = "";

            // Invalid rows keep Address unset (null) and carry this flag as false.
            signalInfo.ValidHardwareType = validHardwareType;

            return signalInfo;
        }

        // check if hardware type is valid
        private bool IsSignalHardwareTypeValid(TxSimaticSimulationRuntimeTagInfo tag)
        {
            // Types without a case below, such as INT16, INT32 and INT64, keep this default of
            // true.
            bool validHardwareType = true;

            switch (tag.DataType)
            {
                case TxEDataType.BCD8:
                    validHardwareType = true;
                    break;

                case TxEDataType.INT8:
                    validHardwareType = true;
                    break;

                case TxEDataType.UINT8:
                    validHardwareType = true;
                    break;

                case TxEDataType.BOOL:
                    validHardwareType = true;
                    break;

                case TxEDataType.BYTE:
                    validHardwareType = true;
                    break;

                case TxEDataType.WORD:
                    validHardwareType = true;
                    break;

                case TxEDataType.DWORD:
                    validHardwareType = true;
                    break;

                case TxEDataType.LWORD:
                    validHardwareType = true;
                    break;

                case TxEDataType.UINT64:
                    validHardwareType = false;  // not supported in PLCSIM yet
                    break;

                case TxEDataType.CHAR:
                    validHardwareType = true;
                    break;

                case TxEDataType.STRUCT: // not supported
                    validHardwareType = false;
                    break;

                case TxEDataType.UNKNOWN:
                    validHardwareType = false;  // for now suppose UNKNOWN is an invalid data type
                    break;
            }

            // if hardware type is valid, check the area
            if (validHardwareType)
            {
                // This runs only for types that passed the switch, so the result is false if
                // either the type or the area is rejected.
                if (tag.Area == TxEArea.DBX || tag.Area == TxEArea.DBB || tag.Area == TxEArea.DBW || tag.Area == TxEArea.DBD)
                {
                    // DBX, DBB, DBW and DBD are not supported
                    validHardwareType = false;
                }
            }

            return validHardwareType;
        }

        /// <summary>
        /// Returns signal area
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private string GetSignalArea(TxSimaticSimulationRuntimeTagInfo tag)
        {
            // Only the input, output and marker areas get a letter (I, Q, M). Any other area
            // yields an empty prefix, so the address starts directly with the offset.
            string fullAddress = "";

            switch (tag.Area)
            {
                // input
                case TxEArea.Input:
                    fullAddress += "I";
                    break;
                // output
                case TxEArea.Output:
                    fullAddress += "Q";
                    break;
                // memory
                case TxEArea.Marker:
                    fullAddress += "M";
                    break;
            }

            return fullAddress;
        }

        /// <summary>
        /// Gets the signal address (array types only)
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private string GetSignalAddress(TxSimaticSimulationRuntimeTagInfo tag, int i, ref int countOffset, ref int countBit)
        {
            string address = "";

            address += GetSignalArea(tag);

            int iIncrementer = 0;
            // Bit
            if (tag.DataType == TxEDataType.BOOL) // boolean
            {
                iIncrementer = countOffset;
            }
            else
            {
                // Offset
                string dataType = GetSignalType(tag).ToUpper();
                iIncrementer = i * (int)m_dataTypesToSize[dataType];
            }

            // Offset
            address += Convert.ToString(tag.Offest + iIncrementer);

            // Bit
            if (tag.DataType == TxEDataType.BOOL)
            {
                countBit = countBit + tag.Bit;
                address += ("." + Convert.ToString(countBit));
            }

            if (tag.DataType == TxEDataType.BOOL) // boolean
            {
                if (countBit == 7)
                {
                    countBit = 0;
                    countOffset++;
                }
                else if (countBit < 7)
                {
                    countBit++;
                }
            }

            return address;
        }

        // Get signal address
        private string GetSignalAddress(TxSimaticSimulationRuntimeTagInfo tag)
        {
            string address = ""; // address = I/Q/M <offset>.<bit>

            address += GetSignalArea(tag);

            // Offset
            address += Convert.ToString(tag.Offest);

            // Bit
            if (tag.DataType == TxEDataType.BOOL)
            {
                // Only BOOL tags carry a bit. For example, an Input BOOL at offset 4, bit 3
                // becomes I4.3, while a Marker WORD at offset 10 becomes M10.
                address += ("." + Convert.ToString(tag.Bit));
            }

            return address;
        }

        // get hardware type enum
        private string GetSignalType(TxSimaticSimulationRuntimeTagInfo tag)
        {
            string type = "";

            // Any tag with Dimension above zero is reported as ARRAY, whatever its element type.
            if (tag.Dimension > 0) // if array
            {
                type += "ARRAY";
                return type;
            }

            // Convert.ToString on an enum value yields the member name, so most types map to
            // hardware-type enum names; INT64, STRUCT and UINT64 use literal text instead.
            switch (tag.DataType)
            {
                case TxEDataType.BCD8:
                    type += Convert.ToString(TxPlcHardwareTypeEx.BCD8);
                    break;
                case TxEDataType.BYTE:
                    type += Convert.ToString(TxPlcHardwareType.Byte);
                    break;
                case TxEDataType.CHAR:
                    type += Convert.ToString(TxPlcHardwareTypeEx.CHAR);
                    break;
                case TxEDataType.DWORD:
                    type += Convert.ToString(TxPlcHardwareTypeEx.UINT32);
                    break;
                case TxEDataType.INT16:
                    type += Convert.ToString(TxPlcHardwareType.Int);
                    break;
                case TxEDataType.INT32:
                    type += Convert.ToString(TxPlcHardwareType.DInt);
                    break;
                case TxEDataType.INT64:
                    type += "INT64";
                    break;
                case TxEDataType.INT8:
                    type += Convert.ToString(TxPlcHardwareType.INT8);
                    break;
                case TxEDataType.LWORD:
                    type += Convert.ToString(TxPlcHardwareTypeEx.UINT64);
                    break;
                case TxEDataType.STRUCT:
                    type += "STRUCT";
                    break;
                case TxEDataType.UINT64:
                    type += "UINT64";
                    break;
                case TxEDataType.UINT8:
                    type += Convert.ToString(TxPlcHardwareType.UINT8);
                    break;
                case TxEDataType.WORD:
                    type += Convert.ToString(TxPlcHardwareType.Word);
                    break;
                case TxEDataType.BOOL:
                    type += Convert.ToString(TxPlcHardwareType.Bool);
                    break;
                // UNKNOWN and any unlisted type fall back to the Byte name.
                case TxEDataType.UNKNOWN:
                    type += Convert.ToString(TxPlcHardwareType.Byte);
                    break;
                default:
                    type += Convert.ToString(TxPlcHardwareType.Byte);
                    break;
            }

            return type;
        }
        #endregion
    }
}
