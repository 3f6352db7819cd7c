/*
 * Enables a command only when the current planning selection holds exactly one item whose planning
 * type derives from PmToolPrototype; every other selection leaves it disabled.
 */
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Planning;

namespace SolroTor
{
    // This class is used to decide when the related command is to be enabled/disabled
    public class CCoImportContentCmdEnabler : ITxCommandEnabler
    {
        public CCoImportContentCmdEnabler()
        {
            
        }

        // Determine the enabled/disabled state of the associated command
        public virtual bool Enable
        {
            get
            {
                // Starts false, so a null list, an empty one, or two or more planning items keep
                // the command disabled.
                bool bEnable = false;
                TxObjectList selection = null;
                    
                    // Get the list of planning objects
                selection = TxApplication.ActiveSelection.GetPlanningItems();

                    // If there is a single selected planning object
                if (selection != null && selection.Count == 1)
                    {
                        // Get the planning object
                    TxPlanningObject planningObj = selection[0] as TxPlanningObject;

                        // if the planning object is derived from "PmToolPrototype"
                       //   Enable the command
                    if (planningObj.IsDerivedFromPlanningType("PmToolPrototype"))
                        {
                        // For example, one selected planning object of a type derived from
                        // PmToolPrototype gives true; a single object of an unrelated type gives
                        // false.
                        bEnable = true;

                        }
                    }
               
                return bEnable;
            }
        }
    }
}
