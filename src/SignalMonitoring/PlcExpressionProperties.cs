/*
 * Wraps a PLC expression for display, caching its hardware type, value, text and parenthesis flag
 * and sorting it into constant, operand, function or compound expression. The base Update fills
 * the cache and then calls the subclass's SetExpressionElement to pick the type; since the base
 * constructor calls Update, that override runs before the subclass constructor body. The signal
 * variant follows renames and deletions of signals in a leaf expression, rewrites its text and
 * raises its own events.
 */
using System;
using System.Collections.Generic;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.SignalMonitoring
{
    #region class CApUILBElementExpressionProperties

    public class CApUILBElementExpressionProperties : UIExpressionPropertiesDecorator
    {
        #region Members

        /// <summary>
        /// Target of this class's Update override; that call refreshes this object, not this
        /// instance's own cache.
        /// </summary>
        private UIExpressionProperties _expressionProperties;
        private int _elementsCount;

        #endregion Members

        public ITxPlcLogicResource Resource { get; private set; }

        /// <summary>
        /// The base constructor already ran setElementType while Resource was null, which always
        /// gives EXPRESSION; calling it again here gives the real type.
        /// </summary>
        public CApUILBElementExpressionProperties(UIExpressionProperties propertes, TxPlcExpression expression, ITxPlcLogicResource resource) : base(expression)
        {
            _expressionProperties = propertes;
            this.Resource = resource;
            setElementType(expression);
        }

        protected override void SetExpressionElement(TxPlcExpression expression)
        {
            setElementType(expression);
        }

        /// <summary>
        /// Through a UIExpressionPropertiesDecorator reference this runs; through a
        /// UIExpressionProperties reference the base Update runs and refreshes this instance
        /// instead.
        /// </summary>
        public override void Update(TxPlcExpression expression)
        {
            _expressionProperties.Update(expression);
        }

        /// <summary>
        /// Only a leaf expression of a resource with a logic behavior is classified by count;
        /// anything else is EXPRESSION. A function wins first, then 1 element gives OPERAND, 2 or
        /// more EXPRESSION, 0 CONSTANT.
        /// </summary>
        protected void setElementType(TxPlcExpression expression)
        {
            if (Resource != null && Resource.LogicBehavior != null &&
                TxPlcExpressionEx.GetChildrenFromExpression(expression).Count == 0)
            {
                List<ITxPlcLogicBehaviorElement> plcSignalBases = expression.GetLogicBehaviorElementsFromExpression(Resource.LogicBehavior);
                _elementsCount = plcSignalBases.Count;
                if (expression.IsFunction())
                {
                    ExpressionType = UIExpressionType.FUNCTION;
                }
                else if (_elementsCount == 1)
                {
                    ExpressionType = UIExpressionType.OPERAND;
                }
                else if (_elementsCount > 1)
                {
                    ExpressionType = UIExpressionType.EXPRESSION;
                }
                else if (_elementsCount == 0)
                {
                    ExpressionType = UIExpressionType.CONSTANT;
                }
            }
            else
            {
                ExpressionType = UIExpressionType.EXPRESSION;
            }
        }
    }

    #endregion

    #region class CApUISignalExpressionProperties

    public class CApUISignalExpressionProperties : UIExpressionProperties
    {
        /// <summary>
        /// Signals this instance is subscribed to; null for a compound expression or after
        /// UnregisterEvents.
        /// </summary>
        TxObjectList _signals;

        public CApUISignalExpressionProperties(TxPlcExpression expression) : base(expression)
        {
        }

        protected override void SetExpressionElement(TxPlcExpression expression)
        {
            // Drops handlers from a previous Update so signals are never subscribed twice or kept
            // after leaving the expression.
            UnregisterEvents();

            List<ITxExpression> expressionChildern = TxPlcExpressionEx.GetChildrenFromExpression(expression);
            if (expressionChildern.Count == 0)
            {
                _signals = expression.GetSignalsFromExpression();
                string expressionTypeName = expression.GetTypeNameFromExpression();
                foreach (TxPlcSignalBase signal in _signals)
                {
                    signal.NameChanged += new TxObject_NameChangedEventHandler(CApUIExpressionProperties_NameChanged);
                    signal.Deleted += new TxObject_DeletedEventHandler(CApUIExpressionProperties_Deleted);
                }

                // The listed type names count as operands even with no signals, so this precedes
                // the zero case; the last branch means two or more signals.
                if (_signals.Count == 1 ||
                    expressionTypeName == "PcmExprLBEntry" ||
                    expressionTypeName == "PcmExprLBExit" ||
                    expressionTypeName == "PcmExprLBAction" ||
                    expressionTypeName == "PcmExprLBInternalParam" ||
                    expressionTypeName == "PcmExprLBInternalConst")
                {
                    ExpressionType = UIExpressionType.OPERAND;
                }
                else if (_signals.Count == 0)
                {
                    ExpressionType = UIExpressionType.CONSTANT;
                }
                else if (_signals.Count > 0)
                {
                    ExpressionType = UIExpressionType.EXPRESSION;
                }
            }
            else
            {
                // No signals are subscribed here, so renames or deletions inside a compound
                // expression leave its text unchanged.
                ExpressionType = UIExpressionType.EXPRESSION;
            }

            // Applied last, so a function overrides the type chosen above.
            if (expression.IsFunction())
            {
                ExpressionType = UIExpressionType.FUNCTION;
            }
        }

        /// <summary>
        /// Removal with a new delegate works because delegates with the same method and target
        /// compare equal; nulling the list makes a second call do nothing.
        /// </summary>
        public override void UnregisterEvents()
        {
            if (_signals != null)
            {
                foreach (TxPlcSignalBase signal in _signals)
                {
                    signal.NameChanged -= new TxObject_NameChangedEventHandler(CApUIExpressionProperties_NameChanged);
                    signal.Deleted -= new TxObject_DeletedEventHandler(CApUIExpressionProperties_Deleted);
                }
                _signals.Clear();
                _signals = null;
            }
        }

        /// <summary>
        /// Detaches only from this signal, which stays in _signals. An operand becomes a constant
        /// showing the deleted-signal text; the function branch below cannot also run, because the
        /// type is already CONSTANT. Other types keep their text, but the event is raised in every
        /// case.
        /// </summary>
        private void CApUIExpressionProperties_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            TxPlcSignalBase signal = sender as TxPlcSignalBase;
            if (signal != null)
            {
                signal.NameChanged -= new TxObject_NameChangedEventHandler(CApUIExpressionProperties_NameChanged);
                signal.Deleted -= new TxObject_DeletedEventHandler(CApUIExpressionProperties_Deleted);
                if (ExpressionType == UIExpressionType.OPERAND)
                {
                    _expressionString = SolroTorResources.DELETED_SIGNAL;
                    ExpressionType = UIExpressionType.CONSTANT;
                }

                if (ExpressionType == UIExpressionType.FUNCTION)
                {
                    _expressionString = _expressionString.Replace(signal.Name, "Deleted Parameter");
                }

                NotifyUISignalExpressionDeleted();
            }
        }

        /// <summary>
        /// For a leaf with several signals the stored expression's text is reread, quotes stripped
        /// as in Update; other non-functions take the new signal name as their whole text, stripped
        /// the same way; a function rereads the stored expression's text without that stripping.
        /// </summary>
        private void CApUIExpressionProperties_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            if (ExpressionType == UIExpressionType.EXPRESSION)
            {
                _expressionString = _expression.ToString().Replace("\"", "").Trim();
            }
            else if (ExpressionType != UIExpressionType.FUNCTION)
            {
                TxPlcSignalBase signal = sender as TxPlcSignalBase;
                _expressionString = signal.Name.ToString().Replace("\"", "").Trim(); ;
            }
            else
            {
                _expressionString = _expression.ExpressionString;
            }
            NotifyUISignalExpressionNameChanged();
        }



        #region event UISignalExpressionDeleted Sender

        public delegate void DeletedEventHandler(object sender);
        public event DeletedEventHandler UISignalExpressionDeleted;
        /// <summary>
        /// Raises the event with this object as sender, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void NotifyUISignalExpressionDeleted()
        {
            if (UISignalExpressionDeleted != null)
            {
                UISignalExpressionDeleted(this);
            }
        }

        #endregion

        #region event UISignalExpressionNameChanged Sender

        public delegate void NameChangedEventHandler(object sender);
        public event NameChangedEventHandler UISignalExpressionNameChanged;
        protected void NotifyUISignalExpressionNameChanged()
        {
            if (UISignalExpressionNameChanged != null)
            {
                UISignalExpressionNameChanged(this);
            }
        }

        #endregion
    }
    #endregion

    #region class UIExpressionPropertiesDecorator

    /// <summary>
    /// The base Update is not virtual, so this abstract Update hides it rather than overriding it.
    /// </summary>
    public abstract class UIExpressionPropertiesDecorator : UIExpressionProperties
    {
        public UIExpressionPropertiesDecorator(TxPlcExpression expression) : base(expression)
        {
        }

        public abstract void Update(TxPlcExpression expression);
    }
    #endregion

    #region class  UIExpressionProperties

    public abstract class UIExpressionProperties
    {
        #region members
        private UIExpressionType _expressionType;
        private TxPlcHardwareType _hwType;
        private TxPlcValue _expressionValue;
        private bool _isExpressionInParentheses;
        protected TxPlcExpression _expression;
        protected string _expressionString = "";
        #endregion


        /// <summary>
        /// Runs Update, and so the subclass's SetExpressionElement, before subclass fields set in
        /// its constructor exist.
        /// </summary>
        public UIExpressionProperties(TxPlcExpression expression)
        {
            Update(expression);
        }

        protected abstract void SetExpressionElement(TxPlcExpression expression);
        #region properties

        public UIExpressionType ExpressionType
        {
            get { return _expressionType; }
            set { _expressionType = value; }
        }

        public TxPlcHardwareType HWType
        {
            get { return _hwType; }
        }

        public TxPlcValue ExpressionValue
        {
            get { return _expressionValue; }
        }

        public bool IsExpressionInParentheses
        {
            get { return _isExpressionInParentheses; }
        }

        public string ExpressionString
        {
            get
            {
                return _expressionString;
            }
        }

        /// <summary>
        /// Every field, _expression included, is set before SetExpressionElement so classification
        /// and later handlers see the new expression. Quotes and outer spaces are removed, so a
        /// quoted Start followed by a space is cached as Start.
        /// </summary>
        public void Update(TxPlcExpression expression)
        {
            _hwType = expression.GetValueTypeFromExpression();
            _expressionValue = expression.GetValueFromExpression();
            _expressionString = expression.ToString().Replace("\"", "").Trim();
            _isExpressionInParentheses = expression.GetHasParethsFromExpression();
            _expression = expression;
            SetExpressionElement(expression);
        }
        /// <summary>
        /// Does nothing here; the signal subclass overrides it to detach its handlers.
        /// </summary>
        public virtual void UnregisterEvents()
        {

        }
        #endregion

        #region enum UIExpressionType

        public enum UIExpressionType
        {
            CONSTANT = 0,
            EXPRESSION = 1,
            FUNCTION = 2,
            OPERAND = 3,
        }
        #endregion
    }
    #endregion
}
