using System;
using System.Collections.Generic;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using CPlcEntryTypes = Tecnomatix.Engineering.PrivateImplementationDetails;

namespace SolroTor.SignalMonitoring
{
    /// <summary>
    /// This class is the data model of the PLC expression content of the PLC signal monitoring window.
    /// It holds all the data which will be shown in the PLC signal monitoring window.
    /// </summary>
    public class CApPlcExpressionDataModel
    {
        public System.Collections.ObjectModel.ObservableCollection<CApPlcExpressionData> Data { get; set; }
        private List<CApPlcExpressionData> m_updateDataList = new List<CApPlcExpressionData>();

        /// <summary>
        /// C'tor.
        /// </summary>
        public CApPlcExpressionDataModel()
        {
            Data = new System.Collections.ObjectModel.ObservableCollection<CApPlcExpressionData>();
        }

        /// <summary>
        /// This method updates the expressions value and sets the new value to the expressions PLC state and to the EvaluatedState.
        /// In case the expression holds references on further objects the referenced objects value will be also updated and monitored.
        /// If any value is changed the changed expressions will be added to the update data list.
        /// </summary>
        /// <returns>A list with all the data which has changed.</returns>
        public List<CApPlcExpressionData> UpdateExpressionsAndValues()
        {
            m_updateDataList.Clear();

            // As flows in PLC can be cycled, in the update process we need to make sure each element is updated only once.
            // We achieve it by resetting the evaluation lock in multiple iterations.

            foreach (CApPlcExpressionData data in Data)
            {
                resetEvaluationLock(data);
            }

            foreach (CApPlcExpressionData data in Data)
            {
                isDataUpdated(data);
            }

            return m_updateDataList;
        }

        /// <summary>
        /// Expands or collapses an expression node.
        /// </summary>
        /// <param name="itemData">The node which should be expanded or collapsed.</param>
        /// <param name="isCollapsed">A bool value indicating if the node will be collapsed or expanded.</param>
        public void SetIsCollapsed(CApPlcExpressionData itemData, bool isCollapsed)
        {
            itemData.IsCollapsed = isCollapsed;
        }


        /// <summary>
        /// The method creates data for all the PLC expression entries of a module
        /// </summary>
        /// <param name="module">A reference to the module</param>
        /// <returns></returns>
        public List<CApPlcExpressionData> CreateData(ITxPlcModule module)
        {
            List<CApPlcExpressionData> itemList = new List<CApPlcExpressionData>();

            foreach (ITxPlcModuleEntry entry in module.PlcEntries)
            {
                var plcSignalEntry = entry as CPlcEntryTypes.TxPlcModuleExpression;
                if (plcSignalEntry != null)
                {
                    CApPlcSignalExpressionData newData = new CApPlcSignalExpressionData(module, plcSignalEntry);
                    itemList.Add(newData);
                }
            }
            return itemList;
        }

        /// <summary>
        /// The method creates data for an Entry
        /// </summary>
        /// <param name="module">A reference to the module</param>
        /// <param name="entryId">Unique id of the Entry</param>
        /// <returns></returns>
        public CApPlcExpressionData CreateData(ITxPlcModule module, string entryId)
        {
            CApPlcExpressionData expressionData = null;

            foreach (ITxPlcModuleEntry entry in module.PlcEntries)
            {
                if (entry.UniqueId == entryId)
                {
                    var plcSignalEntry = entry as CPlcEntryTypes.TxPlcModuleExpression;
                    if (plcSignalEntry != null)
                    {
                        expressionData = new CApPlcSignalExpressionData(module, plcSignalEntry);
                    }
                }
            }

            return expressionData;
        }

        /// <summary>
        /// Creates data for specified Logic Resource
        /// </summary>
        /// <param name="logicResource">a Logic Resource.</param>
        /// <returns>a list of top-level data that was created for LR (Exits, Parameters)</returns>
        public List<CApPlcExpressionData> CreateData(ITxPlcLogicResource logicResource)
        {
            List<CApPlcExpressionData> itemList = new List<CApPlcExpressionData>();
            foreach (ITxPlcLogicBehaviorExit exit in logicResource.LogicBehavior.Exits)
            {
                itemList.AddRange(CreateLbExitData(logicResource, exit));
            }
            foreach (ITxPlcLogicBehaviorParameter parameter in logicResource.LogicBehavior.Parameters)
            {
                CApPlcExpressionData expression = CreateLbParameterData(logicResource, parameter);
                if (expression != null)
                {
                    itemList.Add(expression);
                }
            }
            return itemList;
        }

