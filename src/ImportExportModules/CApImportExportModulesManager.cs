/*
 * Exports PLC modules to an XML file and imports them back into the current PLC program of the
 * active document. Import runs in three phases. First the file is deserialized, and every module
 * entry is checked against the file's signal list. Next each listed signal is sorted into one
 * already in the document or one to create, and the missing ones are created under a performance
 * mode. Last, each module is rebuilt, with its entries parsed from expression text. The
 * dictionaries and the repository filled during the checks are read by signal creation and
 * expression parsing, so the order of calls inside ImportModules matters.
 */
using SolroTor.PlcExpression;
using EngineeringInternalExtension;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Tecnomatix.Engineering;

namespace SolroTor.ImportExportModules
{
    public class CApImportExportModulesManager
    {
        #region class members

        /// <summary>
        /// Maps a signal name to the document signal that module entries with that name are bound
        /// to. IsSignalUnique fills it for existing signals and CreateSignal fills it for new ones.
        /// Entries stay for the lifetime of this instance.
        /// </summary>
        Dictionary<string, ITxPlcSignal> _signalsDictionary = new Dictionary<string, ITxPlcSignal>();
        /// <summary>
        /// Holds signals from the file that have no PLC signal of that name in the document, keyed
        /// by name; ImportModules creates exactly these. Adding the same name twice is reported as
        /// a duplicate in the XML.
        /// </summary>
        Dictionary<string, PlcSignal> _signalsToCreateDictionary = new Dictionary<string, PlcSignal>();
        /// <summary>
        /// Caches the input/output classification per signal name, so the reflection lookup in
        /// ParseSignalHardwareType runs once per name. Names whose type cannot be classified are
        /// not cached.
        /// </summary>
        Dictionary<string, SignalType> _newSignalsTypeDictionary = new Dictionary<string, SignalType>();
        /// <summary>
        /// Holds every existing or newly created signal of this import. It is passed to the
        /// expression builder so that operand names in expression text can be resolved.
        /// </summary>
        List<ITxPlcSignal> _signalsRepository = new List<ITxPlcSignal>();
        CApPlcExpressionBuilder _expressionBuilder = new CApPlcExpressionBuilder();
        CApImportLoggerManager _logger = new CApImportLoggerManager();
        /// <summary>
        /// Assembly that defines ITxObject, loaded on the first hardware type lookup and reused
        /// afterwards.
        /// </summary>
        Assembly _engineeringAssembly;

        #endregion

        #region public members

        public void ExportModules(IEnumerable<ITxPlcModule> plcModules, string xmlFilePath)
        {
            // The constructor both converts the modules and collects every signal their
            // expressions use, so the file carries the signal definitions needed to rebuild them.
            ExportModulesData exportData = new ExportModulesData(plcModules);
            using (StreamWriter file = new StreamWriter(xmlFilePath))
            {
                // The extra types match those passed in ImportModules, so a file written here can
                // be read back there.
                XmlSerializer serializer = new XmlSerializer(typeof(ExportModulesData), new Type[]
                {
                    typeof(List<PlcModule>),
                    typeof(List<PlcSignal>),
                    typeof(PlcModule),
                    typeof(ResultSignal),
                    typeof(PlcSignal),
                });
                XmlWriterSettings settings = new XmlWriterSettings();
                // The settings leave out the XML declaration and indent the output.
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                settings.Encoding = System.Text.Encoding.Unicode;
                // Mapping the empty prefix to the empty namespace keeps the serializer from adding
                // xsi and xsd namespace declarations to the root element.
                var emptyNamespaces = new XmlSerializerNamespaces();
                emptyNamespaces.Add(string.Empty, string.Empty);
                System.Xml.XmlWriter w = System.Xml.XmlWriter.Create(file, settings);
                serializer.Serialize(w, exportData, emptyNamespaces);
            }
        }

