/*
 * Collects the outcome of a PLC module import and writes it as a plain-text report. As the import
 * runs, callers record each imported module, each signal that already existed, each newly created
 * signal and any error. SaveReport then writes either the success sections or the error to
 * ImportLogDetails.txt in the temp folder and returns that path. Newly created signals are split
 * by whether the hardware type of the created signal matches the one in its import metadata.
 */
using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor.ImportExportModules
{
    public class CApImportLoggerManager
    {
        private List<ITxPlcModule> _importedModules;
        private List<string> _existingSignals;
        private List<ITxPlcSignal> _unchangedNewSignals;
        private List<Tuple<ITxPlcSignal, string, string>> _changedNewSignals; // {newSignal, importedHardwareType, createdHardwareType}
        private string _errorModuleName;
        private string _errorMessage;
        /// <summary>
        /// Starts true and is cleared only by SetError; once it is false, SaveReport writes only
        /// the error, even if modules and signals were recorded.
        /// </summary>
        private bool _success = true;
        /// <summary>
        /// GetTempPath ends with a directory separator, so plain concatenation gives a valid path;
        /// every SaveReport call overwrites this same file.
        /// </summary>
        private string _filePath = System.IO.Path.GetTempPath() + "ImportLogDetails.txt";

        public CApImportLoggerManager()
        {
            _importedModules = new List<ITxPlcModule>();
            _existingSignals = new List<string>();
            _unchangedNewSignals = new List<ITxPlcSignal>();
            _changedNewSignals = new List<Tuple<ITxPlcSignal, string, string>>();
        }

        public void AddModule(ITxPlcModule module)
        {
            _importedModules.Add(module);
        }

        public IEnumerable<ITxPlcModule> ImportedModules
        {
            get { return _importedModules; }
        }

        /// <summary>
        /// Builds a new list on each read: the unchanged signals first, then the changed ones in
        /// the order they were added.
        /// </summary>
        public IEnumerable<ITxPlcSignal> CreatedSignals
        {
            get
            {
                var result = new List<ITxPlcSignal>(_unchangedNewSignals);
                foreach (var s in _changedNewSignals)
                {
                    result.Add(s.Item1);
                }
                return result;
            }
        }

        /// <summary>
        /// Only the name is kept, and a name already recorded is ignored, so each name appears once
        /// in the existing-signals section.
        /// </summary>
        public void AddExistingSignal(PlcSignal signalMetadata)
        {
            if (!_existingSignals.Contains(signalMetadata.Name))
            {
                _existingSignals.Add(signalMetadata.Name);
            }
        }

        public void AddCreatedSignal(PlcSignal signalMetadata, ITxPlcSignal plcSignal)
        {
            // The created signal's actual type is turned back into a string and compared with the
            // requested HardwareType by exact string equality. Any difference, including case,
            // files the signal under changed, keeping both strings for the report.
            string createdHardwareType = PlcSignal.SignalTypeToString(plcSignal);
            if (signalMetadata.HardwareType == createdHardwareType)
            {
                _unchangedNewSignals.Add(plcSignal);
            }
            else // hardware type was changed.
            {
                _changedNewSignals.Add(Tuple.Create(plcSignal, signalMetadata.HardwareType, createdHardwareType));
            }
        }

        /// <summary>
        /// A later call replaces the earlier module name and message. A null module leaves the name
        /// empty, which makes SaveReport use the generic failure line instead of the
        /// module-specific one.
        /// </summary>
        public void SetError(PlcModule module, string errorMessage)
        {
            _success = false;
            _errorModuleName = module != null ? module.Name : string.Empty;
            _errorMessage = errorMessage;
        }

        public string SaveReport()
        {
            using (var sw = new System.IO.StreamWriter(_filePath))
            {
                if (_success)
                {
                    // The modules header is written even when no module was recorded, while each
                    // signal section below is left out when it is empty.
                    sw.WriteLine(SolroTorResources.IMPORT_MODULE_LOG_MODULES_CREATED);
                    foreach (var module in _importedModules)
                    {
                        sw.WriteLine("  " + module.Name);
                    }
                    sw.WriteLine();

                    // Unchanged Signals
                    if (_unchangedNewSignals.Count > 0)
                    {
                        sw.WriteLine(SolroTorResources.IMPORT_MODULE_LOG_SIGNALS_CREATED);
                        foreach (var signal in _unchangedNewSignals)
                        {
                            sw.WriteLine("  " + signal.Name);
                        }
                        sw.WriteLine();
                    }

                    // Changed Signals
                    if (_changedNewSignals.Count > 0) //{newSignal, importedHardwareType, createdHardwareType}
                    {
                        sw.WriteLine(SolroTorResources.IMPORT_MODULE_LOG_CHANGED_SIGNALS_CREATED);
                        foreach (var signal in _changedNewSignals)
                        {
                            var msg = string.Format(SolroTorResources.IMPORT_MODULE_LOG_CHANGED_SIGNAL_ENTRY, signal.Item1.Name, signal.Item2, signal.Item3);
                            sw.WriteLine("  " + msg);
                        }
                        sw.WriteLine();
                    }

                    // Existing Signals
                    if (_existingSignals.Count > 0)
                    {
                        sw.WriteLine(SolroTorResources.IMPORT_MODULE_LOG_EXISTING_SIGNALS);
                        foreach (var signalName in _existingSignals)
                        {
                            sw.WriteLine("  " + signalName);
                        }
                    }

                    

                }
                else
                {
                    if (string.IsNullOrEmpty(_errorModuleName))
                    {
                        sw.WriteLine(SolroTorResources.IMPORT_MODULE_LOG_IMPORT_FAILED);
                    }
                    else
                    {
                        sw.WriteLine(string.Format(SolroTorResources.IMPORT_MODULE_LOG_IMPORT_FAILED_FOR_MODULE, _errorModuleName));
                    }
                    // The stored error text follows the header on its own line; a null message
                    // produces an empty line.
                    sw.WriteLine(_errorMessage);
                }
            }

            return _filePath;
        }
    }
}
