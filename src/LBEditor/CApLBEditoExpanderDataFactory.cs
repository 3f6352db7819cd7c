/*
 * Chooses which collapsible sections the editor shows for the selected element. A single factory
 * method tests the element's runtime type. For entries, exits and actions it also tests the
 * hardware or action type. It then builds a fresh list of expander descriptors, each with a
 * localized header, a zero-based row, a default expansion state and a newly created content
 * control. Generic descriptors also name a bound property such as Description or ValueExpression.
 * Exit sections take their enabled state from whether the exit's LB is unlocked. Anything that
 * matches no branch, including null, yields null rather than an empty list.
 */
using System.Collections.Generic;
using System.Text;

namespace SolroTor.LBEditor
{
    internal static class CApLBEditoExpanderDataFactory
    {
        #region Internal methods
        /// <summary>
        /// Returns a new list with new content controls on every call, so no two selections share a
        /// control instance. Callers must handle a null result. Within each list, Row runs 0, 1, 2
        /// and so on in the same order the items are added. The else-if chain is tested top to
        /// bottom and the first matching type test wins, so an element that passes an earlier test
        /// never reaches a later branch.
        /// </summary>
        internal static List<CApLBEditorExpanderData> CreateExpanders(CApLBEditorElement selectedElement)
        {
            // Stays null for a null element, for element types not tested below, for parameters
            // outside the six listed subtypes, and for action types outside the nine handled.
            List<CApLBEditorExpanderData> expandersData = null;
            // An LB gets three sections with LB-specific controls and no binding names. Only
            // GENERAL is open by default. All three stay enabled through the constructor default.
            if (selectedElement is CApLBEditorLB)
            {
                // Each header is fetched from the resource manager at build time. The header text
                // is also the key under which the descriptor's IsExpanded stores its state per
                // tab, so two sections with the same header in one tab share that state.
                expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("GENERAL"), Row = 0, IsExpandedByDefault = true,
                        Content=new CUiLBGeneralExpanderContent()},
                    new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("SETTINGS"), Row = 1, IsExpandedByDefault=false,
                        Content=new CUiLBSettingsExpanderContent()},
                    new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("ENCRYPTION_HEADER"), Row = 2, IsExpandedByDefault=false,
                        Content=new CUiLBEncryptionExpanderContent()},
                };
            }
            else if (selectedElement is CApLBEditorEntry)
            {
                // Bool entries reuse the general content control that exits also use. Any other
                // hardware type gets a separate non-bool control. Both lists hold only the GENERAL
                // section at row 0, open by default.
                if ((selectedElement as CApLBEditorEntry).HWType == Tecnomatix.Engineering.TxPlcHardwareType.Bool)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                       new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("GENERAL"), Row = 0, IsExpandedByDefault=true,
                        Content=new CUiEntryExitGeneralExpanderContent()
                    },
                };
                }
                else
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                       new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("GENERAL"), Row = 0, IsExpandedByDefault=true,
                        Content=new CUiNonBoolEntryGeneralExpanderContent()
                    },
                };
                }
            }
            else if (selectedElement is CApLBEditorExit)
            {
                // Every exit gets these three sections. IF_CONDITION and VALUE_EXPRESSION both use
                // the shared expression editor and are told apart only by their binding names.
                // Both are disabled while the owning LB is locked. VALUE_EXPRESSION also starts
                // open exactly when the LB is unlocked. GENERAL stays enabled through the
                // constructor default.
                expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("GENERAL"), Row = 0, IsExpandedByDefault = true,
                        Content=new CUiEntryExitGeneralExpanderContent()},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("IF_CONDITION"), Row = 1, IsExpandedByDefault = false,
                        Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="IfCondition", IsEnabled = (selectedElement as CApLBEditorExit).LB.IsUnlocked},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"), Row = 2,
                        IsExpandedByDefault=(selectedElement as CApLBEditorExit).LB.IsUnlocked, Content = new CUiExpressionEditorExpanderContent(),
                        BindingPropertyName = "ValueExpression", IsEnabled=(selectedElement as CApLBEditorExit).LB.IsUnlocked},
                };
                // Only Bool exits get a fourth section at row 3. Example: a Bool exit on a locked
                // LB yields rows 0 to 3, with rows 1 to 3 disabled and only GENERAL open by
                // default. A non-bool exit on an unlocked LB yields rows 0 to 2, with rows 0 and 2
                // open and row 1 collapsed.
                if ((selectedElement as CApLBEditorExit).HWType == Tecnomatix.Engineering.TxPlcHardwareType.Bool)
                {
                    // The delay section sets no binding name, unlike the two expression sections
                    // above it, and follows the same lock rule for IsEnabled.
                    expandersData.Add(new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DELAY_EXIT"),
                        Row = 3, IsExpandedByDefault = false, 
                        Content = new CUiDelayExitExpanderContent(), IsEnabled = (selectedElement as CApLBEditorExit).LB.IsUnlocked});
                }
            }
            else if (selectedElement is CApLBEditorParameter)
            {
                // Each parameter subtype starts with a collapsed DESCRIPTION text box at row 0
                // bound to Description. The subtype decides only what, if anything, follows at row
                // 1. A parameter matching none of the six tests leaves the result null.
                if (selectedElement is CApLBEditorExpressionValueParamater)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() {Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                            Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},

                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                            Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName = "ValueExpression"}
                    };
                }
                else if (selectedElement is CApLBEditorJointValueSensorParameter)
                {
                    // The three sensor parameter subtypes here and in the next two branches differ
                    // only in their row 1 content. That DEFINITION section is a dedicated control
                    // held by the plain descriptor type, so it has no binding name, and it is open
                    // by default.
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                            Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                        new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DEFINITION"),
                            Row = 1, IsExpandedByDefault = true, Content = new CUiJointValueSensorParameterDefinition()}
                    };
                }
                else if (selectedElement is CApLBEditorPositionSensorParameter)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                        new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DEFINITION"),
                            Row = 1, IsExpandedByDefault = true, Content = new CUiPositionSensorParameterDefinition()}
                    };
                }
                else if (selectedElement is CApLBEditorJointDistanceSensorParameter)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                            Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                        new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DEFINITION"),
                            Row = 1, IsExpandedByDefault = true, Content = new CUiJointDistanceSensorParameterDefinition()}
                    };
                }
                else if (selectedElement is CApLBEditorInternalEntryParameter)
                {
                    // Internal entry parameters get only the description, so this list holds a
                    // single collapsed item.
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                            Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    };
                }
                else if (selectedElement is CApLBEditorInternalExitParameter)
                {
                    // Internal exit parameters get the same two sections as expression value
                    // parameters, with the value expression open by default and bound to
                    // ValueExpression.
                    expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() {Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                            Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},

                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                            Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName = "ValueExpression"}
                    };
                }
            }
            else if (selectedElement is CApLBEditorConstant)
            {
                // Unlike the parameter lists, a constant's single DESCRIPTION section is open by
                // default.
                expandersData = new List<CApLBEditorExpanderData>()
                    {
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"), Row = 0, IsExpandedByDefault = true,
                            Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"}
                    };
            }
            else if (selectedElement is CApLBEditorAction)
            {
                // The type test just above guarantees this cast yields a non-null action.
                CApLBEditorAction actionElement = selectedElement as CApLBEditorAction;
                // Every action list starts with a collapsed DESCRIPTION at row 0 and an open
                // VALUE_EXPRESSION at row 1. The action type decides any extra sections from row 2
                // onward, and all of those are open by default. MoveJoint adds one expression
                // bound to VelocityExpression.
                if (actionElement.ActionType == ActionTypes.MoveJoint)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VELOCITY_EXPRESSION"),
                        Row = 2, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="VelocityExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.MoveToPose)
                {
                    // MoveToPose is the one action whose velocity section uses a dedicated control
                    // in a plain descriptor, so that section carries no binding name.
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" },
                    new CApLBEditorExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VELOCITY_EXPRESSION"),
                        Row = 2, IsExpandedByDefault = true, Content = new CUiMoveToPoseVelExprExpanderContent() }
                };
                }
                else if (actionElement.ActionType == ActionTypes.JumpJoint)
                {
                    // JumpJoint adds a single expression at row 2 bound to JointValueExpression.
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("JOINT_VALUE_EXPRESSION"),
                        Row = 2, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="JointValueExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.JointVelocityControlled)
                {
                    // The velocity controlled case adds three expressions at rows 2 to 4:
                    // TargetVelocityExpression, AccelerationExpression and DecelerationExpression.
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" },
                       new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("TARGET_VALOCITY_EXPRESSION"),
                        Row = 2, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="TargetVelocityExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("ACCELEREATION_EXPRESSION"),
                        Row = 3, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="AccelerationExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DECELERATION_EXPRESSION"),
                        Row = 4, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="DecelerationExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.JointAccelerationControlled)
                {
                    // The acceleration controlled case matches the velocity controlled one except
                    // at row 2, which is bound to TargetVelocityDirectionExpression instead of
                    // TargetVelocityExpression.
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" },
                       new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("TARGET_VELOCITY_DIRECTION_EXPRESSION"),
                        Row = 2, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="TargetVelocityDirectionExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("ACCELEREATION_EXPRESSION"),
                        Row = 3, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="AccelerationExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DECELERATION_EXPRESSION"),
                        Row = 4, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="DecelerationExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.MoveJointToValue)
                {
                    // MoveJointToValue has the longest list, six sections at rows 0 to 5. It adds
                    // JointValueExpression at row 2, as JumpJoint does, then the target velocity,
                    // acceleration and deceleration expressions of the velocity controlled case at
                    // rows 3 to 5.
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("JOINT_VALUE_EXPRESSION"),
                        Row = 2, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="JointValueExpression" },
                       new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("TARGET_VALOCITY_EXPRESSION"),
                        Row = 3, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="TargetVelocityExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("ACCELEREATION_EXPRESSION"),
                        Row = 4, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="AccelerationExpression" },
                        new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DECELERATION_EXPRESSION"),
                        Row = 5, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="DecelerationExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.Grip)
                {
                    // Grip, Release and ConveyorAction build identical two-section lists through
                    // separate branches, with no section beyond row 1.
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.Release)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" }
                };
                }
                else if (actionElement.ActionType == ActionTypes.ConveyorAction)
                {
                    expandersData = new List<CApLBEditorExpanderData>()
                {
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("DESCRIPTION"),
                        Row = 0, IsExpandedByDefault = false, Content = new CUiTextBoxExpanderContent(), BindingPropertyName="Description"},
                    new CApLBEditorGenericExpanderData() { Header = CApLBEditorServices.GetResourceManager().GetString("VALUE_EXPRESSION"),
                        Row = 1, IsExpandedByDefault = true, Content = new CUiExpressionEditorExpanderContent(), BindingPropertyName="ValueExpression" }
                };
                }
            }
            // Still null here only when no branch above assigned a list.
            return expandersData;
        }
        #endregion
    }
}
