/*
 * Opens one signal monitoring window and feeds it data. The first Execute creates the window,
 * subscribes to its Closed event, initializes it and shows it. Later calls reuse that window until
 * it closes, when the handler clears the field so the next call builds a new one. Data comes from
 * the command parameters when they are given, otherwise from the PLC logic resources in the active
 * selection. Availability depends on a license flag and a separate enabler, and two private
 * helpers turn parameter expressions and API objects into engineering objects.
 */
using System;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;

using EngineeringInternalExtension;


namespace SolroTor
{
    using SolroTor.SignalMonitoring;

    using COMMANDPARAMSLib;

    public class CCoSignalMonitoringCmd : TxButtonCommand
    {
        /// <summary>
        /// Holds the parameters from the last call that passed any; calls without parameters leave
        /// it unchanged.
        /// </summary>
        private ICoPlcSignalMonitoringCommandParams SignalMonitorParams;
        
        /// <summary>
        /// The single window instance; null means no window is open.
        /// </summary>
        private SignalMonitoring.CUiSignalMonitoring _window;

        private SolroTor.SignalMonitoring.CCoSignalMonitoringCmdEnabler m_enabler = new SolroTor.SignalMonitoring.CCoSignalMonitoringCmdEnabler();

        /// <summary>
        /// Sealed, so derived commands cannot change how the license is checked.
        /// </summary>
        public sealed override bool Licensed
        {
            get 
            {

                return TxCommandLicenser.SignalMonitoringLicense; 
            }
        }

        public override string Bitmap
        {
            get
            {
                return SolroTorResources.SIGNAL_MONITORING_BITMAP;
            }
        }


        /// <see cref="TxTreeKeyCommand.Category"/>
        public override string Category
        {
            get
            {
                return SolroTorResources.SIGNAL_MONITORING_CATEGORY;
            }
        }

        /// <see cref="TxButtonCommand.CommandEnabler"/>
        public override ITxCommandEnabler CommandEnabler
        {
            get
            {
                return m_enabler;
            }
        }

        /// <see cref="TxTreeKeyCommand.Description"/>
        public override string Description
        {
            get
            {
                return SolroTorResources.SIGNAL_MONITORING_DESCRIPTION;
            }
        }

        /// <see cref="TxTreeKeyCommand.Tooltip"/>
        public override string Tooltip
        {
            get
            {
                return SolroTorResources.SIGNAL_MONITORING_TOOLTIP;
            }
        }

        /// <see cref="TxTreeKeyCommand.Name"/>
        public override string Name
        {
            get
            {
                return SolroTorResources.SIGNAL_MONITORING_NAME;
            }
        }

        public override void Execute(object cmdParams)
        {
            if (_window == null)
            {
                _window = new SignalMonitoring.CUiSignalMonitoring();
                // Subscribing before Show lets the Closed handler reset _window, so a closed
                // window is not reused.
                _window.Closed += new EventHandler(_window_Closed);
                _window.Initialize();
                _window.Show();
            }

            if (cmdParams != null)
            {
                // The as cast gives null when cmdParams is of another type, and that null is what
                // InsertData then receives.
                this.SignalMonitorParams = cmdParams as ICoPlcSignalMonitoringCommandParams;
                _window.InsertData(SignalMonitorParams);
            }
            else
            {
                TxObjectList items = new TxObjectList();
                TxSelection selection = TxApplication.ActiveSelection;
                TxObjectList txSelectedObjs = selection.GetItems();

                // Keeps only logic resources that have a logic behavior. For example, with three
                // selected objects of which one is such a resource, the list holds one item; an
                // empty selection gives an empty list.
                foreach (ITxObject obj in txSelectedObjs)
                {
                    ITxPlcLogicResource resourceObj = obj as ITxPlcLogicResource;
                    if (resourceObj != null)
                    {
                        if (resourceObj.LogicBehavior != null)
                        {
                            items.Add(resourceObj);
                        }
                    }
                }

                _window.InsertData(items);
            }
        }

        void _window_Closed(object sender, EventArgs e)
        {
            // Clearing the field makes the next Execute create, initialize and show a fresh
            // window.
            _window = null;            
        }

        private TxPlcExpression ExtractExpression(ICoPlcSignalMonitoringCommandParams signalMonitorParams, int i)
        {
            TxPlcExpression plcExpression = null;
            string stExpression = null;

            // Fills stExpression by reference with the text of the expression at index i.
            signalMonitorParams.GetExpressionText(ref stExpression, i);

            int funcVal;
            signalMonitorParams.GetIsPersistencyString(out funcVal, i);
            bool isPersist;
            // Any nonzero flag counts as persistent; zero means not persistent.
            isPersist = (funcVal == 0) ? false : true;

            //if persistency
            if (isPersist)
            {
                plcExpression = TxPlcExpressionEx.GetExpressionFromPersistentString(stExpression);
            }

            return plcExpression;
        }

        private static ITxObject GetTxObjectFromApiObj(ITApiObj apiObj)
        {
            string stGuid = null;

            // Writes the object's identifier string into stGuid by reference; if it stays null, no
            // lookup is made and null is returned.
            apiObj.DumpToString(ref stGuid);
            
            ITxObject txObj = null;
            if (stGuid != null)
            {
                txObj = TxConvertor.tID2Object(stGuid);
            }

            return txObj;

        }

    }
}
