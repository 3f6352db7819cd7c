/*
 * A modal settings dialog for conveyor jogging: it loads a stored step size and slider sensitivity
 * into its controls, lets the user show, hide and reorder display columns, and on accept stores
 * the values and exposes them through its properties. The caller passes a column list to
 * ShowDialog(columns), which sets up the controls and shows the window. The Loaded handler then
 * builds one grid row per column from Columns. Row focus and the up/down buttons share
 * _selectedRow to track the highlighted row. On accept the attach mode is copied back to the
 * static setting and Columns is rebuilt from the grid in its current order. The static helpers
 * turn a column list into a "02"-prefixed text of '#'-separated records, and back.
 */
namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;
    using EngineeringInternalExtension.DataTypes.Plc;
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Ui;
    using Tecnomatix.Engineering.Ui.WPF;

    /// <summary>
    /// Conveyor jog settings window class.
    /// </summary>
    public partial class CUiConveyorJogSettingsForm : TxWindow
    {
        /// <summary>
        /// Conveyor jog view model.
        /// </summary>
        private CApCJConveyorJogViewModel _conveyorJogViewModel;

        /// <summary>
        /// Grid column indexes that hold each row's checkbox border and caption border; every
        /// GridEx.GetChild lookup in this class uses these two values.
        /// </summary>
        private static byte GRID_CHECK_COL = 0;
        private static byte GRID_TEXT_COL = 1;
        /// <summary>
        /// Keys under which TxWindowSettings keeps the two option values for this window;
        /// LoadOptionsData and StoreOptionsData must use the same keys.
        /// </summary>
        private const string CONVEYOR_JOG_SETTINGS_STEP_SIZE = "ConveyorJogSettingsStepSize";
        private const string CONVEYOR_JOG_SETTINGS_SLIDER_SENSITIVITY = "ConveyorJogSettingsSliderSensitivity";

        private static readonly decimal MAX_DECIMAL_MM = 999999M;
        /// <summary>
        /// Range applied both to the numeric edit control and to the clamp in LoadOptionsData.
        /// </summary>
        private const double STEP_SIZE_MIN_MM = 0.01;
        private const double STEP_SIZE_MAX_MM = 999999;

        /// <summary>
        /// Default step size, used when no value has been stored yet.
        /// </summary>
        private const double STEP_SIZE_MM = 1;

        /// <summary>Slider sensitivity minimum value.</summary>
        private const int SLIDER_SENSITIVITY_MIN = 0x1F;

        /// <summary>
        /// Row index of the highlighted grid row. OnRowFocus sets it, and the double-click handler
        /// and the up/down buttons read it.
        /// </summary>
        private int _selectedRow;

        /// <summary>
        /// Initializes a new instance of the <see cref="CUiConveyorJogSettingsForm"/> class.
        /// </summary>
        /// <param name="conveyorJogViewModel">The conveyor jog view model.</param>
        public CUiConveyorJogSettingsForm(CApCJConveyorJogViewModel conveyorJogViewModel)
        {
            this.InitializeComponent();

            if (!this.IsInDesignMode)
            {
                _conveyorJogViewModel = conveyorJogViewModel;
                this.DataContext = _conveyorJogViewModel;
            }
        }

        /// <summary>
        /// Gets the step size.
        /// </summary>
        /// <value>The step size.</value>
        public double StepSize { get; protected set; }

        /// <summary>
        /// Gets the slider sensitivity.
        /// </summary>
        /// <value>The slider sensitivity.</value>
        public int SliderSensitivity { get; protected set; }

        /// <summary>
        /// The input column list for RedrawGrid; btnAccept_Click replaces it with the grid's
        /// current order and check states.
        /// </summary>
        public List<CUiRSettingsColumnData> Columns { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>true on dialog OK.</returns>
        public bool ShowDialog(List<CUiRSettingsColumnData> columns)
        {
            // Columns must be assigned before the window loads, because TxWindow_Loaded calls
            // RedrawGrid, which iterates this list.
            Columns = columns;

            // Seeds the view model from the static setting so the bound control shows the current
            // mode; only btnAccept_Click writes the value back.
            _conveyorJogViewModel.AttachCompoundToSkidsMode = TxPlcGenericConceptualConveyorEx.AttachCompoundToSkidsMode;
            this.numericUpDownStepSize.ValueType = TxNumericEditValueType.LINEAR;
            this.numericUpDownStepSize.LowerBound = STEP_SIZE_MIN_MM;
            this.numericUpDownStepSize.UpperBound = STEP_SIZE_MAX_MM;

            double stepSizeValue;
            int sliderSensitivityValue;
            // The restored values are already converted and clamped here, so the controls and
            // properties below receive them as they are.
            this.LoadOptionsData(out stepSizeValue, out sliderSensitivityValue);

            this.numericUpDownStepSize.Value = stepSizeValue;
            this.sliderSensitivity.Value = sliderSensitivityValue;

            this.StepSize = stepSizeValue;
            this.SliderSensitivity = sliderSensitivityValue;
            this.numericUpDownStepSize.TextAlign = TextAlignment.Left;
            this.stepSizeUnits.Content = "(" + TxApplication.Options.Units.LinearUnitName + ")";
            // ShowDialog returns a nullable bool that is true only when DialogResult was set,
            // which happens only in btnAccept_Click; closing any other way makes this method
            // return false.
            return (this.ShowDialog() == true);
        }

        /// <summary>
        /// Loads the options data.
        /// </summary>
        /// <param name="stepSizeValue">The step size value.</param>
        /// <param name="sliderSensitivityValue">The slider sensitivity value.</param>
        public void LoadOptionsData(out double stepSizeValue, out int sliderSensitivityValue)
        {
            object value;
            TxWindowSettings.RestoreWindowValue(this, CONVEYOR_JOG_SETTINGS_STEP_SIZE, out value);
            object sensitivity;
            TxWindowSettings.RestoreWindowValue(this, CONVEYOR_JOG_SETTINGS_SLIDER_SENSITIVITY, out sensitivity);
            // Defaults are assigned first, so a key that was never stored (null) keeps them.
            sliderSensitivityValue = SLIDER_SENSITIVITY_MIN;
            stepSizeValue = STEP_SIZE_MM;
            if (sensitivity != null)
            {
                // The value goes through double because StoreOptionsData saves the slider value as
                // a double. Convert.ToInt32 rounds to the nearest integer, with ties going to
                // even: 31.0 becomes 31 and 31.5 becomes 32. Sensitivity is not clamped.
                double num = Convert.ToDouble(sensitivity);
                sliderSensitivityValue = Convert.ToInt32(num);
            }
            if (value != null)
            {
                // Undoes the multiplication done in StoreOptionsData: with a multiplier of 10, a
                // stored 50 gives 5. The result is clamped to [0.01, 999999]. The early returns
                // only end the method, because sensitivity is already set.
                stepSizeValue = Convert.ToDouble(value) / TxApplication.Options.Units.LinearMultiplier;
                if (stepSizeValue < STEP_SIZE_MIN_MM)
                {
                    stepSizeValue = STEP_SIZE_MIN_MM;
                    return;
                }
                else if (stepSizeValue > STEP_SIZE_MAX_MM)
                {
                    stepSizeValue = STEP_SIZE_MAX_MM;
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the column list by walking grid row indexes in order, so rows moved by the
        /// up/down buttons come out in their new order. RowDefinition.Name carries the column id
        /// set in RedrawGrid. Width is written as 0 with a star unit rather than copied from
        /// Columns.
        /// </summary>
        private List<CUiRSettingsColumnData> GetColumnsSettingsFromUI()
        {
            List<CUiRSettingsColumnData> columnArray = new List<CUiRSettingsColumnData>();

            for(int rowIndex = 0; rowIndex<gridColumns.RowDefinitions.Count;rowIndex++)
            {
                CheckBox checkBox = GridEx.GetChild(gridColumns, rowIndex, GRID_CHECK_COL, typeof(CheckBox)) as CheckBox;
                TextBox textBox = GridEx.GetChild(gridColumns, rowIndex, GRID_TEXT_COL, typeof(TextBox)) as TextBox;

                // A row without both a checkbox and a caption textbox is left out of the result.
                if (checkBox != null && textBox != null)
                {
                    RowDefinition rowDefinition = gridColumns.RowDefinitions[rowIndex];
                    CUiRSettingsColumnData data = new CUiRSettingsColumnData(rowDefinition.Name, textBox.Text, 0, GridUnitType.Star) { Visible = checkBox.IsChecked.Value };
                    columnArray.Add(data);
                }
            }

            return columnArray;
        }

        /// <summary>
        /// Example: two columns give "02Value;Value;True;90;2#Position;Pos;False;122;2", where 2 is
        /// GridUnitType.Star. Each record gets a trailing '#', and TrimEnd strips the last one. An
        /// empty list yields just "02".
        /// </summary>
        public static String SerializeColumns(List<CUiRSettingsColumnData> columnsData )
        {
            String serializedString = "02";
            foreach(CUiRSettingsColumnData columnData in columnsData)
            {
                serializedString += columnData.SerializeData()+"#";
            }
            serializedString = serializedString.TrimEnd('#');
            return serializedString;
        }

        public static List<CUiRSettingsColumnData> DeSerializeColumns(String columns)
        {
            List<CUiRSettingsColumnData> columnsArray = new List<CUiRSettingsColumnData>();
            
            String columnsString = null;
            String prefix = null;

            // A null input leaves prefix null, so it falls through to the default columns below.
            if (columns != null)
            {
                columnsString = columns;
                prefix = columnsString.Substring(0, 2);
                columnsString = columnsString.Remove(0,2);
            }
            
            //Check prefix
            if (columnsString != null && prefix == "02")
            {

                // Each '#'-separated record goes to DeserializeString, which expects the five
                // ';'-separated fields written by SerializeData.
                string[] columnsSplit = columnsString.Split('#');

                foreach (string columnSerialized in columnsSplit)
                {
                    columnsArray.Add(CUiRSettingsColumnData.DeserializeString(columnSerialized));
                }
            }
            else
            {
                // The default layout when the text is null or lacks the "02" prefix: four visible
                // columns, with Value first.
                columnsArray.Add(new CUiRSettingsColumnData(ColumnsIDS.Value, StringTable.ValueColumnNiceName, 90, GridUnitType.Star));
                columnsArray.Add(new CUiRSettingsColumnData(ColumnsIDS.LowerLimit, StringTable.LowerLimitNiceName, 100, GridUnitType.Star));
                columnsArray.Add(new CUiRSettingsColumnData(ColumnsIDS.UpperLimit, StringTable.UpperLimitNiceName, 100, GridUnitType.Star));
                columnsArray.Add(new CUiRSettingsColumnData(ColumnsIDS.Position, StringTable.PossitionNiceName, 122, GridUnitType.Star));
            }

            return columnsArray;
        }

        /// <summary>
        /// For each column, appends a 20-pixel row named after the column id and two bordered cells
        /// in that row: a checkbox in GRID_CHECK_COL and a read-only caption textbox in
        /// GRID_TEXT_COL. New row definitions are added after any existing ones, while the row
        /// counter starts at 0.
        /// </summary>
        public void RedrawGrid()
        {
            int row = 0;

            foreach (CUiRSettingsColumnData column in Columns)
            {

                gridColumns.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Pixel), Name = column.ColumnName });
                CheckBox checkBox = new CheckBox();
                checkBox.IsChecked = column.Visible;
                checkBox.VerticalAlignment = VerticalAlignment.Center;
                checkBox.HorizontalAlignment = HorizontalAlignment.Center;
                // The Value column's checkbox is disabled so it cannot be hidden;
                // textBox_MouseDoubleClick also honours IsEnabled.
                if (column.ColumnName == ColumnsIDS.Value)
                {
                    checkBox.IsEnabled = false;
                }
                Border borderCheck = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 0, 1), Child = checkBox };
                Grid.SetRow(borderCheck, row);
                Grid.SetColumn(borderCheck, GRID_CHECK_COL);
                // GotFocus bubbles, so focus landing on the checkbox or the textbox inside a
                // border reaches that border, and OnRowFocus receives the border as sender.
                borderCheck.GotFocus += OnRowFocus;
                gridColumns.Children.Add(borderCheck);

                TextBox textBox = new TextBox();
                textBox.Text = column.ColumnCaption;
                textBox.Background = Brushes.Transparent;
                textBox.BorderThickness = new Thickness(0); 
                textBox.IsReadOnly = true;
                textBox.SelectionBrush = Brushes.Transparent;
                textBox.MouseDoubleClick += textBox_MouseDoubleClick;
                Border borderText = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0, 0, 1, 1), Child = textBox };
                borderText.GotFocus += OnRowFocus;
                // The post-increment gives both cells of this column the same row index, then
                // advances the counter for the next column.
                Grid.SetRow(borderText, row++);
                Grid.SetColumn(borderText, GRID_TEXT_COL);
                gridColumns.Children.Add(borderText);
            }

            // Highlights the first row after building, so _selectedRow and the colouring start out
            // at row 0.
            if (gridColumns.RowDefinitions.Count > 0)
            {
                UIElement childCheckbox = GridEx.GetChild(gridColumns, 0, GRID_CHECK_COL, typeof(UIElement));
                OnRowFocus(childCheckbox, null);
            }
        }

        /// <summary>
        /// Stores the options data.
        /// </summary>
        /// <param name="stepSize">Size of the step.</param>
        /// <param name="customSliderSensitivityValue">The custom slider sensitivity value.</param>
        private void StoreOptionsData(double stepSize, double customSliderSensitivityValue)
        {
            // The step size is multiplied by LinearMultiplier here and divided back in
            // LoadOptionsData. Sensitivity is stored unchanged as a double.
            TxWindowSettings.StoreWindowValue(this, CONVEYOR_JOG_SETTINGS_STEP_SIZE, stepSize * TxApplication.Options.Units.LinearMultiplier);
            TxWindowSettings.StoreWindowValue(this, CONVEYOR_JOG_SETTINGS_SLIDER_SENSITIVITY, customSliderSensitivityValue);
        }

        /// <summary>
        /// The sender must be a direct child of gridColumns, because Grid.GetRow reads the attached
        /// row of that element. The event args are not used, so callers pass null. Every row is
        /// repainted: the selected row gets white on blue, and the others get black on white.
        /// </summary>
        private void OnRowFocus(object sender, RoutedEventArgs e)
        {
            var selectedBorder = sender as UIElement;

            _selectedRow = Grid.GetRow(selectedBorder);

            for (int row = 0; row < gridColumns.RowDefinitions.Count; row++)
            {
                Brush textColor, backgroundColor; 

                if (row == _selectedRow)
                {
                    textColor = Brushes.White;
                    backgroundColor = Brushes.DodgerBlue;
                }
                else
                {
                    textColor = Brushes.Black;
                    backgroundColor = Brushes.White;
                }

                Border borderCheck = GridEx.GetChild(gridColumns, row, GRID_CHECK_COL, typeof(UIElement)) as Border;
                Border borderText = GridEx.GetChild(gridColumns, row, GRID_TEXT_COL, typeof(UIElement)) as Border;

                if (borderCheck != null && borderText != null)
                {
                    borderCheck.Background = backgroundColor;
                    borderText.Background = backgroundColor;

                    TextBox textBox = borderText.Child as TextBox;
                    
                    if (textBox != null)
                    {
                        textBox.Foreground = textColor;
                    }
                }
            }

        }

        private void textBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CheckBox checkBox = GridEx.GetChild(gridColumns, _selectedRow, GRID_CHECK_COL, typeof(CheckBox)) as CheckBox;
          
            if (checkBox != null && checkBox.IsEnabled)
            {
                // Flips the checkbox of the row selected by the first click of the double-click;
                // an indeterminate (null) state stays null.
                checkBox.IsChecked = checkBox.IsChecked == null ? null : !checkBox.IsChecked;
            }
        }

        /// <summary>
        /// Called when [close CMD executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
        private void OnCloseCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Once loaded, the window sizes itself to the built grid, fixes its height at the
        /// resulting height, and raises MinWidth when the content is wider.
        /// </summary>
        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Due to different physical pixels and device-independent pixel we need to RedrawGrid here 
            RedrawGrid();

            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.MinHeight = this.ActualHeight;
            this.MaxHeight = this.ActualHeight;
            if (this.ActualWidth > this.MinWidth)
            {
                this.MinWidth = ActualWidth;
            }
        }

        private void sliderSensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The tooltip shows the slider value rounded to an integer.
            this.sliderSensitivity.ToolTip = Convert.ToInt32(this.sliderSensitivity.Value).ToString();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.StoreOptionsData(this.numericUpDownStepSize.Value, this.sliderSensitivity.Value);
            // StepSize is the edit value divided by LinearMultiplier, while StoreOptionsData saves
            // that value multiplied by it.
            this.StepSize = Convert.ToDouble(this.numericUpDownStepSize.Value) / TxApplication.Options.Units.LinearMultiplier;
            this.SliderSensitivity = Convert.ToInt32(this.sliderSensitivity.Value);
            // DialogResult is set before Close so that ShowDialog returns true.
            this.DialogResult = true;

            // The attach mode is written back only on accept; cancelling leaves the static setting
            // unchanged, even if the view model was edited.
            TxPlcGenericConceptualConveyorEx.AttachCompoundToSkidsMode = _conveyorJogViewModel.AttachCompoundToSkidsMode;
            Columns = GetColumnsSettingsFromUI();

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Buttons the down_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected row down one place, then re-highlights it at its new index so
            // that _selectedRow follows it. On the last row this does nothing.
            if (_selectedRow + 1 < gridColumns.RowDefinitions.Count)
            {
                GridEx.SwapRows(gridColumns, _selectedRow, _selectedRow + 1);
                OnRowFocus(GridEx.GetChild(gridColumns, _selectedRow + 1, GRID_CHECK_COL, typeof(UIElement)), null);
            }
        }

        /// <summary>
        /// Buttons the up_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected row up one place and re-highlights it at its new index; on the
            // first row this does nothing.
            if (_selectedRow > 0)
            {
                GridEx.SwapRows(gridColumns, _selectedRow, _selectedRow - 1);
                OnRowFocus(GridEx.GetChild(gridColumns, _selectedRow - 1, GRID_CHECK_COL, typeof(UIElement)), null);
            }
        }
    }

    /// <summary>
    /// One display column: an id, a caption, visibility, a width and its unit. The constructor
    /// always makes the column visible, and callers override Visible with an initializer.
    /// </summary>
    public class CUiRSettingsColumnData
    {
        public CUiRSettingsColumnData(string name, string caption, double width, GridUnitType unitType)
        {
            ColumnName = name;
            ColumnCaption = caption;
            ColumnWidth = width;
            ColumnUnitType = unitType;
            Visible = true;
        }

        [System.ComponentModel.DisplayName("V")]
        public bool Visible { get; set; }

        [System.ComponentModel.DisplayName("Column")]
        public string ColumnCaption { get; set; }

        public string ColumnName { get; set; }

        public double ColumnWidth { get; set; }

        public GridUnitType ColumnUnitType { get; set; }

        /// <summary>
        /// Lists and pickers that call ToString show the caption.
        /// </summary>
        public override string ToString()
        {
            return (ColumnCaption);
        }

        /// <summary>
        /// Joins the fields with ';' in this order: name, caption, visibility, width, unit type as
        /// an integer. Width and bool use current-culture formatting, which matches the parsing in
        /// DeserializeString.
        /// </summary>
        public String SerializeData()
        {
            String data = ColumnName + ';';
            data += ColumnCaption + ';';
            data += Visible.ToString() + ';';
            data += ColumnWidth.ToString() + ';';
            data += ((int)ColumnUnitType).ToString();

            return data;
        }

        /// <summary>
        /// Reads fields by position, so the indexes here must match the field order written by
        /// SerializeData.
        /// </summary>
        public static CUiRSettingsColumnData DeserializeString(String serializedString)
        {
            string[] stringArray = serializedString.Split(';');

            string name = stringArray[0];
            string caption = stringArray[1];
            bool visible = Convert.ToBoolean(stringArray[2]);
            double width = Convert.ToDouble(stringArray[3]);
            GridUnitType unitType = (GridUnitType)Convert.ToInt32(stringArray[4]);

            CUiRSettingsColumnData column = new CUiRSettingsColumnData(name, caption, width, unitType)
            {
                Visible = visible
            };

            return column;
        }
    }
}
