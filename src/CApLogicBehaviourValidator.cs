/*
 * Validates picked objects and typed names for a UI control through the ITxValidator contract,
 * with the two checks split between methods. GetObject resolves a name to the first object in the
 * active document that passes the type filter. IsValidObject is stricter: the object must also be
 * an ITxPlcLogicResource with a non-null LogicBehavior. This means IsValidText can accept a name
 * even when IsValidObject would reject the object it resolves to. Error messages are fixed at
 * construction, either passed in or read from the assembly's resource table.
 */
using System;
using System.Text;
using System.Resources;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.Controls;
using EngineeringInternalExtension;

namespace SolroTor
{
    class CApLogicBehaviourValidator : ITxValidator
    {
        private ITxTypeFilter _filter;
        private string _invalidObjMessage;
        private string _missingObjMessage;
        
        #region Constructors

        public CApLogicBehaviourValidator(ITxTypeFilter filter, string invalidObjMessage, string missingObjMessage)
        {
            _filter = filter;
            _invalidObjMessage = invalidObjMessage;
            _missingObjMessage = missingObjMessage;            
        }

        public CApLogicBehaviourValidator(ITxTypeFilter filter)
        {
            _filter = filter;
            ResourceManager res = new ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
            _invalidObjMessage = res.GetString("InvalidObject");
            _missingObjMessage = res.GetString("EmptyObject");            
        }
        #endregion    
        
        #region ITxValidator Members

        public ITxObject GetObject(string text)
        {
            ITxObject retObj = null;
            TxObjectList objsByName = TxApplication.ActiveDocument.GetObjectsByName(text);
            for (int i = 0; i < objsByName.Count && retObj == null; i++)
            {
                // Only the type filter is applied here; the first filtered match in lookup order
                // wins, and the method returns null when nothing matches.
                if (_filter.DoesPassFilter(objsByName[i]))                    
                {                    
                    retObj = objsByName[i];
                }
            }

            return retObj;
        }

        public string GetText(ITxObject obj)
        {
            string retVal = null;
            try
            {                
                retVal = obj.Name;                
            }
            catch (Exception)
            {                
            }
            return retVal;
        }

        public bool IsValidObject(ITxObject obj, out string errorMessage)
        {
            bool retVal = false;
            errorMessage = null;
            
            try
            {
                ITxPlcLogicResource plcLogicResource = obj as ITxPlcLogicResource;
                // The && chain short-circuits, so LogicBehavior is read only for objects that both
                // cast to ITxPlcLogicResource and pass the filter.
                if (plcLogicResource != null && _filter.DoesPassFilter(obj) && plcLogicResource.LogicBehavior != null)
                    retVal = true;
            }
            catch (TxInvalidObjectException ex)
            {
                // Only TxInvalidObjectException is caught and logged; GetText swallows its own
                // errors, so building this log line cannot throw while reading the name. Other
                // exceptions propagate after the finally block runs.
                TxEngineeringDataInternal.WriteErrorMessageToLog("Error getting Logic behavior from \"" + GetText(obj) + "\", exception: " + ex.Message);
            }
            finally
            {
                // The finally block sets the invalid-object message on every failing path: a
                // failed check, a logged exception, or a propagating one.
                if(!retVal)
                {
                    errorMessage = _invalidObjMessage;
                }
            }

            return retVal;
        }

        public bool IsValidText(string text, out string errorMessage)
        {            
            errorMessage = null;
            bool retVal = false;
            // The exact empty string gives the missing-object message; any other text is resolved
            // through GetObject's filter-only lookup.
            if (text == "")
            {
                errorMessage = _missingObjMessage;
            }
            else if (GetObject(text) != null)
            {
                retVal = true;
            }
            else
            {
                errorMessage = _invalidObjMessage;
            }
            return retVal;
        }

        #endregion    

    }
}
