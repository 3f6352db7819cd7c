/*
 * A WPF control that shows a conveyor's jog position as one grid row: a linear slider, a numeric
 * edit box, a positions combo box and read-only limit boxes. Edits made by the user are clamped
 * and written to the view model's ConveyorJogData. InitializeControl must run before the other
 * methods, because it stores the view model, creates the layout builder, rebuilds the grid and
 * binds the combo box. A nesting counter (StartUpdateUI/EndUpdateUI) mutes the value-changed
 * handlers while code writes to the controls, so those writes do not flow back into the view
 * model. Column order, visibility and widths come from serialized column data, which is applied to
 * the grid and then serialized again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UiInternalControls.WPF;
using UiInternalControls.WPF.JointJogControls;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Ui.WPF;
using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public partial class CUiDriveControl : UserControl
    {
        /// <summary>
        /// These controls are created once per instance, and the read-only properties below return
        /// these same objects every time.
        /// </summary>
        TxKinematicJointSlider _jointSlider = new TxKinematicJointSlider();
        TxNumericEditBoxControl _numericConveyorJogPosition = new TxNumericEditBoxControl();
        ComboBox _positionsComboBox = new ComboBox();
        TextBox _lowLimit = new TextBox();
        TextBox _upperLimit = new TextBox();

        DriveLayoutBuilder _driveLayoutBuilder;
        CApCJConveyorJogViewModel _viewModel;
        /// <summary>
        /// Filled from the stored options or from UpdateDriveControls, and applied to the slider
        /// only inside RefreshSliderSensitivity.
        /// </summary>
        int _sliderSensitivityValue;
        /// <summary>
        /// Depth of nested StartUpdateUI calls. Nesting happens when
        /// InitConveyorJogDriveControls_AfterUnitsChanged calls other counted methods, so the
        /// counter goes 1, 2, 1 and so on, and handlers resume only when the outermost EndUpdateUI
        /// brings it back to zero. Every StartUpdateUI must be matched by an EndUpdateUI.
        /// </summary>
        int _updateUiCounter = 0;
        /// <summary>
        /// Star width forced onto the Steering column in ReorderColumns; it can only be set,
        /// through SliderWidth.
        /// </summary>
        double _sliderWidth;
        /// <summary>
        /// Snapshot of every column definition, including ones hidden earlier. ReorderColumns uses
        /// it to put removed columns back before they are reordered and hidden again.
        /// </summary>
        List<ColumnDefinition> _driveGridAllColumns;
        /// <summary>
        /// The list last given to ReorderColumns; SerializeColumns writes the live grid widths back
        /// into these same objects.
        /// </summary>
        List<CUiRSettingsColumnData> _columnsData;

        /// <summary>
        /// Serialized column layout. RefreshDriveConveyorunit reads it and ApplyColumnsData
        /// rewrites it.
        /// </summary>
        public string RawColumnData { get; set; }

        /// <summary>
        /// Works only after InitializeControl has created the layout builder.
        /// </summary>
        public int JointsCount { get { return _driveLayoutBuilder.JointsCountInGrid(); } }
        public TxKinematicJointSlider JointSlider { get { return _jointSlider; } }
        public TxNumericEditBoxControl ConveyorJogPositionCtrl { get { return _numericConveyorJogPosition; } }
        public ComboBox PositionsComboBox { get { return _positionsComboBox; } }
        public TextBox LowLimit { get { return _lowLimit; } }
        public TextBox UpperSoftLimit { get { return _upperLimit; } }

        public double SliderWidth { set { _sliderWidth = value; } }

        //--------------------------------------------------------------------------------------------
        public CUiDriveControl()
        {
            InitializeComponent();
            _numericConveyorJogPosition.ValueType = Tecnomatix.Engineering.Ui.TxNumericEditValueType.Linear;
            // InitializeControl overwrites this field with the view model it is given.
            _viewModel = (CApCJConveyorJogViewModel)this.DataContext;
        }
        //--------------------------------------------------------------------------------------------
        public void InitJointSlider()
        {
            // Muting the handlers keeps this programmatic slider change from being written back to
            // ConveyorPosition.
            StartUpdateUI();
            // Limits are set before the value, so the clamp below uses the current limits. For
            // example, with limits 0..500 a stored position of 620 is shown as 500.
            initJointSliderLimits();

            _jointSlider.Value = TrimInsideSliderLimits(_viewModel.ConveyorJogData.Formatted_Position);
            EndUpdateUI();
        }
        //--------------------------------------------------------------------------------------------
        private void initJointSliderLimits()
        {
            // A closed curve has no end positions, so the slider gets the whole double range as
            // soft limits.
            if (_viewModel.ConveyorJogData.ClosedConveyorCurve)
            {
                _jointSlider.SetSoftLimits(double.MinValue, double.MaxValue, false);
            }
            else
            {
                // An open curve stops at both ends, at its minimum and maximum positions.
                _jointSlider.LeftLimit = TxKinematicJointSlider.LimitType.LimitSwitch;
                _jointSlider.RightLimit = TxKinematicJointSlider.LimitType.LimitSwitch;
                _jointSlider.SetSoftLimits(_viewModel.ConveyorJogData.Formatted_MinPosition,
                                           _viewModel.ConveyorJogData.Formatted_MaxPosition, true);
            }
        }
        //--------------------------------------------------------------------------------------------
        public void InitNumericControl()
        {
            StartUpdateUI();
            // Bounds are assigned before the value so that TrimInsideNumericControlLimits clamps
            // against the new range.
            _numericConveyorJogPosition.LowerBound = _viewModel.ConveyorJogData.Formatted_MinPosition;
            _numericConveyorJogPosition.UpperBound = _viewModel.ConveyorJogData.Formatted_MaxPosition;
            _numericConveyorJogPosition.Value = TrimInsideNumericControlLimits(_viewModel.ConveyorJogData.Formatted_Position);
            EndUpdateUI();
        }
        //--------------------------------------------------------------------------------------------
        public void UpdateConveyorLimits()
        {
            StartUpdateUI();
            // The data object recomputes its limits first, because the numeric box, the slider and
            // the limit text boxes are then all copied from it.
            _viewModel.ConveyorJogData.UpdateConveyorLimits();
            _numericConveyorJogPosition.LowerBound = _viewModel.ConveyorJogData.Formatted_MinPosition;
            _numericConveyorJogPosition.UpperBound = _viewModel.ConveyorJogData.Formatted_MaxPosition;
            initJointSliderLimits();
            InitDriveControls_Limits();
            EndUpdateUI();
        }
        //--------------------------------------------------------------------------------------------
        public void InitDriveControls_ValueOnly()
        {
            StartUpdateUI();
            // The same position goes to both controls, but each is clamped to its own limits. On a
            // closed curve the slider does not clamp it, while the numeric box still holds it
            // between its bounds.
            double position = _viewModel.ConveyorJogData.Formatted_Position;

            _numericConveyorJogPosition.Value = TrimInsideNumericControlLimits(position);
            _jointSlider.Value = TrimInsideSliderLimits(position);
            EndUpdateUI();
        }
        //--------------------------------------------------------------------------------------------
        public void InitConveyorJogDriveControls()
        {
            StartUpdateUI();

            double stepSize;
            int sliderSensitivity;
            // The settings form is created here only to read the stored step size and slider
            // sensitivity.
            CUiConveyorJogSettingsForm form = new CUiConveyorJogSettingsForm(_viewModel);
            form.LoadOptionsData(out stepSize, out sliderSensitivity);
            _sliderSensitivityValue = sliderSensitivity;
            // The stored step is divided by the current linear multiplier; for example, a step of
            // 10 with a multiplier of 10 gives 1. UpdateDriveControls, by contrast, assigns its
            // stepSize unchanged.
            _numericConveyorJogPosition.StepSize = stepSize / TxApplication.Options.Units.LinearMultiplier;
            EndUpdateUI();
        }
        //--------------------------------------------------------------------------------------------
        public void InitConveyorJogDriveControls_AfterUnitsChanged()
        {
            StartUpdateUI();

            // This call and the reinitializations below add their own Start/End pairs, so the
            // counter stays above zero for the whole sequence.
            InitConveyorJogDriveControls();

            ReinitializeLinearNumericControl_AfterUnitsChanged(_numericConveyorJogPosition);

            // The flag is raised only around the zero-position reinitialization and lowered right
            // after it, while the temporary values are passed through that control.
            _viewModel.ConveyorJogData.IgnoreZeroPositionSetterActions = true;
            ReinitializeLinearNumericControl_AfterUnitsChanged(_zeroPopsition);
            _viewModel.ConveyorJogData.IgnoreZeroPositionSetterActions = false;

            EndUpdateUI();
        }
        //---------------------------------------------------------------------------------------------
        public void SerializeColumns(TxWindow parent)
        {
            // Only visible columns are copied from the grid. Hidden ones keep the width they last
            // had in the column data.
            foreach (CUiRSettingsColumnData col in _columnsData)
            {
                if (col.Visible)
                {
                    // First throws if a column marked visible has no definition in the grid, so
                    // visibility in the data and in the grid must agree.
                    ColumnDefinition column = jointsGrid.ColumnDefinitions.First(Col => Col.Name == col.ColumnName);
                    col.ColumnWidth = column.Width.Value;
                    col.ColumnUnitType = column.Width.GridUnitType;

                    // The Steering column has no entry of its own in the data list; its width is
                    // stored separately under the Steering key whenever Value is visible.
                    if (col.ColumnName == ColumnsIDS.Value)
                    {
                        ColumnDefinition steeringColumn = jointsGrid.ColumnDefinitions.First(Col => Col.Name == ColumnsIDS.Steering);
                        TxWindowSettings.StoreWindowValue(parent, ColumnsIDS.Steering, steeringColumn.Width.Value);
                    }
                }
            }
            TxWindowSettings.StoreWindowValue(parent, "ColumnsData", CUiConveyorJogSettingsForm.SerializeColumns(_columnsData));
        }
        //----------------------------------------------------------------------
        private void ReinitializeLinearNumericControl_AfterUnitsChanged(TxNumericEditBoxControl numericControl)
        {
            StartUpdateUI();

            // The bounds and value are saved, the range is widened by 1000 on each side, and the
            // value is parked at the new lower bound before the value type is reassigned. The
            // originals are then restored. For example, bounds 0..500 with value 120 become
            // -1000..1500 with value -1000, then 0..500 with 120 again. The counter stops the
            // parked value from being written to the view model.
            double lowLimit = numericControl.LowerBound;
            double upperLimit = numericControl.UpperBound;
            double value = numericControl.Value;

            numericControl.LowerBound = lowLimit - 1000;
            numericControl.UpperBound = upperLimit + 1000;
            numericControl.Value = numericControl.LowerBound;

            numericControl.ValueType = Tecnomatix.Engineering.Ui.TxNumericEditValueType.Linear;

            numericControl.LowerBound = lowLimit;
            numericControl.UpperBound = upperLimit;
            numericControl.Value = value;

            EndUpdateUI();
        }
        //--------------------------------------------------------------------------------------------
        #region Intialize
        //--------------------------------------------------------------------------------------------
        public void InitializeControl(CApCJConveyorJogViewModel viewModel)
        {
            // The view model is stored before the builder is created and before
            // RefreshDriveConveyorunit runs, because both depend on it.
            _jointSlider.IsLinear = true;
            _viewModel = viewModel;
            _driveLayoutBuilder = new DriveLayoutBuilder(this);
           
            // The snapshot is taken only on the first call. Later calls would otherwise capture a
            // grid whose hidden columns had already been removed.
            if (_driveGridAllColumns == null)
            {
                _driveGridAllColumns = jointsGrid.ColumnDefinitions.ToList();
            }

            // The grid is rebuilt from RawColumnData, so that property should hold the wanted
            // layout before this method is called.
            RefreshDriveConveyorunit();
           
            // Setting the DataContext here lets the binding paths below resolve against this view
            // model.
            this.DataContext = viewModel;

            // The selected value is computed by the converter from the conveyor position, the list
            // of positions and the selected position together. Because the binding is two-way, a
            // selection made in the combo box goes back through the converter.
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Converter = new SelectedPositionDataValueConverter();
            multiBinding.Mode = BindingMode.TwoWay;
            multiBinding.Bindings.Add(new Binding("ConveyorPosition") { Path = new PropertyPath("ConveyorJogData.ConveyorPosition") });
            multiBinding.Bindings.Add(new Binding("Positions") { Path = new PropertyPath("PositionsData.Positions") });
            multiBinding.Bindings.Add(new Binding("SelectedPosition") { Path = new PropertyPath("SelectedPosition") });

            Binding binding = new Binding();
            // The items come from the positions list passed through its own converter. ItemsSource
            // is bound before SelectedValue.
            binding.Converter = new PositionDataListValueConverter();
            binding.Path = new PropertyPath("PositionsData.Positions");
            _positionsComboBox.SetBinding(ComboBox.ItemsSourceProperty, binding);

            _positionsComboBox.SetBinding(ComboBox.SelectedValueProperty, multiBinding);

            // The limit boxes only display values, so they are read-only, borderless and centered.
            _lowLimit.IsReadOnly = true;
            _lowLimit.HorizontalAlignment = HorizontalAlignment.Center;
            _lowLimit.BorderThickness = new Thickness(0);
            _upperLimit.BorderThickness = new Thickness(0);
            _upperLimit.IsReadOnly = true;
            _upperLimit.HorizontalAlignment = HorizontalAlignment.Center;

            InitDriveControls_Limits();

            // Shows the current linear unit name in parentheses; Units_LinearUnitsChanged
            // refreshes it when the units change.
            _numericZerPositionUnitsLabel.Content = "(" + TxApplication.Options.Units.LinearUnitName + ")";
            _numericConveyorJogPosition.TextAlign = TextAlignment.Center;
        }

        //--------------------------------------------------------------------------------------------
        public void InitDriveControls_Limits()
        {
            // A closed curve shows the no-limits text in both boxes. An open curve shows its
            // minimum and maximum, formatted by the data object.
            if (_viewModel.ConveyorJogData.ClosedConveyorCurve)
            {
                _lowLimit.Text = StringTable.LIMITS_NONE;
                _upperLimit.Text = StringTable.LIMITS_NONE;
            }
            else
            {
                _lowLimit.Text = _viewModel.ConveyorJogData.GetFormattedLinearValue(_viewModel.ConveyorJogData.Formatted_MinPosition);
                _upperLimit.Text = _viewModel.ConveyorJogData.GetFormattedLinearValue(_viewModel.ConveyorJogData.Formatted_MaxPosition);
            }
        }
        //---------------------------------------------------------------------------------------------
        bool IsExecutingUpdateUI
        {
            get
            {
                return _updateUiCounter > 0;
            }
        }
        //---------------------------------------------------------------------------------------------
        void StartUpdateUI()
        {
            _updateUiCounter++;
        }
        //---------------------------------------------------------------------------------------------
        void EndUpdateUI()
        {
            // The guard stops the counter from going below zero when EndUpdateUI is called more
            // often than StartUpdateUI.
            if (_updateUiCounter > 0)
            {
                _updateUiCounter--;
            }
        }
        //--------------------------------------------------------------------------------------------
        void JointSlider_ValueChanged(object sender, TxWheel_ValueChangedEventArgs e)
        {
            // Changes made while the counter is raised come from code in this control, not from
            // the user, so they are ignored.
            if (IsExecutingUpdateUI)
            {
                return;
            }
            if (_viewModel != null)
            {
                // The slider value is clamped to the data object's jog limits before it is stored,
                // because the slider itself may be unbounded.
                _viewModel.ConveyorJogData.ConveyorPosition = _viewModel.ConveyorJogData.TrimInsideJogLimits(_jointSlider.Value);
            }
        }
        //--------------------------------------------------------------------------------------------
        private void _jointSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Slider sensitivity depends on the rendered width, so it is recomputed whenever the
            // size changes.
            if (_viewModel != null)
            {
                RefreshSliderSensitivity();
            }
        }
        //--------------------------------------------------------------------------------------------
        void _jointSlider_DragWheelStart(object sender, EventArgs e)
        {
            // Together with DragWheelEnd, this wraps all position changes made during one drag in
            // a single undo transaction.
            TxApplication.ActiveUndoManager.StartTransaction();
        }
        //--------------------------------------------------------------------------------------------
        void _jointSlider_DragWheelEnd(object sender, EventArgs e)
        {
            TxApplication.ActiveUndoManager.EndTransaction();
        }
        //--------------------------------------------------------------------------------------------
        void ConveyorPosition_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (IsExecutingUpdateUI)
            {
                return;
            }
            if (_viewModel != null)
            {
                // Same path as the slider: the value is clamped to the jog limits before it is
                // stored as the conveyor position.
                _viewModel.ConveyorJogData.ConveyorPosition = _viewModel.ConveyorJogData.TrimInsideJogLimits(_numericConveyorJogPosition.Value);
            }
        }
        //--------------------------------------------------------------------------------------------
        void _zeroPopsition_ValueChanged(object sender, RoutedEventArgs e)
        {
            // The view model reads the zero position itself, so the handler only triggers the
            // update.
            if (IsExecutingUpdateUI || _viewModel == null)
            {
                return;
            }
            _viewModel.UpdateZeroPosition();
        }
        //--------------------------------------------------------------------------------------------
        void Units_LinearUnitsChanged(object sender, TxUnitsOptions_LinearUnitsChangedEventArgs args)
        {
            // When the units change, this refreshes the unit label, the limit texts and the Value
            // header text, then reinitializes the numeric controls.
            _numericZerPositionUnitsLabel.Content = "(" + TxApplication.Options.Units.LinearUnitName + ")";
            InitDriveControls_Limits();

            // The header is found as a TextBlock named ValueHeader inside a Border child of the
            // grid. Only the first match is updated, and its text becomes the column name followed
            // by the unit in parentheses.
            foreach (UIElement childElement in this.jointsGrid.Children)
            {
                if (childElement is Border)
                {
                    Border border = childElement as Border;
                    if (border.Child is TextBlock)
                    {
                        TextBlock textBlock = border.Child as TextBlock;
                        if (textBlock.Name == "ValueHeader")
                        {
                            textBlock.Text = StringTable.ValueColumnNiceName + " (" + TxApplication.Options.Units.LinearUnitName + ")";
                            break;
                        }
                    }
                }
            }

            InitConveyorJogDriveControls_AfterUnitsChanged();
        }
        //--------------------------------------------------------------------------------------------
        private double TrimInsideSliderLimits(double value)
        {
            // A null limit means that side of the slider is infinite, so values on that side are
            // not clamped.
            double? lowLimit = null;
            double? higherLimit = null;

            if (_jointSlider.LeftLimit != TxKinematicJointSlider.LimitType.Infinite)
            {
                lowLimit = _jointSlider.LowLimit;
            }
            if (_jointSlider.RightLimit != TxKinematicJointSlider.LimitType.Infinite)
            {
                higherLimit = _jointSlider.HighLimit;
            }

            // The lower limit is checked first. With limits 0..500, -5 returns 0, 700 returns 500
            // and 250 returns 250.
            if ((lowLimit != null) && (value < (double)lowLimit))
            {
                return (double)lowLimit;
            }
            if ((higherLimit != null) && (value > (double)higherLimit))
            {
                return (double)higherLimit;
            }
            return value;
        }
        //--------------------------------------------------------------------------------------------
        private double TrimInsideNumericControlLimits(double value)
        {
            // Unlike the slider, the numeric box always clamps to both bounds.
            double lowLimit = _numericConveyorJogPosition.LowerBound;
            double higherLimit = _numericConveyorJogPosition.UpperBound;

            if (value < lowLimit)
            {
                return lowLimit;
            }
            if (value > higherLimit)
            {
                return higherLimit;
            }
            return value;
        }
        //--------------------------------------------------------------------------------------------
        private void ClearGrid()
        {
            // Only rows and Border children are removed; any other child element stays in the
            // grid.
            jointsGrid.RowDefinitions.Clear();
            List<UIElement> lCells = jointsGrid.Children.Cast<UIElement>()
                                        .Where(x => x is Border)
                                        .ToList();
            foreach (UIElement lCell in lCells)
            {
                jointsGrid.Children.Remove(lCell);
            }
        }
        //--------------------------------------------------------------------------------------------
        internal void AddRowToGrid(Border sliderBorder, Border valueBorder, Border lowSoftLimitBorder, Border upperSoftLimitBorder, Border positionBorder, Border jointNameBorder)
        {
            // Every row is 24 device-independent units high.
            RowDefinition rowDefinition = new RowDefinition()
            {
                Height = new GridLength(24)
            };

            jointsGrid.RowDefinitions.Add(rowDefinition);
            // Index of the row just added, where all borders of this call are placed.
            int rowCount = jointsGrid.RowDefinitions.Count - 1;

            // Only columns still present in the grid are visited, so a border for a column hidden
            // by SetColumnsVisibility is never added. A null border is skipped as well.
            foreach (ColumnDefinition column in jointsGrid.ColumnDefinitions)
            {
                if ((column == Joint) && (jointNameBorder != null))
                {
                    Grid.SetColumn(jointNameBorder, jointsGrid.ColumnDefinitions.IndexOf(Joint));
                    Grid.SetRow(jointNameBorder, rowCount);
                    jointsGrid.Children.Add(jointNameBorder);
                }
                if  ((column == Value) && (valueBorder != null))
                {
                    Grid.SetColumn(valueBorder, jointsGrid.ColumnDefinitions.IndexOf(Value));
                    Grid.SetRow(valueBorder, rowCount);
                    jointsGrid.Children.Add(valueBorder);
                }
                else if ((column == LowerLimit) && (lowSoftLimitBorder != null))
                {
                    Grid.SetColumn(lowSoftLimitBorder, jointsGrid.ColumnDefinitions.IndexOf(LowerLimit));
                    Grid.SetRow(lowSoftLimitBorder, rowCount);
                    jointsGrid.Children.Add(lowSoftLimitBorder);
                }
                else if ((column == UpperLimit) && (upperSoftLimitBorder != null))
                {
                    Grid.SetColumn(upperSoftLimitBorder, jointsGrid.ColumnDefinitions.IndexOf(UpperLimit));
                    Grid.SetRow(upperSoftLimitBorder, rowCount);
                    jointsGrid.Children.Add(upperSoftLimitBorder);
                }
                else if ((column == SteeringPoses) && (sliderBorder != null))
                {
                    Grid.SetColumn(sliderBorder, jointsGrid.ColumnDefinitions.IndexOf(SteeringPoses));
                    Grid.SetRow(sliderBorder, rowCount);
                    jointsGrid.Children.Add(sliderBorder);
                }
                else if ((column == Position) && (positionBorder != null))
                {
                    Grid.SetColumn(positionBorder, jointsGrid.ColumnDefinitions.IndexOf(Position));
                    Grid.SetRow(positionBorder, rowCount);
                    jointsGrid.Children.Add(positionBorder);
                }
            }
        }
        //--------------------------------------------------------------------------------------------
        private void ReorderColumns(List<CUiRSettingsColumnData> columnsData)
        {
            // Stored so that SerializeColumns can later write widths into the same objects.
            _columnsData = columnsData;
            
            List<string> newRelativeOrder = new List<string>();
            
            // The order is Joint first, then the data order, with Steering placed right before
            // Value. For example, [Value, LowerLimit, Position] becomes [Joint, Steering, Value,
            // LowerLimit, Position].
            newRelativeOrder.Add(ColumnsIDS.Joint);
            foreach (CUiRSettingsColumnData columnData in columnsData)
            {
                if (columnData.ColumnName == ColumnsIDS.Value)
                {
                    newRelativeOrder.Add(ColumnsIDS.Steering);
                    newRelativeOrder.Add(ColumnsIDS.Value);
                }
                else
                {
                    newRelativeOrder.Add(columnData.ColumnName);
                }
            }

            // All columns from the snapshot are restored first, so columns hidden by an earlier
            // SetColumnsVisibility can be reordered and shown again.
            this.jointsGrid.ColumnDefinitions.Clear();
            foreach (ColumnDefinition column in _driveGridAllColumns)
            {
                jointsGrid.ColumnDefinitions.Add(column);
            }

            GridEx.ReorderColumns(this.jointsGrid, newRelativeOrder);

            foreach (CUiRSettingsColumnData columnData in columnsData)
            {

                ColumnDefinition column = jointsGrid.ColumnDefinitions.First(Col => Col.Name == columnData.ColumnName);
                // A stored width of zero or less leaves the column's current width unchanged.
                if (columnData.ColumnWidth > 0)
                {
                    column.Width = new GridLength(columnData.ColumnWidth, GridUnitType.Star);
                }
                // force the size of the sliders 
                if (columnData.ColumnName == ColumnsIDS.Value)
                {
                    // For example, with a slider width of 2 the Steering column becomes 2*.
                    ColumnDefinition steeringColumn = jointsGrid.ColumnDefinitions.First(Col => Col.Name == ColumnsIDS.Steering);
                    steeringColumn.Width = new GridLength(Convert.ToDouble(_sliderWidth), GridUnitType.Star);
                }
            }

            // The snapshot now follows the new column order.
            _driveGridAllColumns.Clear(); 
            foreach (ColumnDefinition col in jointsGrid.ColumnDefinitions)
            {
                _driveGridAllColumns.Add(col);
            }
        }
        //--------------------------------------------------------------------------------------------
        private void SetColumnsVisibility(List<CUiRSettingsColumnData> columnsData)
        {
            foreach (CUiRSettingsColumnData columnData in columnsData)
            {
                // Each hidden column is removed together with the column at Index() - 1 just
                // before it.
                if (columnData.Visible == false)
                {
                    // Hiding Value also hides Steering. Both Steering and Value, each with the
                    // column before it, must exist in the grid.
                    if (columnData.ColumnName == ColumnsIDS.Value)
                    {
                        ColumnDefinition steeringColumnDefinition = jointsGrid.ColumnDefinitions.First(Col => Col.Name == ColumnsIDS.Steering);

                        jointsGrid.ColumnDefinitions.RemoveAt(steeringColumnDefinition.Index() - 1);
                        jointsGrid.ColumnDefinitions.Remove(steeringColumnDefinition);

                        ColumnDefinition columnDefinition = jointsGrid.ColumnDefinitions.First(Col => Col.Name == columnData.ColumnName);
                        jointsGrid.ColumnDefinitions.RemoveAt(columnDefinition.Index() - 1);
                        jointsGrid.ColumnDefinitions.Remove(columnDefinition);

                    }
                    else
                    {
                        ColumnDefinition columnDefinition = jointsGrid.ColumnDefinitions.First(Col => Col.Name == columnData.ColumnName);
                        // Here the preceding column is removed only when one exists.
                        if (columnDefinition.Index() - 1 >= 0)
                            jointsGrid.ColumnDefinitions.RemoveAt(columnDefinition.Index() - 1);
                        jointsGrid.ColumnDefinitions.Remove(columnDefinition);
                    }
                }
            }
        }
        //--------------------------------------------------------------------------------------------
        public void UpdateDriveControls(int sliderSensitivity, double stepSize)
        {
            // The sensitivity is stored first because RefreshSliderSensitivity reads it. The grid
            // is then rebuilt from RawColumnData, and the step is assigned as given.
            _sliderSensitivityValue = sliderSensitivity;

            RefreshSliderSensitivity();
            RefreshDriveConveyorunit();
            ConveyorJogPositionCtrl.StepSize = stepSize;
        }
        //--------------------------------------------------------------------------------------------
        void RefreshSliderSensitivity()
        {
            if (_viewModel == null)
            {
                return;
            }
            // For a closed curve, the multiplier is twice the curve length divided by the slider's
            // rendered width, then divided by 0.05. For example, a length of 1000 and a width of
            // 200 give 2 * 1000 / 200 = 10, and 10 / 0.05 = 200. An open curve leaves the
            // multiplier unchanged.
            if (_viewModel.ConveyorJogData.ClosedConveyorCurve)
            {
                double previousClosedConveyorDeltaMovement = 0.05;
                double neededSlidingWidth = 2 * _viewModel.ConveyorJogData.ConveyorCurveLenght / _jointSlider.RenderSize.Width;
                _jointSlider.ValueSensitivityMultiplier = neededSlidingWidth / previousClosedConveyorDeltaMovement;
            }

            // Automatic sensitivity is turned off so that the configured value takes effect.
            _jointSlider.AutomaticSensitivity = false;
            _jointSlider.Sensitivity = _sliderSensitivityValue;
        }
        //--------------------------------------------------------------------------------------------
        public void RegisterForEvents()
        {
            // Each call adds the handlers again, so calls should alternate with
            // UnRegisterForEvents.
            _jointSlider.ValueChanged += new TxWheel.TxWheel_ValueChangedEventHandler(JointSlider_ValueChanged);
            _jointSlider.DragWheelStart += new TxWheel.TxWheel_DragWheelEventHandler(_jointSlider_DragWheelStart);
            _jointSlider.DragWheelEnd += new TxWheel.TxWheel_DragWheelEventHandler(_jointSlider_DragWheelEnd);
            _jointSlider.SizeChanged += new SizeChangedEventHandler(_jointSlider_SizeChanged);

            _numericConveyorJogPosition.ValueChanged += new RoutedEventHandler(ConveyorPosition_ValueChanged);

            // This application-wide units event keeps a reference to the control until
            // UnRegisterForEvents removes the handler.
            TxApplication.Options.Units.LinearUnitsChanged += new TxUnitsOptions_LinearUnitsChangedEventHandler(Units_LinearUnitsChanged);
        }
        //--------------------------------------------------------------------------------------------
        public void UnRegisterForEvents()
        {
            // Removal works with new delegate instances because delegates built from the same
            // method and target compare equal.
            _jointSlider.ValueChanged -= new TxWheel.TxWheel_ValueChangedEventHandler(JointSlider_ValueChanged);
            _jointSlider.DragWheelStart -= new TxWheel.TxWheel_DragWheelEventHandler(_jointSlider_DragWheelStart);
            _jointSlider.DragWheelEnd -= new TxWheel.TxWheel_DragWheelEventHandler(_jointSlider_DragWheelEnd);
            _jointSlider.SizeChanged -= new SizeChangedEventHandler(_jointSlider_SizeChanged);

            _numericConveyorJogPosition.ValueChanged -= new RoutedEventHandler(ConveyorPosition_ValueChanged);

            TxApplication.Options.Units.LinearUnitsChanged -= new TxUnitsOptions_LinearUnitsChangedEventHandler(Units_LinearUnitsChanged);
        }
        //--------------------------------------------------------------------------------------------
        #endregion

        private void RefreshDriveConveyorunit()
        {
            // The stored layout is applied to the columns first, then old rows and borders are
            // cleared. After that the builder sets up the grid and adds the drive unit row. The
            // method requires _driveLayoutBuilder to exist.
            ApplyColumnsData(CUiConveyorJogSettingsForm.DeSerializeColumns(RawColumnData));

            ClearGrid();
            _driveLayoutBuilder.InitGrid();
            _driveLayoutBuilder.AddDriveUnitToGrid();
        }
        //--------------------------------------------------------------------------------------------
        public void ApplyColumnsData(List<CUiRSettingsColumnData> columnsData)
        {
            // Reordering restores every column before hiding; in the opposite order, columns just
            // hidden would be added back.
            ReorderColumns(columnsData);
            SetColumnsVisibility(columnsData);
            // The layout is serialized again so the next rebuild reproduces the same columns.
            this.RawColumnData = CUiConveyorJogSettingsForm.SerializeColumns(columnsData);
        }
        //--------------------------------------------------------------------------------------------
    }
}
