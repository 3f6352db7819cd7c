/*
 * Enables the new-logic-resource command only while the PLC aspect is active. Outside a Tc
 * platform that alone is enough. On a Tc platform the selection must also be exactly one object
 * collection that CanCreateTcResource accepts for the "LB" resource with its revision type.
 */
using System;
using Tecnomatix.Engineering;

namespace SolroTor
{
	/// <summary>
	/// This class is used to decide when the related command
	/// is to be enabled/disabled.
	/// </summary>
	public class CCoNewLogicResourceCmdEnabler : ITxCommandEnabler
	{
        /// <summary>
        /// Built once in the constructor and only on a Tc platform; it stays null otherwise, and
        /// Enable reads it only on that platform.
        /// </summary>
        private readonly EngineeringInternalExtension.DataTypes.TxTcResourceCreationDataEx m_tcResourceCreationData;

        public CCoNewLogicResourceCmdEnabler()
        {
            if (Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform)
            {
                m_tcResourceCreationData = new EngineeringInternalExtension.DataTypes.TxTcResourceCreationDataEx(
                    "LB", 
                    "Cps0MELBResourceRevision");
            }
        }

		/// <summary>
		/// Determines the enabled/disabled state of the associated command.
		/// </summary>
		public virtual bool Enable
		{
            get
            {
                // PLC Aspect must be active
                // Single selection of Resource Collections only
                bool plcCommandEnable = false;
                // An inactive PLC aspect keeps the command disabled on every platform.
                if (PLCAspectEnabler.ActivePLCAspect() == true)
                {
                    if (Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform)
                    {
                        // TotalCount and the list from GetItems must both hold one object; zero or
                        // several selected objects disable the command.
                        if (TxApplication.ActiveSelection.TotalCount == 1)
                        {
                            TxObjectList objList = TxApplication.ActiveSelection.GetItems();
                            if (objList.Count == 1)
                            {
                                ITxObjectCollection resCollection = objList[0] as ITxObjectCollection;

                                if (resCollection != null)
                                {
                                    plcCommandEnable = EngineeringInternalExtension.TxTcUtilities.CanCreateTcResource(resCollection,
                                        m_tcResourceCreationData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Off the Tc platform, no selection is needed once the aspect is active.
                        plcCommandEnable = true;
                    }
                }
                return (plcCommandEnable);
            }
		}
	}
}
