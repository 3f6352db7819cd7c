/*
 * Validates and resolves the target object for a signal connection, picked or typed into a UI
 * control, against a type filter and a fixed source resource. GetObject and IsValidText turn a
 * name into the first matching object, and IsValidObject checks a picked object; both rely on
 * IsToResourceCompatibleWithFromResource. That check rejects the source itself, asks the user
 * before pairing an equipment source with a non-equipment target, warns about targets not open for
 * modeling, and rejects targets whose planning representation is a Resource. _toResource is shared
 * across calls and remembers the last target a message was shown for, so the same target is not
 * prompted twice in a row.
 */
using System;
using System.Text;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering;

namespace SolroTor
{
    internal class CApToResourceLogicValidator : ITxValidator
    {
        private ITxTypeFilter _filter;
        private String _invalidObjMessage;
        private String _missingObjMessage;
        private ITxObject _fromResource;
        /// <summary>
        /// Last target for which a message box was shown; compared by Equals to avoid repeating the
        /// prompt or warning for the same component.
        /// </summary>
        private ITxObject _toResource;


        public CApToResourceLogicValidator(ITxTypeFilter filter, ITxObject fromResource, String invalidObjMessage, String missingObjMessage)
        {
            _fromResource = fromResource;
            this._filter = filter;
            this._invalidObjMessage = invalidObjMessage;
            this._missingObjMessage = missingObjMessage;
        }


        public CApToResourceLogicValidator(ITxTypeFilter filter, ITxObject fromResource)
        {
            this._filter = filter;
            this._fromResource = fromResource;
            System.Resources.ResourceManager ResourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
            _invalidObjMessage = ResourceManager.GetString("InvalidObject");
            _missingObjMessage = ResourceManager.GetString("EmptyObject");
        }

        public ITxObject FromResource
        {
            set { _fromResource = value; }
        }


        public bool IsToResourceCompatibleWithFromResource(ITxObject fromResource, ITxObject toResource)
        {
            // toResource is the same as fromResource     
            if (fromResource !=null && fromResource.Equals(toResource))
            {
                return false;
            }
            try
            {
                System.Resources.ResourceManager ResourceManager = new System.Resources.ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                ITxComponent toComponent = toResource as ITxComponent;
                ITxComponent fromComponent = fromResource as ITxComponent;
                // The prompt is reached only when the source is equipment and the target is not.
                // If this target is already the remembered _toResource, the prompt is skipped and
                // the checks below decide.
                if(fromComponent != null && toComponent != null && fromComponent.IsEquipment)
                {
                    if (!toComponent.IsEquipment)
                    {
                        //Case Compound source with non Compound target ask user if he is willing to connect
                        if (!toComponent.Equals(_toResource))
                        {
                            // Yes records the target and accepts it at once, without the modeling
                            // and planning checks below; No rejects it.
                            if (System.Windows.Forms.MessageBox.Show(ResourceManager.GetString("COMPOUND_SOURCE_NON_COMPOUND_TARGET"),
                                ResourceManager.GetString("WARNING"),
                                System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                            {
                                _toResource = toComponent;
                                return true;
                            }
                            return false;
                        }
                    }
                }
                
                // A component that is not open for modeling is always rejected, but the warning
                // appears only the first time in a row for that component.
                if (toComponent != null && toComponent.IsOpenForModeling == false)
                {
                    if (!toComponent.Equals(_toResource))
                    {
                        _toResource = toComponent;
                        System.Windows.Forms.MessageBox.Show(ResourceManager.GetString("OBJECT_CAN_NOT_BE_MODELED"),
                            ResourceManager.GetString("WARNING"),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    return false;
                }

                ITxProcessModelObject processModelObject = toResource as ITxProcessModelObject;
                if(processModelObject != null && processModelObject.PlanningRepresentation != null)
                {
                    // Targets whose planning representation is of type Resource are rejected
                    // without a message.
                    if (processModelObject.PlanningRepresentation.PlanningObjectType == Tecnomatix.Planning.TxPlanningObjectType.Resource)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during the checks, including from the message boxes, makes the
                // target incompatible.
                return false;
            }
            return true;
        }


        #region ITxValidator Members

        public ITxObject GetObject(string text)
        {
            ITxObject returnVal = null; 
            TxObjectList objectList = TxApplication.ActiveDocument.GetObjectsByName(text);
            // Stops at the first object with the given name that passes both the filter and the
            // compatibility check; null if none does.
            for (int i = 0; i < objectList.Count && returnVal == null; i++)
            {
                if (_filter.DoesPassFilter(objectList[i]) && IsToResourceCompatibleWithFromResource(_fromResource, objectList[i]))
                    returnVal = objectList[i];
            }
            return returnVal;
        }

        public string GetText(ITxObject obj)
        {
            string returnStr = null;

            try
            {
                returnStr = obj.Name;
            }
            catch (Exception)
            {
            }

            return returnStr;
        }

        public bool IsValidObject(ITxObject obj, out string errorMessage)
        {
            bool isValidObj = _filter.DoesPassFilter(obj) && IsToResourceCompatibleWithFromResource(_fromResource, obj);
            errorMessage = null;
            if (isValidObj == false)
            {
                errorMessage = _invalidObjMessage;
            }

            return isValidObj;
        }

        public bool IsValidText(string text, out string errorMessage)
        {
            errorMessage = null;
            bool m_IsValidText = false;

            // An empty string gives the missing-object message; any other text that resolves to no
            // object gives the invalid-object message.
            if (text == "")
            {
                errorMessage = _missingObjMessage;
            }
            else if (GetObject(text) != null)
            {
                m_IsValidText = true;
            }
            else
            {
                errorMessage = _invalidObjMessage;
            }

            return m_IsValidText;
        }

        #endregion
    }
}
