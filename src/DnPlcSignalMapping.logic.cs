/*
 * Parses and classifies the text fields of a PLC signal mapping entry: a data type name, an I/Q/M
 * byte.bit address, and names checked for robot and pose placeholder tags. RobotSignalFunctionInfo
 * derives a default data type and an IQ type from a robot signal function through
 * RobotSignalUtils. SignalDataTypeInfo and SignalAddressInfo each parse one string, either in the
 * constructor or in a later InitializeInfo call. They keep the outcome in fields read through
 * properties, so an instance can be reused for another string. GeneralSignalMappingUtils holds no
 * state: it detects tags and builds and tests the flags of the mechanical, electrical and internal
 * name enums.
 */
using Tecnomatix.Engineering;
using System;
using System.Windows.Forms;

using EngineeringInternalExtension;
using DnCommandLicenser;

namespace SolroTor
{
    /// <summary>
    /// Keeps a signal function together with values derived from it; both the constructor and the
    /// Function setter rerun InitializeInfo, so the derived values always match the current
    /// function.
    /// </summary>
    public class RobotSignalFunctionInfo
    {
        private eRobotSignalFunction m_function;
        private TxPlcSignalDataType? m_defaultDataType;
        private eRobotSignalIQType m_IQ_type;

        public RobotSignalFunctionInfo(eRobotSignalFunction function)
        {
            m_function = function;
            InitializeInfo();
        }

        public eRobotSignalFunction Function
        {
            get { return m_function; }
            // Assigning a new function recalculates DefaultDataType and IQType, so readers see
            // values for the new function.
            set
            {
                m_function = value;
                InitializeInfo();
            }
        }

        public TxPlcSignalDataType? DefaultDataType
        {
            get { return m_defaultDataType; }
        }

        public eRobotSignalIQType IQType
        {
            get { return m_IQ_type; }
        }

        /// <summary>
        /// Initialize function info.
        /// </summary>
        private void InitializeInfo()
        {
            // Both values come only from m_function, so InitializeInfo must run again whenever
            // m_function changes.
            m_defaultDataType = RobotSignalUtils.GetDefaultDataType(m_function);
            m_IQ_type = RobotSignalUtils.GetIQType(m_function);
        }
    }

    #region SignalDataTypeUtilities methods

    // Parsing utilities for signal data type string.
    public class SignalDataTypeInfo
    {
        private eSignalDataTypeState m_state;
        private TxPlcSignalDataType? m_dataType;
        /// <summary>
        /// Parses at construction; the same instance can parse another string later through
        /// InitializeInfo.
        /// </summary>
        public SignalDataTypeInfo(string parsedType)
        {
            InitializeInfo(parsedType);
        }

