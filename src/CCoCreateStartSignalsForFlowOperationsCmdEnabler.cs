/*
 * Enables the flow-operation start-signal command when the PLC aspect is active and the active
 * document's operation tree contains at least one TxObjectFlowOperation.
 */
using Tecnomatix.Engineering;

namespace SolroTor
{
    public class CCoCreateStartSignalsForFlowOperationsCmdEnabler : ITxCommandEnabler
    {
        public CCoCreateStartSignalsForFlowOperationsCmdEnabler()
        {
        }

        #region ITxCommandEnabler Members


        public virtual bool Enable
        {
            get
            {
                bool isActive = PLCAspectEnabler.ActivePLCAspect();
                bool isEnable = false;

                if (isActive)
                {
                    // Get the operation root.
                    TxOperationRoot root = TxApplication.ActiveDocument.OperationRoot;
                    // create a type that equal Flow operation.
                    TxTypeFilter filter = new TxTypeFilter(typeof(TxObjectFlowOperation));
                    // Get all flowOperations by use filter.
                    TxObjectList txflowOperations = root.GetAllDescendants(filter);

                    // One flow operation anywhere in the tree is enough to enable the command. The
                    // descendant search is repeated every time Enable is queried.
                    if (txflowOperations.Count > 0)
                    {
                        isEnable = true;
                    }

                }
                return isEnable;
            }
        }



        #endregion
    }
}
