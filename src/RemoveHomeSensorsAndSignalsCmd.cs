/*
 * Adds a command that removes home sensors and then home signals from the devices in the active
 * selection, after the user confirms in an OK/Cancel dialog. Display strings are looked up by key
 * in the SolroTor resources each time a property is read. Any exception during the run is caught
 * and its message is shown in an error box titled with the command name.
 */
namespace SolroTor
{
    using System;
    using System.Windows.Forms;
    using EMPMODELLib;
    using System.Resources;
	using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Plc;

	public class RemoveHomeSensorsAndSignalsCmd : TxButtonCommand
	{
		#region Constructor
		/// <see cref="ITxCommand.ITxCommand"/>
		public RemoveHomeSensorsAndSignalsCmd() : base()
		{
			// Empty
		}
		#endregion

		#region ITxCommand
		/// <see cref="TxCommand.Category"/>
		public override string Category
		{
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEHOMESENSORSANDSIGNALSCMDCATEGORY");
			}
		}

		/// <see cref="TxCommand.Name"/>
		public override string Name
		{ 
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEHOMESENSORSANDSIGNALSCMDNAME");
			}
		}
		
		/// <see cref="TxCommand.Tooltip"/>
		public override string Tooltip
		{
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEHOMESENSORSANDSIGNALSCMDTOOLTIP");
			}
		}
		
		/// <see cref="TxCommand.Description"/>
		public override string Description
		{
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEHOMESENSORSANDSIGNALSCMDDESCRIPTION");
			}
		}

		/// <see cref="TxCommand.Execute(object)"/>
		public override void Execute(object cmdParams)
		{
			try
			{	
                TxSelection selection = TxApplication.ActiveSelection;

                TxTypeFilter filter = new TxTypeFilter(typeof(ITxDevice));
                // Only selected devices are kept; other selected items are dropped, and an empty
                // or device-free selection gives an empty list.
                TxObjectList selectedResources = selection.GetFilteredItems(filter);

                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);

                string strMsgTitle = res_mgr.GetString("REMOVEMESSAGE");
                string strMsgCaption = res_mgr.GetString("REMOVEHOMESENSORSANDSIGNALSCMDNAME");
                // The confirmation is asked even when the filtered list is empty.
                DialogResult result = TxMessageBox.Show(strMsgTitle, strMsgCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (result == DialogResult.OK)
                {
                    CApRemoveHomeSensorsAndSignals remover = new CApRemoveHomeSensorsAndSignals();
                    // Sensors are removed before signals. Both calls take the same list by
                    // reference, so the second call works on whatever list the first leaves in the
                    // variable.
                    remover.RemoveResourcesHomeSensors(ref selectedResources);
                    remover.RemoveResourcesHomeSignals(ref selectedResources);
                }
			}
			catch (Exception ex)
			{
				string err = ex.Message;
				// The error box is titled with the command's Name property.
				TxMessageBox.Show(err, Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
   }
}
