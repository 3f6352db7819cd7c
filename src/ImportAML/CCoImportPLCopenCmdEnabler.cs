/*
 * Decides whether the PLCopen import command is enabled: data must be loaded, no simulation may be
 * running and the PLC aspect must be active. On a Tc platform exactly one object must also be
 * selected, and it must be a collection under which a resource of the LB type can be created; on
 * other platforms the first checks decide alone.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using EngineeringInternalExtension;
using EngineeringInternalExtension.DataTypes;

namespace SolroTor.ImportAML
{
    /// <summary>
    /// Decides whether the command can be enabled.
    /// </summary>
	public class CCoImportPLCopenCmdEnabler : ITxCommandEnabler
	{
        /// <summary>
        /// Created only on a Tc platform and null otherwise; Enable reads it only on that same
        /// platform.
        /// </summary>
        private readonly TxTcResourceCreationDataEx m_tcResourceCreationData;
        /// <summary>
        /// These two cache the result for the last single selection, so the creation check runs
        /// again only when the selected object changes or the cached one is no longer valid.
        /// </summary>
        private ITxObject lastSelItem = null;
        private bool enableStatus = false;

        public CCoImportPLCopenCmdEnabler()
        {
            if (Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform)
            {
                m_tcResourceCreationData = new TxTcResourceCreationDataEx("LB", "Cps0MELBResourceRevision");
            }
        }

        public virtual bool Enable
		{
			get
			{
                bool status = false;
                bool plcEnabled = TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() && !TxApplication.ActiveDocument.SimulationPlayer.IsSimulationRunning();
                if (plcEnabled && SolroTor.PLCAspectEnabler.ActivePLCAspect())
                {
                    if (Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform)
                    {
                        TxObjectList selectedList = TxApplication.ActiveSelection.GetItems();
                        if (selectedList != null)
                         {
                             if (selectedList.Count == 1)
                             {
                                 if(lastSelItem == null || !lastSelItem.IsValid() || lastSelItem != selectedList[0])
                                 {                                    
                                     lastSelItem = selectedList[0];
                                     ITxObjectCollection collection = lastSelItem as ITxObjectCollection;
                                     enableStatus = (collection != null) && EngineeringInternalExtension.TxTcUtilities.CanCreateTcResource(collection, m_tcResourceCreationData);
                                 }
                                 // Zero or several selected objects leave status false, whatever
                                 // is cached.
                                 status = enableStatus;
                             }
                         }
                    }
                    else
                    {
                        status = true;
                    }
                }
				return status;
			}
		}
	}
}