        /// <summary>
        /// Returns false at the first failure. Objects created up to that point stay in the
        /// document and remain listed in the logger, which is what RevertImport deletes.
        /// </summary>
        public bool ImportModules(string xmlFilePath)
        {
            var isSucceeded = true;
            XmlSerializer serializer = new XmlSerializer(typeof(ExportModulesData), new Type[]
            {
                typeof(List<PlcModule>),
                typeof(List<PlcSignal>),
                typeof(PlcModule),
                typeof(ResultSignal),
                typeof(PlcSignal),
            }); ;
            ExportModulesData exportData;
            // A missing file or malformed XML throws out of this method instead of returning
            // false.
            using (FileStream stream = new FileStream(xmlFilePath, FileMode.Open))
            {
                exportData = serializer.Deserialize(stream) as ExportModulesData;
            }
            string msg;
            PlcModule errorModule;
            // Besides validating, this call sorts every listed signal into _signalsDictionary
            // (already in the document) or _signalsToCreateDictionary, and the loops below depend
            // on both. errorModule is set only when a module entry had no signal definition; for
            // name or type clashes it stays null.
            if (!VerifySignalsAreUnique(exportData, out msg, out errorModule))
            {
                isSucceeded = false;
                _logger.SetError(errorModule, msg);
                return isSucceeded;
            }
            var plcProgram = TxApplication.ActiveDocument.PlcProgramRootOrNull.CurrentPlcProgramOrNull;

            // Signal creation is bracketed by a performance mode, and the finally block ends the
            // mode even if creation throws.
            TxApplicationEx.PerformanceModeManager().BeginMode(new TxPerformanceModeEx(TxPerformanceModeType.TxPerformanceModeDefault));

            try
            {
                foreach (var plcSignal in this._signalsToCreateDictionary.Values)
                {
                    // A null result means the hardware type, data type or address of the
                    // definition could not be parsed. The parser has already logged the reason, so
                    // here only the loop is stopped.
                    var signal = CreateSignal(plcSignal, plcProgram);
                    if (signal == null)
                    {
                        isSucceeded = false;
                        break;
                    }
                    this._logger.AddCreatedSignal(plcSignal, signal);
                    // Created signals join the repository so that later expressions can refer to
                    // them.
                    this._signalsRepository.Add(signal);
                }
            }
            finally
            {
                //Restore Performance Mode.
                TxApplicationEx.PerformanceModeManager().EndMode(new TxPerformanceModeEx(TxPerformanceModeType.TxPerformanceModeDefault));
            }

            // Modules are imported only after every missing signal exists, because their entries
            // bind to signals by name.
            if (!isSucceeded)
                return isSucceeded;
            foreach (var plcModule in exportData.PlcModules)
            {
                string errorMsg;
                // ImportModule creates each module before its entries are checked, so a module
                // that fails is left in the document and in the logger.
                var isSucc = ImportModule(plcProgram, plcModule, exportData.SignalsList, out errorMsg);
                if (!isSucc)
                {
                    isSucceeded = false;
                    _logger.SetError(plcModule, errorMsg);
                    break;
                }
            }
            return isSucceeded;
        }

        public string SaveReport()
        {
            return _logger.SaveReport();
        }

        public void ShowReport()
        {
            var fullFileName = SaveReport();
            Process.Start(fullFileName);
        }

