/*
 * Enables the non-simulation start-signal command when the PLC aspect is active and every selected
 * object, of at least one, is a TxNonSimOperation.
 */
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class CCoCreateStartSignalsForNonSimOperationsCmdEnabler : ITxCommandEnabler
    {
        public CCoCreateStartSignalsForNonSimOperationsCmdEnabler()
        {
        }

        #region ITxCommandEnabler Members



        public virtual bool Enable
        {
            get
            {
                // Without an active PLC aspect the result stays false and the selection is not
                // read.
                bool isActive = PLCAspectEnabler.ActivePLCAspect();
                bool isEnable = false;

                if (isActive)
                {
                    TxObjectList txObjSelectedList = null;
                    txObjSelectedList = TxApplication.ActiveSelection.GetItems();

                    // A null or empty selection leaves the result false.
                    if (txObjSelectedList != null && txObjSelectedList.Count >= 1)
                    {
                        bool isNonSimOperationExsist = false;
                        bool isOtherOperationExsist = false;
                        foreach (ITxObject item in txObjSelectedList)
                        {
                            TxNonSimOperation operationItem = item as TxNonSimOperation;
                            if (operationItem != null)
                            {
                                isNonSimOperationExsist = true;

                            }
                            else
                            {
                                isOtherOperationExsist = true;
                            }
                        }
                        // For example, two non-simulation operations give true, but adding any
                        // other object sets isOtherOperationExsist and gives false.
                        isEnable = isNonSimOperationExsist && !isOtherOperationExsist;
                    }

                }
                return isEnable;
            }
        }



        #endregion
    }
}
