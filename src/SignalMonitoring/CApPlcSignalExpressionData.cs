using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;

namespace SolroTor.SignalMonitoring
{
    /// <summary>
    /// Signal expression data
    /// </summary>
    public class CApPlcSignalExpressionData : CApPlcExpressionData
    {
        #region Public Properties 

        /// <summary>
        /// Expected PLC module
        /// </summary>
        public ITxPlcModule Module { get; private set; }

        /// <summary>
        /// Expression entry according to PLC module
        /// </summary>
        public TxPlcModuleExpression ModuleExpressionEntry { get; private set; }

        /// <summary>
        /// Valid data path to signal
        /// Will return empty string if data is inconsistent/invalid
        /// </summary>
        public override string Path
        {
            get
            {
                string path = string.Empty;

                if (!isValidSignal)
                {
                    isValidSignal = true;
                    return path;
                }
                
                if (Module != null && Module.IsValid() &&
                    ModuleExpressionEntry != null && ModuleExpressionEntry.ResultSignal != null && ModuleExpressionEntry.ResultSignal.IsValid())
                {
                    path = string.Format("\"{0}\".\"{1}\"", Module.Name, ModuleExpressionEntry.ResultSignal.Name);
                }
                return path;
            }
            set
            {
                base.Path = value;
            }
        }

        #endregion Public Properties

        private bool isValidSignal = true;

        #region Constructors

        /// <summary>
        /// CApPlcSignalExpressionData ctor
        /// </summary>
        /// <param name="module">Owner of expression</param>
        /// <param name="moduleExpressionEntry">Expression entry</param>
        public CApPlcSignalExpressionData(ITxPlcModule module, TxPlcModuleExpression moduleExpressionEntry) :
            base(moduleExpressionEntry.Expression as TxPlcExpression)
        {
            Module = module;
            ModuleExpressionEntry = moduleExpressionEntry;
            UpdateFunctionOperandsData(this);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Register for signal change events
        /// </summary>
        public override void RegisterForEvents()
        {
           RegisterSignalForEvents(ModuleExpressionEntry.ResultSignal);

            ModuleExpressionEntry.Deleted += ModuleExpressionEntry_Deleted;

            Module.NameChanged += Module_NameChanged;
            Module.Deleted += Module_Deleted;
        }

        /// <summary>
        /// Unregister event handlers
        /// </summary>
        public override void UnregisterForEvents()
        {
            if (ModuleExpressionEntry != null)
            {
                UnregisterSignalForEvents(ModuleExpressionEntry.ResultSignal);

                ModuleExpressionEntry.Deleted -= ModuleExpressionEntry_Deleted;
            }

            if (Module != null)
            {
                Module.NameChanged -= Module_NameChanged;
                Module.Deleted -= Module_Deleted;
            }
        }

        /// <summary>
        /// Register signal for contextual events
        /// </summary>
        /// <param name="signal">PLC signal</param>
        public void RegisterSignalForEvents(ITxPlcSignal signal)
        {
            if (signal != null)
            {
                signal.NameChanged += ResultSignal_NameChanged;
                signal.Deleted += ResultSignal_Deleted;

            }
        }

        /// <summary>
        /// Unregister signal for contextual events
        /// </summary>
        /// <param name="signal">PLC signal</param>
        public void UnregisterSignalForEvents(ITxPlcSignal signal)
        {
            if (signal != null)
            {
                signal.NameChanged -= ResultSignal_NameChanged;
                signal.Deleted -= ResultSignal_Deleted;
            }
        }

        /// <summary>
        /// Returns true if expressions have the same signal
        /// </summary>
        /// <param name="other"></param>
        public override bool ReferencedEntityEquals(CApPlcExpressionData other)
        {
            CApPlcSignalExpressionData otherSignalData = other as CApPlcSignalExpressionData;

            if (otherSignalData != null)
            {
                if (Module != otherSignalData.Module)
                {
                    return false;
                }
                else if (otherSignalData.ModuleExpressionEntry == null && ModuleExpressionEntry == null)
                {
                    return true;
                }
                else if (otherSignalData.ModuleExpressionEntry == null || ModuleExpressionEntry == null)
                {
                    return false;
                }
                else if (otherSignalData.ModuleExpressionEntry.UniqueId == ModuleExpressionEntry.UniqueId)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Handles module deleted event
        /// </summary>
        private void Module_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            ClearData();
            NotifyPropertyChanged("Path");
        }

        /// <summary>
        /// Handles result signal deleted event
        /// </summary>
        private void ResultSignal_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            UnregisterSignalForEvents(ModuleExpressionEntry.ResultSignal);
            isValidSignal = false;
            NotifyPropertyChanged("Path");
        }

        /// <summary>
        /// Handles module expression entry deleted event
        /// </summary>
        private void ModuleExpressionEntry_Deleted(object sender, TxObject_DeletedEventArgs args)
        {
            ClearData();
            NotifyDeleted();
        }

        /// <summary>
        /// Handles module owner name changed event
        /// </summary>
        private void Module_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            NotifyPropertyChanged("Path");
        }

        /// <summary>
        /// Handles result signal name changed event
        /// </summary>
        private void ResultSignal_NameChanged(object sender, TxObject_NameChangedEventArgs args)
        {
            NotifyPropertyChanged("Path");
        }

        /// <summary>
        /// Cleares data
        /// </summary>
        private void ClearData()
        {
            UnregisterForEvents();
            Module = null;
            ModuleExpressionEntry = null;
        }

        #endregion Private Methods
    }
}