        /// <summary>
        /// Creates data for the behavior elements of a specified Logic Behavior.
        /// </summary>
        /// <param name="logicResource">a Logic Resource.</param>
        /// <param name="name">A name of the behavior element.</param>
        /// <param name="lbElementType">A type of the behavior element (exit, parameter or action).</param>
        /// <returns></returns>
        public List<CApPlcExpressionData> CreateData(ITxPlcLogicResource logicResource, string name, CApPlcLBElementExpressionData.LbElementType lbElementType)
        {
            List<CApPlcExpressionData> itemList = new List<CApPlcExpressionData>();
            switch (lbElementType)
            {
                case CApPlcLBElementExpressionData.LbElementType.Exit:
                    ITxPlcLogicBehaviorExit exit = null;

                    foreach (ITxPlcLogicBehaviorExit currentExit in logicResource.LogicBehavior.Exits)
                    {
                        if (currentExit.Name == name)
                        {
                            exit = currentExit;
                        }
                    }

                    if (exit != null)
                    {
                        itemList.AddRange(CreateLbExitData(logicResource, exit));
                    }
                    break;
                case CApPlcLBElementExpressionData.LbElementType.Parameter:
                    ITxPlcLogicBehaviorParameter parameter = null;
                    foreach (ITxPlcLogicBehaviorParameter currentParameter in logicResource.LogicBehavior.Parameters)
                    {
                        if(currentParameter.Name == name)
                        {
                            parameter = currentParameter;
                        }
                    }
                    if (parameter != null)
                    {
                        CApPlcExpressionData expression = CreateLbParameterData(logicResource, parameter);
                        if(expression != null)
                        {
                            itemList.Add(expression);
                        }
                    }
                    break;
                case CApPlcLBElementExpressionData.LbElementType.Action:
                    ITxPlcLogicBehaviorAction action = null;
                    foreach (ITxPlcLogicBehaviorAction currentAction in logicResource.LogicBehavior.Actions)
                    {
                        if (currentAction.Name == name)
                        {
                            action = currentAction;
                        }
                    }
                    if (action != null)
                    {
                        itemList.AddRange(CreateLbActionData(logicResource, action));
                    }
                    break;
            }

            return itemList;
        }

        /// <summary>
        /// This method filters out the expression if it already exists in the expression data model.
        /// </summary>
        /// <param name="expressionData">The expression which should be filtered.</param>
        /// <returns>A list with the filtered out expressions.</returns>
        public List<CApPlcExpressionData> FilterExistingExpressions(CApPlcExpressionData expressionData)
        {
            List<CApPlcExpressionData> localDataModel = new List<CApPlcExpressionData>();
            localDataModel.Add(expressionData);
            return FilterExistingExpressions(localDataModel);
        }

        public List<CApPlcExpressionData> FilterExistingExpressions(List<CApPlcExpressionData> expressionList)
        {
            List<CApPlcExpressionData> filteredExpressions = new List<CApPlcExpressionData>();
            foreach (CApPlcExpressionData expression in expressionList)
            {
                if (!ContainsReferencedEntity(expression))
                {
                    filteredExpressions.Add(expression);
                }
            }
            return filteredExpressions;
        }

        /// <summary>
        /// resets all evaluation locks of an expression node and of all children nodes. 
        /// </summary>
        /// <param name="exprData">The node.</param>
        private void resetEvaluationLock(CApPlcExpressionData exprData)
        {
            if (exprData.ExpressionChildren.Count > 0)
            {
                foreach (CApPlcExpressionData childExpr in exprData.ExpressionChildren)
                {
                    resetEvaluationLock(childExpr);
                }
            }

            exprData.PlcExpression.EvaluationLock = false;
        }

        /// <summary>
        /// This method checks if the expression itself or all the expression children have changed. 
        /// If they have changed the data will be added to the update data list.
        /// </summary>
        /// <param name="exprData">The data which should be checked.</param>
        /// <returns>True if some expression in the tree expression data has changed.</returns>
        private bool isDataUpdated(CApPlcExpressionData exprData)
        {
            bool isUpdated = false;
            if (exprData.ExpressionChildren.Count > 0)
            {
                foreach (CApPlcExpressionData childExpr in exprData.ExpressionChildren)
                {
                    isUpdated = isDataUpdated(childExpr) || isUpdated;
                }
            }

            isUpdated = CheckIfChanged(exprData) || isUpdated;

            if (isUpdated)
            {
                exprData.UpdatePlcExpressionState();
                m_updateDataList.Add(exprData);
            }

            return isUpdated;
        }

