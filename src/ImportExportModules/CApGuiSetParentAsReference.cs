/*
 * Three plain data holders for module import results, each filled by its constructor through
 * public read-write properties. One pairs a signal name with its original and imported hardware
 * types, one holds an existing signal's name and hardware type, and one holds a module name with
 * status and details text.
 */
namespace SolroTor.ImportExportModules
{
    public class CUiSignalStatus
    {
        public string SignalName
        {
            get;
            set;
        }

        public string OriginalHardwareType
        {
            get;
            set;
        }

        public string ImportedHardwareType
        {
            get;
            set;
        }

        /// <summary>
        /// Both hardware type strings are stored exactly as given; nothing here compares or checks
        /// them.
        /// </summary>
        public CUiSignalStatus(string signalName, string originalHardwareType, string importedHardwareType)
        {
            SignalName = signalName;
            OriginalHardwareType = originalHardwareType;
            ImportedHardwareType = importedHardwareType;
        }
    }

    public class CUiExistingSignalStatus
    {
        public string SignalName
        {
            get;
            set;
        }

        public string HardwareType
        {
            get;
            set;
        }

        public CUiExistingSignalStatus(string signalName, string hardwareType)
        {
            SignalName = signalName;
            HardwareType = hardwareType;
        }
    }

    public class CUiModuleStatus
    {
        public string ModuleName
        {
            get;
            set;
        }

        public string ImportStatus
        {
            get;
            set;
        }

        public string ImportDetails
        {
            get;
            set;
        }

        public CUiModuleStatus(string moduleName, string importStatus, string importDetails)
        {
            ModuleName = moduleName;
            ImportStatus = importStatus;
            ImportDetails = importDetails;
        }
    }
}
