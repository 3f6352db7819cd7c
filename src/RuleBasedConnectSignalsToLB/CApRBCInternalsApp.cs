using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Keeps one model per internal entry and internal exit of the study's logic behaviors, the
    /// counterpart of CApRBCSignalsApp for the internals that sub-equipment pins connect to. The owner of
    /// each model is the logic behavior that holds the parameter, that is the parent equipment's.
    /// </summary>
    public class CApRBCInternalsApp
    {
        /// <summary>
        /// Every internal model, by the parameter it wraps.
        /// </summary>
        private Dictionary<ITxPlcLogicBehaviorParameter, CApLBInternalPinModel> m_parameterToModelMap;
        private ObservableCollection<CApLBInternalPinModel> m_internalModels;

        public CApRBCInternalsApp()
        {
        }

        /// <summary>
        /// Loads the internal entries and exits of every logic behavior of the study, once.
        /// </summary>
        public void Initialize()
        {
            if (m_internalModels == null)
            {
                m_internalModels = new ObservableCollection<CApLBInternalPinModel>();
                m_parameterToModelMap = new Dictionary<ITxPlcLogicBehaviorParameter, CApLBInternalPinModel>();
                LoadAllInternals();
            }
        }

        /// <summary>
        /// Forgets the models.
        /// </summary>
        public void Uninitialize()
        {
            m_internalModels = null;
            m_parameterToModelMap = null;
        }

        /// <summary>
        /// The internal models; loaded on first use.
        /// </summary>
        public ObservableCollection<CApLBInternalPinModel> GetAllInternals()
        {
            if (m_internalModels == null)
            {
                Initialize();
            }
            return m_internalModels;
        }

        /// <summary>
        /// The model of an internal exit that an entry of the sub-equipment logic behavior lb is connected
        /// to; the internal exit belongs to lb's parent equipment.
        /// </summary>
        public CApLBInternalExitModel CreateUniqueInternalPinModel_ByConnectedInternal(TxPlcLogicBehavior lb, TxPlcLogicBehaviorInternalExitParameter internalExit)
        {
            CApLBInternalExitModel model = GetInternalModel(internalExit) as CApLBInternalExitModel;
            if (model == null)
            {
                model = new CApLBInternalExitModel(internalExit, GetParentEquipmentLB(lb));
                AddInternalModel(internalExit, model);
            }
            return model;
        }

        /// <summary>
        /// The model of an internal entry that an exit of the sub-equipment logic behavior lb is connected
        /// to; the internal entry belongs to lb's parent equipment.
        /// </summary>
        public CApLBInternalEntryModel CreateUniqueInternalPinModel_ByConnectedInternal(TxPlcLogicBehavior lb, TxPlcLogicBehaviorInternalEntryParameter internalEntry)
        {
            CApLBInternalEntryModel model = GetInternalModel(internalEntry) as CApLBInternalEntryModel;
            if (model == null)
            {
                model = new CApLBInternalEntryModel(internalEntry, GetParentEquipmentLB(lb));
                AddInternalModel(internalEntry, model);
            }
            return model;
        }

        private void LoadAllInternals()
        {
            TxObjectList logicBehaviors = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(new TxTypeFilter(typeof(TxPlcLogicBehavior)));
            foreach (TxPlcLogicBehavior lb in logicBehaviors)
            {
                ITxPlcLogicBehaviorParameter[] parameters = null;
                try
                {
                    parameters = lb.Parameters;
                }
                catch (TxLogicBehaviorLockedWithPasswordException)
                {
                }

                if (parameters == null)
                {
                    continue;
                }

                foreach (ITxPlcLogicBehaviorParameter parameter in parameters)
                {
                    if (parameter is TxPlcLogicBehaviorInternalEntryParameter internalEntry)
                    {
                        AddInternalModel(internalEntry, new CApLBInternalEntryModel(internalEntry, lb));
                    }
                    else if (parameter is TxPlcLogicBehaviorInternalExitParameter internalExit)
                    {
                        AddInternalModel(internalExit, new CApLBInternalExitModel(internalExit, lb));
                    }
                }
            }
        }

        private CApLBInternalPinModel GetInternalModel(ITxPlcLogicBehaviorParameter parameter)
        {
            CApLBInternalPinModel model = null;
            if (m_parameterToModelMap != null)
            {
                m_parameterToModelMap.TryGetValue(parameter, out model);
            }
            return model;
        }

        private void AddInternalModel(ITxPlcLogicBehaviorParameter parameter, CApLBInternalPinModel model)
        {
            GetAllInternals();
            m_parameterToModelMap.Add(parameter, model);
            m_internalModels.Add(model);
        }

        /// <summary>
        /// The logic behavior of the equipment that holds lb's resource; null when there is none.
        /// </summary>
        private TxPlcLogicBehavior GetParentEquipmentLB(TxPlcLogicBehavior lb)
        {
            ITxPlcLogicResource parentEquipment = CApRBCUtils.GetParentLBEquipment(lb.Resource);
            return parentEquipment != null ? parentEquipment.LogicBehavior : null;
        }
    }
}
