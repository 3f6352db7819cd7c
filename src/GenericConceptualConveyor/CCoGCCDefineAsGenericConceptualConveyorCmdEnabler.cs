/*
 * Decides whether the define command is available. Document data must be loaded and exactly one
 * object selected, and that object must be a resource instance open for modeling with no logic
 * behavior that is not a conceptual skid, conveyor, sensor, device, human, equipment or cable.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.GenericConceptualConveyor
{
    public class CCoGCCDefineAsGenericConceptualConveyorCmdEnabler : ITxCommandEnabler
    {
        public CCoGCCDefineAsGenericConceptualConveyorCmdEnabler()
        {
        }

        public bool Enable
        {
            get
            {
                // Short-circuit: the selection is only inspected once data is loaded.
                return TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() && ShouldEnable();
            }
        }

        private bool ShouldEnable()
        {
            bool enabled = false;

            TxSelection txActiveSelection = TxApplication.ActiveSelection;
            // No selection or several selected objects leave the command disabled.
            if (txActiveSelection.Count == 1)
            {
                ITxObject txSelectedObject = txActiveSelection.GetItems()[0];

                // Each as-cast runs only after its is-test succeeds, so neither dereferences null.
                bool isResourceInModeling = txSelectedObject is ITxComponent && (txSelectedObject as ITxComponent).IsOpenForModeling;
                bool isContainesLogicBehavior = txSelectedObject is ITxPlcLogicResource && (txSelectedObject as ITxPlcLogicResource).LogicBehavior != null;

                // The IsEquipment test casts with as, but it is reached only when
                // isResourceInModeling is true, which already proved the object is an
                // ITxComponent.
                if (EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsResourceInstance(txSelectedObject) &&
                    isResourceInModeling && 
                    !isContainesLogicBehavior &&
                    !EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsConceptualSkid(txSelectedObject) &&
                    !EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsConceptualConveyor(txSelectedObject) &&
                    !EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsSensor(txSelectedObject) &&
                    !(txSelectedObject is ITxDevice) &&
                    !(txSelectedObject is TxHuman) &&
                    !(txSelectedObject as ITxComponent).IsEquipment &&
                    !(txSelectedObject is ITxCable))
                {
                    enabled = true;
                }
            }

            return enabled;
        }
    }
}
