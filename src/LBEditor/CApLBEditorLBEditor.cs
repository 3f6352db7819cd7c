/*
 * Holds the logic behaviour editor's state: Initialize takes the LB view model, subscribes to its
 * validity changes and builds the tab list from the factory. CanApply mirrors Element.IsValid, and
 * PropertyChanged is raised for it whenever the element reports a validity change. The selection
 * is a list, and SelectedElement exposes an element only when exactly one is selected. Initialize
 * must run before GetTabDataByType or NotifyPropertyChangedIsUnlocked, since both read TabsData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// LBEditor view model (VM)
    /// </summary>
    internal class CApLBEditorLBEditor : INotifyPropertyChanged
    {
        private List<CApTabData> m_tabsData;
        private List<CApLBEditorElement> m_selectedElements;

        // behaviors
        public void Initialize(CApLBEditorLB lbVM)
        {
            Element = lbVM;
            lbVM.ValidityChanged += new ValidityChangedEventHandler(lbVM_ValidityChanged);
            TabsData = CApLBEditorTabDataFactory.CreateTabsData(lbVM);
        }

        public void Uninitialize()
        {
            Element.Uninitialize();
        }

        // properties
        public CApLBEditorLB Element { get; private set; }

        public bool CanApply
        {
            // Before Initialize, Element is null and CanApply is true.
            get { return Element == null ? true : Element.IsValid; }
        }

        public List<CApTabData> TabsData
        {
            get { return m_tabsData; }
            set
            {
                // This compares references, so assigning the same list instance raises no
                // notification, and changing the existing list in place does not refresh bindings.
                if (m_tabsData != value)
                {
                    m_tabsData = value;
                    NotifyPropertyChanged("TabsData");
                }
            }
        }

        public List<CApLBEditorElement> SelectedElements
        {
            get
            {
                return m_selectedElements;
            }
            set
            {
                // Unlike TabsData, every assignment notifies, including for SelectedElement,
                // because that property is derived from this list.
                m_selectedElements = value;
                NotifyPropertyChanged("SelectedElements");
                NotifyPropertyChanged("SelectedElement");
                NotifyPropertyChanged("Expanders");
            }
        }

        /// <summary>
        /// Gets the expanders of the selected element (of the logic behavior itself on the overview);
        /// none when no single element is selected. They are made anew whenever the selection changes.
        /// </summary>
        public List<CApLBEditorExpanderData> Expanders
        {
            get { return CApLBEditoExpanderDataFactory.CreateExpanders(SelectedElement); }
        }

        public CApLBEditorElement SelectedElement
        {
            get
            {
                CApLBEditorElement result = null;
                // A null, empty or multiple selection gives null; for example, two selected
                // elements give null.
                if (SelectedElements != null &&
                    SelectedElements.Count == 1)
                {
                    result = SelectedElements[0];
                }
                return result;
            }
        }

        public bool OverviewParametersIsExpanded
        {
            get;
            set;
        }

        public bool OverviewConstantsIsExpanded
        {
            get;
            set;
        }

        public bool OverviewActionsIsExpanded
        {
            get;
            set;
        }

        // methods ///////
        public CApTabData GetTabDataByType(ElementTypes type)
        {
            // Internal entries and exits belong to the Parameter tab, so they are looked up under
            // that type.
            if (type == ElementTypes.InternalEntry || type == ElementTypes.InternalExit)
            {
                type = ElementTypes.Parameter;
            }
            // First throws if no tab has the type.
            return TabsData.Where(x => x.Type == type).First();
        }

        void lbVM_ValidityChanged(object sender, ValidityChangedEventArgs e)
        {
            // CanApply is computed on read, so raising the notification is enough for bindings to
            // read the new validity.
            NotifyPropertyChanged("CanApply");
        }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChangedIsUnlocked()
        {
            // Only tabs that are CApElementTabData get the notification; other tab kinds are
            // skipped.
            for (int i = 0; i < TabsData.Count; i++)
            {
                var tab = TabsData[i] as CApElementTabData;
                if (tab != null)
                {
                    tab.NotifyPropertyChangedIsUnlocked();
                }
            }
        }
    }
}
