/*
 * Creates logic behaviors from parsed LB data inside one chosen resource scope and records what
 * happened to each LB, variable and body. execute clears the result lists, takes a snapshot of the
 * logic resources already in the scope and finds LB names that occur more than once. It then
 * passes each LB to HandleSingleLBCreation, which marks it as duplicate, overwritten, skipped,
 * created or failed. Creating an LB runs CreateLB, then SetUnitsToLB, CreateAllLBVariables and
 * ImportLBBody. Status values are written onto the data objects. execute sorts them into name
 * lists, and GetImportErrors turns failures into resource-based messages. Each step logs a "+"
 * line on entry and a "-" line on exit.
 */
using static SolroTor.ImportAML.CApImportAMLLogger;
using EngineeringInternalExtension;
using EngineeringInternalExtension.CommandParameters;
using EngineeringInternalExtension.DataTypes;
using EngineeringInternalExtension.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.ImportAML
{
    /// <summary>
    /// One instance serves one import run. All per-run state lives in instance fields that execute
    /// recreates, so calling execute again starts from empty result lists and a fresh scope
    /// snapshot.
    /// </summary>
    class CApLBCreator
    {
        // Message IDs.

        private static readonly string LB_COLLISION_MSG_ID = "IMPORT_PLCOPEN_LB_COLLISION";


        // Resource Manager

        private ResourceManager resMgr;

        // Dictionary that contains all logic resources that located in the scope.
        private Dictionary<string, ITxPlcLogicResource> scopeLogicResources;

        // Selected logger.
        private readonly CApImportAMLLogger.ILogger logger;

        // Data of the LBs that should be created.
        private IList<CApLBData> originalLBs;

        // Selected scope to import the LBs into.
        private ITxObjectCollection resourceScope;

        // Map of 'LB name' to the LB created during the import.
        private Dictionary<string, TxPlcLogicBehavior> LBNameToLBObject;

        // List of duplicate LB names.
        private List<string> duplicateLBs;

        // List of created LB names.
        private List<string> createdLBs;

        // List of overwritten LB names.
        private List<string> overwrittenLBs;

        // List of skipped LB names.
        private List<string> skippedLBs;

        // List of failed LB names.
        private List<string> failedLBs;

        // Map of 'LB name' to 'LB body parsing error message'.
        private Dictionary<string, List<string>> partiallyImportedLBs;

        // Preference regarding importing to LBs that aleardy exist in the scope.
        private CApLBImportToExistingLBAction importToExitingLBAction = CApLBImportToExistingLBAction.AskUser;


        #region Constructor
        /// <summary>
        /// Only stores its arguments and loads resources; no scope lookup or object creation
        /// happens until execute. The action argument decides what HandleSingleLBCreation does when
        /// an LB name already exists in the scope: overwrite, skip, or ask through a dialog.
        /// </summary>
        public CApLBCreator(CApImportAMLLogger.ILogger _logger, IList<CApLBData> LBs, ITxObjectCollection collection, CApLBImportToExistingLBAction _importToExitingLBAction)
        {
            logger = _logger;
            originalLBs = LBs;
            resourceScope = collection;
            importToExitingLBAction = _importToExitingLBAction;
            // The resource set named here supplies the collision dialog text and every status
            // message built by the GetImportStatusMessage overloads, so each key they request must
            // exist in it.
            this.resMgr = new ResourceManager("SolroTor.SolroTorResources", GetType().Assembly);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The backing list is created by execute, so reading this or the other list properties
        /// before execute throws a NullReferenceException. A name listed in the input three times
        /// appears here three times, and the list is sorted.
        /// </summary>
        public IList<string> DuplicateLBs
        {
            get { return duplicateLBs.AsReadOnly(); }
        }

        public IList<string> CreatedLBs
        {
            get { return createdLBs.AsReadOnly(); }
        }

        public IList<string> OverwrittenLBs
        {
            get { return overwrittenLBs.AsReadOnly(); }
        }

        public IList<string> SkippedLBs
        {
            get { return skippedLBs.AsReadOnly(); }
        }

        public IList<string> FailedLBs
        {
            get { return failedLBs.AsReadOnly(); }
        }

        /// <summary>
        /// Unlike the list properties, this returns the dictionary itself rather than a read-only
        /// wrapper. Each key is an LB name and each value holds the messages from GetImportErrors
        /// with stopOnFirstError false.
        /// </summary>
        public Dictionary<string, List<string>> PartiallyImportedLBs
        {
            get { return partiallyImportedLBs; }
        }
        #endregion


        #region Private setter methods

        /// <summary>
        /// Sets the current linear and angular units of the application to the logic behavior.
        /// </summary>
        private void SetUnitsToLB(TxPlcLogicBehavior lbObj)
        {
            // Linear unit
            TxLinearUnitEnumEx linearUnit = 0;
            // Maps the application's current linear unit option onto the extension enum one case
            // at a time. A unit without a case falls to the default branch and throws.
            switch (TxApplication.Options.Units.LinearUnit)
            {
                case TxUnitsOptions.TxLinearUnit.Millimeter:
                    linearUnit = TxLinearUnitEnumEx.Millimeter;
                    break;
                case TxUnitsOptions.TxLinearUnit.Meter:
                    linearUnit = TxLinearUnitEnumEx.Meter;
                    break;
                case TxUnitsOptions.TxLinearUnit.Inch:
                    linearUnit = TxLinearUnitEnumEx.Inch;
                    break;
                case TxUnitsOptions.TxLinearUnit.Foot:
                    linearUnit = TxLinearUnitEnumEx.Foot;
                    break;
                case TxUnitsOptions.TxLinearUnit.Micron:
                    linearUnit = TxLinearUnitEnumEx.Micron;
                    break;
                // This exception is not caught here. It travels up through CreateLB to
                // HandleSingleLBCreation, which marks the LB Failed after the logic behavior
                // object has already been created.
                default:
                    {
                        string message = "Unknown TxUnitsOptions.TxLinearUnit.{0} constant.";
                        message = string.Format(message, TxApplication.Options.Units.LinearUnit.ToString());
                        throw new Exception(message);
                    }
            }

            // Angular unit
            TxAngularUnitEnumEx angularUnit = TxAngularUnitEnumEx.Degree;
            // Same mapping for angular units. Only Degree and Radian are handled; any other value
            // throws in the same way as the linear switch.
            switch (TxApplication.Options.Units.AngularUnit)
            {
                case TxUnitsOptions.TxAngularUnit.Degree:
                    angularUnit = TxAngularUnitEnumEx.Degree;
                    break;
                case TxUnitsOptions.TxAngularUnit.Radian:
                    angularUnit = TxAngularUnitEnumEx.Radian;
                    break;
                default:
                    {
                        string message = "Unknown TxUnitsOptions.TxAngularUnit.{0} constant.";
                        message = string.Format(message, TxApplication.Options.Units.AngularUnit.ToString());
                        throw new Exception(message);
                    }
            }

            // The null check comes after both switches, so an unsupported unit throws even when no
            // LB object was passed in.
            if (lbObj != null)
                TxLogicBehaviorEx.SetLogicBehaviorUnits(lbObj, linearUnit, angularUnit);
        }

        /// <summary>
        /// Used by ImportAssignment to attach a parsed body expression to a parameter or exit that
        /// CreateLBVariable has already created. On failure the result is recorded in the
        /// variable's import status instead of being thrown. ImportAssignment reads that status
        /// afterwards to decide the body status.
        /// </summary>
        private void SetExpressionToLBParameterOrExit(CApLBData lbInfo, CApLBDataVariable variable, string expressionStr)
        {
            // The kind is taken from the runtime type, so any variable that is not a CApLBDataExit
            // is treated and logged as a parameter.
            CApLBVariableTypeEnum variableType = variable is CApLBDataExit ? CApLBVariableTypeEnum.Exit : CApLBVariableTypeEnum.Parameter;
            string messagePrefix = string.Format("SetExpressionToLB{0}('{1}') name='{2}' type={3} expression='{4}'", variableType.ToString(), lbInfo.Name, variable.Name, variable.TypeString, expressionStr);
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));
            try
            {
                // The raw expression text is stored on the data object before parsing, so
                // GetImportStatusMessage can quote it in the ExpressionNotValid message even when
                // parsing fails.
                if (variable is CApLBDataExit)
                    ((CApLBDataExit)variable).Expression = expressionStr;
                else if (variable is CApLBDataParameter)
                    ((CApLBDataParameter)variable).Expression = expressionStr;

                string operand = "";
                // GetPlcExpression returns null when the text cannot be turned into a PLC
                // expression and reports the operand it stopped at through the out argument, which
                // goes only into the warning.
                TxPlcExpression expression = lbInfo.GetPlcExpression(expressionStr, out operand);
                if (expression == null)
                {
                    variable.UpdateImportStatus(CApLBImportVariableStatusEnum.ExpressionNotValid);
                    logger.LogMessage(new WarningMessage(string.Format("-{0}: failedOperand='{1}'.", messagePrefix, operand)));
                }
                else
                {
                    // CreatedPlcElement is null when creation was skipped or failed, and then the
                    // cast yields null. In that case only a warning is logged and the variable's
                    // status is left unchanged.
                    if (variableType == CApLBVariableTypeEnum.Exit)
                    {
                        ITxPlcLogicBehaviorExit exit = variable.CreatedPlcElement as ITxPlcLogicBehaviorExit;
                        if (exit == null)
                        {
                            logger.LogMessage(new WarningMessage(string.Format("-{0}: exit is not imported.", messagePrefix)));
                        }
                        else
                        {
                            exit.Expression = expression;
                            logger.LogMessage(new InformationalMessage(string.Format("-{0}: expression is set.", messagePrefix)));
                        }
                    }
                    else
                    {
                        TxPlcLogicBehaviorExpressionValueParameter parameter = variable.CreatedPlcElement as TxPlcLogicBehaviorExpressionValueParameter;
                        if (parameter == null)
                        {
                            logger.LogMessage(new WarningMessage(string.Format("-{0}: parameter is not imported.", messagePrefix)));
                        }
                        else
                        {
                            parameter.Expression = expression;
                            logger.LogMessage(new InformationalMessage(string.Format("-{0}: expression is set.", messagePrefix)));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while parsing or assigning becomes SetExpressionFailed.
                // ImportAssignment then maps this status to the body status SetExpressionFailed.
                variable.UpdateImportStatus(CApLBImportVariableStatusEnum.SetExpressionFailed);
                logger.LogMessage(new ErrorMessage(string.Format("-{0}: failed.", messagePrefix)));
            }
        }

        /// <summary>
        /// Called by CreateLBVariable right after a constant is created. It tries to give the
        /// constant the initial value from the import data and falls back to SetDefaultValue
        /// whenever that does not work.
        /// </summary>
        private void SetValueToLBConstant(CApLBData lbInfo, CApLBDataConstant constant)
        {
            string messagePrefix = string.Format("SetValueToLBConstant('{0}') name='{1}' type={2} initialValue='{3}'",
                                                  lbInfo.Name,
                                                  constant.Name,
                                                  constant.TypeString,
                                                  constant.InitialValue == null ? "" : constant.InitialValue);
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));
            try
            {
                bool isSet = false;
                // A missing value and an empty string are treated the same way: the status becomes
                // ValueNotSpecified and the default-value branch below runs.
                if (constant.InitialValue == null ||
                    constant.InitialValue.Length == 0)
                {
                    constant.UpdateImportStatus(CApLBImportVariableStatusEnum.ValueNotSpecified);
                    logger.LogMessage(new WarningMessage(string.Format("-{0}: initial value is not set. Reason: it is not specified.", messagePrefix)));
                }
                else
                {
                    TxPlcValue initialValue = null;
                    // The conversion uses the constant's resolved type. For example, a value
                    // string that does not fit that type makes the conversion return false, which
                    // records ValueNotConverted and leaves isSet false.
                    if (CApLBDataConstant.ConvertStringValueToPlcValue(constant.InitialValue, constant.Type, out initialValue))
                    {
                        ((ITxPlcLogicBehaviorConstant)constant.CreatedPlcElement).Value = initialValue;
                        isSet = true;
                        logger.LogMessage(new InformationalMessage(string.Format("-{0}: initial value is set.", messagePrefix)));
                    }
                    else
                    {
                        constant.UpdateImportStatus(CApLBImportVariableStatusEnum.ValueNotConverted);
                        logger.LogMessage(new WarningMessage(string.Format("-{0}: initial value is not set. Reason: failed convertion of string to type.", messagePrefix)));
                    }
                }

                // Both failure paths above arrive here, so a created constant never stays without
                // a value unless SetDefaultValue itself throws.
                if (isSet == false)
                {
                    constant.SetDefaultValue();
                    logger.LogMessage(new WarningMessage(string.Format("-{0}: default value is set.", messagePrefix)));
                }
            }
            catch (Exception)
            {
                // This also catches exceptions from SetDefaultValue. In that case the status
                // becomes SetValueFailed on top of any status recorded earlier.
                constant.UpdateImportStatus(CApLBImportVariableStatusEnum.SetValueFailed);
                logger.LogMessage(new ErrorMessage(string.Format("-{0}: failed.", messagePrefix)));
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Creates a single entry, exit, parameter or constant on the logic behavior and records
        /// the outcome on the data object. Failures are logged and stored as status; they are not
        /// thrown, so the other variables and the LB itself still go ahead.
        /// </summary>
        private void CreateLBVariable(TxPlcLogicBehavior lbObj, CApLBData lbInfo, List<string> duplicateVariables, CApLBDataVariable variable, CApLBVariableTypeEnum variableType)
        {
            string messagePrefix = string.Format("CreateLB{0}('{1}') name='{2}' type={3}", variableType.ToString(), lbInfo.Name, variable.Name, variable.TypeString);
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));

            try
            {
                // Status and created element are reset first, so a second run over the same data
                // does not keep an element from an earlier run. Later steps rely on
                // CreatedPlcElement being null for anything not created in this run.
                variable.ImportStatus = CApLBImportVariableStatusEnum.Pending;
                variable.CreatedPlcElement = null;

                // The list holds every name that occurs more than once across all four kinds. As a
                // result, all occurrences of such a name are skipped, including the first one.
                if (duplicateVariables.Contains(variable.Name))
                {
                    variable.ImportStatus = CApLBImportVariableStatusEnum.Duplicate;
                    logger.LogMessage(new WarningMessage(string.Format("-{0}: duplicate.", messagePrefix)));
                }
                else if (variable.Type == CApLBDataTypeEnum.Undefined)
                {
                    variable.ImportStatus = CApLBImportVariableStatusEnum.TypeNotSupported;
                    // If the PLCOpen type is User Defined, the created PLC variable will have type 'Undefined' because we support only the PLCOpen basic types therefore we will raise a skip event for this variable.
                    logger.LogMessage(new WarningMessage(string.Format("-{0}: skipped. Reason: {1} type is not supported.", messagePrefix, variableType.ToString())));
                }
                else
                {
                    // Each branch fills the creation data for its kind with the name and resolved
                    // type, then calls the matching factory on the logic behavior. The created
                    // object is kept so that expressions, values and indices can be set on it
                    // later.
                    switch (variableType)
                    {
                        case CApLBVariableTypeEnum.Entry:
                            {
                                TxPlcLogicBehaviorEntryCreationData data = new TxPlcLogicBehaviorEntryCreationData();
                                ((TxObjectCreationData)data).Name = variable.Name;
                                data.HardwareType = variable.Type;
                                variable.CreatedPlcElement = lbObj.CreateEntry(data);
                            }
                            break;

                        case CApLBVariableTypeEnum.Exit:
                            {
                                TxPlcLogicBehaviorExitCreationData data = new TxPlcLogicBehaviorExitCreationData();
                                ((TxObjectCreationData)data).Name = variable.Name;
                                data.HardwareType = variable.Type;
                                variable.CreatedPlcElement = lbObj.CreateExit(data);
                            }
                            break;

                        case CApLBVariableTypeEnum.Parameter:
                            {
                                TxPlcLogicBehaviorExpressionValueParameterCreationData data = new TxPlcLogicBehaviorExpressionValueParameterCreationData();
                                data.Name = variable.Name;
                                data.HardwareType = variable.Type;
                                variable.CreatedPlcElement = lbObj.CreateParameter(data);
                            }
                            break;

                        case CApLBVariableTypeEnum.Constant:
                            {
                                TxPlcLogicBehaviorConstantCreationData data = new TxPlcLogicBehaviorConstantCreationData();
                                data.Name = variable.Name;
                                data.HardwareType = variable.Type;
                                variable.CreatedPlcElement = lbObj.CreateConstant(data);
                            }
                            break;

                        default:
                            {
                                string message = "Unknown CApLBVariableTypeEnum.{0} constant.";
                                message = string.Format(message, variableType.ToString());
                                throw new Exception(message);
                            }
                    }

                    // Success is set before a constant gets its value. SetValueToLBConstant can
                    // then lower it through UpdateImportStatus, and a constant whose value failed
                    // is reported with that reason.
                    variable.ImportStatus = CApLBImportVariableStatusEnum.Success;
                    logger.LogMessage(new InformationalMessage(string.Format("-{0}: created.", messagePrefix)));

                    if (variableType == CApLBVariableTypeEnum.Constant)
                        SetValueToLBConstant(lbInfo, variable as CApLBDataConstant);
                }
            }
            catch (Exception ex)
            {
                // Uses UpdateImportStatus instead of plain assignment, the same way the later
                // failure paths do, so the status reflects the failure.
                variable.UpdateImportStatus(CApLBImportVariableStatusEnum.Failed);
                logger.LogMessage(new ErrorMessage(string.Format("-{0}: failed.", messagePrefix)));
                logger.LogMessage(new ErrorMessage(ex.Message));
            }
        }

        /// <summary>
        /// Looks up the data list for one variable kind and creates each item in list order. An
        /// unknown kind throws before anything is created.
        /// </summary>
        private void CreateLBVariables(TxPlcLogicBehavior lbObj, CApLBData lbInfo, List<string> duplicateVariables, CApLBVariableTypeEnum variableType)
        {
            List<CApLBDataVariable> variables = null;
            switch (variableType)
            {
                case CApLBVariableTypeEnum.Entry:
                    variables = lbInfo.Entries.ToList<CApLBDataVariable>();
                    break;

                case CApLBVariableTypeEnum.Exit:
                    variables = lbInfo.Exits.ToList<CApLBDataVariable>();
                    break;

                case CApLBVariableTypeEnum.Parameter:
                    variables = lbInfo.Parameters.ToList<CApLBDataVariable>();
                    break;

                case CApLBVariableTypeEnum.Constant:
                    variables = lbInfo.Constants.ToList<CApLBDataVariable>();
                    break;

                default:
                    {
                        string message = "Unknown CApLBVariableTypeEnum.{0} constant.";
                        message = string.Format(message, variableType.ToString());
                        throw new Exception(message);
                    }
            }

            // An empty list creates nothing. Every item goes through CreateLBVariable, including
            // duplicates, so each one gets a status.
            if (variables != null && variables.Count > 0)
            {
                foreach (CApLBDataVariable variable in variables)
                {
                    CreateLBVariable(lbObj, lbInfo, duplicateVariables, variable, variableType);
                }
            }
        }

        // Creates all variables in the order Entry -> Exit -> Parameter -> Constant
        private void CreateAllLBVariables(TxPlcLogicBehavior lbObj, CApLBData lbInfo)
        {
            //To detect duplications in all variables together regardless of their type.
            List<CApLBDataVariable> allVariables = new List<CApLBDataVariable>();
            // All four kinds are gathered into one list so that names are compared across kinds.
            // An entry and a constant that share a name therefore both count as duplicates.
            if (lbInfo.Entries != null && lbInfo.Entries.Count > 0)
            {
                allVariables.AddRange(lbInfo.Entries.ToList<CApLBDataVariable>());
            }
            if (lbInfo.Exits != null && lbInfo.Exits.Count > 0)
            {
                allVariables.AddRange(lbInfo.Exits.ToList<CApLBDataVariable>());
            }
            if (lbInfo.Constants != null && lbInfo.Constants.Count > 0)
            {
                allVariables.AddRange(lbInfo.Constants.ToList<CApLBDataVariable>());
            }
            if (lbInfo.Parameters != null && lbInfo.Parameters.Count > 0)
            {
                allVariables.AddRange(lbInfo.Parameters.ToList<CApLBDataVariable>());
            }

            // A name seen for the second time goes into duplicateVariables. For example, names [a,
            // b, a, a] give the duplicate list [a, a], and CreateLBVariable skips all three a's
            // because it checks with Contains.
            List<string> duplicateVariables = new List<string>();
            List<string> AllLBVariables = new List<string>(); //Holds all variables that were tried to be create(or duplicate).
            foreach (CApLBDataVariable variable in allVariables)
            {
                if (AllLBVariables.Contains(variable.Name))
                {
                    duplicateVariables.Add(variable.Name);
                }
                else
                {
                    AllLBVariables.Add(variable.Name);
                }
            }

            // Creation order is entries, exits, parameters, constants. This is not the order used
            // for the duplicate scan, but that order does not matter because the duplicate list is
            // only checked with Contains.
            CreateLBVariables(lbObj, lbInfo, duplicateVariables, CApLBVariableTypeEnum.Entry);
            CreateLBVariables(lbObj, lbInfo, duplicateVariables, CApLBVariableTypeEnum.Exit);
            CreateLBVariables(lbObj, lbInfo, duplicateVariables, CApLBVariableTypeEnum.Parameter);
            CreateLBVariables(lbObj, lbInfo, duplicateVariables, CApLBVariableTypeEnum.Constant);
        }

        /// <summary>
        /// Connects one body assignment of the form target := expression to a created parameter or
        /// exit. Failures are recorded both on the variable and as the LB body status.
        /// </summary>
        private void ImportAssignment(CApLBData lbInfo, Tuple<string, string> assignment)
        {
            string messagePrefix = string.Format("ImportAssignment('{0}') assignment='{1}:={2}'", lbInfo.Name, assignment.Item1, assignment.Item2);
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));

            // Parameters are searched first and exits only if no parameter has that name, so an
            // assignment to a name used by both goes to the parameter.
            CApLBDataVariable parameterOrExit = lbInfo.GetParameterByName(assignment.Item1);
            if (parameterOrExit == null)
                parameterOrExit = lbInfo.GetExitByName(assignment.Item1);

            // A target that is not created, for example one that was a duplicate or had an
            // unsupported type, is treated the same as an unknown name and gives ValidationFailed.
            if (parameterOrExit != null && parameterOrExit.IsImported())
            {
                SetExpressionToLBParameterOrExit(lbInfo, parameterOrExit, assignment.Item2);

                // The status is checked again because SetExpressionToLBParameterOrExit reports
                // failure only by changing the variable's import status.
                if (parameterOrExit.IsImported())
                {
                    logger.LogMessage(new InformationalMessage(string.Format("-{0}: suceeded.", messagePrefix)));
                }
                else
                {
                    if (parameterOrExit.ImportStatus == CApLBImportVariableStatusEnum.ExpressionNotValid)
                        lbInfo.Body.UpdateImportStatus(CApLBImportBodyStatusEnum.ValidationFailed);
                    else if (parameterOrExit.ImportStatus == CApLBImportVariableStatusEnum.SetExpressionFailed)
                        lbInfo.Body.UpdateImportStatus(CApLBImportBodyStatusEnum.SetExpressionFailed);

                    logger.LogMessage(new WarningMessage(string.Format("-{0}: failed.", messagePrefix)));
                }
            }
            else
            {
                // This branch covers targets that are missing and targets that exist but were not
                // imported. Both are reported as a body validation failure.
                lbInfo.Body.UpdateImportStatus(CApLBImportBodyStatusEnum.ValidationFailed);
                logger.LogMessage(new WarningMessage(string.Format("-{0}: {1} is not found as valid LB parameter or exit.", messagePrefix, assignment.Item1)));
            }
        }

        /// <summary>
        /// Writes the index that SetParameterIndices chose onto the created parameter object. A
        /// parameter without a created element is passed over.
        /// </summary>
        private void SetIndexToLBParameter(CApLBData lbInfo, CApLBDataParameter parameter)
        {
            string messagePrefix = string.Format("SetIndexToLBParameter('{0}') name={1} index={2}", lbInfo.Name, parameter.Name, parameter.Index.ToString());
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));

            try
            {
                // The cast gives null when CreatedPlcElement is missing or is not a parameter, and
                // then no index is written.
                ITxPlcLogicBehaviorParameter param = parameter.CreatedPlcElement as ITxPlcLogicBehaviorParameter;
                if (param != null)
                    param.Index = parameter.Index;
            }
            catch (Exception)
            {
                // A failure marks both the parameter and the whole body SetIndexFailed, so
                // GetImportErrors reports it under both.
                parameter.UpdateImportStatus(CApLBImportVariableStatusEnum.SetIndexFailed);
                lbInfo.Body.UpdateImportStatus(CApLBImportBodyStatusEnum.SetIndexFailed);
                logger.LogMessage(new ErrorMessage(string.Format("-{0}: failed", messagePrefix)));
            }

            logger.LogMessage(new InformationalMessage(string.Format("-{0}: set", messagePrefix)));
        }

        /// Set indices of parameters in reverse order to the assignemnts (and expressions) list.
        /// The reason is to overcome the behavior to increment index of a new variable to be created with the greatest existing one.
        /// Therefore, if we create decreased indices, we make sure the greatest are decreased first to the tail.
        private void SetParameterIndices(CApLBData lbInfo)
        {
            // Collects the created parameters in the order in which the body assigns them.
            // Assignments to exits or to parameters that were not created are left out and get no
            // index.
            List<CApLBDataParameter> parameters = new List<CApLBDataParameter>();
            foreach (Tuple<string, string> assignment in lbInfo.Body.Assignments)
            {
                CApLBDataParameter parameter = lbInfo.GetParameterByName(assignment.Item1);
                if (parameter != null && parameter.IsImported())
                    parameters.Add(parameter);
            }

            // Goes from the last parameter to the first. For example, with assignments to P, Q and
            // R, R gets index 2 first, then Q gets 1 and P gets 0, so each parameter's index
            // equals its assignment position.
            for (int i = parameters.Count - 1; i >= 0; i--)
            {
                parameters[i].Index = i;
                SetIndexToLBParameter(lbInfo, parameters[i]);
            }
        }

        /// <summary>
        /// Imports the body of one LB. It accepts only ST bodies that parsed successfully, applies
        /// each assignment and then numbers the parameters. The outcome is kept in the body's
        /// import status.
        /// </summary>
        private void ImportLBBody(CApLBData lbInfo)
        {
            int assignmentsCount = lbInfo.Body.Assignments != null ? lbInfo.Body.Assignments.Count : 0;
            string messagePrefix = string.Format("ImportLBBody('{0}') language={1} assignments={2}", lbInfo.Name, lbInfo.Body.Language.ToString(), assignmentsCount);
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));

            // The status is reset to Pending here, and the early returns below overwrite it with
            // the reason the body was not imported.
            lbInfo.Body.ImportStatus = CApLBImportBodyStatusEnum.Pending;

            // Any language other than ST, including Undefined, stops the import here. The
            // variables created earlier remain on the logic behavior.
            if (lbInfo.Body.Language == CApLBBodyLanguageTypeEnum.Undefined ||
                lbInfo.Body.Language != CApLBBodyLanguageTypeEnum.ST)
            {
                lbInfo.Body.ImportStatus = CApLBImportBodyStatusEnum.LanguageNotSupported;
                logger.LogMessage(new WarningMessage(string.Format("-{0}: language is not supported.", messagePrefix)));
                return;
            }

            // ParsingResult comes from the body data; no parsing happens here. A body that failed
            // to parse is not imported at all, so its assignments are not applied.
            if (!lbInfo.Body.ParsingResult)
            {
                lbInfo.Body.ImportStatus = CApLBImportBodyStatusEnum.ParsingFailed;
                logger.LogMessage(new WarningMessage(string.Format("-{0}: failed body parsing.", messagePrefix)));
                return;
            }

            // With no assignments the method goes straight to the success update below, so an
            // empty ST body counts as imported.
            if (lbInfo.Body.Assignments != null && lbInfo.Body.Assignments.Count > 0)
            {
                foreach (Tuple<string, string> assignment in lbInfo.Body.Assignments)
                {
                    ImportAssignment(lbInfo, assignment);
                }

                // Indices are set only after all expressions, because SetParameterIndices reads
                // the created parameters and their statuses as they are after ImportAssignment.
                SetParameterIndices(lbInfo);
            }

            // Success goes through UpdateImportStatus instead of plain assignment, like the
            // failure updates made during the assignments. HasImportFailed then decides whether
            // the exit log line reports failure.
            lbInfo.Body.UpdateImportStatus(CApLBImportBodyStatusEnum.Success);
            if (lbInfo.Body.HasImportFailed())
                logger.LogMessage(new WarningMessage(string.Format("-{0}: failed.", messagePrefix)));
            else
                logger.LogMessage(new InformationalMessage(string.Format("-{0}: imported.", messagePrefix)));
        }

        /// <summary>
        /// Creates the resource component that holds the LB, connects it as a logic resource and
        /// creates the logic behavior on it. On that logic behavior it then sets units, creates
        /// variables and imports the body. Returns null when the component or the logic behavior
        /// could not be created.
        /// </summary>
        private TxPlcLogicBehavior CreateLB(CApLBData lbInfo)
        {
            TxPlcLogicBehavior newObj = null;

            ITxObject NewPartObject = null;
            // Create the logic resource component either on the Teamcenter platform or not.
            if (Tecnomatix.Engineering.PrivateImplementationDetails.TxTcUtilities.IsTcAnyPlatform)
            {
                // Create new logic resource using TxTcResourceCreationDataEx.
                TxTcResourceCreationDataEx resourceCreationData = new TxTcResourceCreationDataEx(lbInfo.Name, "Cps0MELBResourceRevision");
                // When IsTcAnyPlatform is true, the resource is created under resourceScope
                // through TxTcUtilities with the LB name and the revision type given here.
                NewPartObject = TxTcUtilities.CreateTcResource(resourceScope, resourceCreationData);
            }
            else
            {
                // Creating a new PartResource of type PmToolPrototype
                TxObjectList CurrentSeleciton = new TxObjectList();
                // Save the selection before creatig the new PR.
                CurrentSeleciton = TxApplication.ActiveSelection.GetAllItems();
                // Otherwise the NewResource command creates the component. Running that command
                // can change the active selection, which is why the selection is saved before the
                // command runs.
                TxNewPartResourceParametersEx commandParams = new TxNewPartResourceParametersEx();
                // This is the Type of the PartResource that will be created.
                commandParams.Type = "PmToolPrototype";
                commandParams.TypeNiceName = "LB";

                // The command writes the new object into CreatedObject on the same parameter
                // object. The object is named after the LB afterwards, and then the saved
                // selection is restored.
                TxApplication.CommandsManager.ExecuteCommand("ComponentOperations.NewResource", commandParams);
                NewPartObject = commandParams.CreatedObject;
                NewPartObject.Name = lbInfo.Name;
                TxApplication.ActiveSelection.SetItems(CurrentSeleciton);
            }

            if (NewPartObject != null)
            {
                // The component is connected to the database and made a logic resource before
                // CreateLogicBehavior is called on it.
                TxComponentEx.ConnectComponentToDatabase(NewPartObject);
                TxLogicResourceEx.ConnectLogicResource(NewPartObject);

                // Create a new logic behavior for the new resource.
                TxPlcLogicBehaviorCreationData param = new TxPlcLogicBehaviorCreationData(lbInfo.Name);

                TxComponent logicResource = NewPartObject as TxComponent;
                // The logic behavior takes the LB name from its creation data. The "as" cast
                // yields null if the new object is not a TxComponent.
                newObj = logicResource.CreateLogicBehavior(param);
                if (newObj != null)
                {
                    // Units are set before any variable is created, and variables are created
                    // before the body, because ImportAssignment needs the created parameters and
                    // exits.
                    SetUnitsToLB(newObj);
                    CreateAllLBVariables(newObj, lbInfo);

                    // An LB without a body still gets all its variables created; only the body
                    // import is skipped.
                    if (lbInfo.Body != null)
                        ImportLBBody(lbInfo);
                }
            }

            // A null result is not treated as an error by HandleSingleLBCreation, which still
            // records it in LBNameToLBObject.
            return newObj;
        }
        #endregion

        /// <summary>
        /// Builds a name lookup of the logic resources in the scope that already have a logic
        /// behavior. HandleSingleLBCreation uses it to detect name collisions.
        /// </summary>
        private Dictionary<string, ITxPlcLogicResource> GetSelectedScopeLogicResources()
        {
            Dictionary<string, ITxPlcLogicResource> scopeLogicResources = new Dictionary<string, ITxPlcLogicResource>();

            List<ITxObject> scopeChildren = resourceScope.GetAllDescendants(new TxTypeFilter(typeof(ITxPlcLogicResource))).ToList();

            foreach (ITxObject obj in scopeChildren)
            {
                ITxPlcLogicResource lr = obj as ITxPlcLogicResource;
                // GetAllDescendants returns nested objects too. The Collection check keeps only
                // resources directly inside the scope, so a same-named LB deeper in the tree does
                // not count as a collision.
                if (lr != null && lr.Collection == resourceScope && lr.LogicBehavior != null)
                {
                    // The indexer assignment means two existing resources with the same name do
                    // not throw. The one found later replaces the earlier one, and only that one
                    // is deleted on overwrite.
                    scopeLogicResources[lr.Name] = lr;
                }
            }

            return scopeLogicResources;
        }

        /// <summary>
        /// Decides the fate of one LB and creates it when needed. The checks run in this order:
        /// duplicate name in the input, collision with an existing resource, then plain creation.
        /// Any exception is turned into Failed status, so execute moves on to the next LB.
        /// </summary>
        private void HandleSingleLBCreation(CApLBData lbInfo, List<string> duplicateLBNames)
        {
            int entriesCount = lbInfo.Entries == null ? 0 : lbInfo.Entries.Count;
            int exitsCount = lbInfo.Exits == null ? 0 : lbInfo.Exits.Count;
            int paramsCount = lbInfo.Parameters == null ? 0 : lbInfo.Parameters.Count;
            int constsCount = lbInfo.Constants == null ? 0 : lbInfo.Constants.Count;

            string messagePrefix = string.Format("HandleSingleLBCreation('{0}') entries={1} exists={2} parameters={3} constants={4}", lbInfo.Name, entriesCount, exitsCount, paramsCount, constsCount);
            logger.LogMessage(new InformationalMessage(string.Format("+{0}", messagePrefix)));

            // Pending is set first, so an exception before any other status is set still ends as
            // Failed in the catch block.
            lbInfo.ImportStatus = CApLBImportStatusEnum.Pending;

            try
            {
                // Input duplicates are checked before scope collisions. A name repeated in the
                // input is therefore never created or overwritten, even when a resource with that
                // name already exists.
                if (duplicateLBNames.Contains(lbInfo.Name))
                {
                    lbInfo.ImportStatus = CApLBImportStatusEnum.Duplicate;
                    logger.LogMessage(new InformationalMessage(string.Format("-{0}: duplicate. ", messagePrefix)));
                }
                else if (scopeLogicResources.ContainsKey(lbInfo.Name))
                {
                    // The stored action decides the result without a dialog unless it is AskUser.
                    // In that case the dialog answer replaces the default of not overwriting.
                    bool overWrite = importToExitingLBAction == CApLBImportToExistingLBAction.OverwriteExistingLB;
                    if (importToExitingLBAction == CApLBImportToExistingLBAction.AskUser)
                    {
                        // show the user a message if he wants to overwrite the LB
                        string msg = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_COLLISION"), lbInfo.Name);
                        string title = resMgr.GetString("IMPORT_PLCOPEN_NAME");
                        // Only the Yes answer means overwrite; any other result skips the LB. The
                        // message ID lets the dialog keep a do-not-show-again choice under that
                        // key.
                        overWrite = (TxDoNotShowAgainMessageBox.Show(msg, title, LB_COLLISION_MSG_ID) == System.Windows.Forms.DialogResult.Yes);
                    }
                    if (overWrite)
                    {
                        // The existing resource is deleted before the new one is created. If
                        // CreateLB then throws, the LB is marked Failed and the deleted resource
                        // stays deleted.
                        ITxPlcLogicResource lrToDelete = scopeLogicResources[lbInfo.Name];
                        if (lrToDelete != null && lrToDelete.IsValid())
                            lrToDelete.Delete();
                        TxPlcLogicBehavior newLB = CreateLB(lbInfo);
                        // Add throws if the name is already a key. Names reaching this point are
                        // unique in the input because duplicates were filtered out above.
                        LBNameToLBObject.Add(lbInfo.Name, newLB);

                        lbInfo.ImportStatus = CApLBImportStatusEnum.Overwritten;
                        logger.LogMessage(new InformationalMessage(string.Format("-{0}: overwritten. ", messagePrefix)));
                    }
                    else//skip it
                    {
                        lbInfo.ImportStatus = CApLBImportStatusEnum.Skipped;
                        logger.LogMessage(new InformationalMessage(string.Format("-{0}: skipped. ", messagePrefix)));
                    }
                }
                else
                {
                    // No collision and no duplicate: the LB is created and marked Created, even
                    // when CreateLB returns null.
                    TxPlcLogicBehavior newLB = CreateLB(lbInfo);
                    LBNameToLBObject.Add(lbInfo.Name, newLB);

                    lbInfo.ImportStatus = CApLBImportStatusEnum.Created;
                    logger.LogMessage(new InformationalMessage(string.Format("-{0}: created. ", messagePrefix)));
                }
            }
            catch (Exception ex)
            {
                // Only the message of the exception is logged; the LB's variables and body keep
                // whatever statuses they had when it was thrown.
                lbInfo.ImportStatus = CApLBImportStatusEnum.Failed;
                logger.LogMessage(new ErrorMessage(string.Format("-{0}: failed.", messagePrefix)));
                logger.LogMessage(new ErrorMessage(ex.Message));
            }
        }

        /// <summary>
        /// Turns a variable's import status into a message from the resource set. The type name is
        /// passed as given ("Entry") for pending, succeeded and failed, and in lower case ("entry")
        /// for the other statuses.
        /// </summary>
        public string GetImportStatusMessage(CApLBDataVariable variable, CApLBVariableTypeEnum variableType)
        {
            string variableTypeStr = variableType.ToString();
            string variableLowerTypeStr = variableTypeStr.ToLower();
            string message = "";
            // The casts depend on variableType matching the variable's real class. Passing
            // Constant with a variable that is not a CApLBDataConstant throws
            // InvalidCastException.
            string valueStr = variableType == CApLBVariableTypeEnum.Constant ? ((CApLBDataConstant)variable).InitialValue : "";
            string expressionStr = "";
            if (variableType == CApLBVariableTypeEnum.Exit)
                expressionStr = ((CApLBDataExit)variable).Expression;
            else if (variableType == CApLBVariableTypeEnum.Parameter)
                expressionStr = ((CApLBDataParameter)variable).Expression;

            // Each case supplies the arguments its resource string expects. ValueNotConverted
            // quotes the value text and type, ExpressionNotValid quotes the expression stored by
            // SetExpressionToLBParameterOrExit, and TypeNotSupported quotes the type text.
            switch (variable.ImportStatus)
            {
                case CApLBImportVariableStatusEnum.Pending:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_IMPORT_PENDING"), variableTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.Duplicate:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_DUPLICATE_VARIABLE"), variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.Success:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_IMPORT_SUCCEEDED"), variableTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.ValueNotSpecified:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_VALUE_NOT_SPECIFIED"), variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.ValueNotConverted:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_VALUE_NOT_CONVERTED"), valueStr, variable.TypeString, variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.SetValueFailed:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_SET_VALUE_FAILED"), variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.ExpressionNotValid:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_EXPRESSION_NOT_VALID"), expressionStr, variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.SetExpressionFailed:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_SET_EXPRESSION_FAILED"), variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.SetIndexFailed:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_SET_INDEX_FAILED"), variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.TypeNotSupported:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_TYPE_NOT_SUPPORTED"), variable.TypeString, variableLowerTypeStr, variable.Name);
                    break;
                case CApLBImportVariableStatusEnum.Failed:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_VARIABLE_IMPORT_FAILED"), variableTypeStr, variable.Name);
                    break;
                // A status without a case throws instead of returning an empty message, so adding
                // a status value requires adding a case here.
                default:
                    {
                        string str = "Unknown CApLBImportVariableStatusEnum.{0} constant.";
                        str = string.Format(str, variable.ImportStatus.ToString());
                        throw new Exception(str);
                    }
            }

            return message;
        }

        /// <summary>
        /// Same lookup for the body status. Only LanguageNotSupported formats an argument, the
        /// language name; the other cases return the resource text as it is.
        /// </summary>
        public string GetImportStatusMessage(CApLBBody body)
        {
            string message = "";
            switch (body.ImportStatus)
            {
                case CApLBImportBodyStatusEnum.Pending:
                    message = resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_IMPORT_PENDING");
                    break;
                case CApLBImportBodyStatusEnum.LanguageNotSupported:
                    message = string.Format(resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_LANGUAGE_NOT_SUPPORTED"), body.Language.ToString());
                    break;
                case CApLBImportBodyStatusEnum.ParsingFailed:
                    message = resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_PARSING_FAILED");
                    break;
                case CApLBImportBodyStatusEnum.Success:
                    message = resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_IMPORT_SUCCEEDED");
                    break;
                case CApLBImportBodyStatusEnum.ValidationFailed:
                    message = resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_OPERAND_OR_EXPRESSION_NOT_VALID");;
                    break;
                case CApLBImportBodyStatusEnum.SetExpressionFailed:
                    message = resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_SET_EXPRESSION_FAILED");
                    break;
                case CApLBImportBodyStatusEnum.SetIndexFailed:
                    message = resMgr.GetString("IMPORT_PLCOPEN_LB_BODY_SET_INDEX_FAILED");
                    break;
                default:
                    {
                        string str = "Unknown CApLBImportBodyStatusEnum.{0} constant.";
                        str = string.Format(str, body.ImportStatus.ToString());
                        throw new Exception(str);
                    }
            }

            return message;
        }

        /// <summary>
        /// Collects messages for the parts of a partially imported LB that did not import, going
        /// through entries, exits, parameters, constants and then the body. An LB that is not
        /// partially imported gives an empty list.
        /// </summary>
        public List<string> GetImportErrors(CApLBData lbInfo, bool stopOnFirstError)
        {
            List<string> errors = new List<string>();
            bool isImportFailed = false;

            // Fully imported and fully failed LBs both skip this block, depending on what
            // IsPartiallyImported returns.
            if (lbInfo.IsPartiallyImported())
            {
                if (lbInfo.Entries != null && lbInfo.Entries.Count > 0)
                {
                    // The assignment inside the condition records whether the current item failed.
                    // With stopOnFirstError and entries [ok, bad, bad], index 1 adds one message
                    // and the loop stops; the later loops and the body check do not run either,
                    // because the flag stays true.
                    for (int i = 0; i < lbInfo.Entries.Count && !(stopOnFirstError && isImportFailed); i++)
                    {
                        if (isImportFailed = !lbInfo.Entries[i].IsImported())
                        {
                            errors.Add(GetImportStatusMessage(lbInfo.Entries[i], CApLBVariableTypeEnum.Entry));
                        }
                    }
                }

                if (lbInfo.Exits != null && lbInfo.Exits.Count > 0)
                {
                    for (int i = 0; i < lbInfo.Exits.Count && !(stopOnFirstError && isImportFailed); i++)
                    {
                        if (isImportFailed = !lbInfo.Exits[i].IsImported())
                        {
                            errors.Add(GetImportStatusMessage(lbInfo.Exits[i], CApLBVariableTypeEnum.Exit));
                        }
                    }
                }

                if (lbInfo.Parameters != null && lbInfo.Parameters.Count > 0)
                {
                    for (int i = 0; i < lbInfo.Parameters.Count && !(stopOnFirstError && isImportFailed); i++)
                    {
                        if (isImportFailed = !lbInfo.Parameters[i].IsImported())
                        {
                            errors.Add(GetImportStatusMessage(lbInfo.Parameters[i], CApLBVariableTypeEnum.Parameter));
                        }
                    }
                }

                if (lbInfo.Constants != null && lbInfo.Constants.Count > 0)
                {
                    for (int i = 0; i < lbInfo.Constants.Count && !(stopOnFirstError && isImportFailed); i++)
                    {
                        if (isImportFailed = !lbInfo.Constants[i].IsImported())
                        {
                            errors.Add(GetImportStatusMessage(lbInfo.Constants[i], CApLBVariableTypeEnum.Constant));
                        }
                    }
                }

                // The body is checked only when gathering all errors or when no variable failed,
                // which keeps stopOnFirstError down to one message.
                if (lbInfo.Body != null && (!stopOnFirstError || !isImportFailed))
                {
                    if (isImportFailed = lbInfo.Body.HasImportFailed())
                    {
                        errors.Add(GetImportStatusMessage(lbInfo.Body));
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// This method creates the LBs given to the constructor, each LR program is created with all its variables, the body is also created as long as a ST language is supported
        /// </summary>
        public void execute()
        {
            // Result lists are recreated on each call, and the property getters return views of
            // these lists.
            this.duplicateLBs = new List<string>();
            createdLBs = new List<string>();
            overwrittenLBs = new List<string>();
            skippedLBs = new List<string>();
            failedLBs = new List<string>();
            partiallyImportedLBs = new Dictionary<string, List<string>>();

            // The scope is read once per run. A resource created during this run is not in the
            // snapshot, so later LBs are compared only with resources that existed before the run.
            scopeLogicResources = GetSelectedScopeLogicResources();
            LBNameToLBObject = new Dictionary<string, TxPlcLogicBehavior>();

            // Prepare list of duplicate LB names.
            List<string> duplicateLBs = new List<string>();
            List<string> lbNames = new List<string>(); //Holds all names that were tried to be create(or duplicate).
            // A name goes into duplicateLBs from its second occurrence on. Names [A, B, A, A] give
            // [A, A], and HandleSingleLBCreation then marks all three A entries Duplicate.
            foreach (CApLBData lb in originalLBs)
            {
                if (lbNames.Contains(lb.Name))
                {
                    duplicateLBs.Add(lb.Name);
                }
                else
                {
                    lbNames.Add(lb.Name);
                }
            }

            // for each LB in the file create it:
            foreach (CApLBData lb in originalLBs)
            {
                // Each LB is handled on its own, and exceptions inside are caught there, so one
                // bad LB does not stop the rest.
                HandleSingleLBCreation(lb, duplicateLBs);

                // Pending is not handled here. An LB left Pending would reach the default branch
                // and stop the whole run with an exception.
                switch (lb.ImportStatus)
                {
                    case CApLBImportStatusEnum.Duplicate:
                        this.duplicateLBs.Add(lb.Name);
                        break;
                    case CApLBImportStatusEnum.Created:
                        createdLBs.Add(lb.Name);
                        break;
                    case CApLBImportStatusEnum.Overwritten:
                        overwrittenLBs.Add(lb.Name);
                        break;
                    case CApLBImportStatusEnum.Skipped:
                        skippedLBs.Add(lb.Name);
                        break;
                    case CApLBImportStatusEnum.Failed:
                        failedLBs.Add(lb.Name);
                        break;
                    default:
                        {
                            string str = "Unknown CApLBImportStatusEnum.{0} constant.";
                            str = string.Format(str, lb.ImportStatus.ToString());
                            throw new Exception(str);
                        }
                }

                // The partial check runs after the status switch. An LB counted as created or
                // overwritten can also be listed as partially imported with all its error
                // messages.
                if (lb.IsPartiallyImported())
                {
                    logger.LogMessage(new WarningMessage(string.Format("Logic resource '{0}' was partially imported. ", lb.Name)));

                    bool stopOnFirstError = false;
                    partiallyImportedLBs.Add(lb.Name, GetImportErrors(lb, stopOnFirstError));
                }
            }

            // Only the duplicate list is sorted; the other lists keep input order.
            this.duplicateLBs.Sort();

            // Clears the state stored for the collision dialog under this message ID when the run
            // ends.
            TxDoNotShowThisMessageAgainMessageBoxEx.CleanRegistry(LB_COLLISION_MSG_ID);
        }
    }
}
