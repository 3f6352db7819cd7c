/*
 * Adds an initial value to the variable type used for constants, plus conversions between text and
 * TxPlcValue. ConvertStringValueToPlcValue parses text for one hardware type and accepts it only
 * when the stored value prints back as the same text, so GetPlcExpression can try several types in
 * turn and take the first that fits. SetDefaultValue writes a zero or false value of the
 * variable's own type into its created PLC constant.
 */
using IcException = System.Runtime.InteropServices.COMException;

using Ic = Tecnomatix.Engineering;
using InCm = Tecnomatix.Engineering.Plc;
namespace SolroTor.ImportAML
{
    using EngineeringInternalExtension.DataTypes;
    using InCmEx = EngineeringInternalExtension.Plc;
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Plc;

    class CApLBDataConstant : CApLBDataVariable
    {
        /// <summary>
        /// Text of the value attribute of the constant's initialValue/simpleValue in the XML, or
        /// null when there is none; it is kept as text.
        /// </summary>
        public string InitialValue { get; set; }

        /// <summary>
        /// Returns false for null or empty text and leaves plcValue as a fresh TxPlcValue; the
        /// switch, and so its exception for an unlisted type, is only reached for non-empty text.
        /// For the integer types the text must parse and the stored value's ToString must equal it
        /// ignoring case, so forms that parse but print differently are rejected: "+5" and "007"
        /// parse as ushort yet print as 5 and 7. Bool accepts true or false in any casing.
        /// </summary>
        static public bool ConvertStringValueToPlcValue(string stringValue, TxPlcHardwareType plcHwType, out TxPlcValue plcValue)
        {
            plcValue = new TxPlcValue();
            bool isStringValueOk = false;
            if (stringValue != null && stringValue.Length > 0)
            {

                switch (plcHwType)
                {
                    case TxPlcHardwareType.Bool:
                        bool boolValue;
                        if (bool.TryParse(stringValue, out boolValue))
                        {
                            plcValue.BooleanValue = boolValue;
                            isStringValueOk = plcValue.BooleanValue.ToString().Equals(stringValue, System.StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case TxPlcHardwareType.Byte:
                        ushort ushortValue;
                        if (ushort.TryParse(stringValue, out ushortValue))
                        {
                            plcValue.ByteValue = ushortValue;
                            // Byte text is parsed as ushort, and the stored ByteValue is printed
                            // back for the comparison.
                            isStringValueOk = plcValue.ByteValue.ToString().Equals(stringValue, System.StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case TxPlcHardwareType.Word:
                        ushort ushortValueWord;
                        if (ushort.TryParse(stringValue, out ushortValueWord))
                        {
                            plcValue.WordValue = ushortValueWord;
                            isStringValueOk = plcValue.WordValue.ToString().Equals(stringValue, System.StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case TxPlcHardwareType.DWord:
                        uint uintValue;
                        if (uint.TryParse(stringValue, out uintValue))
                        {
                            plcValue.DWordValue = uintValue;
                            isStringValueOk = plcValue.DWordValue.ToString().Equals(stringValue, System.StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case TxPlcHardwareType.Int:
                        short shortValue;
                        if (short.TryParse(stringValue, out shortValue))
                        {
                            plcValue.IntValue = shortValue;
                            isStringValueOk = plcValue.IntValue.ToString().Equals(stringValue, System.StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case TxPlcHardwareType.DInt:
                        int intValue;
                        if (int.TryParse(stringValue, out intValue))
                        {
                            plcValue.DIntValue = intValue;
                            isStringValueOk = plcValue.DIntValue.ToString().Equals(stringValue, System.StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case TxPlcHardwareType.Real:
                        float floatValue;
                        if (float.TryParse(stringValue, out floatValue))
                        {
                            plcValue.RealValue = floatValue;
                            // Real has no round-trip check, so text such as 1.50 is accepted
                            // although it prints as 1.5.
                            isStringValueOk = true;
                        }
                        break;
                    default:
                        // Data type is not supported. Let the Engineering API handle it with the rest of the validation.
                        throw new System.Exception(string.Format("Unknown TxPlcHardwareType.{0} constant.", plcHwType.ToString()));
                }
            }
            return isStringValueOk;
        }

        /// <summary>
        /// Does nothing until CreatedPlcElement is set. Otherwise it builds the zero value of the
        /// variable's Type (false for Bool, 0 for the integer types, 0.0 for Real) and assigns it
        /// through the constant interface; any other type throws before anything is written.
        /// InitialValue is not read here.
        /// </summary>
        public void SetDefaultValue()
        {
            if (this.CreatedPlcElement != null)
            {
                TxPlcHardwareType plcHwType = this.Type;
                TxPlcValue plcValue = new TxPlcValue();
                switch (plcHwType)
                {
                    case TxPlcHardwareType.Bool:
                        plcValue.BooleanValue = false;
                        break;
                    case TxPlcHardwareType.Byte:
                        plcValue.ByteValue = 0;
                        break;
                    case TxPlcHardwareType.Word:
                        plcValue.WordValue = 0;
                        break;
                    case TxPlcHardwareType.DWord:
                        plcValue.DWordValue = 0;
                        break;
                    case TxPlcHardwareType.Int:
                        plcValue.IntValue = 0;
                        break;
                    case TxPlcHardwareType.DInt:
                        plcValue.DIntValue = 0;
                        break;
                    case TxPlcHardwareType.Real:
                        plcValue.RealValue = 0.0f;
                        break;
                    default:
                        // Data type is not supported. Let the Engineering API handle it with the rest of the validation.
                        throw new System.Exception(string.Format("Unknown TxPlcHardwareType.{0} constant.", plcHwType.ToString()));
                }
                (this.CreatedPlcElement as ITxPlcLogicBehaviorConstant).Value = plcValue;
            }

        }


    }
}
