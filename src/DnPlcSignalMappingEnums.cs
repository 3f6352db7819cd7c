using System;

namespace SolroTor
{
    /// <summary>
    /// Function of a robot signal, as given in the "Function" column of the signal mapping sheet.
    /// Cell text is converted to a value by RobotSignalUtils.GetFunction.
    /// </summary>
    public enum eRobotSignalFunction
    {
        /// <summary>
        /// No function (empty cell). Must stay the default value: RobotSignalUtils.IsValidFunction tests against it.
        /// </summary>
        None = 0,
        StartingProgram,
        ProgramNumber,
        ProgramEmergencyStop,
        ProgramPause,
        EndingProgram,
        MirrorProgramNumber,
        ErrorProgramNumber,
        RobotReady,
        /// <summary>
        /// Robot pose signal; not a unique robot signal, one signal is created per pose.
        /// </summary>
        PoseSignal,
        ConveyorTrigger1,
        ConveyorPosition1,
        ConveyorTrigger2,
        ConveyorPosition2,
        ConveyorTrigger3,
        ConveyorPosition3,
        ConveyorTrigger4,
        ConveyorPosition4
    }

    /// <summary>
    /// Direction of a robot signal, seen from the robot.
    /// </summary>
    public enum eRobotSignalIQType
    {
        /// <summary>
        /// Signal from the robot to the PLC (PLC input).
        /// </summary>
        Input,
        /// <summary>
        /// Signal from the PLC to the robot (PLC output).
        /// </summary>
        Output,
        /// <summary>
        /// The function has no known direction.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Result of parsing the signal data type cell (see SignalDataTypeInfo).
    /// </summary>
    public enum eSignalDataTypeState
    {
        /// <summary>
        /// No data type was given (empty cell).
        /// </summary>
        None = 0,
        Valid,
        /// <summary>
        /// The cell text is not a known data type.
        /// </summary>
        Invalid
    }

    /// <summary>
    /// Address area prefix of a signal address (see SignalAddressInfo).
    /// </summary>
    public enum eSignalAddressType
    {
        /// <summary>
        /// No prefix: the address is a bare number, or the cell is empty.
        /// </summary>
        None = 0,
        /// <summary>
        /// Input area ("I").
        /// </summary>
        I,
        /// <summary>
        /// Output area ("Q").
        /// </summary>
        Q,
        /// <summary>
        /// Marker area ("M").
        /// </summary>
        M,
        /// <summary>
        /// The address starts with a character that is not a known prefix.
        /// </summary>
        Invalid
    }

    /// <summary>
    /// Result of parsing the byte.bit value of a signal address (see SignalAddressInfo).
    /// </summary>
    public enum eSignalAddressValueType
    {
        /// <summary>
        /// No value was given.
        /// </summary>
        None = 0,
        Valid,
        /// <summary>
        /// The value is not in byte or byte.bit format.
        /// </summary>
        Invalid,
        /// <summary>
        /// The value is well formed, but the byte or the bit is out of range.
        /// </summary>
        OutOfLimits
    }

    /// <summary>
    /// Properties of the mechanical name of a mapping entry (see GeneralSignalMappingUtils.GetMechanicalNameFlags).
    /// </summary>
    [Flags]
    public enum eDnMappingEntryMechanicalNameFlags
    {
        /// <summary>
        /// No name (empty cell).
        /// </summary>
        None = 0,
        /// <summary>
        /// A name is present.
        /// </summary>
        Valid = 1,
        /// <summary>
        /// The name contains the robot tag (GeneralSignalMappingUtils.ROBOT_TAG).
        /// </summary>
        HasRobotTags = 2,
        /// <summary>
        /// The name contains the pose tag (GeneralSignalMappingUtils.POSE_TAG).
        /// </summary>
        HasPoseTags = 4
    }

    /// <summary>
    /// Properties of the electrical name of a mapping entry (see GeneralSignalMappingUtils.GetElectricalNameFlags).
    /// </summary>
    [Flags]
    public enum eDnMappingEntryElectricalNameFlags
    {
        /// <summary>
        /// No name (empty cell).
        /// </summary>
        None = 0,
        /// <summary>
        /// A name is present.
        /// </summary>
        Valid = 1,
        /// <summary>
        /// The name contains the robot tag (GeneralSignalMappingUtils.ROBOT_TAG).
        /// </summary>
        HasRobotTags = 2,
        /// <summary>
        /// The name contains the pose tag (GeneralSignalMappingUtils.POSE_TAG).
        /// </summary>
        HasPoseTags = 4
    }

    /// <summary>
    /// Properties of the internal name of a mapping entry (see GeneralSignalMappingUtils.GetInternalNameFlags).
    /// Internal names cannot have robot tags.
    /// </summary>
    [Flags]
    public enum eDnMappingEntryInternalNameFlags
    {
        /// <summary>
        /// No name (empty cell).
        /// </summary>
        None = 0,
        /// <summary>
        /// A name is present.
        /// </summary>
        Valid = 1,
        /// <summary>
        /// The name contains the pose tag (GeneralSignalMappingUtils.POSE_TAG).
        /// </summary>
        HasPoseTags = 2
    }
}
