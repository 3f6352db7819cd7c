/*
 * Validates skid objects for the ITxValidator interface and resolves typed text to a skid by name.
 * GetObject and IsValidText both rely on IsValidObject, whose checks run in a fixed order and
 * report the message of the first one that fails. Because GetObject returns only objects that
 * pass, a name matching only invalid objects comes back as null, and IsValidText then reports the
 * generic invalid-skid message rather than the specific reason.
 */
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui;

namespace SolroTor.GenericConceptualConveyor
{
    public class CApSkidCPValidator : ITxValidator
    {
        public CApSkidCPValidator()
        {

        }

        /// ITxValidator interface methods
        #region ITxValidator interface methods
        public ITxObject GetObject(string str)
        {
            ITxObject targetObj = null;

            TxObjectList objectsByName = null;
            // A null or empty name skips the lookup, so GetObject returns null.
            if (!string.IsNullOrEmpty(str))
            {
                objectsByName = TxApplication.ActiveDocument.GetObjectsByName(str);
            }

            if (objectsByName != null && objectsByName.Count > 0)
            {
                string errorMsg;

                //iterate over all the objects that has the same name and return the first one found
                //the object has to pass validity checks 
                foreach (ITxObject obj in objectsByName)
                {
                    if (IsValidObject(obj, out errorMsg))
                    {
                        targetObj = obj;
                        break;
                    }
                }
            }

            return targetObj;
        }

        /// <summary>
        /// A null object gives an empty string.
        /// </summary>
        public string GetText(ITxObject obj)
        {
            string objName = string.Empty;

            if (obj != null)
            {
                objName = obj.Name;
            }

            return objName;
        }
        #endregion

        #region
        /// <summary>
        /// Accepts only a conceptual skid that is not a skid appearance, is not open for modeling
        /// and has a conveying frame; errorMessage stays null on success.
        /// </summary>
        public bool IsValidObject(ITxObject obj, out string errorMessage)
        {
            bool isValid = true;
            errorMessage = null;

            if (obj == null)
            {
                errorMessage = Resources.StringTable.INVALID_SKID_ERROR;
                isValid = false;
            }
            else
            {
                if (!EngineeringInternalExtension.TxEngineeringDataInternal.ObjectIsConceptualSkid(obj) || obj is ITxSkidAppearance)
                {
                    errorMessage = Resources.StringTable.INVALID_SKID_ERROR;
                    return false;
                }

                ITxComponent comp = obj as ITxComponent;
                // A skid that is not an ITxComponent skips this check, because the as-cast yields
                // null.
                if (comp != null && comp.IsOpenForModeling)
                {
                    errorMessage = Resources.StringTable.SKID_INMODELING_ERROR;
                    return false;
                }

                TxFrame conveyingFrame = EngineeringInternalExtension.TxEngineeringDataInternal.GetConceptualSkidConveyingFrame(obj);
                if (conveyingFrame == null)
                {
                    errorMessage = Resources.StringTable.SKID_MISSING_CONVEYING_FRAMRE_ERROR;
                    return false;
                }
            }

            return isValid;
        }

        public bool IsValidText(string text, out string errorMessage)
        {
            // An unknown name makes GetObject return null, which IsValidObject reports as an
            // invalid skid.
            ITxObject txObject = GetObject(text);

            return IsValidObject(txObject, out errorMessage);
        } 
        #endregion
    }
}