        /// <summary>
        /// Deletes modules first, then the signals recorded as created. Signals matched to existing
        /// document objects were recorded through AddExistingSignal, not AddCreatedSignal.
        /// </summary>
        public void RevertImport()
        {
            foreach (var module in _logger.ImportedModules)
            {
                module.Delete();
            }
            foreach (var signal in _logger.CreatedSignals)
            {
                signal.Delete();
            }
        }
        #endregion
        /// <summary>
        /// Creates the module with the file's name and comment, then adds one entry per
        /// ResultSignal by binding its name to a signal and parsing its expression text. It stops
        /// at the first entry that fails and returns false with a message; entries added before
        /// that remain on the module.
        /// </summary>
        private bool ImportModule(TxPlcProgram prog, PlcModule plcModule, List<PlcSignal> signalsDefinitions, out String errorMessage)
        {
            var result = true;
            errorMessage = string.Empty;
            TxPlcModuleCreationData moduleCreationData = new TxPlcModuleCreationData(plcModule.Name);
            ITxPlcModule module = prog.CreateModule(moduleCreationData);
            if (!String.IsNullOrEmpty(plcModule.Comment))
            {
                module.Comment = plcModule.Comment;
            }

            _logger.AddModule(module);

            foreach (var moduleEntry in plcModule.EntriesList)
            {
                var signal = signalsDefinitions.FirstOrDefault(s => s.Name == moduleEntry.Name);
                if (signal != null)
                {
                    // Resolves the definition to the document signal registered by IsSignalUnique
                    // or CreateSignal.
                    var resultSignal = this._signalsDictionary[signal.Name];
                    if (resultSignal != null)
                    {
                        var expression = moduleEntry.Expression;
                        string operandError;
                        // Operands in the expression text are resolved against _signalsRepository.
                        // A null result means the text could not be turned into an expression;
                        // operandError, when set, names the operand that failed.
                        var plcExpression = _expressionBuilder.GetExpression(expression, out operandError, _signalsRepository);
                        if (plcExpression != null)
                        {
                            module.AddEntry(resultSignal, plcExpression);
                            // continue skips the failure code at the end of the loop body.
                            continue;
                        }
                        result = false;
                        if (operandError != null)
                        {
                            errorMessage = String.Format(SolroTorResources.IMPORT_MODULE_CANNOT_PARSE_EXRESSION, expression) + " " + String.Format(SolroTorResources.IMPORT_MODULE_FAILURE_OPERAND, operandError);
                            break;
                        }
                        else
                        {
                            errorMessage = String.Format(SolroTorResources.IMPORT_MODULE_CANNOT_PARSE_EXRESSION, expression);
                            break;
                        }
                    }
                    else
                    {
                        result = false;
                        errorMessage = String.Format(SolroTorResources.IMPORT_MODULE_CANNOT_FIND_SIGNAL, signal.Name);
                        break;
                    }
                }
                // Reached only when no definition matched the entry name, since every path inside
                // the branch above either continues or breaks.
                result = false;
                errorMessage = String.Format(SolroTorResources.IMPORT_MODULE_CANNOT_FIND_SIGNAL_DEFINITION, moduleEntry.Name);
                break;
            }
            return result;
        }

        private enum SignalType
        {
            Input,
            Output
        }

