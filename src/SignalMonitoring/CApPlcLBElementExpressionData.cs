/*
 * Wraps a PLC expression that belongs to a logic behavior element (an exit, parameter or action)
 * of a PLC logic resource, and keeps the data needed to name it and to re-read it from the
 * element. The constructor works out the element kind from the interfaces the element implements.
 * It then wraps the UI properties with the resource. Last, it walks the expression tree and adds a
 * child for each logic behavior element that a function leaf references. Path builds a four-part
 * quoted name from the resource, the element category, the element name and the expression label,
 * and gives an empty string after ClearPath or when data is missing. GetSourceExpression
 * dispatches first on the element kind and then on ExpressionType to fetch the live expression
 * from the element. RegisterForEvents ties resource renames to a Path change notification.
 */
using System.Collections.Generic;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

using EngineeringInternalExtension;

namespace SolroTor.SignalMonitoring
{
    /// <summary>
    /// Logic behavior element expression data
    /// </summary>
    public class CApPlcLBElementExpressionData : CApPlcExpressionData
    {
        /// <summary>
        /// Type of PLC expression supported for path
        /// </summary>
        public enum ExpressionType
        {
            /// <summary>
            /// Selects which of the element's expressions this data stands for; exits read only
            /// ValueExpression, IfCondition and StopCondition, actions read a subset that depends
            /// on the action class, and parameters ignore it, so unsupported combinations make
            /// GetSourceExpression return null.
            /// </summary>
            ValueExpression = 0,
            IfCondition,
            StopCondition,
            VelocityExpression,
            TargetVelocityExpression,
            AccelerationExpression,
            ExpressionTargetVelocity,
            DecelerationExpression,
            TargetVelocityDirectionExpression,
            JointValueExpression,
        }

        /// <summary>
        /// Type of LB element
        /// </summary>
        public enum LbElementType
        {
            /// <summary>
            /// Set only by the constructor; an element that implements none of the three interfaces
            /// leaves the property at its default value, Exit.
            /// </summary>
            Exit = 0,
            Parameter,
            Action
        }

        /// <summary>
        /// Set to true by the constructor and to false by ClearPath, and nothing here sets it back,
        /// so once cleared Path stays empty for the life of the object.
        /// </summary>
        private bool _isPathValid;

        #region Public Properties

        /// <summary>
        /// Expected PLC Resource
        /// </summary>
        public ITxPlcLogicResource Resource { get; private set; }

        /// <summary>
        /// Expected PLC LB element
        /// </summary>
        public ITxPlcLogicBehaviorElement Element { get; private set; }

        /// <summary>
        /// Type of expression
        /// </summary>
        public ExpressionType Type { get; private set; }

        /// <summary>
        /// Type of LB element containing expression
        /// </summary>
        public LbElementType ElementType { get; private set; }

