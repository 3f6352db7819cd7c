/*
 * Adds a toolbar command that opens a new Simulation Panel viewer instance on every run and makes
 * it the active viewer. Unlike the Path Editor command, it does not look for an existing hidden
 * viewer first, so each click adds a viewer. Display strings come from the SolroTor resource
 * class, icons from embedded resource names, and availability from an enabler that keeps the
 * command enabled.
 */
namespace SolroTor
{
    using Tecnomatix.Engineering;
    using EngineeringInternalExtension;

    public class CCoSimulationPanelCmd : TxButtonCommand
    {
        private CCoSimulationPanelCmdEnabler m_enabler = new CCoSimulationPanelCmdEnabler();

        public override string Bitmap
        {
            get
            {
                return "SimulationPanel.Resources.SimulationPanel.bmp";
            }
        }
        public override string LargeBitmap
        {
            get
            {
                return "SimulationPanel.Resources.SimulationPanel_LARGE.png";
            }
        }

        /// <see cref="TxTreeKeyCommand.Category"/>
        public override string Category
        {
            get
            {
                return SolroTorResources.SIMULATION_PANEL_CATEGORY;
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
                return SolroTorResources.SIMULATION_PANEL_DESCRIPTION;
            }
        }

        /// <see cref="TxTreeKeyCommand.Tooltip"/>
        public override string Tooltip
        {
            get
            {
                return SolroTorResources.SIMULATION_PANEL_TOOLTIP;
            }
        }

        /// <see cref="TxTreeKeyCommand.Name"/>
        public override string Name
        {
            get
            {
                return SolroTorResources.SIMULATION_PANEL_NAME;
            }
        }

        public override void Execute(object cmdParams)
        {
            // Open Simulation Panel viewer instance
            TxViewerControl newViewer = TxApplication.ViewersManager.OpenViewerInstance("Simulation Panel");

            // OpenViewerInstance may return null, in which case nothing is activated.
            if (newViewer != null)
            {
                TxViewersManagerEx.SetActiveViewer(newViewer);
            }
        }
    }
}
