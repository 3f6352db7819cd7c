/*
 * Edits the signals and internal links of one entry or exit. On its first load, the panel reads
 * the element from the grid's DataContext and shows the internals list for sub-equipment. It then
 * sets up a one-column signals grid with a validator, fills it from the element's connected
 * signals and hooks the grid's insert and delete events. After each insert or delete, the grid's
 * valid signals are written back to the element as a new list. The internals list is bound to
 * ConnectedInternals: it accepts drops of matching internal parameters, and Delete removes the
 * selected one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Plc;
using System.Resources;
using Tecnomatix.Engineering.Ui;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// Interaction logic for CUiEntryExitGeneralExpanderContent.xaml
    /// </summary>
    public partial class CUiEntryExitGeneralExpanderContent : UserControl
    {
        /// <summary>
        /// This is set once the first Loaded has initialized the panel and cleared by Unloaded, so
        /// the next Loaded runs initialization again.
        /// </summary>
        private bool m_isLoaded;
        /// <summary>
        /// This is captured on load and cast to an entry or an exit wherever signals or internals
        /// are used.
        /// </summary>
        private CApLBEditorLBElement m_elem;

        public CUiEntryExitGeneralExpanderContent()
        {
            InitializeComponent();
        }

        // event handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_isLoaded)
            {
                // The DataContext is inherited from the control, so it holds the edited element.
                m_elem = m_connectionsGrid.DataContext as CApLBEditorLBElement;
                // if lb is sub-eq init internals visibility
                if (m_elem != null && m_elem.LB.IsSubEquipment)
                {
                    m_internalsListBorder.Visibility = Visibility.Visible;
                    // A star width here splits the space equally between the signals grid and the
                    // internals list. With Auto width and the border collapsed, the signals grid
                    // takes the whole width.
                    m_connectionsGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                }

                InitObjectGrid();
                m_isLoaded = true;
            }

            // set focus for the signals grid
            if (m_signalsGrid.Objects.Count == 0)
            {
                if (!m_elem.IsDefaultName)
                {
                    m_signalsGrid.Focus();
                }
            }
            else
            {
                m_signalsGrid.LoseFocus();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_isLoaded)
            {
                m_isLoaded = false;
            }
        }

        // functions
        private void InitObjectGrid()
        {
            TxGridColumnData column = new TxGridColumnData();
            ResourceManager rm = CApLBEditorServices.GetResourceManager();
            string title = rm.GetString("CONNECTED_SIGNALS");
            // The grid has a single string column, and its title comes from resources.
            column.Init(title, TxGridColumnType.String_t);

            TxGridColumnDataCollection columns = new TxGridColumnDataCollection();
            columns.AddItem(column);

            TxGridDescription desc = new TxGridDescription();
            desc.SetData(columns, 0);
            m_signalsGrid.Init(desc);

            TxPlcHardwareType hwType = m_elem.HWType;

            // The validator is built with the element, so rows are checked against this entry or
            // exit.
            m_signalsGrid.SetValidator(new CApConnectedSignalsValidator(m_elem));
            UpdateConnectedSignalsGrid();
            // The handlers are registered after the first fill. From then on, every insert or
            // delete writes the grid contents back to the element.
            RegisterToObjectGridEvents();
        }

        private void UpdateConnectedSignalsGrid()
        {
            IEnumerable<TxPlcSignalBase> signals = null;
            // Only entries and exits have ConnectedSignals. For any other element, signals stays
            // null and the grid is given an empty list.
            if (m_elem is CApLBEditorEntry)
            {
                signals = (m_elem as CApLBEditorEntry).ConnectedSignals;
            }
            else if (m_elem is CApLBEditorExit)
            {
                signals = (m_elem as CApLBEditorExit).ConnectedSignals;
            }
            TxObjectList objList = new TxObjectList();
            if (signals != null)
            {
                foreach (TxPlcSignalBase signal in signals)
                {
                    objList.Add(signal);
                }
            }
            m_signalsGrid.Objects = objList;
        }

        private void UpdateViewModel()
        {
            List<TxPlcSignalBase> signals = new List<TxPlcSignalBase>();
            // The whole list is rebuilt from the grid on each change, and any object whose IsValid
            // returns false is left out.
            foreach (TxPlcSignalBase signal in m_signalsGrid.Objects)
            {
                if (signal.IsValid())
                {
                    signals.Add(signal);
                }
            }

            // A new list replaces the element's ConnectedSignals rather than changing the old one
            // in place.
            if (m_elem is CApLBEditorEntry)
            {
                (m_elem as CApLBEditorEntry).ConnectedSignals = signals;
            }
            else if (m_elem is CApLBEditorExit)
            {
                (m_elem as CApLBEditorExit).ConnectedSignals = signals;
            }
        }

        // event handlers
        private void m_signalsGridHost_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Before the first load, the grid has no columns and m_elem is unset, so changes are
            // ignored. After that, m_elem is taken from the new DataContext and the grid is reloaded
            // from it.
            if (!m_isLoaded)
            {
                return;
            }
            m_elem = e.NewValue as CApLBEditorLBElement;
            m_signalsGrid.SetValidator(new CApConnectedSignalsValidator(m_elem));
            UpdateConnectedSignalsGrid();
        }

        // Updating LB element signals on every changes
        private void RegisterToObjectGridEvents()
        {
            m_signalsGrid.ObjectInserted += new TxObjGridCtrl_ObjectInsertedEventHandler(m_signalsGrid_ObjectInserted);
            m_signalsGrid.RowDeleted += new TxObjGridCtrl_RowDeletedEventHandler(m_signalsGrid_RowDeleted);
        }

        void m_signalsGrid_ObjectInserted(object sender, TxObjGridCtrl_ObjectInsertedEventArgs args)
        {
            UpdateViewModel();
        }

        void m_signalsGrid_RowDeleted(object sender, TxObjGridCtrl_RowDeletedEventArgs args)
        {
            UpdateViewModel();
        }

        private void m_connectionsGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is false when the grid becomes hidden, for example when another tab is
            // selected.
            if ((bool)e.NewValue == false)
            {
                // Guarantee that cell loses its focus when switching tabs
                m_signalsGrid.LoseFocus();
            }
        }

        private void m_internalsList_PreviewDrop(object sender, DragEventArgs e)
        {
            // Only an internal exit may be dropped onto an entry, and only an internal entry onto
            // an exit. The dropped item must have the element's hardware type and must not already
            // be in the list, so a repeated drop changes nothing.
            if (e.Data.GetDataPresent("TxPlcInternalExitFormat"))
            {
                CApLBEditorEntry entry = m_intenalsList.DataContext as CApLBEditorEntry;
                if (entry != null)
                {
                    TxPlcLogicBehaviorInternalExitParameter exit = e.Data.GetData("TxPlcInternalExitFormat")
                                                                        as TxPlcLogicBehaviorInternalExitParameter;
                    if (exit != null &&
                        exit.HardwareType == entry.HWType &&
                        !entry.ConnectedInternals.Contains(exit))
                    {
                        entry.ConnectedInternals.Add(exit);
                    }
                }
            }
            else if (e.Data.GetDataPresent("TxPlcInternalEntryFormat"))
            {
                // This branch mirrors the one above with the roles swapped: an internal entry is
                // dropped onto an exit.
                CApLBEditorExit exit = m_intenalsList.DataContext as CApLBEditorExit;
                if (exit != null)
                {
                    TxPlcLogicBehaviorInternalEntryParameter entry = e.Data.GetData("TxPlcInternalEntryFormat")
                                                                        as TxPlcLogicBehaviorInternalEntryParameter;
                    if (entry != null &&
                        entry.HardwareType == exit.HWType &&
                        !exit.ConnectedInternals.Contains(entry))
                    {
                        exit.ConnectedInternals.Add(entry);
                    }
                }
            }
        }

        private void m_internalsList_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The ListBox shows ConnectedInternals through its binding, so the selected index is
            // also the item's index in that collection. The count and SelectedIndex checks skip
            // the removal when nothing is selected, since SelectedIndex is then -1.
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                if (m_intenalsList.DataContext is CApLBEditorEntry)
                {
                    if ((sender as ListBox).Items.Count > 0 && (sender as ListBox).SelectedIndex >= 0)
                    {
                        (m_intenalsList.DataContext as CApLBEditorEntry).ConnectedInternals.RemoveAt((sender as ListBox).SelectedIndex);
                    }
                }
                else if (m_intenalsList.DataContext is CApLBEditorExit)
                {
                    if ((sender as ListBox).Items.Count > 0 && (sender as ListBox).SelectedIndex >= 0)
                    {
                        (m_intenalsList.DataContext as CApLBEditorExit).ConnectedInternals.RemoveAt((sender as ListBox).SelectedIndex);
                    }
                }
            }
        }
    }
}