        /// <summary>
        /// Valid data path to element
        /// Will return empty string if data is inconsistent/invalid
        /// </summary>
        public override string Path
        {
            // Recomputed on every read, so resource renames show up without storing anything. For
            // a resource named R, the result is "R"."<category label>"."<element
            // name>"."<expression label>", with each part in double quotes and the parts joined by
            // dots.
            get
            {
                string path = string.Empty;

                // The resource and its logic behavior must be non-null and report valid. The
                // element is only null-checked; a failing read of its name is handled further
                // down.
                if (_isPathValid &&
                    Resource != null && Resource.IsValid() &&
                    Resource.LogicBehavior != null && Resource.LogicBehavior.IsValid() &&
                    Element != null)
                {
                    string elementCathegory = string.Empty;
                    switch (ElementType)
                    {
                        case LbElementType.Exit:
                            elementCathegory = SignalMonitoringResources.LB_ELEMENTS_CATEGORY_EXITS;
                            break;
                        case LbElementType.Parameter:
                            elementCathegory = SignalMonitoringResources.LB_ELEMENTS_CATEGORY_PARAMETERS;
                            break;
                        case LbElementType.Action:
                            elementCathegory = SignalMonitoringResources.LB_ELEMENTS_CATEGORY_ACTIONS;
                            break;
                    }

                    string expressionCathegory = string.Empty;
                    // ExpressionType values without a case here leave the label empty, and the
                    // check before formatting then makes the whole path empty.
                    switch (Type)
                    {
                        case ExpressionType.ValueExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_VALUE_EXPRESSION;
                            break;
                        case ExpressionType.IfCondition:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_IF_CONDITION;
                            break;
                        case ExpressionType.StopCondition:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_DELAY_EXIT;
                            break;
                        case ExpressionType.VelocityExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_VELOCITY_EXPRESSION;
                            break;
                        case ExpressionType.TargetVelocityExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_TARGETVELOCITY_EXPRESSION;
                            break;
                        case ExpressionType.AccelerationExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_ACCELERATION_EXPRESSION;
                            break;
                        case ExpressionType.DecelerationExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_DECLARATION_EXPRESSION;
                            break;
                        case ExpressionType.TargetVelocityDirectionExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_TARGETVELOCITYDIRECTION_EXPRESSION;
                            break;
                        case ExpressionType.JointValueExpression:
                            expressionCathegory = SignalMonitoringResources.LB_ELEMENTS_EXPRESSION_JOINTVALUE_EXPRESSION;
                            break;
                    }

                    string elementName = "";
                    // An exception while reading the element name is swallowed and leaves an empty
                    // name. The path is still produced, with "" as its third segment.
                    try
                    {
                        elementName = Element.Name;
                    }
                    catch
                    {
                        elementName = "";
                    }

                    // Both labels are required; if either is empty the getter returns string.Empty
                    // rather than a partial path.
                    if (!string.IsNullOrEmpty(expressionCathegory) && !string.IsNullOrEmpty(elementCathegory))
                    {
                        path = string.Format("\"{0}\".\"{1}\".\"{2}\".\"{3}\"", Resource.Name, elementCathegory, elementName, expressionCathegory);
                    }
                }
                return path;
            }
            set
            {
                // Only forwards the value to the base property; the getter above never reads it
                // and always rebuilds the path.
                base.Path = value;
            }
        }
    
