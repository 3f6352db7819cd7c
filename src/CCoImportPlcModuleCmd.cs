/*
 * Imports PLC modules: Execute ignores its parameters and calls ImportModules on a
 * CApEPMImportExportModuleApp built with this command, while the name and licence come from
 * resources and TxCommandLicenser.
 */
using Tecnomatix.Engineering;

using SolroTor.ImportExportModules;

namespace SolroTor
{
    public class CCoImportPlcModuleCmd : TxButtonCommand
    {
        public override string Category
        {
            get { return SolroTorResources.EXPORT_IMPORT_MODULE_CMD_CATEGORY; }
        }

        public override void Execute(object cmdParams)
        {
            CApEPMImportExportModuleApp importApp = new CApEPMImportExportModuleApp( this );
            importApp.ImportModules();
        }
        
        public override string Name
        {
            get { return SolroTorResources.IMPORT_MODULE_CMD_NAME; }
        }

        public override bool Licensed
        {
            get { return TxCommandLicenser.ImportExportModuleLicense; }
        }
    }

}
