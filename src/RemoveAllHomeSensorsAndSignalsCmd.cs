/*
 * Adds a command that removes home sensors and then home signals from every device in the active
 * document's physical tree, after the user confirms in an OK/Cancel dialog. Display strings are
 * looked up by key in the SolroTor resources each time a property is read. Any exception during
 * the run is caught and its message is shown in an error box titled with the command name.
 */
namespace SolroTor
{
    using System;
    using System.Windows.Forms;
    using EMPMODELLib;
    using System.Resources;
	using Tecnomatix.Engineering;

	public class RemoveAllHomeSensorsAndSignalsCmd : TxButtonCommand
	{
		#region Constructor
		/// <see cref="ITxCommand.ITxCommand"/>
		public RemoveAllHomeSensorsAndSignalsCmd() : base()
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
                // A new ResourceManager is built on each read; the same pattern repeats in the
                // other string properties.
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEALLHOMESENSORSANDSIGNALSCMDCATEGORY");
			}
		}

		/// <see cref="TxCommand.Name"/>
		public override string Name
		{ 
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEALLHOMESENSORSANDSIGNALSCMDNAME");
			}
		}
		
		/// <see cref="TxCommand.Tooltip"/>
		public override string Tooltip
		{
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEALLHOMESENSORSANDSIGNALSCMDTOOLTIP");
			}
		}
		
		/// <see cref="TxCommand.Description"/>
		public override string Description
		{
			get
			{
                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);
                return res_mgr.GetString("REMOVEALLHOMESENSORSANDSIGNALSCMDDESCRIPTION");
			}
		}

		/// <see cref="TxCommand.Execute(object)"/>
		public override void Execute(object cmdParams)
		{
			try
			{	
                TxTypeFilter filter = new TxTypeFilter(typeof(ITxDevice));
                // The scope is all device descendants of the physical root, not the current
                // selection.
                TxObjectList selectedResources = TxApplication.ActiveDocument.PhysicalRoot.GetAllDescendants(filter);

                ResourceManager res_mgr = new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly);

                string strMsgTitle = res_mgr.GetString("REMOVEMESSAGE");
                string strMsgCaption = res_mgr.GetString("REMOVEALLHOMESENSORSANDSIGNALSCMDNAME");
                DialogResult result = TxMessageBox.Show(strMsgTitle, strMsgCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                // Cancel or closing the dialog leaves the document unchanged.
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
				// The error box is titled with the command's own Name, read again from the
				// resources.
				TxMessageBox.Show(err, this.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
   }
}
