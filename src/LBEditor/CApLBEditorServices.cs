/*
 * Static helpers shared by the logic-behavior editor: localized display names for its enums,
 * lazily cached element icons, type lookups, expression comparison, modeling-scope and mode
 * checks, and whole-word text replacement. Names come from one shared resource manager, which
 * GetResourceManager also hands to other classes, and enum values without a case fall back to
 * their ToString text. NeedUpdateCriteria is a static flags value shared by all callers and tested
 * with ContainsNeedUpdateCriteria. Expression comparison works on persistent strings first, and
 * AreTextOrExpressionsIdentical adds a display-text fallback.
 */
using System;
using System.Text;
using System.Windows.Media.Imaging;
using System.Resources;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

namespace SolroTor.LBEditor
{
    class CApLBEditorServices
    {
        /// <summary>
        /// There is one cache slot per ElementTypes value, indexed by its integer value, which
        /// assumes the values run from zero up to the count minus one.
        /// </summary>
        private static BitmapSource[] m_bitmapSources = new BitmapSource[Enum.GetValues(typeof(ElementTypes)).Length];

        private static ResourceManager m_rm = new ResourceManager("SolroTor.LBEditor.LBEditorResources", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Starts as None; callers set bits here and test them with ContainsNeedUpdateCriteria.
        /// </summary>
        internal static NeedUpdateCriteriaTypes NeedUpdateCriteria = NeedUpdateCriteriaTypes.None;

        internal static string GetName(ElementTypes elemType)
        {
            switch (elemType)
            {
                case ElementTypes.Entry:
                    return m_rm.GetString("ENTRIES");
                case ElementTypes.Exit:
                    return m_rm.GetString("EXITS");
                case ElementTypes.Constant:
                    return m_rm.GetString("CONSTANTS");
                case ElementTypes.Parameter:
                    return m_rm.GetString("PARAMETERS");
                case ElementTypes.Action:
                    return m_rm.GetString("ACTIONS");
                case ElementTypes.InternalEntry:
                    return m_rm.GetString("INTERNAL_ENTRIES");
                case ElementTypes.InternalExit:
                    return m_rm.GetString("INTERNAL_EXITS");
                case ElementTypes.Function:
                    return m_rm.GetString("FUNCTIONS");
                case ElementTypes.ErrorParam:
                    return m_rm.GetString("ERROR_PARAMS");
                default:
                    return elemType.ToString();
            }
        }

        internal static string GetName(ActionTypes elemType)
        {
            switch (elemType)
            {
                case ActionTypes.MoveJoint:
                    return m_rm.GetString("MOVE_JOINT");
                case ActionTypes.MoveToPose:
                    return m_rm.GetString("MOVE_TO_POSE");
                case ActionTypes.JumpJoint:
                    return m_rm.GetString("JUMP_JOINT");
                case ActionTypes.JointVelocityControlled:
                    return m_rm.GetString("JOINT_VELOCITY_CONTROLLED");
                case ActionTypes.JointAccelerationControlled:
                    return m_rm.GetString("JOINT_ACCELERATION_CONTROLLED");
                case ActionTypes.Grip:
                    return m_rm.GetString("GRIP");
                case ActionTypes.Release:
                    return m_rm.GetString("RELEASE");
                case ActionTypes.ConveyorAction:
                    return m_rm.GetString("CONVEYOR_ACTION");
                case ActionTypes.MoveJointToValue:
                    return m_rm.GetString("MOVE_JOINT_TO_VALUE");
                default:
                    return elemType.ToString();
            }
        }

        internal static string GetName(SensorsTypes elemType)
        {
            switch (elemType)
            {
                case SensorsTypes.JointValueSensor:
                    return m_rm.GetString("JOINT_VALUE_SENSOR");
                case SensorsTypes.JointDistanceSensor:
                    return m_rm.GetString("JOINT_DISTANCE_SENSOR");
                case SensorsTypes.PositionSensor:
                    return m_rm.GetString("POSITION_SENSOR");
                 default:
                    return elemType.ToString();
            }
        }

        internal static string GetName(LinearUnits unit)
        {
            switch (unit)
            {
                case LinearUnits.ResetToGlobal:
                    string text = m_rm.GetString("ADJUST_TO_GLOBAL");
                    // The application's unit value is shifted up by one to land on this enum; for
                    // example, an application value of 0 maps to LinearUnits value 1. The resource
                    // text is a format string that receives that unit's name as its first
                    // argument.
                    LinearUnits globalUnit = (LinearUnits)TxApplication.Options.Units.LinearUnit + 1;
                    return string.Format(text, GetName(globalUnit));
                case LinearUnits.Milimeter:
                    return m_rm.GetString("MILIMETER");
                case LinearUnits.Centimeter:
                    return m_rm.GetString("CENTIMETER");
                case LinearUnits.Meter:
                    return m_rm.GetString("METER");
                case LinearUnits.Inch:
                    return m_rm.GetString("INCH");
                case LinearUnits.Foot:
                    return m_rm.GetString("FOOT");
                default:
                    return unit.ToString();
            }
        }

        internal static string GetName(AngularUnits unit)
        {
            switch (unit)
            {

                case AngularUnits.ResetToGlobal:
                    string text = m_rm.GetString("ADJUST_TO_GLOBAL");
                    // The same one-step shift maps the application's angular unit onto this enum.
                    AngularUnits globalUnit = (AngularUnits)TxApplication.Options.Units.AngularUnit + 1;
                    return string.Format(text, GetName(globalUnit));
                case AngularUnits.Degree:
                    return m_rm.GetString("DEGREE");
                case AngularUnits.Radian:
                    return m_rm.GetString("RADIAN");
                default:
                    return unit.ToString();
            }
        }

        internal static string GetName(SignalTypes signalType)
        {
            switch (signalType)
            {
                case SignalTypes.Input:
                    return m_rm.GetString("INPUT_SIGNAL");
                case SignalTypes.Output:
                    return m_rm.GetString("OUTPUT_SIGNAL");
                case SignalTypes.Key:
                    return m_rm.GetString("KEY_SIGNAL");
                case SignalTypes.Display:
                    return m_rm.GetString("DISPLAY_SIGNAL");
                default:
                    return signalType.ToString();
            }
        }

        internal static BitmapSource GetBitmapSourceByType(ElementTypes elemType)
        {
            // Icons load on first request and stay cached afterwards; a type with no case leaves
            // its slot null, so it returns null and is retried on every call.
            if (m_bitmapSources[(int)elemType] == null)
            {
                switch (elemType)
                {
                    case ElementTypes.Entry:
                        // These pack URIs name the SolroTor assembly explicitly, so they resolve
                        // only while the icons are embedded in an assembly with that name.
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Entry.ico"));
                        break;
                    case ElementTypes.Exit:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Exit.ico"));
                        break;
                    case ElementTypes.Constant:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Const.ico"));
                        break;
                    case ElementTypes.Parameter:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Param.ico"));
                        break;
                    case ElementTypes.InternalEntry:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Int_Entry.ico"));
                        break;
                    case ElementTypes.InternalExit:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Int_Exit.ico"));
                        break;
                    case ElementTypes.Action:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Action.ico"));
                        break;
                    case ElementTypes.Function:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Functions.ico"));
                        break;
                    case ElementTypes.ErrorParam:
                        m_bitmapSources[(int)elemType] = new BitmapImage(new Uri("pack://application:,,,/SolroTor;component/LBEditor/Icons/Error.ico"));
                        break;
                }

            }
            return m_bitmapSources[(int)elemType];
        }


        internal static Boolean TrySetModelingScope(ITxComponent comp)
        {
            // Returns true if the component already allows modeling, or becomes open after being
            // asked to set the modeling scope; false means the request did not take effect.
            Boolean isModelingScopeValid = comp.IsOpenForModeling;
            if (!isModelingScopeValid)
            {
                comp.SetModelingScope();
                isModelingScopeValid = comp.IsOpenForModeling;
            }
            return isModelingScopeValid;
        }

        internal static Type GetTypeByElementType(ElementTypes elemType)
        {
            // Only these five kinds map to a class; any other kind, such as internal entries,
            // functions or error parameters, gives null.
            switch (elemType)
            {
                case ElementTypes.Entry:
                    return typeof(CApLBEditorEntry);
                case ElementTypes.Exit:
                    return typeof(CApLBEditorExit);
                case ElementTypes.Parameter:
                    return typeof(CApLBEditorParameter);
                case ElementTypes.Constant:
                    return typeof(CApLBEditorConstant);
                case ElementTypes.Action:
                    return typeof(CApLBEditorAction);

                default:
                    return null;
            }
        }

        internal static Boolean AreExpressionsIdentical(TxPlcExpression expr1, TxPlcExpression expr2)
        {
            Boolean areExpressionsIdentical = true;
            // When != reports no difference, for example when both are null, the result is true
            // without serializing anything.
            if (expr1 != expr2)
            {
                string str1 = "";
                // A null expression and one whose text is empty both become an empty string here,
                // so they count as identical.
                if (expr1 != null && expr1.ToString() != "")
                {
                    str1 = EngineeringInternalExtension.TxPlcExpressionEx.GetPersistentStringFromExpression(expr1);
                }
                string str2 = "";
                if (expr2 != null && expr2.ToString() != "")
                {
                    str2 = EngineeringInternalExtension.TxPlcExpressionEx.GetPersistentStringFromExpression(expr2);
                }
                // Otherwise, two expressions are identical only when their persistent strings
                // match exactly.
                if (str1 != str2)
                {
                    areExpressionsIdentical = false;
                }
            }
            return areExpressionsIdentical;
        }

        internal static string GetFunctionParametersString(int paramtersNum)
        {
            // Reads from the general SolroTor resource table, not the editor's table; counts other
            // than 1 or 2 give an empty string.
            ResourceManager rm = new ResourceManager("SolroTor.SolroTorResources", Assembly.GetExecutingAssembly());
            string functionParamString = "";
            if (paramtersNum == 1)
                functionParamString = rm.GetString("FUNCTION_ONE_PARAMETER");
            else if (paramtersNum == 2)
                functionParamString = rm.GetString("FUNCTION_TWO_PARAMETER");

            return functionParamString;
        }

        internal static ResourceManager GetResourceManager()
        {
            return m_rm;
        }

        internal static COMMANDPARAMSLib.ITApiObj GetApiObjFromTxObject(ITxObject txObj)
        {
            // The object's string id is loaded into a new API object. If loading throws, the
            // exception is dropped and the object is returned in whatever state the load left it,
            // so callers get a non-null result either way.
            string objId = TxObjectToStringConvertor.GetStringId(txObj);
            COMMANDPARAMSLib.ITApiObj apiObj = (COMMANDPARAMSLib.ITApiObj)new APIOBJLib.TApiObjClass();

            try
            {
                apiObj.LoadFromString(objId);
            }
            catch (Exception)
            {

            }

            return apiObj;
        }

        internal static SignalMonitorLBElementTypes? GetSignalMonitorLBElementType(CApLBEditorLBElement element)
        {
            SignalMonitorLBElementTypes? type = null;
            // Exits and actions map directly. Plain parameters and internal exits map to Parameter
            // unless they are internal-entry or sensor parameters. Every other kind, entries
            // included, gives null.
            switch (element.Type)
            {
                case ElementTypes.Exit:
                    type = SignalMonitorLBElementTypes.Exit;
                    break;
                case ElementTypes.Parameter:
                case ElementTypes.InternalExit:
                    if (!(element is CApLBEditorInternalEntryParameter) && !(element is CApLBEditorJointDistanceSensorParameter) &&
                        !(element is CApLBEditorJointValueSensorParameter) && !(element is CApLBEditorPositionSensorParameter))
                    {
                        type = SignalMonitorLBElementTypes.Parameter;
                    }
                    break;
                case ElementTypes.Action:
                    type = SignalMonitorLBElementTypes.Action;
                    break;
            }
            return type;
        }

        internal static Boolean IsLineSimulationMode()
        {
            // The mode query runs only after the data check passes, because && stops at the first
            // false operand.
            return TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded() && EngineeringInternalExtension.TxEngineeringDataInternal.GlobalGetPartsMode() == EngineeringInternalExtension.TxTbmModeEnum.Line_Simulation;
        }

        internal static Boolean AreTextOrExpressionsIdentical(TxPlcExpression expr1, TxPlcExpression expr2)
        {
            Boolean areIdentical = false;
            // Persistent-string equality is tried first; if it fails, the display texts decide, so
            // expressions that serialize differently but print the same still count as identical.
            if (AreExpressionsIdentical(expr1, expr2))
            {
                areIdentical = true;
                return areIdentical;
            }

            string txt1 = string.Empty;
            if (expr1 != null)
            {
                txt1 = expr1.ToString();
            }
            string txt2 = string.Empty;
            if (expr2 != null)
            {
                txt2 = expr2.ToString();
            }
            areIdentical = (txt1 == txt2);

            return areIdentical;
        }

        internal static Boolean ContainsNeedUpdateCriteria(NeedUpdateCriteriaTypes criteria)
        {
            // True only when every bit of criteria is set; for example, with A|B stored, asking
            // for B gives true while asking for B|C gives false.
            return (CApLBEditorServices.NeedUpdateCriteria & criteria) == criteria;
        }

        internal static string Replace(string input, string oldText, string newText)
        {
            string strReturnValue = string.Empty;
            try
            {
                // Matches oldText only as a whole token: a non-word character or a string boundary
                // must sit on both sides, and Regex.Escape makes symbols in oldText literal.
                // Example: Replace("a+ab a", "a", "x") gives "x+ab x", because the a inside ab is
                // followed by a word character.
                string regexText = @"(?<=\W|^)(" + Regex.Escape(oldText) + @")(?=\W|$)";
                Regex reg = new Regex(regexText);
                // Dollar signs are doubled because Regex.Replace reads $ in a replacement as a
                // group reference; this way "$1" is inserted literally.
                strReturnValue = reg.Replace(input, newText.Replace("$", "$$"));
            }
            catch (Exception)
            {
                // Any failure, such as a null argument, returns the input unchanged.
                strReturnValue = input;
            }

            return strReturnValue;
        }
    }
}
