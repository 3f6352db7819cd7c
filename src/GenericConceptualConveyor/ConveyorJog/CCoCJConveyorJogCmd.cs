/*
 * Button command that opens a conveyor jog window. Its texts and bitmap come from the string
 * table, it always reports itself licensed, and CCoCJConveyorJogCmdEnabler decides whether it is
 * available. Execute checks the enabler again and then opens a new window for the single selected
 * generic conveyor. It registers that window with CApConveyorJogManager, which keeps the command
 * disabled for that conveyor until the window closes.
 */
using System.Windows;

using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;
using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public class CCoCJConveyorJogCmd : TxButtonCommand
    {
        private ITxCommandEnabler _enabler;
        private TxWindow _conveyorJogWindow;

        public CCoCJConveyorJogCmd()
        {
			_enabler = new CCoCJConveyorJogCmdEnabler();
        }

        public override ITxCommandEnabler CommandEnabler
        {
            get { return _enabler; }
        }

        public override string Bitmap
        {
            get { return StringTable.CONVEYOR_JOG_CMD_BITMAP; }
        }

        public override string Name
        {
            get { return StringTable.CONVEYOR_JOG_CMD_NAME; }
        }

        public override string Category
        {
            get { return StringTable.CONVEYOR_JOG_CMD_CATEGORY; }
        }

        public override string Description
        {
            get
            {
                return StringTable.CONVEYOR_JOG_CMD_DESCRIPTION;
            }
        }

		public override string Tooltip
        {
            get { return StringTable.CONVEYOR_JOG_CMD_TOOLTIP; }
        }
		
		public sealed override bool Licensed
        {
            get { return true; }
        }
		
		public override void Execute(object cmdParams)
        {
            if (_enabler.Enable)
            {
                var selection = TxApplication.ActiveSelection.GetItems();

                // The selection is read again here; with more than one item, or an item that is
                // not a conveyor, nothing opens.
                if (selection.Count == 1 && selection[0] is ITxPlcGenericConveyor)
                {
                    _conveyorJogWindow = new CUiCJConveyorJogWindow();
                    _conveyorJogWindow.Show();
                    // Registration happens after Show, and the field only holds the most recent
                    // window.
                    CApConveyorJogManager.Add(selection[0] as ITxPlcGenericConveyor, _conveyorJogWindow as CUiCJConveyorJogWindow);
                }
            }
        }
    }
}
