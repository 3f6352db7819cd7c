/*
 * Defines the base for numbered logic behavior parameters and the event data raised when a
 * parameter's position changes. The editor index is one-based: constructors store the zero-based
 * model index plus one, and UpdateModel subtracts one when writing back. m_appliedIndex remembers
 * the last index applied, so NeedUpdateModel keeps reporting a move until UpdateModel runs.
 */
using System;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.LBEditor
{
    public class ParameterIndexUpdatedEventArgs : EventArgs
    {
        #region Properties
        
        public int OldIndex { get; set; }
        public int NewIndex { get; set; }
        
        #endregion
    }

    public abstract class CApLBEditorParameter : CApLBEditorLBElement
    {
        /// <summary>
        /// A model index of 2 becomes Index 3 here. An index of -1 becomes 0, which UpdateModel
        /// treats as having no index.
        /// </summary>
        public CApLBEditorParameter(CApLBEditorLB lb, string name, int index, TxPlcHardwareType hwType)
            : base(lb, name, hwType)
        {
            m_index = index + 1;
            m_appliedIndex = m_index;
        }

        public CApLBEditorParameter(CApLBEditorLB lb, ITxPlcLogicBehaviorParameter parameter, int index)
            : base(lb, parameter)
        {
            m_index = index + 1;
            m_appliedIndex = m_index;
        }
        #region Properties
        public override ElementTypes Type
        {
            get { return ElementTypes.Parameter; }
        }

        public event ParameterIndexUpdatedEventHandler ParameterIndexUpdated;

        public int Index
        {
            get { return m_index; }
            // Subscribers to ParameterIndexUpdated get the old and new values before m_index
            // changes, so Index still returns the old value during the event.
            set
            {
                if (m_index != value)
                {
                    ParameterIndexUpdatedEventArgs args = new ParameterIndexUpdatedEventArgs();
                    args.OldIndex = m_index;
                    args.NewIndex = value;
                    if (ParameterIndexUpdated != null)
                    {
                        ParameterIndexUpdated.Invoke(this, args);
                    }
                    m_index = value;
                    NotifyPropertyChanged("Index");
                }
            }
        }
        #endregion

        public override void UpdateModel()
        {
            ITxPlcLogicBehaviorParameter modelParameter = ModelElement as ITxPlcLogicBehaviorParameter;
            base.UpdateModel();
            // Index 3 writes 2 to the model. An Index of 0 or less is not written, yet
            // m_appliedIndex is still synced, so NeedUpdateModel stops reporting it.
            if (Index >= 1)
            {
                modelParameter.Index = Index - 1;
            }
            m_appliedIndex = m_index;
        }
        
        public override bool NeedUpdateModel
        {
            get
            {
                bool result = base.NeedUpdateModel;
                if (result == false && LB.IsInModeling && ModelElement !=null && m_appliedIndex != m_index)
                {
                    result = true;
                }
                return result;
            }
        }

        #region Members

        /// <summary>
        /// One-based editor index, where 0 means no index.
        /// </summary>
        int m_index;
        /// <summary>
        /// Last index applied by UpdateModel, compared with m_index to detect pending moves.
        /// </summary>
        int m_appliedIndex;
        #endregion
    }
}
