/*
 * Builds the editor's tab list: an overview tab whose header comes from a resource string, then
 * tabs for entries, exits, parameters and constants, each given the shared LB object and its own
 * expander-state map.
 */
using System;
using System.Collections.Generic;

namespace SolroTor.LBEditor
{
	class CApTabData
	{
		protected CApLBEditorLB m_lbVM;
		public CApTabData(CApLBEditorLB lbVM, ElementTypes elemType)
		{
			m_lbVM = lbVM;
			Type = elemType;
            ExpandersStates = new Dictionary<string, bool>();
        }

		public ElementTypes Type { get; set; }
		public virtual string Header { get; set; }
        public Dictionary<string, Boolean> ExpandersStates { get; set; }
    }
	
	class CApLBEditorTabDataFactory
	{
		internal static List<CApTabData> CreateTabsData(CApLBEditorLB lbVM)
		{
			var retVal = new List<CApTabData>()
			{
				new CApTabData(lbVM, ElementTypes.LB) { Header = CApLBEditorServices.GetResourceManager().GetString("OVERVIEW") },
				new CApElementTabData(lbVM, ElementTypes.Entry),
				new CApElementTabData(lbVM, ElementTypes.Exit),
				new CApElementTabData(lbVM, ElementTypes.Parameter),
				new CApElementTabData(lbVM, ElementTypes.Constant),
			};

			// An Action tab is appended sixth only for devices or when actions exist; otherwise
			// the list has five tabs.
			if(lbVM.IsDevice || lbVM.Actions.Count > 0)
			{
				retVal.Add(new CApElementTabData(lbVM, ElementTypes.Action));
			}

			return retVal;
		}
	}
}
