/*
 * Checks whether a PLC signal may be connected to one logic-behavior element, turning typed names
 * into objects and reporting failures as localized resource strings. GetObject looks up every
 * document object with the given name and keeps the first one that IsValidObject accepts, and
 * IsValidText just chains the two. A signal passes when its data type matches the element's
 * hardware type and, for exit elements, when no other exit already holds it. That exit check looks
 * at both the signal's own model connection and the exits in the editor's copy of the logic
 * behavior.
 */
using System;
using System.Linq;
using System.Resources;
using System.Text;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using Tecnomatix.Engineering.Ui;

namespace SolroTor.LBEditor
{
    public class CApConnectedSignalsValidator : ITxValidator
    {
        private CApLBEditorLBElement m_element;
        private ResourceManager m_rm;
        
        public CApConnectedSignalsValidator (CApLBEditorLBElement element)
        {
            m_element = element;
            m_rm = new ResourceManager("SolroTor.LBEditor.LBEditorResources", GetType().Assembly);
        }
        
        #region [ITXValidator]

        public ITxObject GetObject(string str)
        {
            ITxObject returnVal = null;
            TxObjectList objByStr = null;

            // make sure string is not empty - to avoid exceptions
            if (!string.IsNullOrEmpty(str))
            {
                // Names need not be unique, so several objects may come back; the loop takes the
                // first valid one in list order.
                objByStr = TxApplication.ActiveDocument.GetObjectsByName(str);
            }

            // make sure list is not empty
            if ((objByStr != null) && (objByStr.Count > 0))
            {
                foreach (ITxObject obj in objByStr)
                {
                    string errorMessage;
                    // find valid object and exit loop
                    if (IsValidObject(obj, out errorMessage))
                    {
                        returnVal = obj;
                        break;
                    }
                }
            }

            // Null when the text is empty, nothing has that name, or no object with that name is a
            // valid signal.
            return returnVal;
        }

        public string GetText(Tecnomatix.Engineering.ITxObject obj)
        {
            string returnVal = System.String.Empty;

            if (obj != null)
            {
                returnVal = obj.Name;
            }

            return returnVal;
        }

        /// <summary>
        /// A null object gives false with a null message; any other rejection comes with one of
        /// three resource messages.
        /// </summary>
        public bool IsValidObject(Tecnomatix.Engineering.ITxObject obj, out string errorMessage)
        {
            bool isValid = false;
            errorMessage = null;

            if (null != obj)
            {
                TxPlcSignalBase signal = obj as TxPlcSignalBase;
                if (signal != null)
                {
                    // Two different enums are compared by integer value, so they match only where
                    // both number their members alike.
                    if ((int)signal.DataType == (int)m_element.HWType)
                    {
                        // Only exit elements limit reuse; other elements accept any signal whose
                        // type matches.
                        if ((m_element is CApLBEditorExit) && IsSignalConnectedToExit(signal))
                        {
                            errorMessage = m_rm.GetString("SIGNAL_ALREADY_CONNECTED_TO_EXIT");
                        }
                        else
                        {
                            isValid = true;
                            errorMessage = null;
                        }
                    }
                    else
                    {
                        errorMessage = m_rm.GetString("INCOMPATIBLE_SIGNAL_DATA_TYPE");
                    }
                }
                else
                {
                    errorMessage = m_rm.GetString("INVALID_OBJECT");
                }
            }


            return isValid;
        }

        public bool IsValidText(string text, out string errorMessage)
        {
            ITxObject obj = GetObject(text);
            return IsValidObject(obj, out errorMessage);
        }

        #endregion


        private bool IsSignalConnectedToExit(TxPlcSignalBase signal)
        {
            bool connected = false;

            ITxPlcLogicBehaviorExit lbExit = signal.ConnectedLBExit;

            //check if the LB really contains the exit
            if (lbExit != null && !DoesLBContainExit(m_element.LB.ModelElement, lbExit))
            {
                connected = true;
            }
            else
            {
                //check if any exit already connected to the signal
                foreach (CApLBEditorExit exit in m_element.LB.Exits)
                {
                    // The element being validated is skipped, so a signal it already holds stays
                    // valid.
                    if (exit != m_element && exit.ConnectedSignals.Contains(signal))
                    {
                        connected = true;
                        break;
                    }
                }
            }

            return connected;
        }

        private bool DoesLBContainExit(TxPlcLogicBehavior lb, ITxPlcLogicBehaviorExit exit)
        {
            if (exit != null)
            {
                // A null exit is never contained.
                foreach (ITxPlcLogicBehaviorExit e in lb.Exits)
                {
                    if (e == exit)
                        return true;
                }
            }
            return false;
        }
    }
}
