/*
 * Hosts a conveyor jog view model and a drive block control in a window whose height is pinned to
 * its measured size. On load it restores the slider width and column layout from window settings,
 * wires the view model's conveyor events and the application's events, and initialises the drive
 * controls. On closing it saves the columns, and on close it unhooks every handler. Conveyor and
 * document events either refresh the drive controls or close the window. The positions grid lets
 * the user edit a name by clicking column 0 of the row that was already selected, and jump to a
 * position by double-clicking that cell.
 */
namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using C1.WPF.FlexGrid;
    using Tecnomatix.Engineering;
    using EngineeringInternalExtension;
    using Tecnomatix.Engineering.Ui;
    using Tecnomatix.Engineering.Ui.WPF;
    using Tecnomatix.Engineering.DataTypes.Plc;

    public partial class CUiCJConveyorJogWindow : TxWindow
    {
        private CApCJConveyorJogViewModel _viewModel;
        private int                       _selectedPositionIndex;
        /// <summary>
        /// Nesting depth of StartUpdateUI/EndUpdateUI pairs; zero means no update is in progress.
        /// </summary>
        private int                       _updateUiCounter;
        /// <summary>
        /// Selection captured in PreviewMouseDown, before the click can change it; -1 until the
        /// first mouse-down.
        /// </summary>
        private int                       _selectedPositionIndexBeforeMouseDown  = -1;
        /// <summary>
        /// Stays true until Loaded finishes pinning the height, so the expander SizeChanged
        /// handlers ignore the initial layout pass.
        /// </summary>
        private bool                      _loadingWindow                         = true;

        public CUiCJConveyorJogWindow()
        {
            this.InitializeComponent();
            // In the designer no view model is created and DataContext stays unset.
            if (!this.IsInDesignMode)
            {
                this._viewModel = new CApCJConveyorJogViewModel();
                this.DataContext = this._viewModel;               
            }
        }

        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // MinHeight equal to MaxHeight stops vertical resizing; the expander handlers move
            // both limits together afterwards.
            this.MinHeight = this.ActualHeight;
            this.MaxHeight = this.ActualHeight;
            // Cleared only after the height is pinned, so later expander size changes adjust it
            // from this baseline.
            this._loadingWindow = false;

            object columnsData;
            // Key "ColumnsData" is the same one Settings_Button_Click stores under; when nothing
            // is stored, columnsData stays null and RawColumnData becomes null.
            TxWindowSettings.RestoreWindowValue(this, "ColumnsData", out columnsData);

            object steeringDataWidth;
            // The slider width is stored under the "SteeringPoses" key from ColumnsIDS.Steering.
            TxWindowSettings.RestoreWindowValue(this, ColumnsIDS.Steering, out steeringDataWidth);

            if (steeringDataWidth != null)
            {
                this.driveBlock.SliderWidth = System.Convert.ToDouble(steeringDataWidth);
            }
            else
            {
                // Default slider width of 190 when no value has been stored yet.
                this.driveBlock.SliderWidth = System.Convert.ToDouble(190);
            }

            this.driveBlock.RawColumnData = columnsData as string;

            // The drive block receives the view model before its drive controls are initialised
            // below.
            this.driveBlock.InitializeControl(this._viewModel);

            if (!this.IsInDesignMode)
            {
                this.RegisterForEvents();
                this.InitDriveControls_ValueAndLimits();   
                this.driveBlock.InitConveyorJogDriveControls();
            }

            // Runs even in design mode, and is paired with UnRegisterForEvents in TxWindow_Closed.
            this.driveBlock.RegisterForEvents();
        }

        private void TxWindow_Closed(object sender, EventArgs e)
        {
            // Closing has already saved the columns by the time Closed runs.
            this.UnregisterForEvents();
            this.driveBlock.UnRegisterForEvents();
        }

        private void TxWindow_Closing(object sender, CancelEventArgs e)
        {
            this.driveBlock.SerializeColumns(this);
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            // close the window
            this.Close();
        }

        private void Reset_Button_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.ResetConveyorState();
            TxGraphicViewerEx.RequireRefreshSynchronization();
            TxApplication.RefreshDisplay();
        }

        private void Settings_Button_Click(object sender, RoutedEventArgs e)
        {
            var settingsForm = new CUiConveyorJogSettingsForm(this._viewModel) { Owner = this };

            // The dialog starts from the current deserialized columns; only a true result applies
            // and persists its changes.
            if(settingsForm.ShowDialog(CUiConveyorJogSettingsForm.DeSerializeColumns(driveBlock.RawColumnData)))
            {
                this.driveBlock.RawColumnData = CUiConveyorJogSettingsForm.SerializeColumns(settingsForm.Columns);
                this.driveBlock.UpdateDriveControls(settingsForm.SliderSensitivity, settingsForm.StepSize);

                // Persisted under the key that TxWindow_Loaded restores, so the layout survives
                // reopening the window.
                TxWindowSettings.StoreWindowValue(this, "ColumnsData", this.driveBlock.RawColumnData);
            }
        }

        private void ApplicationEvents_Exiting(object sender, TxApplication_ExitingEventArgs args)
        {
            // close the window
            this.Close();
        }
 
        private void ConveyorJogData_ConveyorDeleted(object sender)
        {
            this.Close();
        }

        private void ConveyorJogData_PositionChanged(object sender)
        {
            this.InitDriveControls_ValueOnly();
        }

        private void ConveyorJogData_ZeroPositionChanged(object sender)
        {
            this.InitDriveControls_OnZeroPositionChanged();
        }

        private void ActiveDocument_Unloading(object sender, TxDocument_UnloadingEventArgs args)
        {
            this.Close();
        }

        private void DocumentCollection_StudyModeChanging(object sender, TxDocumentCollection_StudyModeChangingEventArgs args)
        {
            this.Close();
        }

        private void _positionsGrid_CellEditEnded(object sender, CellEditEventArgs e)
        {
            // The editor's DataContext is the edited row item; any other item type is ignored.
            var positionData = e.Editor.DataContext as TxPlcGenericConceptualConveyorPositionData;

            if (positionData != null)
            {
                this._viewModel.UpdatePositionName(e.Row, positionData.Name);
            }
        }

        private void _positionsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marked handled before any checks, so the double-click is consumed even when it
            // misses the name cell.
            e.Handled = true;
            var index = this._positionsGrid.SelectedIndex;

            if ((index >= 0) && (index < this._positionsGrid.Rows.Count))
            {
                var positionData = this._positionsGrid.SelectedItem as TxPlcGenericConceptualConveyorPositionData;

                if (positionData != null)
                {
                    var position = e.GetPosition(this._positionsGrid);
                    var hitTestInfo = this._positionsGrid.HitTest(position);

                    // Only a double-click that lands on column 0 of the selected row triggers the
                    // jump.
                    if ((hitTestInfo.Row == index) && (hitTestInfo.Column == 0))
                    {
                        bool trimOccured;
                        // The trim flag returned here is not used.
                        this._viewModel.ConveyorJogData.ConditionalJumpToPosition(positionData, out trimOccured);
                    }
                }
            }
        }

        private void _positionsGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the click handler tell a second click on an already selected row from a click
            // that changes the selection.
            this._selectedPositionIndexBeforeMouseDown = this._positionsGrid.SelectedIndex;
        }

        private void _positionsGrid_Click(object sender, MouseButtonEventArgs e)
        {
            // If already editing another cell do nothing
            if (this._positionsGrid.ActiveEditor != null)
            {
                return;
            }

            var index = this._positionsGrid.SelectedIndex;

            if ((index >= 0) && (index < this._positionsGrid.Rows.Count))
            {
                // For example, with row 2 selected, clicking column 0 of row 2 starts editing, but
                // clicking row 3 only selects it because the prior index was 2.
                if (index == this._selectedPositionIndexBeforeMouseDown)
                {
                    var positionData = this._positionsGrid.SelectedItem as TxPlcGenericConceptualConveyorPositionData;

                    if (positionData != null)
                    {
                        var position = e.GetPosition(this._positionsGrid);
                        var hitTestInfo = this._positionsGrid.HitTest(position);

                        if ((hitTestInfo.Row == index) && (hitTestInfo.Column == 0))
                        {
                            this._positionsGrid.StartEditing(true, index, 0);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        private void ZeroPopsition_ValueChanged(object sender, RoutedEventArgs e)
        {
            this._viewModel.UpdateZeroPosition();
        }

        private void _positionsGrid_ItemsSourceChanged(object sender, EventArgs e)
        {
            // ItemsSourceChanging saved the index. For example, with 5 rows and index 4 selected,
            // removing a row gives 4 rows, so index 4 equals the count and row 3 is selected; no
            // selection (-1) is restored as -1.
            if (this._selectedPositionIndex < this._positionsGrid.Rows.Count)
            {
                this._positionsGrid.SelectedIndex = this._selectedPositionIndex;
            }
            else if(this._selectedPositionIndex == this._positionsGrid.Rows.Count)
            {
                this._positionsGrid.SelectedIndex = this._selectedPositionIndex - 1;
            }
        }

        private void _positionsGrid_ItemsSourceChanging(object sender, EventArgs e)
        {
            this._selectedPositionIndex = this._positionsGrid.SelectedIndex;
        }

        private void ConveyorJogData_ConveyorJogPositionRangeChanged(object sender)
        {
            this.InitDriveControls_ValueAndLimits();
        }

        private void _driveConveyorExpander_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!this._loadingWindow)
            {
                // Grows or shrinks the window by the expander's height change; for example, a
                // window at 400 whose expander goes from 100 to 250 becomes 550.
                double newSizeHeight = this.ActualHeight + (e.NewSize.Height - e.PreviousSize.Height);

                this.MinHeight = newSizeHeight;
                this.MaxHeight = newSizeHeight;
            }
        }

        private void _positionsExpander_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!this._loadingWindow)
            {
                // Same adjustment as the drive expander, so both expanders keep the window height
                // pinned.
                double newSizeHeight = this.ActualHeight + (e.NewSize.Height - e.PreviousSize.Height);

                this.MinHeight = newSizeHeight;
                this.MaxHeight = newSizeHeight;
            }
        }

        private void ConveyorJogData_ExceedLimitsPositionChanged(object sender)
        {
            this.driveBlock.UpdateConveyorLimits();
        }

        #region Private Methods

        private void RegisterForEvents()
        {
            // Also attaches the view model's handler to Closing, next to TxWindow_Closing.
            this.Closing += new CancelEventHandler(this._viewModel.OnWindowClosing);

            this._viewModel.ConveyorJogData.PositionChanged += ConveyorJogData_PositionChanged;
            this._viewModel.ConveyorJogData.ConveyorDeleted += ConveyorJogData_ConveyorDeleted;
            this._viewModel.ConveyorJogData.ConveyorJogPositionRangeChanged += ConveyorJogData_ConveyorJogPositionRangeChanged;
            this._viewModel.ConveyorJogData.ZeroPositionChanged += ConveyorJogData_ZeroPositionChanged;
            this._viewModel.ConveyorJogData.ExceedLimitsPositionChanged += ConveyorJogData_ExceedLimitsPositionChanged;

            // The document, application and study-mode events all close the window.
            TxApplication.ActiveDocument.Unloading += ActiveDocument_Unloading;
            TxApplication.ApplicationEvents.Exiting += ApplicationEvents_Exiting;
            TxApplication.DocumentCollection.StudyModeChanging += DocumentCollection_StudyModeChanging;

        }

        private void UnregisterForEvents()
        {
            // Unsubscribing with a new delegate instance works because delegates compare equal by
            // target and method.
            this.Closing -= new CancelEventHandler(this._viewModel.OnWindowClosing);

            this._viewModel.ConveyorJogData.PositionChanged -= ConveyorJogData_PositionChanged;
            this._viewModel.ConveyorJogData.ConveyorDeleted -= ConveyorJogData_ConveyorDeleted;
            this._viewModel.ConveyorJogData.ConveyorJogPositionRangeChanged -= ConveyorJogData_ConveyorJogPositionRangeChanged;
            this._viewModel.ConveyorJogData.ExceedLimitsPositionChanged -= ConveyorJogData_ExceedLimitsPositionChanged;
            this._viewModel.ConveyorJogData.ZeroPositionChanged -= ConveyorJogData_ZeroPositionChanged;

            TxApplication.ActiveDocument.Unloading -= ActiveDocument_Unloading;
            TxApplication.ApplicationEvents.Exiting -= ApplicationEvents_Exiting;
            TxApplication.DocumentCollection.StudyModeChanging -= DocumentCollection_StudyModeChanging;
        }

        private void InitNumericControl()
        {
            this.driveBlock.InitNumericControl();
        }

        private void InitDriveControls_ValueOnly()
		{
            this.driveBlock.InitDriveControls_ValueOnly();
        }

        private void InitDriveControls_ValueAndLimits()
        {
            // Order is numeric control, then joint slider, then limits.
            this.InitNumericControl();
            this.driveBlock.InitJointSlider();
            this.driveBlock.InitDriveControls_Limits();
        }

        /// <summary>
        /// Rebuilds the values and limits first, then lets the view model recompute the zero
        /// position.
        /// </summary>
        private void InitDriveControls_OnZeroPositionChanged()
        {
            this.InitDriveControls_ValueAndLimits();
            this._viewModel.UpdateZeroPosition();
        }

        #endregion  //Private Methods

        #region Public Methods

        public CApCJConveyorJogViewModel ViewModel
        {
            get { return this._viewModel; }
        }
      
        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// True while at least one StartUpdateUI has no matching EndUpdateUI yet.
        /// </summary>
        private bool IsExecutingUpdateUI
        {
            get { return this._updateUiCounter > 0; }
        }

        private void StartUpdateUI()
        {
            this._updateUiCounter++;
        }

        private void EndUpdateUI()
        {
            // The guard keeps an unmatched EndUpdateUI from driving the counter below zero.
            if (this._updateUiCounter > 0)
            {
                this._updateUiCounter--;
            }
        }

        #endregion //Private Methods
    }

    /// <summary>
    /// Column identifiers kept in static string fields; Steering also serves as the window-settings
    /// key for the slider width.
    /// </summary>
    internal struct ColumnsIDS
    {
        public static string Position   = "Position";
        public static string Value      = "Value";
        public static string Steering   = "SteeringPoses";
        public static string LowerLimit = "LowerLimit";
        public static string UpperLimit = "UpperLimit";
        public static string Joint      = "Joint";
    }

}
