/*
 * Enables a command only when the active selection holds at least one object of a supported type.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using EngineeringInternalExtension;

namespace SolroTor
{
    public class CApRenameEnabler : ITxCommandEnabler
    {
        public CApRenameEnabler()
        {
        }

        #region ITxCommandEnabler Members

        public virtual bool Enable
        {
            get
            {
                TxSelection select = TxApplication.ActiveSelection;
                // The filter starts from ITxDevice and adds ITxGroup and ITxPlcPropertyProjector,
                // so a selected object of any of these three types enables the command.
                TxTypeFilter filter = new TxTypeFilter(typeof(ITxDevice));
                filter.AddIncludedType(typeof(ITxGroup));
                filter.AddIncludedType(typeof(ITxPlcPropertyProjector)); 
                TxObjectList resourcesList = select.GetFilteredItems(filter);
                if (resourcesList.Count > 0)
                    return true;
                return false;
            }

        }
        #endregion
    }
}