        /// <summary>
        /// Builds input or output creation data from the parsed definition and creates the signal
        /// in the program. Returns null when the hardware type, data type or address cannot be
        /// parsed. A memory flag that fails to parse is logged, but the signal is still created
        /// without it.
        /// </summary>
        private ITxPlcSignal CreateSignal(PlcSignal plcSignal, TxPlcProgram program)
        {
            ITxPlcSignal plcSig = null;
            var type = ParseSignalHardwareType(plcSignal);
            if (type != null)
            {
                if (type == SignalType.Input)
                {
                    TxPlcInputSignalCreationData plcInputSignal = new TxPlcInputSignalCreationData(plcSignal.Name);
                    var dataType = this.ParseSignalDataType(plcSignal);
                    if (dataType != null)
                    {
                        plcInputSignal.DataType = dataType.Value;
                        bool memoryFlag;
                        if (ParseSignalMemoryFlag(plcSignal, out memoryFlag))
                        {
                            plcInputSignal.Memory = memoryFlag;
                        }
                        TxPlcSignalAddress txPlcSignalAddress;
                        if (ParseSignalAddress(plcSignal, out txPlcSignalAddress))
                        {
                            // Empty address text parses successfully with a null address, and in
                            // that case no address is set.
                            if (txPlcSignalAddress != null)
                            {
                                plcInputSignal.Address = txPlcSignalAddress;
                            }
                            if (!String.IsNullOrEmpty(plcSignal.Comment))
                            {
                                plcInputSignal.Comment = plcSignal.Comment;
                            }
                            plcSig = program.CreatePlcInputSignal(plcInputSignal);
                        }
                    }
                }
                else
                {
                    TxPlcOutputSignalCreationData plcOutputSignal = new TxPlcOutputSignalCreationData(plcSignal.Name);
                    var dataType = this.ParseSignalDataType(plcSignal);
                    if (dataType != null)
                    {
                        plcOutputSignal.DataType = dataType.Value;
                        bool memoryFlag;
                        if (ParseSignalMemoryFlag(plcSignal, out memoryFlag))
                        {
                            plcOutputSignal.Memory = memoryFlag;
                        }
                        TxPlcSignalAddress txPlcSignalAddress;
                        if (ParseSignalAddress(plcSignal, out txPlcSignalAddress))
                        {
                            if (txPlcSignalAddress != null)
                            {
                                plcOutputSignal.Address = txPlcSignalAddress;
                            }
                            if (!String.IsNullOrEmpty(plcSignal.Comment))
                            {
                                plcOutputSignal.Comment = plcSignal.Comment;
                            }
                            plcSig = program.CreatePlcOutputSignal(plcOutputSignal);
                        }
                    }
                }
                if (plcSig != null)
                {
                    // Add throws if the name is already registered. IsSignalUnique queues only
                    // names with no document signal and rejects names repeated in the file.
                    _signalsDictionary.Add(plcSig.Name, plcSig);
                }
            }
            else
            {
                // The error is logged with no module because it concerns a signal, not a module.
                _logger.SetError(null, String.Format(SolroTorResources.IMPORT_MODULE_PARSING_SIGNAL_HARDWARE_TYPE_FAILED, plcSignal.Name, plcSignal.HardwareType));
            }
            return plcSig;
        }

        /// <summary>
        /// Empty text means no flag: the method returns true with memoryFlag false. bool.Parse
        /// ignores case, so "TRUE" gives true, while "1" throws; that case is logged and returns
        /// false.
        /// </summary>
        private bool ParseSignalMemoryFlag(PlcSignal plcSignal, out bool memoryFlag)
        {
            var result = true;
            memoryFlag = false;
            if (!String.IsNullOrEmpty(plcSignal.Memory))
            {
                try
                {
                    var mem = bool.Parse(plcSignal.Memory);
                    memoryFlag = mem;
                }
                catch (Exception e)
                {
                    result = false;
                    _logger.SetError(null, String.Format(SolroTorResources.IMPORT_MODULE_PARSING_SIGNAL_MEMORY_FAILED, plcSignal.Name, plcSignal.Memory));
                    TxApplication.LogWriter.WriteErrorLine(
                        String.Format("Cannot parse signal memory flag '{0}'. in signal: {1}", plcSignal.Memory, plcSignal.Name));
                    TxApplication.LogWriter.WriteExceptionLine(e);
                }
            }
            return result;
        }

        /// <summary>
        /// Address text is byte or byte.offset. For example, "12.3" gives byte 12 and offset 3, and
        /// "12" gives byte 12 and offset 0. Empty text returns true with a null address; text such
        /// as "12.x" makes int.Parse throw, which is logged and returns false.
        /// </summary>
        private bool ParseSignalAddress(PlcSignal plcSignal, out TxPlcSignalAddress signalAddress)
        {
            signalAddress = null;
            int byteAddress, offsetAddress;
            var result = true;
            if (!String.IsNullOrEmpty(plcSignal.Address))
            {
                try
                {
                    var dotIndex = plcSignal.Address.IndexOf('.');
                    if (dotIndex < 0)
                    {
                        byteAddress = int.Parse(plcSignal.Address);
                        offsetAddress = 0;
                    }
                    else
                    {
                        byteAddress = int.Parse(plcSignal.Address.Substring(0, dotIndex));
                        offsetAddress = int.Parse(plcSignal.Address.Substring(dotIndex + 1));
                    }
                    signalAddress = new TxPlcSignalAddress();
                    signalAddress.SetAddress(byteAddress, offsetAddress);
                }
                catch (Exception e)
                {
                    result = false;
                    _logger.SetError(null, String.Format(SolroTorResources.IMPORT_MODULE_PARSING_SIGNAL_ADDRESS_FAILED, plcSignal.Name, plcSignal.Address));
                    TxApplication.LogWriter.WriteErrorLine(
                        String.Format("Cannot parse signal address '{0}'. in signal: {1}", plcSignal.Address, plcSignal.Name));
                    TxApplication.LogWriter.WriteExceptionLine(e);
                }
            }
            return result;
        }

