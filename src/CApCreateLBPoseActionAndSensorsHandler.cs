/*
 * Builds and repairs the logic-behavior wiring that lets a device be sent to a named pose and
 * report when it has arrived. A move-to-pose action reads an entry that is fed by a PLC output
 * signal, and an at-pose sensor parameter drives an exit that feeds a PLC input signal. The create
 * methods add these items to a resource. The update methods re-point an existing action or sensor
 * at an entry or exit, and add a signal only where none is connected. Names are built from the
 * pose name, with a counter appended when a name is taken, and the find methods look up existing
 * items by pose name.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui;
using System.Windows.Forms;
using SolroTor;

namespace SolroTor
{
    internal sealed class CApCreateLBPoseActionAndSensorsHandler
    {
        /// <summary>
        /// Every member is static, and the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private CApCreateLBPoseActionAndSensorsHandler()
        {
        }

        /// <summary>
        /// Adds one action and one entry named after the pose. The entry is always created, and the
        /// flag only decides whether an output signal is created and connected to it. For pose "P1"
        /// with no name clash, the action is "rmtp_P1_action" and the entry is "rmtp_P1".
        /// </summary>
        public static void CreateMoveToPoseAction(ITxPlcLogicResource resource, TxPose pose, bool doesCreateEntryAndSignal)
        {
            TxPlcLogicBehaviorMoveToPoseActionCreationData moveToPoseActionCreationData = new TxPlcLogicBehaviorMoveToPoseActionCreationData();
            string actionName = "rmtp_" + pose.Name + "_action";
            // Only the action name is made unique, checked against actions, parameters and
            // constants; the entry name below is used as it is.
            moveToPoseActionCreationData.Name = GenerateUniqueEntityName(resource, actionName);
            moveToPoseActionCreationData.Pose = pose;

            TxPlcExpressionBuilder expressionBuilder = new TxPlcExpressionBuilder();

            TxPlcLogicBehaviorEntryCreationData entryCreationData = new TxPlcLogicBehaviorEntryCreationData("rmtp_" + pose.Name);
            // The entry has to exist before it can be added to the expression, so it is created
            // before the action.
            TxPlcLogicBehaviorEntry entry = (TxPlcLogicBehaviorEntry)resource.LogicBehavior.CreateEntry(entryCreationData);
            expressionBuilder.Add(entry);

            if (doesCreateEntryAndSignal)
            {
                CreateOutputSignal(resource, entry, pose.Name);
            }

            // The action's trigger expression holds just this one entry.
            moveToPoseActionCreationData.Expression = expressionBuilder.Expression;

            // The velocity expression comes from a builder with nothing added to it.
            TxPlcExpressionBuilder velocityExpressionBuilder = new TxPlcExpressionBuilder();
            moveToPoseActionCreationData.VelocityExpression = velocityExpressionBuilder.Expression;

            // The action is created last, once its name, pose and both expressions are set in the
            // creation data.
            resource.LogicBehavior.CreateAction(moveToPoseActionCreationData);
        }

        /// <summary>
        /// Re-points an existing action at an entry for its pose, creating the entry if needed, and
        /// gives that entry an output signal only if it has none.
        /// </summary>
        public static void UpdateMoveToPoseAction(ITxPlcLogicResource resource, TxPlcLogicBehaviorMoveToPoseAction action)
        {
            string entryName = "rmtp_" + action.Pose.Name;
            // The uniqueness check covers actions, parameters and constants but not entries, so
            // the resulting name can match an existing entry, which is then found and reused
            // below.
            TxPlcLogicBehaviorEntryCreationData entryCreationData =
                new TxPlcLogicBehaviorEntryCreationData(GenerateUniqueEntityName(resource, entryName));
            TxPlcLogicBehaviorEntry entry = FindEntryByName(resource.LogicBehavior.Entries, entryCreationData.Name);

            if (entry == null)
            {
                entry = (TxPlcLogicBehaviorEntry)resource.LogicBehavior.CreateEntry(entryCreationData);
            }

            TxPlcExpressionBuilder expressionBuilder = new TxPlcExpressionBuilder();
            expressionBuilder.Add(entry);

            // Replaces the action's whole expression with a reference to this single entry.
            action.Expression = expressionBuilder.Expression;

            TxPlcSignalBase[] signals = entry.ConnectedSignals;

            // An entry that already has a connected signal keeps it, and no second signal is
            // added.
            if (signals.Length == 0)
            {
                CreateOutputSignal(resource, entry, action.Pose.Name);
            }
        }

        /// <summary>
        /// Sets the logic behavior's units from the application options and picks resolutions from
        /// the device's joint types. It then adds an at-pose sensor parameter and an exit
        /// "at_&lt;pose&gt;" whose expression reads that parameter. The flag only decides whether
        /// an input signal is created for the exit.
        /// </summary>
        public static void CreateAtPoseSensorParameter(ITxPlcLogicResource resource, TxPose pose, bool doesCreateExitAndSignal)
        {
            // These are the fallback units when the application unit matches no case below:
            // millimeters and radians.
            EngineeringInternalExtension.TxLinearUnitEnumEx editLinearUnit = EngineeringInternalExtension.TxLinearUnitEnumEx.eTxLinearUnitEnumMillimeter;
            EngineeringInternalExtension.TxAngularUnitEnumEx editAngularUnit = EngineeringInternalExtension.TxAngularUnitEnumEx.eTxAngularUnitEnumRadian;

            TxUnitsOptions.TxLinearUnit linearUnit = TxApplication.Options.Units.LinearUnit;
            TxUnitsOptions.TxAngularUnit angularUnit = TxApplication.Options.Units.AngularUnit;
            switch (linearUnit)
            {
                case TxUnitsOptions.TxLinearUnit.Millimeter:
                    editLinearUnit = EngineeringInternalExtension.TxLinearUnitEnumEx.eTxLinearUnitEnumMillimeter;
                    break;
                case TxUnitsOptions.TxLinearUnit.Centimeter:
                    editLinearUnit = EngineeringInternalExtension.TxLinearUnitEnumEx.eTxLinearUnitEnumCentimeter;
                    break;
                case TxUnitsOptions.TxLinearUnit.Meter:
                    editLinearUnit = EngineeringInternalExtension.TxLinearUnitEnumEx.eTxLinearUnitEnumMeter;
                    break;
                case TxUnitsOptions.TxLinearUnit.Inch:
                    editLinearUnit = EngineeringInternalExtension.TxLinearUnitEnumEx.eTxLinearUnitEnumInch;
                    break;
                case TxUnitsOptions.TxLinearUnit.Foot:
                    editLinearUnit = EngineeringInternalExtension.TxLinearUnitEnumEx.eTxLinearUnitEnumFeet;
                    break;
            }

            switch (angularUnit)
            {
                case TxUnitsOptions.TxAngularUnit.Degree:
                    editAngularUnit = EngineeringInternalExtension.TxAngularUnitEnumEx.eTxAngularUnitEnumDegree;
                    break;
                case TxUnitsOptions.TxAngularUnit.Radians:
                    editAngularUnit = EngineeringInternalExtension.TxAngularUnitEnumEx.eTxAngularUnitEnumRadian;
                    break;
            }

            // The behavior's units are set to the mapped application units before the sensor
            // parameter is created.
            EngineeringInternalExtension.TxLogicBehaviorEx.SetLogicBehaviorUnits(resource.LogicBehavior,
                editLinearUnit, editAngularUnit);

            // These starting values are also kept when the device has neither revolute nor
            // prismatic joints.
            double jointResolution = -2.0;
            double tcpResolution = 2.0;
            bool jointFound = false;
            bool tcpFound = false;

            // Only the presence of each joint type is recorded. A device with any revolute joint
            // takes the revolute branch below, even if it also has prismatic joints.
            TxJoint[] joints = pose.Device.AllJointsAfterCompilation;
            foreach (TxJoint joint in joints)
            {
                if (joint.Type == TxJoint.TxJointType.Revolute)
                {
                    jointFound = true;
                }
                else if (joint.Type == TxJoint.TxJointType.Prismatic)
                {
                    tcpFound = true;
                }
            }

            if (jointFound)
            {
                // This is 2 degrees in radians, negated: π × −2 / 180 ≈ −0.0349, so the TCP value
                // becomes +0.0349.
                jointResolution = Math.PI * -2.0 / 180.0;
                tcpResolution = -jointResolution;
            }
            else if (tcpFound)
            {
                // These equal the starting values, so this branch leaves them unchanged.
                jointResolution = -2.0;
                tcpResolution = 2.0;
            }

            TxPlcLogicBehaviorAtPoseSensorData sensorData = new TxPlcLogicBehaviorAtPoseSensorData(pose, 0.0,
                jointResolution, tcpResolution, false);

            string atPoseSensorParamName = "at_" + pose.Name + "_sensor";
            // Only the parameter name is made unique; the exit name below is used as it is.
            TxPlcLogicBehaviorAtPoseSensorParameterCreationData atPoseSensorParamCreationData = new
                TxPlcLogicBehaviorAtPoseSensorParameterCreationData(GenerateUniqueEntityName(resource, atPoseSensorParamName), sensorData);

            ITxPlcLogicBehaviorParameter atPoseSensorParam = resource.LogicBehavior.CreateParameter(atPoseSensorParamCreationData);

            TxPlcLogicBehaviorExitCreationData exitCreationData = new TxPlcLogicBehaviorExitCreationData();
            exitCreationData.Name = "at_" + pose.Name;
            TxPlcLogicBehaviorExit exit = (TxPlcLogicBehaviorExit)resource.LogicBehavior.CreateExit(exitCreationData);

            TxPlcExpressionBuilder expressionBuilder = new TxPlcExpressionBuilder();
            expressionBuilder.Add(atPoseSensorParam);
            // The exit's expression holds just the sensor parameter.
            exit.Expression = expressionBuilder.Expression;

            if (doesCreateExitAndSignal)
            {
                CreateInputSignal(resource, exit, pose.Name);
            }
        }

        /// <summary>
        /// Does for a sensor what UpdateMoveToPoseAction does for an action. It finds or creates an
        /// exit named after the sensor's pose, sets the exit's expression to the parameter, and
        /// adds an input signal only if the exit has none. The uniqueness check does not look at
        /// exits, so an existing exit with that name is found and reused.
        /// </summary>
        public static void UpdateAtPoseSensorParameter(ITxPlcLogicResource resource, TxPlcLogicBehaviorAtPoseSensorParameter parameter)
        {
            TxPlcLogicBehaviorExitCreationData exitCreationData = new TxPlcLogicBehaviorExitCreationData();
            exitCreationData.Name = GenerateUniqueEntityName(resource, "at_" + parameter.SensorData.Pose.Name);

            TxPlcLogicBehaviorExit exit = FindExitByName(resource.LogicBehavior.Exits, exitCreationData.Name);

            if (exit == null)
            {
                exit = (TxPlcLogicBehaviorExit)resource.LogicBehavior.CreateExit(exitCreationData);
            }

            TxPlcExpressionBuilder expressionBuilder = new TxPlcExpressionBuilder();
            expressionBuilder.Add(parameter);

            exit.Expression = expressionBuilder.Expression;

            TxPlcSignalBase[] signals = exit.ConnectedSignals;

            if (signals.Length == 0)
            {
                CreateInputSignal(resource, exit, parameter.SensorData.Pose.Name);
            }
        }

        /// <summary>
        /// Returns the first move-to-pose action whose pose name equals the given pose's name, or
        /// null if there is none. Names are compared rather than pose objects, so poses with equal
        /// names on different devices match.
        /// </summary>
        public static TxPlcLogicBehaviorMoveToPoseAction FindMoveToActionForPose(ITxPlcLogicResource resource, TxPose pose)
        {
            ITxPlcLogicBehaviorAction[] actions = resource.LogicBehavior.GetActionsByType(TxPlcLogicBehaviorActionType.eMoveToPose);

            foreach (ITxPlcLogicBehaviorAction action in actions)
            {
                TxPlcLogicBehaviorMoveToPoseAction moveToPoseAction = (TxPlcLogicBehaviorMoveToPoseAction)action;
                if (moveToPoseAction != null && moveToPoseAction.Pose.Name.Equals(pose.Name))
                {
                    return moveToPoseAction;
                }
            }

            return null;
        }

        /// <summary>
        /// Does the same lookup for at-pose sensor parameters, skipping parameters whose sensor
        /// data has no pose.
        /// </summary>
        public static TxPlcLogicBehaviorAtPoseSensorParameter FindAtPoseSensorForPose(ITxPlcLogicResource resource, TxPose pose)
        {
            ITxPlcLogicBehaviorParameter[] parameters = resource.LogicBehavior.GetParametersByType(TxPlcLogicBehaviorParameterType.eAtPose);

            foreach (TxPlcLogicBehaviorAtPoseSensorParameter parameter in parameters)
            {
                if (parameter != null && parameter.SensorData.Pose != null && parameter.SensorData.Pose.Name.Equals(pose.Name))
                {
                    return parameter;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true only when every pose name of every device appears in every other device's
        /// pose list; with zero or one device, nothing is compared and the result is true. For A
        /// {open, close} and B {open}, "close" is missing from B, so the result is false. Counts
        /// are not compared, so A {open, open} and B {open} gives true.
        /// </summary>
        public static bool DoesDevicesHaveSamePoseNames(ITxDevice[] devices)
        {
            for (int i = 0; i < devices.Length; i++)
            {
                foreach (TxPose poseObj in devices[i].PoseList)
                {
                    bool poseFound = false;
                    for (int j = 0; j < devices.Length; j++)
                    {
                        if (i != j)
                        {
                            poseFound = false;
                            TxObjectList list = devices[j].PoseList;
                            foreach (TxPose poseObj2 in list)
                            {
                                if (poseObj.Name == poseObj2.Name)
                                {
                                    poseFound = true;
                                    break;
                                }
                            }

                            // A single missing name ends the whole check.
                            if (poseFound == false)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Appends 1, 2, 3 … to the base name until the name is unused. If "at_P_sensor" and
        /// "at_P_sensor1" both exist, "at_P_sensor2" is returned. Each candidate is the base plus
        /// the counter, never an earlier candidate plus the counter.
        /// </summary>
        private static string GenerateUniqueEntityName(ITxPlcLogicResource resource, string name)
        {
            int counter = 0;
            string newName = name;
            while (DoesEntityNameExists(resource, newName))
            {
                counter += 1;
                newName = name + counter;
            }

            return newName;
        }

        /// <summary>
        /// Checks actions, parameters and constants only, using an exact, case-sensitive match;
        /// entries and exits are not looked at.
        /// </summary>
        private static bool DoesEntityNameExists(ITxPlcLogicResource resource, string name)
        {
            ITxPlcLogicBehaviorAction[] actions = resource.LogicBehavior.Actions;
            ITxPlcLogicBehaviorParameter[] parameters = resource.LogicBehavior.Parameters;
            ITxPlcLogicBehaviorConstant[] constants = resource.LogicBehavior.Constants;

            for (int i = 0; i < actions.Length; i++)
            {
                if (actions[i].Name == name)
                {
                    return true;
                }
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Name == name)
                {
                    return true;
                }
            }

            for (int i = 0; i < constants.Length; i++)
            {
                if (constants[i].Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same counter scheme as GenerateUniqueEntityName, but checks against the signals
        /// of the given PLC program.
        /// </summary>
        private static string GenerateUniqueSignalName(TxPlcProgram program, string name)
        {
            int counter = 0;
            string newName = name;
            while (DoesSignalNameExists(program, newName))
            {
                counter += 1;
                newName = name + counter;
            }

            return newName;
        }

        private static bool DoesSignalNameExists(TxPlcProgram program, string name)
        {
            // The filter limits the query to signal objects, so no other program contents are
            // compared.
            TxTypeFilter filter = new TxTypeFilter();

            filter.AddIncludedType(typeof(ITxPlcSignal));

            TxObjectList signalsList = program.GetSignals(filter);

            for (int i = 0; i < signalsList.Count; i++)
            {
                if (signalsList[i].Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates an output signal named "&lt;resource&gt;_mtp_&lt;pose&gt;" in the document's
        /// current PLC program, with a counter appended on a clash, and connects it to the entry.
        /// </summary>
        private static void CreateOutputSignal(ITxPlcLogicResource resource, TxPlcLogicBehaviorEntry entry, string poseName)
        {
            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
            string signalName = resource.Name + "_mtp_" + poseName;

            TxPlcOutputSignalCreationData signalCreationData = new TxPlcOutputSignalCreationData(GenerateUniqueSignalName(program, signalName));
            TxPlcOutputSignal signal = program.CreatePlcOutputSignal(signalCreationData);
            ConnectOutputSignal(entry, signal);
        }

        private static void ConnectOutputSignal(TxPlcLogicBehaviorEntry entry, TxPlcOutputSignal outputSignal)
        {
            entry.ConnectSignal(outputSignal);
        }

        /// <summary>
        /// Mirrors CreateOutputSignal on the input side: the signal is named
        /// "&lt;resource&gt;_at_&lt;pose&gt;" and is connected to the exit.
        /// </summary>
        private static void CreateInputSignal(ITxPlcLogicResource resource, TxPlcLogicBehaviorExit exit, string poseName)
        {
            TxPlcProgram program = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;
            string signalName = resource.Name + "_at_" + poseName;

            TxPlcInputSignalCreationData signalCreationData = new TxPlcInputSignalCreationData(GenerateUniqueSignalName(program, signalName));
            TxPlcInputSignal signal = program.CreatePlcInputSignal(signalCreationData);
            ConnectInputSignal(exit, signal);
        }

        private static void ConnectInputSignal(TxPlcLogicBehaviorExit exit, TxPlcInputSignal inputSignal)
        {
            exit.ConnectSignal(inputSignal);
        }

        /// <summary>
        /// Returns the first exit whose name matches exactly, cast to the concrete exit type, or
        /// null if none matches.
        /// </summary>
        private static TxPlcLogicBehaviorExit FindExitByName(ITxPlcLogicBehaviorExit[] exits, string name)
        {
            TxPlcLogicBehaviorExit foundExit = null;

            foreach (ITxPlcLogicBehaviorExit exit in exits)
            {
                if (exit.Name == name)
                {
                    foundExit = (TxPlcLogicBehaviorExit)exit;
                    break;
                }
            }

            return foundExit;
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, cast to the concrete entry type, or
        /// null if none matches.
        /// </summary>
        private static TxPlcLogicBehaviorEntry FindEntryByName(ITxPlcLogicBehaviorEntry[] entries, string name)
        {
            TxPlcLogicBehaviorEntry foundEntry = null;

            foreach (ITxPlcLogicBehaviorEntry entry in entries)
            {
                if (entry.Name == name)
                {
                    foundEntry = (TxPlcLogicBehaviorEntry)entry;
                    break;
                }
            }

            return foundEntry;
        }
    }
}
