/*
 * Adds a command that renames the signals and then the sensors of the selected devices, groups and
 * PLC property projectors. Both steps run inside one undo transaction. Display strings are read by
 * key from the SolroTor resources, and availability comes from an enabler created in the
 * constructor.
 */
namespace SolroTor
{
    using System.Resources;
	using Tecnomatix.Engineering;

	/// <summary>
	/// Represents the Rename-by-Resource command.
	/// </summary>
	public class RenameByResourceCmd : TxButtonCommand
	{
        /// <summary>
        /// Assigned once in the constructor and returned by CommandEnabler.
        /// </summary>
        private CApRenameEnabler m_enabler;

		#region Constructor
		/// <see cref="Tecnomatix.Engineering.ITxCommand.ITxCommand"/>
		public RenameByResourceCmd () : base()
		{
            m_enabler = new CApRenameEnabler();
		}
		#endregion


		#region ITxCommand
		/// <see cref="Tecnomatix.Engineering.TxCommand.Category"/>
		public override string Category
		{
			get
			{
				return new ResourceManager ("SolroTor.SolroTorResources", this.GetType().Assembly).GetString ( "RENAMEBYRESOURCECMDCATEGORY" );
			}
		}

		/// <see cref="Tecnomatix.Engineering.TxCommand.Name"/>
		public override string Name
		{ 
			get
			{
                return new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly).GetString ( "RENAMEBYRESOURCECMDNAME" );
			}
		}
		
		/// <see cref="Tecnomatix.Engineering.TxCommand.Tooltip"/>
		public override string Tooltip
		{
			get
			{
                return new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly).GetString ( "RENAMEBYRESOURCECMDTOOLTIP" );
			}
		}
		
		/// <see cref="Tecnomatix.Engineering.TxCommand.Description"/>
		public override string Description
		{
			get
			{
                return new ResourceManager("SolroTor.SolroTorResources", this.GetType().Assembly).GetString ( "RENAMEBYRESOURCECMDDESCRIPTION" );
			}
		}
		
		/// <see cref="Tecnomatix.Engineering.TxCommand.Bitmap"/>
		public override string Bitmap
		{
			get
			{
                return "Rename-by-Resource-small.bmp";
			}
		}

		/// <see cref="ITxButtonCommand.Execute(object)"/>
		public override void Execute(object cmdParams)
		{
            CApRenameObject renamer = new CApRenameObject();

            TxSelection selection = TxApplication.ActiveSelection;
            TxTypeFilter filter = new TxTypeFilter(typeof(ITxDevice));
            filter.AddIncludedType(typeof(ITxGroup));
            // The filter accepts devices, groups and PLC property projectors; any other selected
            // object is left out of the list.
            filter.AddIncludedType(typeof(ITxPlcPropertyProjector));

            TxObjectList selectedResources = selection.GetFilteredItems(filter);

			// A single transaction lets one undo revert both the signal and the sensor renames.
			TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
                // Signals are renamed before sensors, and both calls share the same list by
                // reference.
                renamer.RenameResourcesSignals(ref selectedResources);
                renamer.RenameResourcesSensors(ref selectedResources);
            }
            finally
            {
                // Runs in finally so the transaction ends even if a rename throws. The exception
                // then propagates, with no message box as in the remove commands.
                TxApplication.ActiveUndoManager.EndTransaction();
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
		#endregion
	}
}
