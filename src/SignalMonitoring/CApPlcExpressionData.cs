/*
 * Wraps a PLC expression as one node of a tree whose children are built recursively, either from a
 * function's parameters or from an expression's sub-expressions. The expression constructor builds
 * the whole subtree, reads the node's value, creates its display properties and then gives leaf
 * function nodes child nodes for the signals they reference. UpdatePlcExpression rebuilds the same
 * tree for a new expression and refreshes the state through UpdatePlcExpressionState. Changes
 * reach bindings through PropertyChanged, and subclasses can announce removal through Deleted.
 */
namespace SolroTor.SignalMonitoring
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Tecnomatix.Engineering;
    using EngineeringInternalExtension;

    /// <summary>
    /// Node of the expression tree; virtual members let subclasses bind to a represented entity and
    /// supply a path.
    /// </summary>
    public class CApPlcExpressionData : INotifyPropertyChanged
    {
        private string _value = null;
        protected TxPlcExpression _expression = null;

        protected UIExpressionProperties _uIExpressionProperties = null;

        public UIExpressionProperties UIExpressionProperties
        {
            get { return _uIExpressionProperties; }
            set { _uIExpressionProperties = value; }
        }

        public string ExpressionText
        {
            set
            {
                // The assigned value is discarded; the setter only raises the notification so that
                // bindings read the getter again, which formats the current expression.
                this.NotifyPropertyChanged("ExpressionText");
            }
            get
            {
                string expression = string.Empty;

                // Yields an empty string when no expression is held, as after the parameterless
                // constructor.
                if (null != _expression)
                    expression = _expression.ToString();

                return expression;
            }
        }

        public string Value
        {
            set
            {
                _value = value;
                this.NotifyPropertyChanged("Value");
            }
            get
            {
                return _value;
            }
        }

        public virtual string Path
        {
            set
            {
                // Like ExpressionText, the setter only raises a notification; the base getter
                // always returns an empty string.
                this.NotifyPropertyChanged("Path");
            }
            get
            {
                return string.Empty;
            }
        }

        public TxPlcExpression PlcExpression
        {
            get { return _expression; }
        }

        public bool IsCollapsed { get; set; }

        public CApPlcExpressionData ParentData { get; set; }

        /// <summary>
        /// Walks ParentData up to the root; returns null for a node that has no parent rather than
        /// the node itself. Example: for C under B under A, C returns A and A returns null.
        /// </summary>
        public CApPlcExpressionData TopParentData
        {
            get
            {
                CApPlcExpressionData topParentData = null;

                CApPlcExpressionData currentData = this.ParentData;
                while (null != currentData)
                {
                    topParentData = currentData;
                    currentData = currentData.ParentData;
                }

                return topParentData;
            }
        }

        public ObservableCollection<CApPlcExpressionData> ExpressionChildren { get; set; }

        #region Construction

        public CApPlcExpressionData()
        {
            // Nodes start collapsed in the view.
            this.IsCollapsed = true;
        }

        public CApPlcExpressionData(TxPlcExpression plcExpression)
            : this()
        {
            _expression = plcExpression;
            // A new node is a root; callers such as this constructor set ParentData after
            // construction.
            this.ParentData = null;

            this.ExpressionChildren = new ObservableCollection<CApPlcExpressionData>();

            List<ITxExpression> expressionChildren;
            // Function calls expose their parameters as children, while other expressions expose
            // their sub-expressions.
            if(plcExpression.IsFunction())
                expressionChildren = plcExpression.GetFunctionParameters();
            else
                expressionChildren = plcExpression.GetChildrenFromExpression();

            for (int i = 0; i < expressionChildren.Count; i++)
            {
                // Each child runs this same constructor, so the whole subtree, with values and
                // signal children, exists before the child is added.
                CApPlcExpressionData expressionData = new CApPlcExpressionData(expressionChildren[i] as TxPlcExpression);
                expressionData.ParentData = this;

                this.ExpressionChildren.Add(expressionData);
            }
            // The value and display properties are read only after the children are built.
            this.Value = CApPlcSignalMonitoringUtils.GetExpressionValue(_expression);
            _uIExpressionProperties = new CApUISignalExpressionProperties(_expression);

            // The children already filled their own leaves in their constructors. Because the walk
            // descends into any node with children instead of filling it, a leaf function that
            // already holds signal children is not filled a second time.
            this.UpdateFunctionOperandsData(this);
        }

        /// <summary>
        /// Can override this function
        /// This function will register the data for getting notifications on state changing of the represented entity 
        /// (via event or non)
        /// </summary>
        public virtual void RegisterForEvents()
        {
        }

        /// <summary>
        /// Can override this function
        /// This function will unregister the data from getting notifications on state changing of the represented entity 
        /// (via event or non)
        /// </summary>
        public virtual void UnregisterForEvents()
        {
        }

        /// <summary>
        /// Updates the function operands data
        /// </summary>
        public virtual void UpdateFunctionOperandsData(CApPlcExpressionData expressionData)
        {
            // Recurses through nodes with children; only a leaf, such as a function without
            // parameters, can get signal children.
            if (null != expressionData.ExpressionChildren && expressionData.ExpressionChildren.Count > 0)
            {
                foreach (CApPlcExpressionData childData in expressionData.ExpressionChildren)
                {
                    UpdateFunctionOperandsData(childData);
                }
            }
            else if(expressionData.PlcExpression.IsFunction())
            {
                // Each referenced signal becomes its own child expression; signals for which no
                // expression is created are skipped.
                TxObjectList signalExpressions = expressionData.PlcExpression.GetSignalsFromExpression();

                foreach(ITxPlcSignal signalObject in signalExpressions)
                {
                    TxPlcExpression signalExpression = CApPlcSignalMonitoringUtils.CreateSignalExpression(signalObject);

                    if (null != signalExpression)
                    {
                        // Built through the full constructor, so the signal node gets its own
                        // value and display properties.
                        CApPlcExpressionData expressionChild = new CApPlcExpressionData(signalExpression);
                        expressionChild.ParentData = expressionData;

                        expressionData.ExpressionChildren.Add(expressionChild);
                    }
                }
            }
        }

        /// <summary>
        /// Rereads the value, which raises Value, and refreshes the display properties. This needs
        /// a node created from an expression so that _uIExpressionProperties exists.
        /// </summary>
        public void UpdatePlcExpressionState()
        {
            this.Value = CApPlcSignalMonitoringUtils.GetExpressionValue(_expression);
            _uIExpressionProperties.Update(_expression);
        }

        /// <summary>
        /// Updates the plc expression
        /// </summary>
        public virtual void UpdatePlcExpression(TxPlcExpression newExpression)
        {
            // Rebuilds this node in place, so subscribers to the node itself stay attached.
            _expression = newExpression;

            if (null != ExpressionChildren)
                this.ExpressionChildren.Clear();
            else
                this.ExpressionChildren = new ObservableCollection<CApPlcExpressionData>();

            // The node is detached from any former parent, and TopParentData of this node returns
            // null afterwards.
            this.ParentData = null;

            if (null != _expression)
            {
                // A fresh collection replaces the one just cleared, and views are told to bind to it.
                this.ExpressionChildren = new ObservableCollection<CApPlcExpressionData>();
                this.NotifyPropertyChanged("ExpressionChildren");
                
                List<ITxExpression> expressionChildren;
                if (newExpression.IsFunction())
                    expressionChildren = newExpression.GetFunctionParameters();
                else
                    expressionChildren = newExpression.GetChildrenFromExpression();

                for (int i = 0; i < expressionChildren.Count; i++)
                {
                    CApPlcExpressionData expressionData = new CApPlcExpressionData(expressionChildren[i] as TxPlcExpression);
                    expressionData.ParentData = this;

                    this.ExpressionChildren.Add(expressionData);
                }
            }
            
            // Adds signal children to leaf functions of the rebuilt tree, then refreshes the value
            // and display properties for the new expression.
            this.UpdateFunctionOperandsData(this);

            this.UpdatePlcExpressionState();
        }

        /// <summary>
        /// Can override this function
        /// Compares the referenced entity to ensure that they are the same
        /// </summary>
        public virtual bool ReferencedEntityEquals(CApPlcExpressionData other)
        {
            // By default, nodes match only by reference identity; subclasses can compare what they
            // represent instead.
            return this == other;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            // Raised only when a handler is attached.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        #region Events

        public delegate void DeletedEventHandler(object sender);
        /// <summary>
        /// Raised by subclasses through NotifyDeleted, with the node as sender.
        /// </summary>
        public event DeletedEventHandler Deleted;

        protected void NotifyDeleted()
        {
            if (null != Deleted)
                Deleted(this);
        }
        #endregion
    }
}
