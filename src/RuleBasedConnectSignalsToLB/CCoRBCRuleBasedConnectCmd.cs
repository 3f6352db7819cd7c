using System.Windows.Forms;
using Tecnomatix.Engineering;
using SolroTor.RuleBasedConnectSignalsToLB;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// Command for creating rule-based connections between signals based on source and target signal lists
    /// </summary>
    public class CCoRBCRuleBasedConnectCmd : TxButtonCommand
    {
        private readonly CCoRBCRuleBasedConnectCmdEnabler _enabler;

        /// <summary>
        /// Constructs a CCoRBCRuleBasedConnectCmd instance and initializes the command enabler
        /// </summary>
        public CCoRBCRuleBasedConnectCmd()
        {
            _enabler = new CCoRBCRuleBasedConnectCmdEnabler();
        }

        /// <summary>
        /// Executes the rule-based connection command (shows UI)
        /// </summary>
        /// <param name="cmdParams">Command parameters (not used)</param>
        public override void Execute(object cmdParams)
        {
            // Show the UI window
            var mainWindow = new CUiRBCMainWindow();
            mainWindow.Show();
        }

        /// <summary>
        /// Gets the command name
        /// </summary>
        public override string Name => Resources.StringTable.ShortCommandName;

        /// <summary>
        /// Gets the command category
        /// </summary>
        public override string Category => Resources.StringTable.CommandCategory;

        /// <summary>
        /// Gets the command description
        /// </summary>
        public override string Description => Resources.StringTable.CommandDescription;

        /// <summary>
        /// Gets the command tooltip
        /// </summary>
        public override string Tooltip => Resources.StringTable.CommandTooltip;

        /// <summary>
        /// Gets the command enabler
        /// </summary>
        public override ITxCommandEnabler CommandEnabler => _enabler;

        /// <summary>
        /// Gets the bitmap of the command button
        /// </summary>
        public override string Bitmap => @"RuleBasedConnectSignalsToLB.Resources.RuleBasedConnect.bmp";
        /// <summary>
        /// Gets the large bitmap of the command button
        /// </summary>
        public override string LargeBitmap => @"RuleBasedConnectSignalsToLB.Resources.RuleBasedConnect_LARGE.png";

        /// <summary>
        /// Gets if the command is licensed
        /// </summary>
        public override bool Licensed => TxCommandLicenser.LBEditorLicense;
    }

    /// <summary>
    /// Contains the logic for enabling/disabling of the CCoRBCRuleBasedConnectCmd command
    /// </summary>
    public class CCoRBCRuleBasedConnectCmdEnabler : ITxCommandEnabler
    {
        /// <summary>
        /// Constructs a CCoRBCRuleBasedConnectCmdEnabler instance
        /// </summary>
        public CCoRBCRuleBasedConnectCmdEnabler()
        {
        }

        /// <summary>
        /// Implements the enabling logic of CCoRBCRuleBasedConnectCmd command
        /// </summary>
        /// <returns>True if command is enabled and false otherwise</returns>
        public bool Enable => TxApplication.ActiveDocument.PlatformGlobalServicesProvider.IsDataLoaded();
    }
}
