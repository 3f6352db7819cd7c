/*
 * Shows one kind of logic-block element in a grid tab and keeps the grid, its toolbar buttons and
 * a per-user registry store in step. When the grid's items source is replaced, the handlers
 * restore column visibility, order, width and row selection in that order, and then rebuild
 * SelectedElements. SelectedElements in turn decides whether the create-signal and
 * send-to-signal-monitor buttons are enabled. Adding and attaching go through the Element of the
 * shared "lbEditorVM" resource, while deletions remove items from the tab's Elements collection.
 * Column order and widths are stored under a registry key ending in Header. The
 * m_skipSelectionChangeHandling flag mutes selection handling from ItemsSourceChanging until
 * RestoreRowSelection has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF;
using C1.WPF.FlexGrid;
using EngineeringInternalExtension;
using Microsoft.Win32;
using Tecnomatix.Engineering;
using COMMANDPARAMSLib;

namespace SolroTor.LBEditor
{
    public partial class CUiElementTabContent : UserControl
    {
        /// <summary>
        /// Holds the elements behind the currently selected grid rows. UpdateSelectedElements
        /// always replaces it with a new list rather than changing the existing one, and sets it to
        /// null when the grid has no rows.
        /// </summary>
        public static readonly DependencyProperty SelectedElementsProperty =
            DependencyProperty.Register("SelectedElements", typeof(List<CApLBEditorElement>), typeof(CUiElementTabContent), new UIPropertyMetadata());

        /// <summary>
        /// Supplies the row indexes that RestoreRowSelection reselects after a reload. When it is
        /// null, that method does nothing at all, so the skip flag set by ItemsSourceChanging stays
        /// set.
        /// </summary>
        public static readonly DependencyProperty ElementsGridInfoProperty =
            DependencyProperty.Register("ElementsGridInfo", typeof(CApLBEditorGridInfo), typeof(CUiElementTabContent), new UIPropertyMetadata());

        /// <summary>
        /// Used as the last segment of the registry key path for both the Order and Width values,
        /// so each distinct Header keeps its own column layout.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(CUiElementTabContent), new UIPropertyMetadata());

        /// <summary>
        /// Set in ItemsSourceChanging and cleared only in RestoreRowSelection, so the grid's
        /// passing selection changes during a reload do not overwrite SelectedElements.
        /// </summary>
        private bool m_skipSelectionChangeHandling;
        /// <summary>
        /// True while a numeric box inside a cell has keyboard focus. The Delete-key handler checks
        /// it, so pressing Delete in that box does not delete the selected elements.
        /// </summary>
        private bool m_isInFocus;
        /// <summary>
        /// Snapshot of the column order and widths as the markup declares them. It is the fallback
        /// whenever the registry has no stored value for a column.
        /// </summary>
        private CApLBEditorGridInfo DefaultElementsGridInfo = new CApLBEditorGridInfo();

        public CUiElementTabContent()
        {
            InitializeComponent();
            // Taken right after InitializeComponent and before any restore, so the defaults
            // reflect the declared layout and not a stored one.
            DefaultElementsGridInfo.ColumnsOrder = m_grid.Columns.Select(x => x.BoundPropertyName).ToList();
            DefaultElementsGridInfo.ColumnsWidth = m_grid.Columns.Select(x => x.ActualWidth).ToList();

            // Order is restored before width because widths are stored by column position;
            // restoring widths first would size columns that are then moved.
            RestoreColumnsOrder();
            RestoreColumnsWidth();
            // With no tab data as DataContext yet, this leaves the button collapsed and disabled;
            // UserControl_DataContextChanged runs it again once the tab data is set.
            InitSendToSignalMonitorButton();
        }

        public List<CApLBEditorElement> SelectedElements
        {
            get { return (List<CApLBEditorElement>)GetValue(SelectedElementsProperty); }
            set { SetValue(SelectedElementsProperty, value); }
        }

        public CApLBEditorGridInfo ElementsGridInfo
        {
            get { return (CApLBEditorGridInfo)GetValue(ElementsGridInfoProperty); }
            set { SetValue(ElementsGridInfoProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        #region C1FlexGrid event handlers

        void m_grid_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            // An empty grid leaves SelectedElements untouched here; only RestoreRowSelection or
            // DeleteElement reach the branch that clears it.
            if (!m_skipSelectionChangeHandling && m_grid.Rows.Count > 0)
            {
                UpdateSelectedElements();
            }

            m_grid.UpdateLayout();
        }

        void m_grid_BeginEdit(object sender, CellEditEventArgs e)
        {
            // Looks up the row's element and the column's bound property so that renaming can be
            // refused for some elements.
            var dataItem = (m_grid.Rows[e.Row].DataItem as CApLBEditorLBElement);
            var propertyName = m_grid.Columns[e.Column].BoundPropertyName;

            // Names of elements that already have a ModelElement are locked, except for entries
            // and exits. Example: a parameter with a ModelElement cannot be renamed, while a new
            // parameter whose ModelElement is null can.
            if (propertyName == "Name" && dataItem != null && dataItem.ModelElement != null &&
                 dataItem.Type != ElementTypes.Entry && dataItem.Type != ElementTypes.Exit)
            {
                e.Cancel = true;
            }
        }

        void m_grid_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Runs after a binding pushes new values, so both the validity column and the
            // create-signal button follow changed data as well as changed selection.
            UpdateIsValidColumnVisbility();
            UpdateCreateSignalButtonEnabledState();
        }

        private void m_grid_ItemsSourceChanging(object sender, EventArgs e)
        {
            // Mutes SelectionChanged until RestoreRowSelection, and commits any open cell edit
            // before the rows it belongs to are replaced.
            m_skipSelectionChangeHandling = true;
            m_grid.FinishEditing();
        }

        private void m_grid_ItemsSourceChanged(object sender, EventArgs e)
        {
            // Visibility comes first because width restore only touches visible columns. Order
            // comes before width because widths are keyed by position. Selection restore clears
            // the skip flag. UpdateColumnsProperties runs last so the final visible column gets
            // the star width.
            RestoreColumnsVisibility();
            RestoreColumnsOrder();
            RestoreColumnsWidth();
            RestoreRowSelection();
            UpdateColumnsProperties();
        }

        private void m_grid_DraggedColumn(object sender, CellRangeEventArgs e)
        {
            // A drag can change which column is the last visible one, so sizing is redone first.
            // Widths are then stored again because they are keyed by position and positions have
            // shifted.
            UpdateColumnsProperties();
            StoreColumnsOrder();
            StoreColumnsWidth();
        }

        private void m_grid_ResizingColumn(object sender, CellRangeEventArgs e)
        {
            var grid = (sender as C1FlexGrid);
            var column = grid.Columns[e.Column];

            var minWidth = column.MinWidth;

            // Snaps the column back to its MinWidth and cancels the resize when the drag would
            // make it narrower.
            if (column.ActualWidth < minWidth)
            {
                column.Width = new GridLength(minWidth);
                e.Cancel = true;
            }
        }

        private void m_grid_ResizedColumn(object sender, CellRangeEventArgs e)
        {
            StoreColumnsWidth();
        }


        #endregion C1FlexGrid event handlers

        #region Other events handlers


        void m_grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Deletes the selection only when the logic block is in modeling and unlocked, no cell
            // editor is open and no numeric box has focus; otherwise the key does its normal job.
            if (e.Key == Key.Delete)
            {
                CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;

                if (element != null && element.IsInModeling && element.IsUnlocked && (sender as C1FlexGrid).ActiveEditor == null && !m_isInFocus)
                {
                    DeleteElement();
                }
            }
        }


        /// <summary>
        /// Raised when a click is performed on LB.Elements menu, 
        /// will raised a new LBElement Creation
        /// </summary>   
        private void LBElement_C1MenuList_ItemClick(object sender, SourcedEventArgs e)
        {
            // Finds the bound item behind the clicked entry: nested entries resolve through their
            // parent, top-level ones through their menu. The item is a hardware type, a sensor
            // type or an action type.
            C1MenuItem clickedMenuItem = e.Source as C1MenuItem;
            ItemsControl itemsControl = clickedMenuItem.Parent as ItemsControl ?? clickedMenuItem.Menu as ItemsControl;
            object dataItem = itemsControl.ItemContainerGenerator.ItemFromContainer(clickedMenuItem);

            CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;

            // The tab's element kind is only passed on for hardware-type items; the sensor and
            // action overloads take only the item.
            ElementTypes elementType = (DataContext as CApElementTabData).Type;

            bool needToAdjustViewToNewRow = false;

            if (element != null && dataItem != null)
            {
                if (dataItem is TxPlcHardwareType)
                {
                    element.AddElement(elementType, (TxPlcHardwareType)dataItem);
                    needToAdjustViewToNewRow = true;
                }
                else if (dataItem is SensorsTypes)
                {
                    element.AddElement((SensorsTypes)dataItem);
                    needToAdjustViewToNewRow = true;
                }
                else if (dataItem is ActionTypes)
                {
                    element.AddElement((ActionTypes)dataItem);
                    needToAdjustViewToNewRow = true;
                }
            }

            if (needToAdjustViewToNewRow)
            {
                // Treats the last grid row as the newly added element: selects it and opens its
                // Name cell for editing so the user can type the name at once.
                m_grid.SelectedIndex = m_grid.Rows.Count - 1;
                m_grid.Rows[m_grid.SelectedIndex].Selected = true;

                int nameColumn = m_grid.Columns.Where(x => x.BoundPropertyName == "Name").First().Index;
                int row = m_grid.SelectedIndex;

                m_grid.StartEditing(true, row, nameColumn); // edit on new element
            }
        }



        /// <summary>
        /// Raised when a click is performed on LB.Entry menu, 
        /// will raised a new LBEntry Element with type internal entry
        /// </summary>   
        private void InternalEntry_C1MenuList_ItemClick(object sender, SourcedEventArgs e)
        {
            // Same flow as the element menu, but the kind is fixed to InternalEntry and the
            // clicked item is cast straight to a hardware type.
            C1MenuItem clickedMenuItem = e.Source as C1MenuItem;
            ItemsControl itemsControl = clickedMenuItem.Parent as ItemsControl ?? clickedMenuItem.Menu as ItemsControl;
            object dataItem = itemsControl.ItemContainerGenerator.ItemFromContainer(clickedMenuItem);

            CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;

            ElementTypes elementType = ElementTypes.InternalEntry;
            bool needToAdjustViewToNewRow = false;

            if (element != null)
            {
                if (dataItem != null)
                {
                    element.AddElement(elementType, (TxPlcHardwareType)dataItem);
                    needToAdjustViewToNewRow = true;
                }

                if (needToAdjustViewToNewRow)
                {
                    // Selects the last row and starts editing its Name cell, as after any other
                    // addition.
                    m_grid.SelectedIndex = m_grid.Rows.Count - 1;
                    m_grid.Rows[m_grid.SelectedIndex].Selected = true;

                    int nameColumn = m_grid.Columns.Where(x => x.BoundPropertyName == "Name").First().Index;
                    int row = m_grid.SelectedIndex;

                    m_grid.StartEditing(true, row, nameColumn); // edit on new element
                }
            }
        }


        /// <summary>
        /// Raised when a click is performed on LB.Exit menu, 
        /// will raised a new LBExits Element with type internal exit
        /// </summary>   
        private void InternalExit_C1MenuList_ItemClick(object sender, SourcedEventArgs e)
        {
            // Same flow as the internal-entry menu, with the kind fixed to InternalExit.
            C1MenuItem clickedMenuItem = e.Source as C1MenuItem;
            ItemsControl itemsControl = clickedMenuItem.Parent as ItemsControl ?? clickedMenuItem.Menu as ItemsControl;
            object dataItem = itemsControl.ItemContainerGenerator.ItemFromContainer(clickedMenuItem);

            CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;

            ElementTypes elementType = ElementTypes.InternalExit;
            bool needToAdjustViewToNewRow = false;

            if (element != null)
            {
                if (dataItem != null)
                {
                    element.AddElement(elementType, (TxPlcHardwareType)dataItem);
                    needToAdjustViewToNewRow = true;
                }

                if (needToAdjustViewToNewRow)
                {
                    // Selects the last row and starts editing its Name cell, as after any other
                    // addition.
                    m_grid.SelectedIndex = m_grid.Rows.Count - 1;
                    m_grid.Rows[m_grid.SelectedIndex].Selected = true;

                    int nameColumn = m_grid.Columns.Where(x => x.BoundPropertyName == "Name").First().Index;
                    int row = m_grid.SelectedIndex;

                    m_grid.StartEditing(true, row, nameColumn); // edit on new element
                }
            }
        }

        /// <summary>
        /// Raised when a click is performed on CreateSignal button (inside CUiElementTabContent), 
        /// will raised a new input/output/key/display signal creation on selected LBEntry/LBExit
        /// </summary>  
        private void CreateSignal_C1MenuList_ItemClick(object sender, SourcedEventArgs e)
        {
            // Resolves the clicked signal kind in the same way as the other menus.
            C1MenuItem clickedMenuItem = e.Source as C1MenuItem;
            ItemsControl itemsControl = clickedMenuItem.Parent as ItemsControl ?? clickedMenuItem.Menu as ItemsControl;
            object dataItem = itemsControl.ItemContainerGenerator.ItemFromContainer(clickedMenuItem);

            // The type test already rejects null, so only a real signal kind reaches signal
            // creation.
            if (dataItem != null && dataItem is SignalTypes)
            {
                CreateAndAttachSignalsForSelection((SignalTypes)dataItem);
            }
        }

        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            DeleteElement();
        }

        private void SendToSignalMonitor_Button_Click(object sender, RoutedEventArgs e)
        {
            // The check shows a warning and returns false while the model has unapplied changes,
            // so the command only runs on an up-to-date model. The command's own result is
            // ignored.
            if (CanExecuteSendToSignalMonitorCommand())
            {
                ExecuteSendToSignalMonitorCommand();
            }
        }

        private void C1NumericBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // PointToScreen throws when the visual is not connected to a presentation source, so
            // the cell lookup is skipped for a detached box.
            if (PresentationSource.FromVisual(sender as Visual) != null)
            {
                var GridControlMousePosition = m_grid.PointToScreen(new System.Windows.Point(0, 0)); // get grid position in screen
                var mousePosition = (sender as C1.WPF.C1NumericBox).PointToScreen(new System.Windows.Point(0, 0)); // get position in screen

                // Converts the box's top-left corner to grid coordinates, moved one pixel inward
                // so the hit test lands inside the cell. Example: grid at screen (100,200), box at
                // (250,260) gives the point (151,61).
                double x = mousePosition.X - GridControlMousePosition.X + 1;
                double y = mousePosition.Y - GridControlMousePosition.Y + 1;

                HitTestInfo hti = m_grid.HitTest(new System.Windows.Point(x, y));

                // Makes the cell that hosts the focused box the selected cell, so its row becomes
                // the grid selection.
                m_grid.Select(hti.Row, hti.Column);
            }

            // Set even when the hit test was skipped, so the Delete-key guard still applies.
            m_isInFocus = true;
        }

        private void C1NumericBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            m_isInFocus = false;
        }

        private void InvalidCheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks every mouse press on the validity checkbox as handled, so clicks never toggle
            // it and it only displays state.
            e.Handled = true;
        }
        #endregion Other handlers

        #region Private

        private void RestoreRowSelection()
        {
            if (ElementsGridInfo != null)
            {
                // Clears both the cell range and every row's flag, so no selection from the
                // previous items source remains.
                m_grid.Selection = default(CellRange);

                // Clear all selections
                foreach (var row in m_grid.Rows)
                {
                    row.Selected = false;
                }

                // Restore selections for current element tab
                foreach (int selectedRow in ElementsGridInfo.SelectedRows)
                {
                    // Stored indexes beyond the new row count are skipped. Example: stored rows
                    // {2,5} with four rows selects only row 2.
                    if (m_grid.Rows.Count > selectedRow)
                    {
                        m_grid.Rows[selectedRow].Selected = true;
                    }
                }

                // Select the first row, if there is no selection
                if (m_grid.Rows.Count > 0 && m_grid.Rows.Selected.Count == 0)
                {
                    m_grid.Rows[0].Selected = true;
                }

                // Selection handling is turned back on only now, after all rows are marked, and
                // SelectedElements is rebuilt once from the final selection.
                m_skipSelectionChangeHandling = false;
                UpdateSelectedElements();

                if (ElementsGridInfo.SelectedRows.Count > 0)
                {
                    // Scrolls to the first stored index in the first column.
                    m_grid.ScrollIntoView(ElementsGridInfo.SelectedRows[0], 0);
                }
            }
        }

        private void RestoreColumnsVisibility()
        {
            // TryFindResource returns null when the resource is missing, in which case this method
            // changes nothing.
            CApLBEditorLBEditor editor = (TryFindResource("lbEditorVM") as CApLBEditorLBEditor);
            if (editor != null)
            {
                CApLBEditorLB element = editor.Element;
                ElementTypes elementType = (DataContext as CApElementTabData).Type;

                Type type = CApLBEditorServices.GetTypeByElementType(elementType);
                // Collects the public property names of the class that backs this tab's element
                // kind. A column is shown only when its bound property is one of them, so one
                // column set serves every element kind.
                List<string> properties = type.GetProperties().Select(x => x.Name).ToList();

                foreach (var column in m_grid.Columns)
                {
                    column.Visible = (properties.Contains(column.BoundPropertyName));

                    // This method only ever makes columns read-only; outside modeling every column
                    // is locked, and nothing here turns editing back on.
                    if (!element.IsInModeling)
                    {
                        column.IsReadOnly = true;
                    }
                }
            }
        }

        private void StoreColumnsOrderInRegistry()
        {
            // Writes each column's current position under Order, using the bound property name as
            // the value name.
            var columnsName = m_grid.Columns.Select(x => x.BoundPropertyName).ToList();

            foreach (var columnName in columnsName) // for each displayed column
            {
                // The position is held as a double. RegistryKey.SetValue stores such values as
                // their text form, which is why the restore parses it back with ToString.
                double columnNewIndex = m_grid.Columns.Where(x => x.BoundPropertyName == columnName).First().Index;

                StoreWindowValue("Order", columnName, columnNewIndex);
            }
        }

        private void StoreColumnsWidthInRegistry()
        {
            // Widths are keyed by the column's position written as text ("0", "1", …), and only
            // visible columns are written.
            for (int i = 0; i < m_grid.Columns.Count; i++) // for each displayed column
            {
                if (m_grid.Columns[i].IsVisible)
                {
                    StoreWindowValue("Width", Convert.ToString(i), m_grid.Columns[i].Width.Value);
                }
            }
        }

        private void RestoreColumnsWidthFromRegistry()
        {
            for (int i = 0; i < m_grid.Columns.Count; i++) // for each displayed column
            {
                // Hidden columns keep their current width; only visible ones are restored.
                if (m_grid.Columns[i].IsVisible)
                {
                    object width;
                    RestoreWindowValue("Width", Convert.ToString(i), out width);
                    // Starts from the declared width at the same position and uses the stored
                    // value when one exists. Either way it is applied as a pixel width.
                    double fieldWidth = DefaultElementsGridInfo.ColumnsWidth[i];

                    if (width != null)
                    {
                        fieldWidth = Convert.ToDouble(width);
                    }
                    m_grid.Columns[i].Width = new GridLength(fieldWidth);
                }
            }
        }

        private void RestoreColumnsOrderFromRegistry()
        {
            // Walks the columns in their current order and, for each, moves it from where it now
            // sits to its stored position, or to its declared position when nothing is stored.
            var columnsName = m_grid.Columns.Select(x => x.BoundPropertyName).ToList();
            
            foreach (var coulmnName in columnsName) // for each displayed column
            {
                object index;
                // Looked up afresh on every pass because earlier moves shift the columns. Example:
                // if Name is at 0 with a stored index of 2, it moves to 2 and the columns between
                // shift left by one.
                int oldIndex = m_grid.Columns.Where(x => x.BoundPropertyName == coulmnName).First().Index;
                RestoreWindowValue("Order", coulmnName, out index);

                int newIndex;

                if (index != null)
                {
                    // Parsed through text because the stored position was written as a text value.
                    newIndex = Convert.ToInt32(index.ToString());
                }
                else
                {
                    newIndex = DefaultElementsGridInfo.ColumnsOrder.FindIndex(x => x.Equals(coulmnName));
                }

                m_grid.Columns.Move(oldIndex, newIndex);
            }
        }

        private void StoreWindowValue(string propPath, string propName, object propVal)
        {
            // CreateSubKey opens the key under the current user, or creates it if absent. A null
            // value writes nothing, and the key is closed after every single value.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(TxApplicationEx.ConfigurationPath + @"\LB\" + propPath + @"\" + Header);
            if (propVal != null)
            {
                regKey.SetValue(propName, propVal);
            }

            regKey.Close();
        }

        public void RestoreWindowValue(string propPath, string propName, out object propVal)
        {
            // Also uses CreateSubKey, so a read creates an empty key when none exists. GetValue
            // returns null for a missing name, which callers treat as "use the default".
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(TxApplicationEx.ConfigurationPath + @"\LB\" + propPath + @"\" + Header);
            object value = regKey.GetValue(propName);

            propVal = value;
            regKey.Close();
        }

        /// <summary>
        /// These four wrappers are the only layout-persistence calls the rest of the class makes;
        /// each forwards to its registry method.
        /// </summary>
        private void StoreColumnsOrder()
        {
            StoreColumnsOrderInRegistry();
        }

        private void RestoreColumnsOrder()
        {
            RestoreColumnsOrderFromRegistry();
        }

        private void StoreColumnsWidth()
        {
            StoreColumnsWidthInRegistry();
        }

        private void RestoreColumnsWidth()
        {
            RestoreColumnsWidthFromRegistry();
        }

        private void UpdateSelectedElements()
        {
            if (m_grid.Rows.Count > 0)
            {
                // Takes the items of all selected rows and keeps only those that are editor
                // elements.
                IEnumerable<object> dataItems = m_grid.Rows.Selected.Select(x => x.DataItem);
                IEnumerable<CApLBEditorElement> typedItems = dataItems.OfType<CApLBEditorElement>();

                // The check counts all selected rows, typed or not. With rows present but none
                // selected, SelectedElements keeps its previous value.
                if (dataItems.Count() > 0)
                {
                    SelectedElements = new List<CApLBEditorElement>(typedItems);
                }
            }
            else
            {
                SelectedElements = null;
            }

            // Both buttons are re-evaluated after every rebuild, since their enabled state depends
            // only on SelectedElements and the tab kind.
            UpdateCreateSignalButtonEnabledState();
            InitSendToSignalMonitorButtonEnabledState();
        }

        private void UpdateColumnsProperties()
        {
            int lastDisplayedColumnIndex = 0;

            // traverse all list of columns 
            foreach (var column in m_grid.Columns)
            {
                // Skips the first column, which is the validity column, and the last column. Every
                // other visible column is fixed at its current pixel width and made resizable.
                if (column.Index > 0 && column.Index < m_grid.Columns.Count - 1 && column.Visible)
                {
                    column.AllowResizing = true;
                    column.Width = new GridLength(column.ActualWidth);
                    lastDisplayedColumnIndex = column.Index;
                }
            }

            // The last column counted above takes the leftover space. Example: with six columns
            // where 1–3 are visible and 4 is hidden, column 3 becomes star-sized. If none
            // qualifies, column 0 gets the star width.
            var lastColumn = m_grid.Columns[lastDisplayedColumnIndex];
            lastColumn.AllowResizing = false; // diasbled resizing
            lastColumn.Width = new GridLength(1, GridUnitType.Star); // take all rest column place
        }

        private void DeleteElement()
        {
            if (SelectedElements != null)
            {
                // save column validity visiblity state - if there is an invalid item - the column is visible
                bool dataChanged = false;
                // Records whether the logic block was invalid before the deletion, so validity is
                // recomputed only when removing elements may have cleared the last invalid one.
                CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;
                if (element != null)
                {
                    dataChanged = !element.IsValid;
                }

                // Walks the list captured before removal; selection changes raised by removals
                // assign a new list to SelectedElements and leave this one unchanged.
                foreach (var obj in SelectedElements)
                {
                    (DataContext as CApElementTabData).Elements.Remove((CApLBEditorLBElement)obj);
                }

                // Selection.Row still holds the old index, which now points to the element that
                // followed the deleted one, or past the end; that row, or else the last row, is
                // marked selected.
                if (m_grid.Rows.Count > 0)
                {
                    // after delete - select another row (same as before)
                    m_grid.Rows[Math.Min(m_grid.Selection.Row, m_grid.Rows.Count - 1)].Selected = true;
                }

                // The validity column width is recomputed from the remaining elements right after
                // the selection is rebuilt.
                UpdateSelectedElements();

                // if column validity visiblity state is changed  and all invalid item are deleted - update visibility
                UpdateIsValidColumnVisbility();

                if (dataChanged) // data changed - if there is an invalid item and the last invalid item is deleted - update the LB data validity
                {
                    element.UpdateValidity();
                }
            }
        }

        private void UpdateIsValidColumnVisbility()
        {
            // if cannot find an invalid item - the column is invisible
            if ((DataContext as CApElementTabData).Elements.Where(x => x.IsValid == false).Count() > 0)
            {
                // Column 0 shows the validity marker. It is 20 pixels wide while any element is
                // invalid and otherwise shrinks to 1 pixel, keeping its position in the column
                // order.
                m_grid.Columns[0].Width = new GridLength(20);
            }
            else
            {
                m_grid.Columns[0].Width = new GridLength(1); // 1 means pixel
            }
        }

        private void CreateAndAttachSignalsForSelection(SignalTypes signalType)
        {
            // The current PLC program is read once and receives every signal created here.
            TxPlcProgram currentProgram = TxApplication.ActiveDocument.PlcProgramRoot.CurrentPlcProgram;

            // All creations and attachments share one undo transaction, so a single undo reverts
            // the whole batch.
            TxApplication.ActiveUndoManager.StartTransaction();
            try
            {
            foreach (CApLBEditorLBElement element in SelectedElements)
            {
                // Example: resource "R1" and element "Start" give the signal name "R1_Start".
                string signalName = element.LB.ModelElement.Resource.Name + "_" + element.Name;

                // Elements that cannot take a signal are skipped, so a mixed selection only gets
                // signals where allowed.
                if (CanConnectSignalToElement(element))
                {
                    TxPlcSignalCreationData signalCreationData;
                    TxPlcSignalBase signal = null;

                    if (signalType == SignalTypes.Input)
                    {
                        signalCreationData = new TxPlcInputSignalCreationData(signalName);
                        signalCreationData.DataType = (TxPlcSignalDataType)element.HWType;
                        signalCreationData.IsNameUnique = true;
                        signal = currentProgram.CreatePlcInputSignal(signalCreationData as TxPlcInputSignalCreationData);
                    }
                    else if (signalType == SignalTypes.Output)
                    {
                        signalCreationData = new TxPlcOutputSignalCreationData(signalName);
                        signalCreationData.DataType = (TxPlcSignalDataType)element.HWType;
                        signalCreationData.IsNameUnique = true;
                        signal = currentProgram.CreatePlcOutputSignal(signalCreationData as TxPlcOutputSignalCreationData);
                    }
                    else if (signalType == SignalTypes.Key)
                    {
                        signalCreationData = new TxPlcKeySignalCreationData(signalName);
                        signalCreationData.DataType = (TxPlcSignalDataType)element.HWType;
                        signalCreationData.IsNameUnique = true;
                        signal = currentProgram.CreatePlcKeySignal(signalCreationData as TxPlcKeySignalCreationData);
                    }
                    else if (signalType == SignalTypes.Display)
                    {
                        signalCreationData = new TxPlcDisplaySignalCreationData(signalName);
                        signalCreationData.DataType = (TxPlcSignalDataType)element.HWType;
                        signalCreationData.IsNameUnique = true;
                        signal = currentProgram.CreatePlcDisplaySignal(signalCreationData as TxPlcDisplaySignalCreationData);
                    }

                    // A signal kind outside the four branches leaves the signal null, and nothing
                    // is attached or recorded.
                    if (signal != null)
                    {
                        if (element is CApLBEditorEntry)
                        {
                            // Builds a new list containing the old signals plus the new one and
                            // assigns it, so the ConnectedSignals setter runs instead of an
                            // in-place change.
                            List<TxPlcSignalBase> currentList = new List<TxPlcSignalBase>((element as CApLBEditorEntry).ConnectedSignals);
                            currentList.Add(signal);
                            (element as CApLBEditorEntry).ConnectedSignals = currentList;
                        }
                        else if (element is CApLBEditorExit)
                        {
                            List<TxPlcSignalBase> currentList = new List<TxPlcSignalBase>((element as CApLBEditorExit).ConnectedSignals);
                            currentList.Add(signal);
                            (element as CApLBEditorExit).ConnectedSignals = currentList;
                        }

                        // Every created signal is also recorded on the logic block's
                        // AutomaticallyCreatedSignals list.
                        element.LB.AutomaticallyCreatedSignals.Add(signal);
                    }
                }
            }
            }
            finally
            {
                TxApplication.ActiveUndoManager.EndTransaction();
            }
        }

        private void UpdateCreateSignalButtonEnabledState()
        {
            // Enabled as soon as one selected element can take a signal; disabled when nothing is
            // selected.
            bool enabled = false;

            if (SelectedElements != null)
            {
                foreach (CApLBEditorLBElement elem in SelectedElements)
                {
                    if (CanConnectSignalToElement(elem))
                    {
                        enabled = true;
                        break;
                    }
                }
            }
            m_createSignal.IsEnabled = enabled;
        }

        private bool CanConnectSignalToElement(CApLBEditorLBElement elem)
        {
            // Exits are always accepted. Entries are refused only when their hardware type is
            // defined and they already have internals or signals connected. Any other element kind
            // is refused. Example: an undefined-type entry with a signal still passes.
            CApLBEditorEntry entry = elem as CApLBEditorEntry;
            CApLBEditorExit exit = elem as CApLBEditorExit;

            // can connect signals only to entries and exits and only if there isnt an already connected signals
            if (entry != null && entry.HWType != TxPlcHardwareType.UNDEFINED)
            {
                if ((entry.ConnectedInternals != null && entry.ConnectedInternals.Count > 0) ||
                    (entry.ConnectedSignals != null && entry.ConnectedSignals.Count > 0))
                {
                    return false;
                }
            }

            return entry != null || exit != null;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CApElementTabData tabData = DataContext as CApElementTabData;

            if (tabData != null)
            {
                // FindResource throws when the resource is missing, so this handler needs the
                // editor view model to be available.
                CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;

                // if new element is compund equipment parameters, show the add buttons
                if (element.IsCompoundEquipment && tabData.Type == ElementTypes.Parameter)
                {
                    m_addInternalEntryButton.Visibility = System.Windows.Visibility.Visible;
                    m_addInternalExitButton.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_addInternalEntryButton.Visibility = System.Windows.Visibility.Collapsed;
                    m_addInternalExitButton.Visibility = System.Windows.Visibility.Collapsed;
                }

                // if new element is entry/exit, show the create signal button    
                if (tabData.Type == ElementTypes.Entry || tabData.Type == ElementTypes.Exit)
                {
                    m_createSignal.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    m_createSignal.Visibility = System.Windows.Visibility.Collapsed;
                }

                // The Action tab also needs the logic block to be a device; every other tab only
                // needs modeling and unlocked.
                if (element.IsInModeling && element.IsUnlocked) // if the element is not locked and in modeling - the add button will be enabled, otherwise it will be disabled
                {
                    if (element.IsDevice == true || tabData.Type != ElementTypes.Action) // if the model is not a device, disable add button of actions
                    {
                        m_addButton.IsEnabled = true;
                    }
                    else
                    {
                        m_addButton.IsEnabled = false;
                    }
                }
                else
                {
                    m_addButton.IsEnabled = false;
                }

                if (element.IsUnlocked && element.IsInModeling) //if the lb is unlocked and in modeling - internal entry/exit buttons will be enabled, otherwise they and the delete button will be disabled
                {
                    m_addInternalEntryButton.IsEnabled = true;
                    m_addInternalExitButton.IsEnabled = true;
                }
                else
                {
                    m_addInternalEntryButton.IsEnabled = false;
                    m_addInternalExitButton.IsEnabled = false;

                    // This handler only ever disables the delete button and never enables it.
                    m_deleteButton.IsEnabled = false;
                }

                // The add button shows the image that the tab data supplies for its element kind.
                m_addButtonImage.Source = tabData.Image;

                InitSendToSignalMonitorButton();
            }
        }

        public bool EnableSendToSignalMonitorButton
        {
            get
            {
                // False outside line simulation mode and always false on the Entry tab. Exit and
                // Action tabs need any selection; the Parameter tab needs at least one selected
                // element that maps to a signal-monitor element type.
                bool bRetVal = false;

                CApElementTabData tabData = this.DataContext as CApElementTabData;
                if (tabData != null && CApLBEditorServices.IsLineSimulationMode())
                {
                    switch (tabData.Type)
                    {
                        case ElementTypes.Exit:
                            bRetVal = (null != this.SelectedElements) && (0 < this.SelectedElements.Count);
                            break;
                        case ElementTypes.Parameter:
                            bRetVal = (null != this.SelectedElements) &&
                                      (0 < this.SelectedElements.Where((x) => (x is CApLBEditorLBElement) ? CApLBEditorServices.GetSignalMonitorLBElementType(x as CApLBEditorLBElement).HasValue : false).Count());
                            break;
                        case ElementTypes.Action:
                            bRetVal = (null != this.SelectedElements) && (0 < this.SelectedElements.Count);
                            break;
                    }
                }

                return bRetVal;
            }
        }

        public string SendToSignalMonitorButtonTooltip
        {
            get
            {
                // Empty for the Entry tab and for any kind the switch does not list.
                string tooltip = string.Empty;
                CApElementTabData tabData = this.DataContext as CApElementTabData;
                if (null != tabData)
                {
                    switch (tabData.Type)
                    {
                        case ElementTypes.Exit:
                            tooltip = LBEditorResources.WATCH_EXITS_IN_SIGNAL_MONITOR;
                            break;
                        case ElementTypes.Parameter:
                            tooltip = LBEditorResources.WATCH_PARAMS_IN_SIGNAL_MONITOR;
                            break;
                        case ElementTypes.Action:
                            tooltip = LBEditorResources.WATCH_ACTIONS_IN_SIGNAL_MONITOR;
                            break;
                    }
                }

                return tooltip;
            }
        }

        private void InitSendToSignalMonitorButton()
        {
            // All three are derived from the current DataContext, so this is rerun whenever the
            // tab data changes.
            InitSendToSignalMonitorButtonVisibility();
            InitSendToSignalMonitorButtonTooltip();
            InitSendToSignalMonitorButtonEnabledState();
        }

        private void InitSendToSignalMonitorButtonVisibility()
        {
            // Shown only on Exit, Parameter and Action tabs.
            System.Windows.Visibility buttonVisibility = System.Windows.Visibility.Collapsed;

            CApElementTabData tabData = this.DataContext as CApElementTabData;
            if (null != tabData)
            {
                switch (tabData.Type)
                {
                    case ElementTypes.Exit:
                    case ElementTypes.Parameter:
                    case ElementTypes.Action:
                        buttonVisibility = System.Windows.Visibility.Visible;
                        break;
                }
            }

            this.m_sendToSignalMonitor.Visibility = buttonVisibility;
        }

        private void InitSendToSignalMonitorButtonTooltip()
        {
            this.m_sendToSignalMonitor.ToolTip = SendToSignalMonitorButtonTooltip;
        }

        private void InitSendToSignalMonitorButtonEnabledState()
        {
            this.m_sendToSignalMonitor.IsEnabled = EnableSendToSignalMonitorButton;
        }

        private bool ExecuteSendToSignalMonitorCommand()
        {
            // Collects the selected elements into the parameters of the signal-monitor command and
            // runs that command by name, returning its result.
            CoPlcSignalMonitoringCommandParams commandParams = new COMMANDPARAMSLib.CoPlcSignalMonitoringCommandParamsClass();

            CApLBEditorLB element = (FindResource("lbEditorVM") as CApLBEditorLBEditor).Element;
            // Every added element is registered under the logic block's own resource.
            ITApiObj apiResource = CApLBEditorServices.GetApiObjFromTxObject(element.ModelElement.Resource);

            if (null != SelectedElements)
            {
                foreach (CApLBEditorElement item in SelectedElements)
                {
                    SignalMonitorLBElementTypes? signalMonitorElementType = null;
                    if (item is CApLBEditorLBElement)
                    {
                        signalMonitorElementType = CApLBEditorServices.GetSignalMonitorLBElementType(item as CApLBEditorLBElement);
                    }

                    // Elements with no signal-monitor type are left out; the type is passed to the
                    // command as its integer value.
                    if (signalMonitorElementType.HasValue)
                    {
                        commandParams.AddLBElement(apiResource, item.Name, (int)signalMonitorElementType.Value);
                    }
                }
            }

            return TxApplication.CommandsManager.ExecuteCommand("SolroTor.SignalMonitoring", commandParams);
        }

        private bool CanExecuteSendToSignalMonitorCommand()
        {
            // Blocks the command while the model has unapplied changes and warns the user.
            bool bRetVal = true;

            CApLBEditorLBEditor editor = (FindResource("lbEditorVM") as CApLBEditorLBEditor);

            CApLBEditorLB element = editor.Element;

            // The shared criteria are saved first and restored afterwards, so the four Skip flags
            // affect only this NeedUpdateModel check and any flags set earlier come back exactly.
            NeedUpdateCriteriaTypes saveState = CApLBEditorServices.NeedUpdateCriteria;
            CApLBEditorServices.NeedUpdateCriteria |= NeedUpdateCriteriaTypes.SkipResourceName;
            CApLBEditorServices.NeedUpdateCriteria |= NeedUpdateCriteriaTypes.SkipResourceDescription;
            CApLBEditorServices.NeedUpdateCriteria |= NeedUpdateCriteriaTypes.SkipElementDescription;
            CApLBEditorServices.NeedUpdateCriteria |= NeedUpdateCriteriaTypes.SkipElementHighlight;
            if (element.NeedUpdateModel)
            {
                bRetVal = false;
                MessageBox.Show(LBEditorResources.MSG_UNAPPLIED_CHANGES_SIGNAL_MONITOR, LBEditorResources.WARNING, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            CApLBEditorServices.NeedUpdateCriteria = saveState;

            return bRetVal;
        }
        #endregion Private methods and members
    }
}
