using Tecnomatix.Engineering;
using EngineeringInternalExtension;


namespace SolroTor.ExportPLCSIMSignals
{
    /// <summary>
    /// Enabler of the export PLCSIM signals command.
    /// </summary>
    public class CCoExportPlcSimSignalsCmdEnabler : ITxCommandEnabler
    {
        #region ITxCommandEnabler Members

        /// <summary>
        /// Command will be enabled if data is loaded, the parts mode fits and a PLC program root exists
        /// </summary>
        public bool Enable
        {
            get
            {
                bool enable = false;
                if(TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded())
                {
                    if(TxEngineeringDataInternal.GlobalGetPartsMode() == TxTbmModeEnum.MODE_APPLICATION)
                    {
                        // check if plc program root exists
                        TxPlcProgramRoot plcProgramRoot = TxApplication.ActiveDocument.PlcProgramRootOrNull;
                        if (plcProgramRoot != null)
                        {
                            enable = true;
                        }
                    }
                }
                
                return enable;
            }
        }

        #endregion
    }
}
