/*
 * Provides the abstract editor base for logic behavior elements, also usable as an expression
 * operand. An element is either created by name, in which case it is marked new with a default
 * name, or wraps a model element, copying its name, hardware type and, except for sync errors, its
 * description and highlight. The Name setter trims the value, adds a postfix from the LB on a
 * clash, rejects function or operator names and inner spaces with a modal message, and raises the
 * name-changed event. UpdateModel and NeedUpdateModel compare description and highlight with the
 * model element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tecnomatix.Engineering.Plc;
using Tecnomatix.Engineering.Ui.WPF;
using Tecnomatix.Engineering;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using SolroTor.PlcExpression;
using System.Resources;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace SolroTor.LBEditor
{
    public abstract class CApLBEditorLBElement : CApLBEditorElement, ITxExpressionOperand
    {
        protected ITxPlcLogicBehaviorElement m_element;

        public virtual TxPlcHardwareType HWType { get; set; }
        public virtual string TypeCaption
        {
            // Shows the hardware type's enum member name; subclasses may override it.
            get { return HWType.ToString(); }
        }

        public bool Highlighted { get; set; }

        public ITxPlcLogicBehaviorElement ModelElement { get; set; }

        /// <summary>
        /// Needed by the Name setter to look up clashing names and by subclasses to read LB state.
        /// </summary>
        public CApLBEditorLB LB { get; private set; }

        /// <summary>
        /// True only for elements built by name; RebuildExpression regenerates an expression only
        /// when it contains such an element.
        /// </summary>
        public bool IsNew { get; set; }

        public CApLBEditorLBElement(CApLBEditorLB lb, string name, TxPlcHardwareType hwType)
        {
            LB = lb;
            // Goes through the setter. Since m_name is still null, no clash check is made, but the
            // name is still validated; an invalid name leaves m_name null.
            Name = name;
            HWType = hwType;
            Description = string.Empty;
            Highlighted = true;

            IsValid = true;

            IsNew = true;
            // Must follow the Name assignment, because the setter clears this flag.
            IsDefaultName = true;
        }

        public CApLBEditorLBElement(CApLBEditorLB lb, ITxPlcLogicBehaviorElement element)
        {
            LB = lb;
            ModelElement = element;
            // Writes the field directly, which skips validation, clash handling, notifications and
            // the name-changed event for a loaded element.
            m_name = element.Name;
            HWType = element.HardwareType;
            // for sync errors we don't have a description and highlighted
            if (!(element is TxPlcLogicBehaviorErrorParameter))
            {
                Description = element.Description;
                Highlighted = element.Highlighted;
            }

            IsValid = true;

            IsNew = false;
            IsDefaultName = false;
        }

        public bool IsDefaultName { get; set; }

        /// <summary>
        /// Setting the current name again returns with no notification. Setting a blank value keeps
        /// the old name but still clears IsDefaultName and fires both notifications. For example,
        /// renaming "A" to " B " while another element is named "B" gives "B" plus the LB's
        /// postfix.
        /// </summary>
        public override string Name
        {
            get 
            {
                return m_name;
            }
            set
            {
                string oldName = m_name;

                string newVal = value.Trim();

                string validName = newVal;

                if (newVal != "")
                {
                    if (m_name == null)
                    {
                        validName = newVal;
                    }
                    else if (m_name != newVal)
                    {
                        if (LB.GetElementByName(newVal) != null)
                        {
                            validName = newVal + LB.GetPostfixForName(newVal);
                        }
                        else
                        {
                            validName = newVal;
                        }
                    }
                    else
                    {
                        return;
                    }

                    // The check is made on the final name, including any postfix.
                    if (!IsNameValid(validName))
                    {
                        TxMessageBox.ShowModal(LBEditorResources.INVALID_OPERAND_ELEMENT_NAME, LB.Name, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }

                    // The value is already trimmed, so only inner spaces are rejected here.
                    if (newVal.Contains(" "))
                    {
                        // no space
                        TxMessageBox.ShowModal(LBEditorResources.INVALID_INTERVAL_ELEMENT_NAME, LB.Name, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }

                    m_name = validName;
                }

                // the element is considered as named (by the user or the automatic copy maker)
                IsDefaultName = false;

                NotifyPropertyChanged("Name");

                // On the first assignment oldName is null.
                FireElementNameChanged(oldName, m_name);
            }
        }

        public System.Windows.Media.Color TextColor
        {
            get { return System.Windows.Media.Colors.Black; }
        }

        public string Caption
        {
            get { return Name; }
        }

        public BitmapSource Image
        {
            get { return CApLBEditorServices.GetBitmapSourceByType(Type); }
        }

        /// <summary>
        /// Writes only values that differ; ModelElement must already be set.
        /// </summary>
        public override void UpdateModel()
        {
            if (ModelElement.Description != Description)
            {
                ModelElement.Description = Description;
            }

            if (ModelElement.Highlighted != this.Highlighted)
            {
                ModelElement.Highlighted = this.Highlighted;
            }
        }

        /// <summary>
        /// Reports changes only in modeling mode with a model element present, and each comparison
        /// can be switched off through the service's update criteria.
        /// </summary>
        public override bool NeedUpdateModel
        {
            get
            {
                bool needUpdate = false;
                if (LB.IsInModeling && ModelElement != null)
                {
                    if ((!CApLBEditorServices.ContainsNeedUpdateCriteria(NeedUpdateCriteriaTypes.SkipElementDescription) && (ModelElement.Description != Description)) ||
                        (!CApLBEditorServices.ContainsNeedUpdateCriteria(NeedUpdateCriteriaTypes.SkipElementHighlight) && (ModelElement.Highlighted != this.Highlighted)))
                    {
                        needUpdate = true;
                    }
                }

                return needUpdate;
            }
        }

        /// <summary>
        /// Exposes the model element as the operand's object; the setter throws, so the object is
        /// read-only.
        /// </summary>
        public object Object
        {
            get
            {
                return ModelElement;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to rewrite their expressions when an
        /// operand's text changes.
        /// </summary>
        public virtual void UpdateAllExpressions(string oldText, string newText)
        {
        }

        /// <summary>
        /// Regenerates the expression from its elements only if it is valid and holds at least one
        /// new element, so expressions built from existing elements keep their parsed form.
        /// </summary>
        protected void RebuildExpression(CApLBEditorExpression expression)
        {
            if (expression != null && expression.Elements != null && expression.IsValid)
            {
                CApPlcExpressionBuilder builder = new CApPlcExpressionBuilder();
                List<ITxExpressionElement> newOperands = expression.Elements.Where(x => x is CApLBEditorLBElement && (x as CApLBEditorLBElement).IsNew).ToList();
                if (newOperands.Count() > 0)
                {
                    // change the expression only if there's an operand that is new
                    expression.Expression = builder.GetExpression(expression.Elements) as TxPlcExpression;
                }
            }
        }

        /// <summary>
        /// Compares names case-insensitively against the factory's function and operator names; a
        /// name matching either, such as one differing from a function name only in case, is
        /// invalid.
        /// </summary>
        protected bool IsNameValid(string name)
        {
            bool valid = true;

            // check function
            bool isFunc = false;
            bool isOperator = false;
            foreach (ITxExpressionOperand operand in CApPlcExpressionElementsFactory.Instance.Functions)
            {
                if (operand.Name.ToLower() == name.ToLower())
                {
                    isFunc = true;
                    break;
                }
            }

            // check operator
            foreach (ITxExpressionOperator oper in CApPlcExpressionElementsFactory.Instance.Operators)
            {
                if (oper.Name.ToLower() == name.ToLower())
                {
                    isOperator = true;
                    break;
                }
            }

            if (isFunc || isOperator)
                valid = false;

            return valid;
        }
    }
}