        #region Methods
        /// <summary>
        /// Null or blank text gives state None with no type; a known name gives Valid with the
        /// matching type; anything else gives Invalid with no type. For example, " dint " becomes
        /// Valid/Dint and "DINT16" becomes Invalid/null.
        /// </summary>
        public void InitializeInfo(string parsedType)
        {
            if (parsedType == null)
            {
                Clear();
                return;
            }

            // Trimming first makes whitespace-only text count as empty (None) instead of Invalid.
            string type = parsedType.Trim();

            if (type.Length == 0)
            {
                Clear();
                return;
            }

            // The name is compared in upper case, so "Real", "real" and "REAL" all map to Real.
            switch (type.ToUpper())
            {
                case "BOOL":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Bool);
                    break;
                case "BYTE":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Byte);
                    break;
                case "DINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Dint);
                    break;
                case "DWORD":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Dword);
                    break;
                case "INT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Int);
                    break;
                case "REAL":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Real);
                    break;
                case "WORD":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Word);
                    break;
                case "CHAR":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Char);
                    break;
                case "LWORD":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Lword);
                    break;
                case "LINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Lint);
                    break;
                case "LREAL":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Lreal);
                    break;
                case "USINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Usint);
                    break;
                case "UINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Uint);
                    break;
                case "UDINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Udint);
                    break;
                case "ULINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Ulint);
                    break;
                case "SINT":
                    SetAll(eSignalDataTypeState.Valid, TxPlcSignalDataType.Sint);
                    break;
                // Any unlisted name lands here; DataType is then null, so callers should check
                // State before using it.
                default:
                    SetAll(eSignalDataTypeState.Invalid, null);
                    break;
            }
        }
        #endregion Methods

        #region Properties


        /// <summary>
        /// None means no text was given, while Invalid means text was given but not recognized.
        /// </summary>
        public eSignalDataTypeState State
        {
            get { return m_state; }
        }
        /// <summary>
        /// Get the signal data type.
        /// If state is not Valid then null is returned.
        /// </summary>
        public TxPlcSignalDataType? DataType
        {
            get { return m_dataType; }
        }
        #endregion Properties

        #region Private helper methods
        /// <summary>
        /// Used for null or blank input; it marks None rather than Invalid.
        /// </summary>
        private void Clear()
        {
            SetAll(eSignalDataTypeState.None, null);
        }

        /// <summary>
        /// Setting both fields together keeps DataType non-null only alongside Valid.
        /// </summary>
        private void SetAll(eSignalDataTypeState state, TxPlcSignalDataType? dataType)
        {
            m_state = state;
            m_dataType = dataType;
        }
        #endregion Private helper methods
    }
    #endregion SignalDataTypeUtilities methods

    #region SignalAddressUtilities methods

    // Parsing utilities for signal address string.
    public class SignalAddressInfo
    {
        private eSignalAddressType m_addressType;
        private eSignalAddressValueType m_valueType;
        /// <summary>
        /// -1 means no number; every path that parses no number resets both fields to -1.
        /// </summary>
        private int m_byteValue = -1;
        private int m_bitValue = -1;

        public SignalAddressInfo(string parsedAddress)
        {
            InitializeInfo(parsedAddress);
        }

        #region Properties
        public eSignalAddressType AddressType
        {
            get { return m_addressType; }
        }

        public eSignalAddressValueType ValueType
        {
            get { return m_valueType; }
        }

        /// <summary>
        /// Get the address Byte value.
        /// If the value is not Valid then -1 is returned.
        /// </summary>
        public int ByteValue
        {
            get { return m_byteValue; }
        }

        /// <summary>
        /// Get the address Bit value.
        /// If the value is not Valid then -1 is returned.
        /// </summary>
        public int BitValue
        {
            get { return m_bitValue; }
        }
        #endregion Properties

        #region Methods
        public void InitializeInfo(string parsedAddress)
        {
            if (parsedAddress == null)
            {
                Clear();
                return;
            }

            // Trimming first makes blank text count as empty (None) instead of an invalid
            // character.
            string address = parsedAddress.Trim();

            if (address.Length == 0)
            {
                Clear();
                return;
            }

            // Identify address type ("I" for Input, "Q" for Output, "M" for Marker).
            if (address.StartsWith("I", StringComparison.InvariantCultureIgnoreCase))
            {
                // The letter is removed so the remaining text starts with the numbers; Q and M do
                // the same below.
                m_addressType = eSignalAddressType.I;
                address = address.Substring(1);
            }
            else if (address.StartsWith("Q", StringComparison.InvariantCultureIgnoreCase))
            {
                m_addressType = eSignalAddressType.Q;
                address = address.Substring(1);
            }
            else if (address.StartsWith("M", StringComparison.InvariantCultureIgnoreCase))
            {
                m_addressType = eSignalAddressType.M;
                address = address.Substring(1);
            }
            else if (Char.IsDigit(address[0]) ||
                 address[0] == '-' || address[0] == '+')
            {
                // No address type was identified.
                m_addressType = eSignalAddressType.None;
            }
            else
            {
                // Found a character that does not belong to address.
                SetAll(eSignalAddressType.Invalid, eSignalAddressValueType.None, -1, -1);
                // An unknown leading character ends parsing with Invalid type and None value; no
                // number is read.
                return;
            }

            // A type letter with nothing after it keeps the type and reports value None, not
            // Invalid.
            if (address.Length == 0)
            {
                // No address position was supplied.
                SetValue(eSignalAddressValueType.None, -1, -1);
                return;
            }

            // Identify values (byte.bit)
            string[] parts = address.Split('.');
            // Three or more dot-separated parts, as in "1.2.3", are rejected as Invalid.
            if (parts == null || parts.Length == 0 || parts.Length > 2)
            {
                // Invalid format.
                SetValue(eSignalAddressValueType.Invalid, -1, -1);
                return;
            }
            else if (parts.Length == 1)
            {
                // Byte value
                int byteValue = -1;
                // int.TryParse accepts a sign and surrounding whitespace, so "+5" is Valid while
                // "-5" is OutOfLimits; text such as "1A" is Invalid with -1 values.
                if (int.TryParse(parts[0], out byteValue))
                {
                    // Byte must lie in 0..65535. When out of range, the parsed number is still
                    // stored. Bit is set to 0 when only a byte is given.
                    if (byteValue < 0 || byteValue > 65535)
                        SetValue(eSignalAddressValueType.OutOfLimits, byteValue, 0);
                    else
                        SetValue(eSignalAddressValueType.Valid, byteValue, 0);
                }
                else
                {
                    SetValue(eSignalAddressValueType.Invalid, -1, -1);
                }
            }
            else if (parts.Length == 2)
            {
                // Byte ant Bit values
                int byteValue = -1;
                int bitValue = -1;
                // Both parts must parse. "12." fails on its empty bit part, and any failure resets
                // both fields to -1.
                if (int.TryParse(parts[0], out byteValue) &&
                    int.TryParse(parts[1], out bitValue))
                {
                    // Bit must lie in 0..7. For example, "4.8" gives OutOfLimits with byte 4 and
                    // bit 8.
                    if (byteValue < 0 || byteValue > 65535 ||
                        bitValue < 0 || bitValue > 7)
                        SetValue(eSignalAddressValueType.OutOfLimits, byteValue, bitValue);
                    else
                        SetValue(eSignalAddressValueType.Valid, byteValue, bitValue);
                }
                else
                {
                    SetValue(eSignalAddressValueType.Invalid, -1, -1);
                }
            }
        }
        #endregion Methods

        #region Helper methods
        /// <summary>
        /// Null or blank input gets no type and no value, which is distinct from Invalid.
        /// </summary>
        private void Clear()
        {
            SetAll(eSignalAddressType.None, eSignalAddressValueType.None, -1, -1);
        }
        /// <summary>
        /// Sets the address type, then hands the value fields to SetValue so the two stay
        /// consistent.
        /// </summary>
        private void SetAll(eSignalAddressType addressType, eSignalAddressValueType valueType, int byteValue, int bitValue)
        {
            m_addressType = addressType;
            SetValue(valueType, byteValue, bitValue);
        }
        /// <summary>
        /// Changes only the value fields, which lets InitializeInfo set them after the address type
        /// has already been chosen.
        /// </summary>
        private void SetValue(eSignalAddressValueType valueType, int byteValue, int bitValue)
        {
            m_valueType = valueType;
            m_byteValue = byteValue;
            m_bitValue = bitValue;
        }
        #endregion Helper methods
    }
    #endregion SignalAddressUtilities methods

    #region GeneralSignalMappingUtils methods
    /// <summary>
    /// General utilities for signal mapping handlers.
    /// </summary>
    public static class GeneralSignalMappingUtils
    {
        /// <summary>
        /// Both tags are found case-insensitively anywhere in a name by ContainsTag, so
        /// "&lt;robot&gt;" also matches.
        /// </summary>
        public const string ROBOT_TAG = "<Robot>";
        public const string POSE_TAG = "<Pose>";

        #region Entry type flags
        /// <summary>
        /// Get flags for a given mechanical name string.
        /// </summary>
        public static eDnMappingEntryMechanicalNameFlags GetMechanicalNameFlags(string mechanicalName)
        {
            // A null, empty or blank name gives None. Any other name gets Valid plus a flag for
            // each tag found, so "<Robot>_Start_<Pose>" gives Valid, HasRobotTags and HasPoseTags.
            if (string.IsNullOrEmpty(mechanicalName) ||
                mechanicalName.Trim().Length == 0)
                return eDnMappingEntryMechanicalNameFlags.None;

            eDnMappingEntryMechanicalNameFlags retVal = eDnMappingEntryMechanicalNameFlags.Valid;
            if (GeneralSignalMappingUtils.ContainsRobotTag(mechanicalName))
                retVal = retVal | eDnMappingEntryMechanicalNameFlags.HasRobotTags;
            if (GeneralSignalMappingUtils.ContainsPoseTag(mechanicalName))
                retVal = retVal | eDnMappingEntryMechanicalNameFlags.HasPoseTags;

            return retVal;
        }

        /// <summary>
        /// True only for None, that is, a null, empty or blank name; a name without tags still
        /// carries Valid.
        /// </summary>
        public static bool IsNoneFlag(this eDnMappingEntryMechanicalNameFlags myFlags)
        {
            return myFlags == eDnMappingEntryMechanicalNameFlags.None;
        }

        /// <summary>
        /// True only when every bit of searchFlags is set; if searchFlags is None, it returns true.
        /// </summary>
        public static bool HasAllFlags(this eDnMappingEntryMechanicalNameFlags myFlags, eDnMappingEntryMechanicalNameFlags searchFlags)
        {
            return (myFlags & searchFlags) == searchFlags;
        }

        /// <summary>
        /// True when at least one bit is shared; if searchFlags is None, it returns false.
        /// </summary>
        public static bool HasSomeFlags(this eDnMappingEntryMechanicalNameFlags myFlags, eDnMappingEntryMechanicalNameFlags searchFlags)
        {
            return (myFlags & searchFlags) != eDnMappingEntryMechanicalNameFlags.None;
        }

        /// <summary>
        /// Get flags for a given electrical name string.
        /// </summary>
        public static eDnMappingEntryElectricalNameFlags GetElectricalNameFlags(string electricalName)
        {
            // Same rules as the mechanical name: blank gives None, otherwise Valid plus a flag for
            // each tag found.
            if (string.IsNullOrEmpty(electricalName) ||
                electricalName.Trim().Length == 0)
                return eDnMappingEntryElectricalNameFlags.None;

            eDnMappingEntryElectricalNameFlags retVal = eDnMappingEntryElectricalNameFlags.Valid;
            if (GeneralSignalMappingUtils.ContainsRobotTag(electricalName))
                retVal = retVal | eDnMappingEntryElectricalNameFlags.HasRobotTags;
            if (GeneralSignalMappingUtils.ContainsPoseTag(electricalName))
                retVal = retVal | eDnMappingEntryElectricalNameFlags.HasPoseTags;

            return retVal;
        }

        public static bool IsNoneFlag(this eDnMappingEntryElectricalNameFlags myFlags)
        {
            return myFlags == eDnMappingEntryElectricalNameFlags.None;
        }

        public static bool HasAllFlags(this eDnMappingEntryElectricalNameFlags myFlags, eDnMappingEntryElectricalNameFlags searchFlags)
        {
            return (myFlags & searchFlags) == searchFlags;
        }

        public static bool HasSomeFlags(this eDnMappingEntryElectricalNameFlags myFlags, eDnMappingEntryElectricalNameFlags searchFlags)
        {
            return (myFlags & searchFlags) != eDnMappingEntryElectricalNameFlags.None;
        }

        /// <summary>
        /// Get flags for a given signal internal name string.
        /// </summary>
        public static eDnMappingEntryInternalNameFlags GetInternalNameFlags(string internalName)
        {
            if (string.IsNullOrEmpty(internalName) ||
                internalName.Trim().Length == 0)
                return eDnMappingEntryInternalNameFlags.None;

            // Only the pose tag is checked here; a robot tag in an internal name adds no flag, and
            // the name still counts as Valid.
            eDnMappingEntryInternalNameFlags retVal = eDnMappingEntryInternalNameFlags.Valid;
            // Internal names cannot have Robot-specific tags.
            if (GeneralSignalMappingUtils.ContainsPoseTag(internalName))
                retVal = retVal | eDnMappingEntryInternalNameFlags.HasPoseTags;

            return retVal;
        }

        public static bool IsNoneFlag(this eDnMappingEntryInternalNameFlags myFlags)
        {
            return myFlags == eDnMappingEntryInternalNameFlags.None;
        }

        public static bool HasAllFlags(this eDnMappingEntryInternalNameFlags myFlags, eDnMappingEntryInternalNameFlags searchFlags)
        {
            return (myFlags & searchFlags) == searchFlags;
        }

        public static bool HasSomeFlags(this eDnMappingEntryInternalNameFlags myFlags, eDnMappingEntryInternalNameFlags searchFlags)
        {
            return (myFlags & searchFlags) != eDnMappingEntryInternalNameFlags.None;
        }
        #endregion Entry type flags

        /// <summary>
        /// Check to see if string contains Robot Tag.
        /// </summary>
        public static bool ContainsRobotTag(string text)
        {
            return ContainsTag(text, ROBOT_TAG);
        }

        /// <summary>
        /// Check to see if string contains Pose Tag.
        /// </summary>
        public static bool ContainsPoseTag(string text)
        {
            return ContainsTag(text, POSE_TAG);
        }

        #region Helper methods
        /// <summary>
        /// Null text or a null tag returns false instead of throwing.
        /// </summary>
        private static bool ContainsTag(string text, string tag)
        {
            if (text != null &&
                tag != null)
            {
                int idx = text.IndexOf(tag, StringComparison.InvariantCultureIgnoreCase);
                // IndexOf returns -1 when the tag is absent. A found index is always below
                // text.Length, except when an empty tag matches empty text, which this check
                // reports as false.
                if (idx >= 0 && idx < text.Length) // Make sure it was found and that tag was not EOL char.
                    return true;
            }

            return false;
        }
        #endregion Helper methods
    }
    #endregion GeneralSignalMappingUtils methods
}
