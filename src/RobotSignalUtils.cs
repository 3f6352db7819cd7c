/*
 * Maps the robot signal functions between their display names, enum values, default PLC data
 * types, input or output direction and the robot members that hold each function's signal.
 * GetFunction turns trimmed, case-insensitive text into an eRobotSignalFunction, returning None
 * for blank text and null for null or unknown text. The unique functions, the same 16 listed in
 * IsUniqueFunction and UniqueFunctions, each have one slot on the robot that GetUniqueRobotSignal
 * reads and SetUniqueRobotSignal writes; PoseSignal has no such slot. GetUniqueRobotSignals and
 * HasUniqueFunction build on the getter to collect or test a robot's assigned signals, and
 * IsCompatibleWithUniqueFunction checks a signal's input or output interface against GetIQType.
 */
using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace SolroTor
{
    public static class RobotSignalUtils
    {
        /// <summary>
        /// Display names matched by GetFunction; matching ignores case and surrounding whitespace,
        /// so ' robot ready ' also maps to RobotReady.
        /// </summary>
        public const string StartingProgram = "Starting Program";
        public const string ProgramNumber = "Program Number";
        public const string ProgramEmergencyStop = "Program Emergency Stop";
        public const string ProgramPause = "Program Pause";
        public const string EndingProgram = "Ending Program";
        public const string MirrorProgramNumber = "Mirror Program Number";
        public const string ErrorProgramNumber = "Error Program Number";
        public const string RobotReady = "Robot Ready";
        public const string PoseSignal = "Pose Signal";
        public const string ConveyorTrigger1 = "ConveyorTrigger_1";
        public const string ConveyorPosition1 = "ConveyorPosition_1";
        public const string ConveyorTrigger2 = "ConveyorTrigger_2";
        public const string ConveyorPosition2 = "ConveyorPosition_2";
        public const string ConveyorTrigger3 = "ConveyorTrigger_3";
        public const string ConveyorPosition3 = "ConveyorPosition_3";
        public const string ConveyorTrigger4 = "ConveyorTrigger_4";
        public const string ConveyorPosition4 = "ConveyorPosition_4";

        /// <summary>
        /// Any value other than None counts as valid, including PoseSignal, which is not unique.
        /// </summary>
        public static bool IsValidFunction(eRobotSignalFunction f)
        {
            return eRobotSignalFunction.None != f;
        }

        /// <summary>
        /// The true cases here are the same 16 functions listed in UniqueFunctions;
        /// HasUniqueFunction relies on that list while IsCompatibleWithUniqueFunction relies on
        /// this switch, so both must change together.
        /// </summary>
        public static bool IsUniqueFunction(eRobotSignalFunction f)
        {
            switch (f)
            {
                case eRobotSignalFunction.StartingProgram:
                case eRobotSignalFunction.ProgramNumber:
                case eRobotSignalFunction.ProgramEmergencyStop:
                case eRobotSignalFunction.ProgramPause:
                case eRobotSignalFunction.EndingProgram:
                case eRobotSignalFunction.MirrorProgramNumber:
                case eRobotSignalFunction.ErrorProgramNumber:
                case eRobotSignalFunction.RobotReady:
                case eRobotSignalFunction.ConveyorTrigger1:
                case eRobotSignalFunction.ConveyorPosition1:
                case eRobotSignalFunction.ConveyorTrigger2:
                case eRobotSignalFunction.ConveyorPosition2:
                case eRobotSignalFunction.ConveyorTrigger3:
                case eRobotSignalFunction.ConveyorPosition3:
                case eRobotSignalFunction.ConveyorTrigger4:
                case eRobotSignalFunction.ConveyorPosition4:
                    return true;
                // PoseSignal has no slot on the robot (GetUniqueRobotSignal returns null for it),
                // so it falls through to false with None and any unlisted value.
                case eRobotSignalFunction.PoseSignal:
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// True only when the signal is non-null, the function is unique, the signal is not a pose
        /// sensor signal, and its interface matches GetIQType. Example: EndingProgram is an Input
        /// function, so an ITxPlcInputSignal passes and an ITxPlcOutputSignal fails.
        /// </summary>
        public static bool IsCompatibleWithUniqueFunction(ITxPlcRobotSignal robotSignal, eRobotSignalFunction f)
        {
            if (   (null != robotSignal)
                && IsUniqueFunction(f)
                && !(robotSignal is TxPlcRobotPoseSensorSignal) )
            {
                // A signal implementing neither tested interface, or a function whose type is
                // Unknown, ends at the final false.
                switch (GetIQType(f))
                {
                    case eRobotSignalIQType.Input:
                        return robotSignal is ITxPlcInputSignal;
                    case eRobotSignalIQType.Output:
                        return robotSignal is ITxPlcOutputSignal;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new list on each read, so callers may change the result freely; its order sets
        /// the order used by GetUniqueRobotSignals.
        /// </summary>
        public static List<eRobotSignalFunction> UniqueFunctions
        {
            get
            {
                return new List<eRobotSignalFunction>()
                {
                    eRobotSignalFunction.StartingProgram,
                    eRobotSignalFunction.ProgramNumber,
                    eRobotSignalFunction.ProgramEmergencyStop,
                    eRobotSignalFunction.ProgramPause,
                    eRobotSignalFunction.EndingProgram,
                    eRobotSignalFunction.MirrorProgramNumber,
                    eRobotSignalFunction.ErrorProgramNumber,
                    eRobotSignalFunction.RobotReady,
                    eRobotSignalFunction.ConveyorTrigger1,
                    eRobotSignalFunction.ConveyorPosition1,
                    eRobotSignalFunction.ConveyorTrigger2,
                    eRobotSignalFunction.ConveyorPosition2,
                    eRobotSignalFunction.ConveyorTrigger3,
                    eRobotSignalFunction.ConveyorPosition3,
                    eRobotSignalFunction.ConveyorTrigger4,
                    eRobotSignalFunction.ConveyorPosition4
                };
            }
        }

        /// <summary>
        /// True when the signal currently sits in any unique slot of the robot; false for a null
        /// signal or robot. List.Contains compares with the default equality comparer of the
        /// element type.
        /// </summary>
        public static bool HasUniqueFunction(ITxPlcRobotSignal robotSignal, ITxRobot robot)
        {
            if (   (null != robotSignal)
                && (null != robot))
            {
                // Reads up to 16 robot members on every call.
                List<ITxPlcRobotSignal> robotSignals = GetUniqueRobotSignals(robot);
                if (robotSignals.Contains(robotSignal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accept function using its name.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static eRobotSignalFunction? GetFunction(string s)
        {
            // Null text gives null, the same result as unrecognised text.
            if (null == s)
            {
                return null;
            }


            // Trim lets padded cell text match, so ' Program Pause ' maps to ProgramPause.
            string ss = s.Trim();
            // Whitespace-only text also reaches here after Trim and yields None rather than null.
            if (0 == ss.Length)
            { // accepting "" as a valid field.
                return eRobotSignalFunction.None;
            }

            // All names are distinct, so the order of these checks does not change the result.
            if (AreEqual_IgnoreCase(ss, StartingProgram))
            {
                return eRobotSignalFunction.StartingProgram;
            }

            if (AreEqual_IgnoreCase(ss, ProgramNumber))
            {
                return eRobotSignalFunction.ProgramNumber;
            }

            if (AreEqual_IgnoreCase(ss, ProgramEmergencyStop))
            {
                return eRobotSignalFunction.ProgramEmergencyStop;
            }

            if (AreEqual_IgnoreCase(ss, ProgramPause))
            {
                return eRobotSignalFunction.ProgramPause;
            }

            if (AreEqual_IgnoreCase(ss, EndingProgram))
            {
                return eRobotSignalFunction.EndingProgram;
            }

            if (AreEqual_IgnoreCase(ss, MirrorProgramNumber))
            {
                return eRobotSignalFunction.MirrorProgramNumber;
            }

            if (AreEqual_IgnoreCase(ss, ErrorProgramNumber))
            {
                return eRobotSignalFunction.ErrorProgramNumber;
            }

            if (AreEqual_IgnoreCase(ss, RobotReady))
            {
                return eRobotSignalFunction.RobotReady;
            }

            if (AreEqual_IgnoreCase(ss, PoseSignal))
            {
                return eRobotSignalFunction.PoseSignal;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorTrigger1))
            {
                return eRobotSignalFunction.ConveyorTrigger1;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorPosition1))
            {
                return eRobotSignalFunction.ConveyorPosition1;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorTrigger2))
            {
                return eRobotSignalFunction.ConveyorTrigger2;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorPosition2))
            {
                return eRobotSignalFunction.ConveyorPosition2;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorTrigger3))
            {
                return eRobotSignalFunction.ConveyorTrigger3;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorPosition3))
            {
                return eRobotSignalFunction.ConveyorPosition3;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorTrigger4))
            {
                return eRobotSignalFunction.ConveyorTrigger4;
            }

            if (AreEqual_IgnoreCase(ss, ConveyorPosition4))
            {
                return eRobotSignalFunction.ConveyorPosition4;
            }

            // Unrecognised text, for example 'Program Start', ends here with null.
            return null;
        }

        private static bool AreEqual_IgnoreCase(string s1, string s2)
        {
            // InvariantCultureIgnoreCase keeps matching independent of the current culture's
            // casing rules.
            return s1.Equals(s2, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns null for None and for any value not listed below. Examples: ProgramNumber gives
        /// Word, RobotReady gives Boolean, ConveyorPosition2 gives DWord.
        /// </summary>
        public static TxPlcSignalDataType? GetDefaultDataType(eRobotSignalFunction f)
        {
            switch (f)
            {
                // word
                case eRobotSignalFunction.ProgramNumber:
                case eRobotSignalFunction.MirrorProgramNumber:
                    return TxPlcSignalDataType.Word;
                    // boolean
                case eRobotSignalFunction.StartingProgram:
                case eRobotSignalFunction.ProgramEmergencyStop:
                case eRobotSignalFunction.ProgramPause:
                case eRobotSignalFunction.EndingProgram:
                case eRobotSignalFunction.ErrorProgramNumber:
                case eRobotSignalFunction.RobotReady:
                case eRobotSignalFunction.PoseSignal:
                case eRobotSignalFunction.ConveyorTrigger1:
                case eRobotSignalFunction.ConveyorTrigger2:
                case eRobotSignalFunction.ConveyorTrigger3:
                case eRobotSignalFunction.ConveyorTrigger4:
                    return TxPlcSignalDataType.Boolean;
                    // int32
                    case eRobotSignalFunction.ConveyorPosition1:
                    case eRobotSignalFunction.ConveyorPosition2:
                    case eRobotSignalFunction.ConveyorPosition3:
                    case eRobotSignalFunction.ConveyorPosition4:
                        return TxPlcSignalDataType.DWord;
                }

            return null;
        }

        /// <summary>
        /// The Output group here matches the functions SetUniqueRobotSignal stores as
        /// TxPlcToRobotSignal, and the Input group, apart from PoseSignal, those it stores as
        /// TxPlcFromRobotSignal.
        /// </summary>
        public static eRobotSignalIQType GetIQType(eRobotSignalFunction f)
        {
            switch (f)
            {
                // input
                case eRobotSignalFunction.EndingProgram:
                case eRobotSignalFunction.MirrorProgramNumber:
                case eRobotSignalFunction.ErrorProgramNumber:
                case eRobotSignalFunction.RobotReady:
                case eRobotSignalFunction.PoseSignal: // can work either as I or as O.
                    return eRobotSignalIQType.Input;
                    // output
                case eRobotSignalFunction.StartingProgram:
                case eRobotSignalFunction.ProgramNumber:
                case eRobotSignalFunction.ProgramEmergencyStop:
                case eRobotSignalFunction.ProgramPause:
                case eRobotSignalFunction.ConveyorTrigger1:
                    case eRobotSignalFunction.ConveyorPosition1:
                case eRobotSignalFunction.ConveyorTrigger2:
                    case eRobotSignalFunction.ConveyorPosition2:
                case eRobotSignalFunction.ConveyorTrigger3:
                    case eRobotSignalFunction.ConveyorPosition3:
                case eRobotSignalFunction.ConveyorTrigger4:
                    case eRobotSignalFunction.ConveyorPosition4:
                        return eRobotSignalIQType.Output;
                }

            // None and any unlisted value give Unknown, which IsCompatibleWithUniqueFunction
            // treats as incompatible.
            return eRobotSignalIQType.Unknown;
        }

        /// <summary>
        /// robot must be non-null for every unique function, since each case reads a member of it;
        /// PoseSignal, None and unlisted values return null without touching robot. A unique
        /// function whose robot member returns null also yields null.
        /// </summary>
        public static ITxPlcRobotSignal GetUniqueRobotSignal(ITxRobot robot, eRobotSignalFunction f)
        {
            switch (f)
            {
                case eRobotSignalFunction.StartingProgram: return robot.StartProgramSignal;
                case eRobotSignalFunction.ProgramNumber: return robot.ProgramElementNumberSignal;
                case eRobotSignalFunction.ProgramEmergencyStop: return robot.EmergencyStopSignal;
                case eRobotSignalFunction.ProgramPause: return robot.ProgramPauseSignal;
                case eRobotSignalFunction.EndingProgram: return robot.ProgramEndedSignal;
                case eRobotSignalFunction.MirrorProgramNumber: return robot.ProgramElementNumberMirrorSignal;
                case eRobotSignalFunction.ErrorProgramNumber: return robot.ErrorInProgramElementNumberSignal;
                case eRobotSignalFunction.RobotReady: return robot.RobotReadySignal;
                case eRobotSignalFunction.PoseSignal: return null;// no special unique signal.
                // Conveyor slots are numbered 1 to 4, and the number passed matches the suffix of
                // the function name.
                case eRobotSignalFunction.ConveyorTrigger1: return robot.GetConveyorTriggerSignal(1);
                case eRobotSignalFunction.ConveyorPosition1: return robot.GetConveyorPositionSignal(1);
                case eRobotSignalFunction.ConveyorTrigger2: return robot.GetConveyorTriggerSignal(2);
                case eRobotSignalFunction.ConveyorPosition2: return robot.GetConveyorPositionSignal(2);
                case eRobotSignalFunction.ConveyorTrigger3: return robot.GetConveyorTriggerSignal(3);
                case eRobotSignalFunction.ConveyorPosition3: return robot.GetConveyorPositionSignal(3);
                case eRobotSignalFunction.ConveyorTrigger4: return robot.GetConveyorTriggerSignal(4);
                case eRobotSignalFunction.ConveyorPosition4: return robot.GetConveyorPositionSignal(4);
            }

            return null;
        }

        public static List<ITxPlcRobotSignal> GetUniqueRobotSignals(ITxRobot robot)
        {
            // Null slots are skipped, so the list holds 0 to 16 entries in UniqueFunctions order;
            // one signal held by two slots appears twice.
            List<ITxPlcRobotSignal> robotSignals = new List<ITxPlcRobotSignal>();
            foreach (var function in UniqueFunctions)
            {
                ITxPlcRobotSignal robotSignal = GetUniqueRobotSignal(robot, function);
                if (null != robotSignal)
                {
                    robotSignals.Add(robotSignal);
                }
            }

            return robotSignals;
        }

        /// <summary>
        /// Writes signal into the slot for f. The explicit casts throw InvalidCastException when
        /// signal's runtime type does not fit the slot, while a null signal casts without error and
        /// is passed on. PoseSignal, None and unlisted values leave the robot unchanged.
        /// </summary>
        public static void SetUniqueRobotSignal(ITxRobot robot, ITxPlcRobotSignal signal, eRobotSignalFunction f)
        {
            switch (f)
            {
                case eRobotSignalFunction.StartingProgram:
                    // The four program-control slots here and the eight conveyor slots below take
                    // TxPlcToRobotSignal.
                    robot.StartProgramSignal = (TxPlcToRobotSignal)signal;
                    break;
                case eRobotSignalFunction.ProgramNumber:
                    robot.ProgramElementNumberSignal = (TxPlcToRobotSignal)signal;
                    break;
                case eRobotSignalFunction.ProgramEmergencyStop:
                    robot.EmergencyStopSignal = (TxPlcToRobotSignal)signal;
                    break;
                case eRobotSignalFunction.ProgramPause:
                    robot.ProgramPauseSignal = (TxPlcToRobotSignal)signal;
                    break;

                case eRobotSignalFunction.EndingProgram:
                    // These four slots take TxPlcFromRobotSignal, matching the Input group of
                    // GetIQType.
                    robot.ProgramEndedSignal = (TxPlcFromRobotSignal)signal;
                    break;
                case eRobotSignalFunction.MirrorProgramNumber:
                    robot.ProgramElementNumberMirrorSignal = (TxPlcFromRobotSignal)signal;
                    break;
                case eRobotSignalFunction.ErrorProgramNumber:
                    robot.ErrorInProgramElementNumberSignal = (TxPlcFromRobotSignal)signal;
                    break;
                case eRobotSignalFunction.RobotReady:
                    robot.RobotReadySignal = (TxPlcFromRobotSignal)signal;
                    break;

                case eRobotSignalFunction.ConveyorTrigger1:
                    // The conveyor index 1 to 4 comes from the function; trigger and position
                    // slots are set through separate robot methods.
                    robot.SetConveyorTriggerSignal((TxPlcToRobotSignal)signal, 1);
                    break;
                case eRobotSignalFunction.ConveyorPosition1:
                    robot.SetConveyorPositionSignal((TxPlcToRobotSignal)signal, 1);
                    break;
                case eRobotSignalFunction.ConveyorTrigger2:
                    robot.SetConveyorTriggerSignal((TxPlcToRobotSignal)signal, 2);
                    break;
                case eRobotSignalFunction.ConveyorPosition2:
                    robot.SetConveyorPositionSignal((TxPlcToRobotSignal)signal, 2);
                    break;
                case eRobotSignalFunction.ConveyorTrigger3:
                    robot.SetConveyorTriggerSignal((TxPlcToRobotSignal)signal, 3);
                    break;
                case eRobotSignalFunction.ConveyorPosition3:
                    robot.SetConveyorPositionSignal((TxPlcToRobotSignal)signal, 3);
                    break;
                case eRobotSignalFunction.ConveyorTrigger4:
                    robot.SetConveyorTriggerSignal((TxPlcToRobotSignal)signal, 4);
                    break;
                case eRobotSignalFunction.ConveyorPosition4:
                    robot.SetConveyorPositionSignal((TxPlcToRobotSignal)signal, 4);
                    break;
            }
        }
    }
}
