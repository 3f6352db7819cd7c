/*
 * Edits one action of an LB and keeps it in step with an ITxPlcLogicBehaviorAction model object.
 * One constructor builds a new action with empty expressions and the first candidate target. The
 * other reads an existing model action: it picks ActionType from the action's runtime class and
 * copies the target and the expressions that class exposes. The editor state is ActionType,
 * ApplyTo and seven expression holders. NeedUpdateModel compares that state with the model, field
 * by field for the current type. UpdateModel writes back each field that differs, rebuilding a
 * changed expression before it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The new-action constructor always passes Bool as the hardware type to the base. The loading
    /// constructor leaves the hardware type to the base constructor, which receives the model
    /// action.
    /// </summary>
    internal class CApLBEditorAction : CApLBEditorLBElement
    {
        #region C'tor
        // C'tor
        public CApLBEditorAction(CApLBEditorLB lb, string name, ActionTypes actionType)
            : base(lb, name, TxPlcHardwareType.Bool)
        {
            // ActionType must be set before ApplyTo because ApplyToCandidates switches on it. For
            // example, Grip makes ApplyTo the first LB frame. FirstOrDefault leaves ApplyTo null
            // when the candidate list is empty.
            ActionType = actionType;
            ApplyTo = ApplyToCandidates.FirstOrDefault();
            // All seven holders are created even when the type uses only some of them. This lets
            // UpdateAllExpressions and UpdateValidity touch every holder without null checks.
            ValueExpression = new CApLBEditorExpression();
            VelocityExpression = new CApLBEditorExpression();
            JointValueExpression = new CApLBEditorExpression();
            TargetVelocityExpression = new CApLBEditorExpression();
            TargetVelocityDirectionExpression = new CApLBEditorExpression();
            AccelerationExpression = new CApLBEditorExpression();
            DecelerationExpression = new CApLBEditorExpression();
        }

        /// <summary>
        /// The type tests run in order and the first match wins. An action that matches none of
        /// them leaves ActionType at its default enum value and ApplyTo null.
        /// </summary>
        public CApLBEditorAction(CApLBEditorLB lb, ITxPlcLogicBehaviorAction action)
            : base(lb, action)
        {
            // The holders are created before anything is copied, so every branch below can assign
            // .Expression on them directly.
            ValueExpression = new CApLBEditorExpression();
            VelocityExpression = new CApLBEditorExpression();
            JointValueExpression = new CApLBEditorExpression();
            TargetVelocityExpression = new CApLBEditorExpression();
            TargetVelocityDirectionExpression = new CApLBEditorExpression();
            AccelerationExpression = new CApLBEditorExpression();
            DecelerationExpression = new CApLBEditorExpression();

            // The main value expression is copied for every action type before the type-specific
            // branch runs. UpdateModel and NeedUpdateModel likewise handle it outside their
            // switches.
            ValueExpression.Expression = action.Expression;

            // Each branch copies only the target and the expressions that its model class exposes.
            // Holders the class has no counterpart for stay empty.
            if (action is TxPlcLogicBehaviorMoveJointAction)
            {
                TxPlcLogicBehaviorMoveJointAction moveJointAction = action as TxPlcLogicBehaviorMoveJointAction;
                ApplyTo = moveJointAction.Joint;
                VelocityExpression.Expression = moveJointAction.VelocityExpression;

                ActionType = ActionTypes.MoveJoint;
            }
            else if (action is TxPlcLogicBehaviorMoveToPoseAction)
            {
                TxPlcLogicBehaviorMoveToPoseAction moveToPoseAction = action as TxPlcLogicBehaviorMoveToPoseAction;
                ApplyTo = moveToPoseAction.Pose;
                VelocityExpression.Expression = moveToPoseAction.VelocityExpression;
                // Only MoveToPose reads a velocity expression type. For every other type
                // VelocityExpressionType keeps its default value.
                VelocityExpressionType = moveToPoseAction.VelocityExpressionType;

                ActionType = ActionTypes.MoveToPose;
            }
            else if (action is TxPlcLogicBehaviorJointVelocityControlledAction)
            {
                TxPlcLogicBehaviorJointVelocityControlledAction jointVelocityControlledAction = action as TxPlcLogicBehaviorJointVelocityControlledAction;
                ApplyTo = jointVelocityControlledAction.Joint;
                TargetVelocityExpression.Expression = jointVelocityControlledAction.TargetVelocityExpression;
                AccelerationExpression.Expression = jointVelocityControlledAction.AccelerationExpression;
                DecelerationExpression.Expression = jointVelocityControlledAction.DecelerationExpression;

                ActionType = ActionTypes.JointVelocityControlled;
            }
            else if (action is TxPlcLogicBehaviorJointAccelerationControlledAction)
            {
                TxPlcLogicBehaviorJointAccelerationControlledAction jointAccelerationControlledAction = action as TxPlcLogicBehaviorJointAccelerationControlledAction;
                ApplyTo = jointAccelerationControlledAction.Joint;
                TargetVelocityDirectionExpression.Expression = jointAccelerationControlledAction.TargetVelocityDirectionExpression;
                AccelerationExpression.Expression = jointAccelerationControlledAction.AccelerationExpression;
                DecelerationExpression.Expression = jointAccelerationControlledAction.DecelerationExpression;

                ActionType = ActionTypes.JointAccelerationControlled;
            }
            else if (action is TxPlcLogicBehaviorMoveJointToValueAction)
            {
                TxPlcLogicBehaviorMoveJointToValueAction moveJointToValueAction = action as TxPlcLogicBehaviorMoveJointToValueAction;
                ApplyTo = moveJointToValueAction.Joint;
                AccelerationExpression.Expression = moveJointToValueAction.AccelerationExpression;
                DecelerationExpression.Expression = moveJointToValueAction.DecelerationExpression;
                // The model's ValueExpression goes into JointValueExpression, not ValueExpression,
                // because ValueExpression already holds action.Expression. UpdateModel and
                // NeedUpdateModel use the same mapping.
                JointValueExpression.Expression = moveJointToValueAction.ValueExpression;
                TargetVelocityExpression.Expression = moveJointToValueAction.TargetVelocityExpression;

                ActionType = ActionTypes.MoveJointToValue;
            }
            else if (action is TxPlcLogicBehaviorJumpJointAction)
            {
                TxPlcLogicBehaviorJumpJointAction jumpJointAction = action as TxPlcLogicBehaviorJumpJointAction;
                ApplyTo = jumpJointAction.Joint;
                JointValueExpression.Expression = jumpJointAction.ValueExpression;

                ActionType = ActionTypes.JumpJoint;
            }
            else if (action is TxPlcLogicBehaviorGripAction)
            {
                TxPlcLogicBehaviorGripAction gripAction = action as TxPlcLogicBehaviorGripAction;
                ApplyTo = gripAction.Frame;

                ActionType = ActionTypes.Grip;
            }
            else if (action is TxPlcLogicBehaviorReleaseAction)
            {
                TxPlcLogicBehaviorReleaseAction releaseAction = action as TxPlcLogicBehaviorReleaseAction;
                ApplyTo = releaseAction.Frame;

                ActionType = ActionTypes.Release;
            }
            else if (action is TxPlcLogicBehaviorConveyorAction)
            {
                // A conveyor action gets only its type. ApplyTo stays null and no expression
                // beyond the main value is copied. Both switches in UpdateModel and
                // NeedUpdateModel send this type to their default case.
                ActionType = ActionTypes.ConveyorAction;
            }
        }
        #endregion

        #region Properties
        // Type
        public override ElementTypes Type
        {
            get { return ElementTypes.Action; }
        }

        // TypeCaption
        public override string TypeCaption
        {
            get
            {
                // Example: the display name that CApLBEditorServices returns for ActionType,
                // followed by the hardware type in parentheses, as in "<name> (Bool)".
                return CApLBEditorServices.GetName(ActionType) + " (" + HWType.ToString() + ")";
            }
        }

        // ActionType
        public ActionTypes ActionType { get; set; }

        // ApplyTo
        public ITxObject ApplyTo { get; set; }

        // ApplyToCandidates
        public List<ITxObject> ApplyToCandidates
        {
            get
            {
                // The list is rebuilt from the LB's current collections on every get. The result
                // therefore reflects actions added or retargeted since the last call.
                switch (ActionType)
                {
                    case ActionTypes.MoveJoint:
                    case ActionTypes.JumpJoint:
                        // Move-joint and jump-joint actions may share a joint with any other
                        // action, so every LB joint is offered.
                        return LB.Joints.Cast<ITxObject>().ToList();
                    case ActionTypes.JointVelocityControlled:
                    case ActionTypes.JointAccelerationControlled:
                    case ActionTypes.MoveJointToValue:
                        {
                            // The joints are copied into a new list so that RemoveAll below does
                            // not change LB.Joints itself.
                            List<TxJoint> tempList = new List<TxJoint>(LB.Joints);

                            // Remove joints that are used in other velocity/acceleration controlled actions
                            foreach (CApLBEditorAction action in LB.Actions)
                            {
                                // This action is skipped so that its own current joint stays among
                                // its candidates.
                                if (action != this)
                                {
                                    // A joint is removed when another velocity-controlled,
                                    // acceleration-controlled or move-to-value action targets it,
                                    // compared by reference. Example: action A is
                                    // JointVelocityControlled on J1, so a new MoveJointToValue
                                    // action is not offered J1. A MoveJoint action on J1 does not
                                    // take J1 away from anyone.
                                    tempList.RemoveAll(
                                        x =>
                                            x == action.ApplyTo &&
                                            (action.ActionType == ActionTypes.JointVelocityControlled ||
                                            action.ActionType == ActionTypes.JointAccelerationControlled ||
                                            action.ActionType == ActionTypes.MoveJointToValue));
                                }
                            }

                            return tempList.Cast<ITxObject>().ToList();
                        }
                    case ActionTypes.MoveToPose:
                        return LB.Poses.Cast<ITxObject>().ToList();
                    case ActionTypes.Grip:
                    case ActionTypes.Release:
                        return LB.Frames.Cast<ITxObject>().ToList();
                    // The default case covers ConveyorAction and any other unlisted type by
                    // offering all joints.
                    default:
                        return LB.Joints.Cast<ITxObject>().ToList();
                }
            }
        }

        // ValueExpression
        public CApLBEditorExpression ValueExpression { get; set; }

        // VelocityExpression
        public CApLBEditorExpression VelocityExpression { get; set; }

        // JointValueExpression
        public CApLBEditorExpression JointValueExpression { get; set; }

        // TargetVelocityExpression
        public CApLBEditorExpression TargetVelocityExpression { get; set; }

        // TargetVelocityDirectionExpression
        public CApLBEditorExpression TargetVelocityDirectionExpression { get; set; }

        // AccelerationExpression
        public CApLBEditorExpression AccelerationExpression { get; set; }

        // DecelerationExpression
        public CApLBEditorExpression DecelerationExpression { get; set; }

        // VelocityExpressionType
        public TxPlcVelocityExpressionType VelocityExpressionType { get; set; }

        // UpdateAllExpressions
        public override void UpdateAllExpressions(string oldText, string newText)
        {
            // The same old-to-new replacement runs on all seven expression texts, including those
            // the current ActionType does not use. This keeps a rename consistent if the type is
            // changed later.
            ValueExpression.Text = CApLBEditorServices.Replace(ValueExpression.Text, oldText, newText);
            VelocityExpression.Text = CApLBEditorServices.Replace(VelocityExpression.Text, oldText,newText);
            JointValueExpression.Text = CApLBEditorServices.Replace(JointValueExpression.Text, oldText, newText);
            TargetVelocityExpression.Text = CApLBEditorServices.Replace(TargetVelocityExpression.Text, oldText, newText);
            TargetVelocityDirectionExpression.Text = CApLBEditorServices.Replace(TargetVelocityDirectionExpression.Text, oldText, newText);
            AccelerationExpression.Text = CApLBEditorServices.Replace(AccelerationExpression.Text, oldText, newText);
            DecelerationExpression.Text = CApLBEditorServices.Replace(DecelerationExpression.Text, oldText, newText);
        }

        // UpdateValidity
        public override void UpdateValidity()
        {
            // IsValid is the AND of all seven holders. An invalid text in a holder the current
            // type does not use still marks the whole action invalid.
            IsValid = 
                ValueExpression.IsValid && VelocityExpression.IsValid && JointValueExpression.IsValid &&
                TargetVelocityExpression.IsValid && TargetVelocityDirectionExpression.IsValid &&
                AccelerationExpression.IsValid && DecelerationExpression.IsValid;
        }

        // UpdateModel
        public override void UpdateModel()
        {
            // The cast is taken before base.UpdateModel runs, and the whole method relies on
            // ModelElement being an ITxPlcLogicBehaviorAction.
            ITxPlcLogicBehaviorAction action = ModelElement as ITxPlcLogicBehaviorAction;

            // The base update runs first. The main value expression is then synced for every type
            // before the type-specific switch.
            base.UpdateModel();

            // The expression is rebuilt only when it differs from the model. If rebuilding leaves
            // Expression null, the model keeps its previous expression instead of being cleared.
            if (!CApLBEditorServices.AreExpressionsIdentical(action.Expression, ValueExpression.Expression))
            {
                RebuildExpression(ValueExpression);
                if (ValueExpression.Expression != null)
                    action.Expression = ValueExpression.Expression;
            }

            // Each case casts the model action to the class matching ActionType and uses it as
            // that class. This relies on the model object being of that class.
            switch (ActionType)
            {
                case ActionTypes.MoveJoint:
                    TxPlcLogicBehaviorMoveJointAction moveJointAction = action as TxPlcLogicBehaviorMoveJointAction;
                    // Targets are compared by reference and written only when they differ. ApplyTo
                    // is cast to the target class the model property expects: TxJoint, TxPose or
                    // TxFrame.
                    if (moveJointAction.Joint != ApplyTo)
                    {
                        moveJointAction.Joint = ApplyTo as TxJoint;
                    }
                    // The velocity expression follows the same compare, rebuild, then null-guarded
                    // assign pattern as the main value expression.
                    if (!CApLBEditorServices.AreExpressionsIdentical(moveJointAction.VelocityExpression, VelocityExpression.Expression))
                    {
                        RebuildExpression(VelocityExpression);
                        if (VelocityExpression.Expression != null)
                            moveJointAction.VelocityExpression = VelocityExpression.Expression;
                    }
                    break;
                case ActionTypes.MoveToPose:
                    TxPlcLogicBehaviorMoveToPoseAction moveToPoseAction = action as TxPlcLogicBehaviorMoveToPoseAction;
                    if (moveToPoseAction.Pose != ApplyTo)
                    {
                        // For MoveToPose the target is a pose, so ApplyTo is cast to TxPose.
                        moveToPoseAction.Pose = ApplyTo as TxPose;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(moveToPoseAction.VelocityExpression, VelocityExpression.Expression))
                    {
                        RebuildExpression(VelocityExpression);
                        if (VelocityExpression.Expression != null)
                            moveToPoseAction.VelocityExpression = VelocityExpression.Expression;
                    }
                    // The velocity expression type is synced separately from the velocity
                    // expression text, so either can change without the other.
                    if (moveToPoseAction.VelocityExpressionType != VelocityExpressionType)
                    {
                        moveToPoseAction.VelocityExpressionType = VelocityExpressionType;
                    }
                    break;
                case ActionTypes.JointVelocityControlled:
                    TxPlcLogicBehaviorJointVelocityControlledAction jointVelocityControlledAction = action as TxPlcLogicBehaviorJointVelocityControlledAction;
                    if (jointVelocityControlledAction.Joint != ApplyTo)
                    {
                        jointVelocityControlledAction.Joint = ApplyTo as TxJoint;
                    }
                    // Each of the three expressions is compared and rebuilt on its own. Changing
                    // only the acceleration text rebuilds and writes only AccelerationExpression.
                    if (!CApLBEditorServices.AreExpressionsIdentical(jointVelocityControlledAction.TargetVelocityExpression, TargetVelocityExpression.Expression))
                    {
                        RebuildExpression(TargetVelocityExpression);
                        if (TargetVelocityExpression.Expression != null)
                            jointVelocityControlledAction.TargetVelocityExpression = TargetVelocityExpression.Expression;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(jointVelocityControlledAction.AccelerationExpression, AccelerationExpression.Expression))
                    {
                        RebuildExpression(AccelerationExpression);
                        if (AccelerationExpression.Expression != null)
                            jointVelocityControlledAction.AccelerationExpression = AccelerationExpression.Expression;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(jointVelocityControlledAction.DecelerationExpression, DecelerationExpression.Expression))
                    {
                        RebuildExpression(DecelerationExpression);
                        if (DecelerationExpression.Expression != null)
                            jointVelocityControlledAction.DecelerationExpression = DecelerationExpression.Expression;
                    }
                    break;
                case ActionTypes.JointAccelerationControlled:
                    TxPlcLogicBehaviorJointAccelerationControlledAction jointAccelerationControlledAction = action as TxPlcLogicBehaviorJointAccelerationControlledAction;
                    if (jointAccelerationControlledAction.Joint != ApplyTo)
                    {
                        jointAccelerationControlledAction.Joint = ApplyTo as TxJoint;
                    }
                    // For the acceleration-controlled type, a direction expression takes the place
                    // of the target velocity expression used by the velocity-controlled type.
                    if (!CApLBEditorServices.AreExpressionsIdentical(jointAccelerationControlledAction.TargetVelocityDirectionExpression, TargetVelocityDirectionExpression.Expression))
                    {
                        RebuildExpression(TargetVelocityDirectionExpression);
                        if (TargetVelocityDirectionExpression.Expression != null)
                            jointAccelerationControlledAction.TargetVelocityDirectionExpression = TargetVelocityDirectionExpression.Expression;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(jointAccelerationControlledAction.AccelerationExpression, AccelerationExpression.Expression))
                    {
                        RebuildExpression(AccelerationExpression);
                        if (AccelerationExpression.Expression != null)
                            jointAccelerationControlledAction.AccelerationExpression = AccelerationExpression.Expression;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(jointAccelerationControlledAction.DecelerationExpression, DecelerationExpression.Expression))
                    {
                        RebuildExpression(DecelerationExpression);
                        if (DecelerationExpression.Expression != null)
                            jointAccelerationControlledAction.DecelerationExpression = DecelerationExpression.Expression;
                    }
                    break;
                case ActionTypes.MoveJointToValue:
                    TxPlcLogicBehaviorMoveJointToValueAction moveJointToValueAction = action as TxPlcLogicBehaviorMoveJointToValueAction;
                    if (moveJointToValueAction.Joint != ApplyTo)
                    {
                        moveJointToValueAction.Joint = ApplyTo as TxJoint;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(moveJointToValueAction.AccelerationExpression, AccelerationExpression.Expression))
                    {
                        RebuildExpression(AccelerationExpression);
                        if (AccelerationExpression.Expression != null)
                            moveJointToValueAction.AccelerationExpression = AccelerationExpression.Expression;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(moveJointToValueAction.DecelerationExpression, DecelerationExpression.Expression))
                    {
                        RebuildExpression(DecelerationExpression);
                        if (DecelerationExpression.Expression != null)
                            moveJointToValueAction.DecelerationExpression = DecelerationExpression.Expression;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(moveJointToValueAction.TargetVelocityExpression, TargetVelocityExpression.Expression))
                    {
                        RebuildExpression(TargetVelocityExpression);
                        if (TargetVelocityExpression.Expression != null)
                            moveJointToValueAction.TargetVelocityExpression = TargetVelocityExpression.Expression;
                    }
                    // The editor's JointValueExpression is written to the model's ValueExpression,
                    // mirroring how the loading constructor read it.
                    if (!CApLBEditorServices.AreExpressionsIdentical(moveJointToValueAction.ValueExpression, JointValueExpression.Expression))
                    {
                        RebuildExpression(JointValueExpression);
                        if (JointValueExpression.Expression != null)
                            moveJointToValueAction.ValueExpression = JointValueExpression.Expression;
                    }
                    break;
                case ActionTypes.JumpJoint:
                    // Jump-joint syncs only its joint and the joint value expression.
                    TxPlcLogicBehaviorJumpJointAction jumpJointAction = action as TxPlcLogicBehaviorJumpJointAction;
                    if (jumpJointAction.Joint != ApplyTo)
                    {
                        jumpJointAction.Joint = ApplyTo as TxJoint;
                    }
                    if (!CApLBEditorServices.AreExpressionsIdentical(jumpJointAction.ValueExpression, JointValueExpression.Expression))
                    {
                        RebuildExpression(JointValueExpression);
                        if (JointValueExpression.Expression != null)
                            jumpJointAction.ValueExpression = JointValueExpression.Expression;
                    }
                    break;
                case ActionTypes.Grip:
                    TxPlcLogicBehaviorGripAction gripAction = action as TxPlcLogicBehaviorGripAction;
                    // Grip and Release carry only a frame, so only the target is synced.
                    if (gripAction.Frame != ApplyTo)
                    {
                        gripAction.Frame = ApplyTo as TxFrame;
                    }
                    break;
                case ActionTypes.Release:
                    TxPlcLogicBehaviorReleaseAction releaseAction = action as TxPlcLogicBehaviorReleaseAction;
                    if (releaseAction.Frame != ApplyTo)
                    {
                        releaseAction.Frame = ApplyTo as TxFrame;
                    }
                    break;
                // Conveyor actions and unlisted types need nothing beyond the base update and the
                // main value expression.
                default:
                    break;
            }
        }


        // NeedUpdateModel
        public override bool NeedUpdateModel
        {
            get
            {
                // The base result is kept when it is already true. The deeper comparison runs only
                // when the base reports no change and the LB is in modeling.
                bool retVal = base.NeedUpdateModel;
                if ((retVal == false) && LB.IsInModeling)
                {
                    ITxPlcLogicBehaviorAction action = ModelElement as ITxPlcLogicBehaviorAction;
                    // When ModelElement is not an action, the result stays whatever the base
                    // returned.
                    if (action != null)
                    {
                        // Unlike UpdateModel, which calls AreExpressionsIdentical, this check
                        // calls AreTextOrExpressionsIdentical.
                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(action.Expression, ValueExpression.Expression))
                        {
                            retVal = true;
                        }
                        else
                        {
                            // The per-type checks cover the same fields that UpdateModel writes.
                            // Any single difference makes the result true.
                            switch (ActionType)
                            {
                                case ActionTypes.MoveJoint:
                                    TxPlcLogicBehaviorMoveJointAction moveJointAction = action as TxPlcLogicBehaviorMoveJointAction;
                                    // The target is compared first. When it differs, the
                                    // expressions are not examined because the answer is already
                                    // true.
                                    if (moveJointAction.Joint != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(moveJointAction.VelocityExpression, VelocityExpression.Expression))
                                        {
                                            retVal = true;
                                        }
                                    }
                                    break;
                                case ActionTypes.MoveToPose:
                                    TxPlcLogicBehaviorMoveToPoseAction moveToPoseAction = action as TxPlcLogicBehaviorMoveToPoseAction;
                                    if (moveToPoseAction.Pose != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        // For MoveToPose, a changed VelocityExpressionType alone
                                        // is also enough to need an update.
                                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(moveToPoseAction.VelocityExpression, VelocityExpression.Expression) ||
                                            moveToPoseAction.VelocityExpressionType != VelocityExpressionType)
                                        {
                                            retVal = true;
                                        }
                                    }
                                    break;
                                case ActionTypes.JointVelocityControlled:
                                    TxPlcLogicBehaviorJointVelocityControlledAction jointVelocityControlledAction = action as TxPlcLogicBehaviorJointVelocityControlledAction;
                                    if (jointVelocityControlledAction.Joint != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        // The three expressions are joined with OR, so evaluation
                                        // stops at the first one that differs.
                                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(jointVelocityControlledAction.TargetVelocityExpression, TargetVelocityExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(jointVelocityControlledAction.AccelerationExpression, AccelerationExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(jointVelocityControlledAction.DecelerationExpression, DecelerationExpression.Expression))
                                        {
                                            retVal = true;
                                        }
                                    }
                                    break;
                                case ActionTypes.JointAccelerationControlled:
                                    TxPlcLogicBehaviorJointAccelerationControlledAction jointAccelerationControlledAction = action as TxPlcLogicBehaviorJointAccelerationControlledAction;
                                    if (jointAccelerationControlledAction.Joint != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(jointAccelerationControlledAction.TargetVelocityDirectionExpression, TargetVelocityDirectionExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(jointAccelerationControlledAction.AccelerationExpression, AccelerationExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(jointAccelerationControlledAction.DecelerationExpression, DecelerationExpression.Expression))
                                        {
                                            retVal = true;
                                        }
                                    }
                                    break;
                                case ActionTypes.MoveJointToValue:
                                    TxPlcLogicBehaviorMoveJointToValueAction moveJointToValueAction = action as TxPlcLogicBehaviorMoveJointToValueAction;
                                    if (moveJointToValueAction.Joint != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        // Move-to-value compares all four of its expressions, with
                                        // JointValueExpression checked against the model's
                                        // ValueExpression.
                                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(moveJointToValueAction.AccelerationExpression, AccelerationExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(moveJointToValueAction.DecelerationExpression, DecelerationExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(moveJointToValueAction.ValueExpression, JointValueExpression.Expression) ||
                                            !CApLBEditorServices.AreTextOrExpressionsIdentical(moveJointToValueAction.TargetVelocityExpression, TargetVelocityExpression.Expression))
                                        {
                                            retVal = true;
                                        }
                                    }
                                    break;
                                case ActionTypes.JumpJoint:
                                    TxPlcLogicBehaviorJumpJointAction jumpJointAction = action as TxPlcLogicBehaviorJumpJointAction;
                                    if (jumpJointAction.Joint != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        if (!CApLBEditorServices.AreTextOrExpressionsIdentical(jumpJointAction.ValueExpression, JointValueExpression.Expression))
                                        {
                                            retVal = true;
                                        }
                                    }
                                    break;
                                case ActionTypes.Grip:
                                    TxPlcLogicBehaviorGripAction gripAction = action as TxPlcLogicBehaviorGripAction;
                                    // Grip and Release compare only the frame by reference.
                                    if (gripAction.Frame != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    break;
                                case ActionTypes.Release:
                                    TxPlcLogicBehaviorReleaseAction releaseAction = action as TxPlcLogicBehaviorReleaseAction;
                                    if (releaseAction.Frame != ApplyTo)
                                    {
                                        retVal = true;
                                    }
                                    break;
                                // Conveyor actions and unlisted types rely only on the base check
                                // and the main value expression.
                                default:
                                    break;
                            }
                        }
                    }
                }
                return retVal;
            }
        }
        #endregion
    }
}