        private TxPlcSignalDataType? ParseSignalDataType(PlcSignal plcSignal)
        {
            TxPlcSignalDataType? type = null;
            TxPlcSignalDataType signalType;
            // Enum.TryParse here is case-sensitive, and it also accepts a numeric string by
            // matching it to the underlying value.
            var success = Enum.TryParse(plcSignal.Type, out signalType);
            if (!success)
            {
                _logger.SetError(null, String.Format(SolroTorResources.IMPORT_MODULE_PARSING_SIGNAL_DATA_TYPE_FAILED, plcSignal.Name, plcSignal.Type));
                TxApplication.LogWriter.WriteErrorLine(
                    String.Format("Cannot parse signal data type '{0}'. in signal: {1}", plcSignal.Type, plcSignal.Name));
            }
            else
            {
                type = signalType;
            }
            return type;
        }

        /// <summary>
        /// Maps the HardwareType text to input or output by reflecting over the engineering
        /// assembly. Returns null when no type matches or when the type implements neither signal
        /// interface.
        /// </summary>
        private SignalType? ParseSignalHardwareType(PlcSignal plcSignal)
        {
            SignalType? type = null;
            try
            {
                if (!this._newSignalsTypeDictionary.ContainsKey(plcSignal.Name))
                {
                    if (_engineeringAssembly == null) _engineeringAssembly = Assembly.GetAssembly(typeof(ITxObject));
                    // For a HardwareType of "Foo" the name looked up is
                    // Tecnomatix.Engineering.TxFoo. GetType returns null when no such type exists,
                    // and IsAssignableFrom(null) is false, so an unknown name falls through to the
                    // logging branch.
                    Type signalType = _engineeringAssembly.GetType("Tecnomatix.Engineering." + "Tx" + plcSignal.HardwareType);
                    if (typeof(ITxPlcInputSignal).IsAssignableFrom(signalType))
                    {
                        _newSignalsTypeDictionary.Add(plcSignal.Name, SignalType.Input);
                        type = SignalType.Input;
                    }
                    else if (typeof(ITxPlcOutputSignal).IsAssignableFrom(signalType))
                    {
                        _newSignalsTypeDictionary.Add(plcSignal.Name, SignalType.Output);
                        type = SignalType.Output;
                    }
                    else
                    {
                        TxApplication.LogWriter.WriteErrorLine(
                            String.Format("Signal hardware type '{0}' in signal: '{1}'", plcSignal.HardwareType, plcSignal.Name));
                    }
                }
                else
                {
                    type = _newSignalsTypeDictionary[plcSignal.Name];
                }
            }
            catch (Exception e)
            {
                TxApplication.LogWriter.WriteErrorLine(
                    String.Format("Unrecognized signal hardware type '{0}' in signal: '{1}'", plcSignal.HardwareType, plcSignal.Name));
                TxApplication.LogWriter.WriteExceptionLine(e);
            }
            return type;
        }