        /// <summary>
        /// This method checks if the expression has changed.
        /// </summary>
        /// <param name="exprData">The expression which should be checked.</param>
        /// <returns>A bool value indicating if the expression has changed.</returns>
        private bool CheckIfChanged(CApPlcExpressionData exprData)
        {
            string newValue = CApPlcSignalMonitoringUtils.GetExpressionValue(exprData.PlcExpression);
            if (newValue != exprData.Value)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// This method creates the PLC expressions for a Logic Behavior Exit expression.
        /// </summary>
        /// <param name="lb">a Logic Resource</param>
        /// <param name="exit">a Logic Behavior Exit element</param>
        /// <returns></returns>
        private List<CApPlcExpressionData> CreateLbExitData(ITxPlcLogicResource lb, ITxPlcLogicBehaviorExit exit)
        {
            List<CApPlcExpressionData> itemList = new List<CApPlcExpressionData>();
            if (exit.Expression != null && !string.IsNullOrEmpty(exit.Expression.ExpressionString))
            {
                CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(exit.Expression, lb, exit, CApPlcLBElementExpressionData.ExpressionType.ValueExpression);
                itemList.Add(newData);
            }

            if (exit.IfCondition != null && !string.IsNullOrEmpty(exit.IfCondition.ExpressionString))
            {
                CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(exit.IfCondition, lb, exit, CApPlcLBElementExpressionData.ExpressionType.IfCondition);
                itemList.Add(newData);
            }

            if (exit.StopCondition != null && !string.IsNullOrEmpty(exit.StopCondition.ExpressionString))
            {
                CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(exit.StopCondition, lb, exit, CApPlcLBElementExpressionData.ExpressionType.StopCondition);
                itemList.Add(newData);
            }

            return itemList;
        }

        /// <summary>
        /// This method creates the PLC expressions for a Logic Behavior Parameter expression.
        /// </summary>
        /// <param name="lb">a Logic Resource</param>
        /// <param name="parameter">a Logic Behavior Parameter element</param>
        /// <returns></returns>
        private CApPlcExpressionData CreateLbParameterData(ITxPlcLogicResource lb, ITxPlcLogicBehaviorParameter parameter)
        {
            CApPlcExpressionData itemData = null;

            TxPlcExpression expression = null;
            if (parameter is TxPlcLogicBehaviorExpressionValueParameter)
            {
                TxPlcLogicBehaviorExpressionValueParameter exprParam = parameter as TxPlcLogicBehaviorExpressionValueParameter;
                expression = exprParam.Expression;
            }
            else if (parameter is TxPlcLogicBehaviorInternalExitParameter)
            {
                TxPlcLogicBehaviorInternalExitParameter internalExitParameter = parameter as TxPlcLogicBehaviorInternalExitParameter;
                expression = internalExitParameter.Expression;
            }

            if (expression != null && !string.IsNullOrEmpty(expression.ExpressionString))
            {
                itemData = new CApPlcLBElementExpressionData(expression, lb, parameter, CApPlcLBElementExpressionData.ExpressionType.ValueExpression);
            }

            return itemData;
        }

        /// <summary>
        /// This method creates the PLC expression for a Logic Behavior Action expression.
        /// </summary>
        /// <param name="lb">a Logic Resource</param>
        /// <param name="action">a Logic Behavior Action element</param>
        /// <returns></returns>
        private List<CApPlcExpressionData> CreateLbActionData(ITxPlcLogicResource lb, ITxPlcLogicBehaviorAction action)
        {
            List<CApPlcExpressionData> itemList = new List<CApPlcExpressionData>();
            if (action.Expression != null && !string.IsNullOrEmpty(action.Expression.ExpressionString))
            {
                CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(action.Expression, lb, action, CApPlcLBElementExpressionData.ExpressionType.ValueExpression);
                itemList.Add(newData);
            }

            if (action is TxPlcLogicBehaviorMoveJointAction)
            {
                TxPlcLogicBehaviorMoveJointAction moveJointAction = action as TxPlcLogicBehaviorMoveJointAction;
                if (moveJointAction.VelocityExpression != null && !string.IsNullOrEmpty(moveJointAction.VelocityExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(moveJointAction.VelocityExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.VelocityExpression);
                    itemList.Add(newData);
                }
            }
            else if (action is TxPlcLogicBehaviorMoveToPoseAction)
            {
                TxPlcLogicBehaviorMoveToPoseAction moveToPoseAction = action as TxPlcLogicBehaviorMoveToPoseAction;
                if (moveToPoseAction.VelocityExpression != null && !string.IsNullOrEmpty(moveToPoseAction.VelocityExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(moveToPoseAction.VelocityExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.VelocityExpression);
                    itemList.Add(newData);
                }
            }
            else if (action is TxPlcLogicBehaviorJointVelocityControlledAction)
            {
                TxPlcLogicBehaviorJointVelocityControlledAction jointVelocityControlledAction = action as TxPlcLogicBehaviorJointVelocityControlledAction;
                if (jointVelocityControlledAction.TargetVelocityExpression != null && !string.IsNullOrEmpty(jointVelocityControlledAction.TargetVelocityExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jointVelocityControlledAction.TargetVelocityExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.TargetVelocityExpression);
                    itemList.Add(newData);
                }
                if (jointVelocityControlledAction.AccelerationExpression != null && !string.IsNullOrEmpty(jointVelocityControlledAction.AccelerationExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jointVelocityControlledAction.AccelerationExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.AccelerationExpression);
                    itemList.Add(newData);
                }
                if (jointVelocityControlledAction.DecelerationExpression != null && !string.IsNullOrEmpty(jointVelocityControlledAction.DecelerationExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jointVelocityControlledAction.DecelerationExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.DecelerationExpression);
                    itemList.Add(newData);
                }
            }
            else if (action is TxPlcLogicBehaviorJointAccelerationControlledAction)
            {
                TxPlcLogicBehaviorJointAccelerationControlledAction jointAccelerationControlledAction = action as TxPlcLogicBehaviorJointAccelerationControlledAction;
                if (jointAccelerationControlledAction.TargetVelocityDirectionExpression != null && !string.IsNullOrEmpty(jointAccelerationControlledAction.TargetVelocityDirectionExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jointAccelerationControlledAction.TargetVelocityDirectionExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.TargetVelocityDirectionExpression);
                    itemList.Add(newData);
                }
                if (jointAccelerationControlledAction.AccelerationExpression != null && !string.IsNullOrEmpty(jointAccelerationControlledAction.AccelerationExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jointAccelerationControlledAction.AccelerationExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.AccelerationExpression);
                    itemList.Add(newData);
                }
                if (jointAccelerationControlledAction.DecelerationExpression != null && !string.IsNullOrEmpty(jointAccelerationControlledAction.DecelerationExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jointAccelerationControlledAction.DecelerationExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.DecelerationExpression);
                    itemList.Add(newData);
                }
            }
            else if (action is TxPlcLogicBehaviorMoveJointToValueAction)
            {
                TxPlcLogicBehaviorMoveJointToValueAction moveJointToValueAction = action as TxPlcLogicBehaviorMoveJointToValueAction;
                if (moveJointToValueAction.ValueExpression != null && !string.IsNullOrEmpty(moveJointToValueAction.ValueExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(moveJointToValueAction.ValueExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.JointValueExpression);
                    itemList.Add(newData);
                }
                if (moveJointToValueAction.TargetVelocityExpression != null && !string.IsNullOrEmpty(moveJointToValueAction.TargetVelocityExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(moveJointToValueAction.TargetVelocityExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.TargetVelocityExpression);
                    itemList.Add(newData);
                }
                if (moveJointToValueAction.AccelerationExpression != null && !string.IsNullOrEmpty(moveJointToValueAction.AccelerationExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(moveJointToValueAction.AccelerationExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.AccelerationExpression);
                    itemList.Add(newData);
                }
                if (moveJointToValueAction.DecelerationExpression != null && !string.IsNullOrEmpty(moveJointToValueAction.DecelerationExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(moveJointToValueAction.DecelerationExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.DecelerationExpression);
                    itemList.Add(newData);
                }
            }
            else if (action is TxPlcLogicBehaviorJumpJointAction)
            {
                TxPlcLogicBehaviorJumpJointAction jumpJointAction = action as TxPlcLogicBehaviorJumpJointAction;
                if (jumpJointAction.ValueExpression != null && !string.IsNullOrEmpty(jumpJointAction.ValueExpression.ExpressionString))
                {
                    CApPlcLBElementExpressionData newData = new CApPlcLBElementExpressionData(jumpJointAction.ValueExpression, lb, action, CApPlcLBElementExpressionData.ExpressionType.JointValueExpression);
                    itemList.Add(newData);
                }
            }


            return itemList;
        }

        /// <summary>
        /// This method check if the data model contains an referenced entity by an expression. This method is used to check if an expression should be added multi times to a data model for the same element.
        /// </summary>
        /// <param name="expr">The expression to check.</param>
        /// <returns>Whether it contains the referenced entity.</returns>
        private bool ContainsReferencedEntity(CApPlcExpressionData expr)
        {
            bool containsRef = false;
            foreach (CApPlcExpressionData data in Data)
            {
                if (data.ReferencedEntityEquals(expr))
                {
                    containsRef = true;
                    break;
                }
            }

            return containsRef;
        }
    }
}