        /// <summary>
        /// Checks if element is valid 
        /// </summary>
        private bool IsElementValid
        {
            // Probes Name, Description, Highlighted and HardwareType, and reports false if any
            // read throws. A null Element also lands in the catch, through the resulting
            // exception, and gives false.
            get
            {
                bool res = true;
                try
                {
                    string _name = Element.Name;
                    string _description = Element.Description;
                    bool _highlighted = Element.Highlighted;
                    TxPlcHardwareType _type = Element.HardwareType;
                }
                catch
                {
                    res = false;
                }

                return res;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// CApPlcLBElementExpressionData ctor
        /// </summary>
        /// <param name="expression">Element expression</param>
        /// <param name="resource">Element Resource</param>
        /// <param name="element">LB element</param>
        /// <param name="type">Type of expression</param>
        public CApPlcLBElementExpressionData(TxPlcExpression expression, ITxPlcLogicResource resource, ITxPlcLogicBehaviorElement element, ExpressionType type) : base(expression)
        {
            // Resource must be assigned before DecorateUIExpressionProperties runs, because the
            // wrappers it builds capture the resource.
            Resource = resource;
            Element = element;
            Type = type;
            _isPathValid = true;
            // The checks run in order, so an element implementing several of these interfaces is
            // classed by the first match.
            if (element is ITxPlcLogicBehaviorExit)
            {
                ElementType = LbElementType.Exit;
            }
            else if (element is ITxPlcLogicBehaviorParameter)
            {
                ElementType = LbElementType.Parameter;
            }
            else if (element is ITxPlcLogicBehaviorAction)
            {
                ElementType = LbElementType.Action;
            }

            DecorateUIExpressionProperties();
            // Runs after decoration. The children it adds get their LB UI properties when they are
            // created, so they do not depend on the decoration loop.
            UpdateFunctionOperandsData(this);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Updates signal expression
        /// </summary>
        public override void UpdatePlcExpression(TxPlcExpression newExpression)
        {
            // The base replaces the expression, and the UI properties of this data and its direct
            // children are wrapped again with the resource. Function operands are not expanded
            // again here, unlike in the constructor.
            base.UpdatePlcExpression(newExpression);
            DecorateUIExpressionProperties();
        }

        /// <summary>
        /// Register for events
        /// </summary>
        public override void RegisterForEvents()
        {
            // Needs a non-null Resource. UnregisterForEvents detaches only while the resource
            // still reports valid.
            Resource.NameChanged += Resource_NameChanged;
        }

        /// <summary>
        /// Unregister event handlers
        /// </summary>
        public override void UnregisterForEvents()
        {
            if (Resource != null && Resource.IsValid())
            {
                Resource.NameChanged -= Resource_NameChanged;
            }
        }

        /// <summary>
        /// Returns source expression depending on selected expression type
        /// </summary>
        /// <returns></returns>
        public TxPlcExpression GetSourceExpression()
        {
            // Returns null when the element fails IsElementValid, when the cast for the stored
            // ElementType fails, or when the element kind has no expression for the stored Type.
            TxPlcExpression expression = null;

            // Checks that the element's basic properties can be read before it is cast and its
            // expression properties are read.
            if (IsElementValid)
            {
                switch (ElementType)
                {
                    case LbElementType.Exit:
                        ITxPlcLogicBehaviorExit exit = Element as ITxPlcLogicBehaviorExit;
                        if (exit != null)
                        {
                            expression = GetExitSourceExpression(exit);
                        }
                        break;
                    case LbElementType.Parameter:
                        ITxPlcLogicBehaviorParameter parameter = Element as ITxPlcLogicBehaviorParameter;
                        if (parameter != null)
                        {
                            expression = GetParameterSourceExpression(parameter);
                        }
                        break;
                    case LbElementType.Action:
                        ITxPlcLogicBehaviorAction action = Element as ITxPlcLogicBehaviorAction;
                        if (action != null)
                        {
                            expression = GetActionSourceExpression(action);
                        }
                        break;
                }
            }

            return expression;
        }

        /// <summary>
        /// Makes path invalid
        /// </summary>
        public void ClearPath()
        {
            // Raises no property-changed notification, so bound views see the empty Path only on
            // their next read.
            _isPathValid = false;
        }

        /// <summary>
        /// Returns true if expressions have the same signal
        /// </summary>
        /// <param name="other">Other LB element expression</param>
        public override bool ReferencedEntityEquals(CApPlcExpressionData other)
        {
            // Compares the resource and the element by reference and ignores Type. Two data
            // objects for different expressions of the same element therefore count as equal.
            CApPlcLBElementExpressionData otherSignalData = other as CApPlcLBElementExpressionData;

            if (otherSignalData != null &&
                Resource == otherSignalData.Resource &&
                Element == otherSignalData.Element)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates child references for function operand
        /// </summary>
        /// <param name="expressionData">Expression data</param>
        public override void UpdateFunctionOperandsData(CApPlcExpressionData expressionData)
        {
            // Only leaves are examined. A node with children just recurses into them, and the
            // node's own expression is not checked for functions.
            if (expressionData.ExpressionChildren != null && expressionData.ExpressionChildren.Count > 0)
            {
                foreach (CApPlcExpressionData child in expressionData.ExpressionChildren)
                {
                    UpdateFunctionOperandsData(child);
                }
            }
            else
            {
                // For a leaf that is a function, each logic behavior element it references becomes
                // a new child of that leaf.
                if (TxPlcExpressionEx.IsFunction(expressionData.PlcExpression))
                {

                    // Needs a resource with a logic behavior to resolve element references;
                    // otherwise the leaf gets no children.
                    if (Resource != null && Resource.LogicBehavior != null)
                    {
                        // The elements are resolved against this data's Resource.LogicBehavior,
                        // even when the node being processed is a descendant.
                        List<ITxPlcLogicBehaviorElement> lbElements = TxPlcExpressionEx.GetLogicBehaviorElementsFromExpression(expressionData.PlcExpression, Resource.LogicBehavior);
                        foreach (ITxPlcLogicBehaviorElement element in lbElements)
                        {
                            // Elements for which no expression can be created are skipped without
                            // error.
                            TxPlcExpression plcExpression = CApPlcSignalMonitoringUtils.CreateLBElementExpression(element);
                            if (plcExpression != null)
                            {
                                // The child is a plain CApPlcExpressionData, not an LB element
                                // data. Its UI properties are wrapped with the resource and it is
                                // linked to its parent before it is added. Children added here are
                                // not expanded further.
                                CApPlcExpressionData childLBExpressionData = new CApPlcExpressionData(plcExpression);
                                childLBExpressionData.UIExpressionProperties = new CApUILBElementExpressionProperties(childLBExpressionData.UIExpressionProperties, childLBExpressionData.PlcExpression, Resource);
                                childLBExpressionData.ParentData = expressionData;
                                expressionData.ExpressionChildren.Add(childLBExpressionData);
                            }
                        }
                    }
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Handles name changed event
        /// </summary>
        private void Resource_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            // Path includes Resource.Name, so a rename changes the value bound views show.
            NotifyPropertyChanged("Path");
        }

        /// <summary>
        /// Gets exit source expression
        /// </summary>
        /// <param name="exit">Exit</param>
        /// <returns>Source expression on success, null otherwise</returns>
        private TxPlcExpression GetExitSourceExpression(ITxPlcLogicBehaviorExit exit)
        {
            TxPlcExpression expression = null;

            // Reading from a logic behavior locked with a password raises
            // TxLogicBehaviorLockedWithPasswordException. It is swallowed, so the caller gets null
            // just as for an unsupported Type.
            try
            {
                switch (Type)
                {
                    case ExpressionType.ValueExpression:
                        expression = exit.Expression;
                        break;
                    case ExpressionType.IfCondition:
                        expression = exit.IfCondition;
                        break;
                    case ExpressionType.StopCondition:
                        expression = exit.StopCondition;
                        break;
                }
            }
            catch (TxLogicBehaviorLockedWithPasswordException)
            {
            }

            return expression;
        }

        /// <summary>
        /// Gets parameter source expression
        /// </summary>
        /// <returns>Source expression on success, null otherwise</returns>
        private TxPlcExpression GetParameterSourceExpression(ITxPlcLogicBehaviorParameter parameter)
        {
            // Only the two concrete parameter classes below yield an expression, and Type is not
            // consulted: every Type returns the same Expression property.
            TxPlcExpression expression = null;

            if (parameter is TxPlcLogicBehaviorExpressionValueParameter)
            {
                TxPlcLogicBehaviorExpressionValueParameter expressionValueParameter = parameter as TxPlcLogicBehaviorExpressionValueParameter;
                expression = expressionValueParameter.Expression;
            }
            else if (parameter is TxPlcLogicBehaviorInternalExitParameter)
            {
                TxPlcLogicBehaviorInternalExitParameter internalExitValueParameter = parameter as TxPlcLogicBehaviorInternalExitParameter;
                expression = internalExitValueParameter.Expression;
            }

            return expression;
        }

        /// <summary>
        /// Gets action source expression
        /// </summary>
        /// <returns>Source expression on success, null otherwise</returns>
        private TxPlcExpression GetActionSourceExpression(ITxPlcLogicBehaviorAction action)
        {
            TxPlcExpression expression = null;

            // Each action class answers a different set of Types. For example, a
            // TxPlcLogicBehaviorMoveJointToValueAction returns its ValueExpression property for
            // JointValueExpression but its Expression property for ValueExpression.
            // TargetVelocityDirectionExpression is answered only by
            // TxPlcLogicBehaviorJointAccelerationControlledAction.
            if (action is TxPlcLogicBehaviorMoveJointAction)
            {
                TxPlcLogicBehaviorMoveJointAction moveJointAction = action as TxPlcLogicBehaviorMoveJointAction;
                switch (Type)
                {
                    case ExpressionType.ValueExpression:
                        expression = moveJointAction.Expression;
                        break;
                    case ExpressionType.VelocityExpression:
                        expression = moveJointAction.VelocityExpression;
                        break;
                }
            }
            else if (action is TxPlcLogicBehaviorMoveToPoseAction)
            {
                TxPlcLogicBehaviorMoveToPoseAction moveToPoseAction = action as TxPlcLogicBehaviorMoveToPoseAction;
                switch (Type)
                {
                    case ExpressionType.ValueExpression:
                        expression = moveToPoseAction.Expression;
                        break;
                    case ExpressionType.VelocityExpression:
                        expression = moveToPoseAction.VelocityExpression;
                        break;
                }
            }
            else if (action is TxPlcLogicBehaviorJointVelocityControlledAction)
            {
                TxPlcLogicBehaviorJointVelocityControlledAction jointVelocityControlledAction = action as TxPlcLogicBehaviorJointVelocityControlledAction;
                switch (Type)
                {
                    case ExpressionType.ValueExpression:
                        expression = jointVelocityControlledAction.Expression;
                        break;
                    case ExpressionType.AccelerationExpression:
                        expression = jointVelocityControlledAction.AccelerationExpression;
                        break;
                    case ExpressionType.DecelerationExpression:
                        expression = jointVelocityControlledAction.DecelerationExpression;
                        break;
                    case ExpressionType.TargetVelocityExpression:
                        expression = jointVelocityControlledAction.TargetVelocityExpression;
                        break;
                }
            }
            else if (action is TxPlcLogicBehaviorJointAccelerationControlledAction)
            {
                TxPlcLogicBehaviorJointAccelerationControlledAction jointAccelerationControlledAction = action as TxPlcLogicBehaviorJointAccelerationControlledAction;
                switch (Type)
                {
                    case ExpressionType.ValueExpression:
                        expression = jointAccelerationControlledAction.Expression;
                        break;
                    case ExpressionType.AccelerationExpression:
                        expression = jointAccelerationControlledAction.AccelerationExpression;
                        break;
                    case ExpressionType.DecelerationExpression:
                        expression = jointAccelerationControlledAction.DecelerationExpression;
                        break;
                    case ExpressionType.TargetVelocityDirectionExpression:
                        expression = jointAccelerationControlledAction.TargetVelocityDirectionExpression;
                        break;
                }
            }
            else if (action is TxPlcLogicBehaviorMoveJointToValueAction)
            {
                TxPlcLogicBehaviorMoveJointToValueAction moveJointToValueAction = action as TxPlcLogicBehaviorMoveJointToValueAction;
                switch (Type)
                {
                    case ExpressionType.ValueExpression:
                        expression = moveJointToValueAction.Expression;
                        break;
                    case ExpressionType.JointValueExpression:
                        expression = moveJointToValueAction.ValueExpression;
                        break;
                    case ExpressionType.AccelerationExpression:
                        expression = moveJointToValueAction.AccelerationExpression;
                        break;
                    case ExpressionType.DecelerationExpression:
                        expression = moveJointToValueAction.DecelerationExpression;
                        break;
                    case ExpressionType.TargetVelocityExpression:
                        expression = moveJointToValueAction.TargetVelocityExpression;
                        break;
                }
            }
            else if (action is TxPlcLogicBehaviorJumpJointAction)
            {
                TxPlcLogicBehaviorJumpJointAction jumpJointAction = action as TxPlcLogicBehaviorJumpJointAction;
                if (jumpJointAction != null)
                {
                    switch (Type)
                    {
                        case ExpressionType.ValueExpression:
                            expression = jumpJointAction.Expression;
                            break;
                        case ExpressionType.JointValueExpression:
                            expression = jumpJointAction.ValueExpression;
                            break;
                    }
                }
            }

            return expression;
        }

        /// <summary>
        /// Wraps the current UI properties of this data and of its direct children only; deeper
        /// descendants keep whatever UI properties they already had.
        /// </summary>
        protected void DecorateUIExpressionProperties()
        {
            _uIExpressionProperties = new CApUILBElementExpressionProperties(_uIExpressionProperties, _expression, Resource);
            foreach (CApPlcExpressionData child in ExpressionChildren)
            {
                child.UIExpressionProperties = new CApUILBElementExpressionProperties(child.UIExpressionProperties, child.PlcExpression, Resource);
            }
        }

        #endregion Private Methods
    }
}