        /// <summary>
        /// Runs two passes and stops at the first failure. First, every module entry must name a
        /// signal in SignalsList. Then each listed signal goes through IsSignalUnique, which also
        /// registers it for binding or creation.
        /// </summary>
        private bool VerifySignalsAreUnique(ExportModulesData exportData, out string errorMessage, out PlcModule errorModule)
        {
            var result = true;
            errorMessage = string.Empty;
            errorModule = null;
            var signalsList = new List<PlcSignal>();
            signalsList.AddRange(exportData.SignalsList);

            foreach (var plcModule in exportData.PlcModules)
            {
                foreach (var entry in plcModule.EntriesList)
                {
                    if (signalsList.Find(signal => signal.Name == entry.Name) == null)
                    {
                        result = false;
                        errorModule = plcModule;
                        errorMessage = String.Format(SolroTorResources.IMPORT_MODULE_SIGNAL_NOT_FOUND_IN_SIGNALS_LIST_ERR,
                            entry.Name, plcModule.Name);
                        break;
                    }
                }
                if (!result)
                {
                    break;
                }
            }
            if (result)
            {
                foreach (var signal in signalsList)
                {
                    var resString = string.Empty;
                    var isSignalUnique = IsSignalUnique(signal, out resString);
                    if (!isSignalUnique)
                    {
                        result = false;
                        errorMessage = resString;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Compares a signal from the file with the PLC signals of the same name in the active
        /// document. More than one match is an error; a single match must have the same data type
        /// and hardware type text; no match queues the signal for creation. A name that appears
        /// twice in the file is rejected by the dictionary checks.
        /// </summary>
        private bool IsSignalUnique(PlcSignal signal, out string message)
        {
            var result = true;
            message = string.Empty;
            TxObjectList objectList = TxApplication.ActiveDocument.GetObjectsByName(signal.Name);
            var plcSignalList = objectList.Where(obj => obj is ITxPlcSignal).Select(obj => obj as ITxPlcSignal);
            if (plcSignalList.Count() > 1)
            {
                result = false;
                message = string.Format(SolroTorResources.IMPORT_MODULE_MORE_THAN_ONE_SIGNAL, signal.Name);
            }
            else if (plcSignalList.Count() == 1)
            {
                var sgn = plcSignalList.First();
                if (sgn != null)
                {
                    // Data types are compared as text, so the file's Type must equal the enum name
                    // exactly.
                    if (sgn.DataType.ToString() != signal.Type)
                    {
                        result = false;
                        message = string.Format(SolroTorResources.IMPORT_MODULE_WRONG_DATA_TYPE, signal.Name, signal.Type, sgn.DataType.ToString());
                    }
                    else
                    {
                        var type = PlcSignal.SignalTypeToString(sgn);
                        if (type != signal.HardwareType)
                        {
                            result = false;
                            message = string.Format(SolroTorResources.IMPORT_MODULE_WRONG_HARDWARE_TYPE, signal.Name, signal.HardwareType, type);
                        }
                    }
                }
            }

            // Registration happens only for signals that passed the checks. An existing signal
            // goes into both _signalsDictionary and _signalsRepository, so entries and expressions
            // can bind to it.
            if (result)
            {
                if (plcSignalList.Count() == 1)
                {
                    if (!this._signalsDictionary.ContainsKey(signal.Name))
                    {
                        this._signalsDictionary.Add(signal.Name, plcSignalList.First());
                        this._logger.AddExistingSignal(signal);
                        this._signalsRepository.Add(plcSignalList.First());
                    }
                    else
                    {
                        result = false;
                        message = string.Format(SolroTorResources.IMPORT_MODULE_TWO_SIGNALS_WITH_THE_SAME_NAME_IN_XML, signal.Name);
                    }
                }
                else
                {
                    if (!this._signalsToCreateDictionary.ContainsKey(signal.Name))
                    {
                        this._signalsToCreateDictionary.Add(signal.Name, signal);
                    }
                    else
                    {
                        result = false;
                        message = string.Format(SolroTorResources.IMPORT_MODULE_TWO_SIGNALS_WITH_THE_SAME_NAME_IN_XML, signal.Name);
                    }
                }
            }
            return result;
        }
    }
}
