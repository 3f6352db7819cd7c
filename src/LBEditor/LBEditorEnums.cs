namespace SolroTor.LBEditor
{
    using System;

    /// <summary>
    /// The kinds of elements the logic behavior editor shows. The values run from 0 without gaps,
    /// because arrays are sized by the number of values and indexed by the value.
    /// </summary>
    public enum ElementTypes
    {
        Undefined,
        LB,
        Entry,
        Exit,
        Constant,
        Parameter,
        Action,
        InternalEntry,
        InternalExit,
        Function,
        ErrorParam
    }

    /// <summary>
    /// The kinds of actions a logic behavior can hold.
    /// </summary>
    public enum ActionTypes
    {
        MoveJoint,
        MoveToPose,
        JumpJoint,
        JointVelocityControlled,
        JointAccelerationControlled,
        Grip,
        Release,
        ConveyorAction,
        MoveJointToValue
    }

    /// <summary>
    /// The kinds of sensor parameters a logic behavior can hold.
    /// </summary>
    public enum SensorsTypes
    {
        JointValueSensor,
        JointDistanceSensor,
        PositionSensor
    }

    /// <summary>
    /// The linear units of a logic behavior; after ResetToGlobal they follow the host's order of linear units.
    /// </summary>
    public enum LinearUnits
    {
        ResetToGlobal,
        Milimeter,
        Centimeter,
        Meter,
        Inch,
        Foot
    }

    /// <summary>
    /// The angular units of a logic behavior; after ResetToGlobal they follow the host's order of angular units.
    /// </summary>
    public enum AngularUnits
    {
        ResetToGlobal,
        Degree,
        Radian
    }

    /// <summary>
    /// The kinds of signals the editor can create for an entry or an exit.
    /// </summary>
    public enum SignalTypes
    {
        Input,
        Output,
        Key,
        Display
    }

    /// <summary>
    /// The differences that the check for unapplied changes skips.
    /// </summary>
    [Flags]
    public enum NeedUpdateCriteriaTypes
    {
        None = 0,
        SkipResourceName = 1,
        SkipResourceDescription = 2,
        SkipElementDescription = 4,
        SkipElementHighlight = 8
    }

    /// <summary>
    /// The kinds of elements the signal monitor watches; the values are those the signal monitor reads.
    /// </summary>
    public enum SignalMonitorLBElementTypes
    {
        Exit = 0,
        Parameter = 1,
        Action = 2
    }

    /// <summary>
    /// The password protection state of a logic behavior.
    /// </summary>
    public enum LBPasswordState
    {
        NoPassword,
        WithPasswordUnlocked,
        WithPasswordLocked
    }

    /// <summary>
    /// The kinds of objects an entry takes its value from.
    /// </summary>
    [Flags]
    public enum ConnectedObjectsTypes
    {
        Signals = 1,
        InternalLBElements = 2
    }

    /// <summary>
    /// What a joint value sensor watches: one joint, or the joints of a pose.
    /// </summary>
    public enum SensorApplyToType
    {
        ToJoint,
        ToPose
    }

    /// <summary>
    /// How a joint value sensor compares the value with its range: within the range, up to the high value,
    /// from the low value, or at the low value.
    /// </summary>
    public enum SensorType
    {
        Range,
        StepTo,
        StepFrom,
        Pulse
    }

    /// <summary>
    /// Handles a change of an element's validity.
    /// </summary>
    public delegate void ValidityChangedEventHandler(object sender, ValidityChangedEventArgs e);

    /// <summary>
    /// Handles a change of a parameter's index.
    /// </summary>
    public delegate void ParameterIndexUpdatedEventHandler(object sender, ParameterIndexUpdatedEventArgs e);

    /// <summary>
    /// Handles a change of an element's name.
    /// </summary>
    public delegate void ElementNameChangedEventHandler(object sender, ElementNameChangedEventArgs e);
}
