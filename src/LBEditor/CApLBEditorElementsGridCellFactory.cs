using System;
using System.Linq;
using System.Text;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.PrivateImplementationDetails;
using System.Windows.Controls;
using C1.WPF.FlexGrid;
using System.Windows.Data;
using Tecnomatix.Engineering.Ui;
using C1.WPF;


//The CApLBEditorElementsGridCellFactory class in the LBEditor namespace
namespace SolroTor.LBEditor
{
    // Declaring the CApLBEditorElementsGridCellFactory class that inherits from CellFactory
    internal class CApLBEditorElementsGridCellFactory : CellFactory
    {
        // Overriding the CreateCellContent method from the CellFactory class
        public override void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
            // Getting the data item associated with the current row in the grid
            CApLBEditorLBElement element = grid.Rows[range.Row].DataItem as CApLBEditorLBElement;
            // Getting the name of the bound property for the current column in the grid
            string propertyName = grid.Columns[range.Column].BoundPropertyName;

            // Checking if the property name is "Value"
            if (propertyName == "Value")
            {
                // Checking if the HW type of the element is Bool
                if (element.HWType == TxPlcHardwareType.Bool)
                {
                    // Creating a CheckBox and assigning it to the border's child
                    bdr.Child = new CheckBox();
                    Binding binding = new Binding("Value");
                    binding.Source = element;
                    binding.Mode = BindingMode.TwoWay;
                    bdr.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    bdr.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    (bdr.Child as CheckBox).SetBinding(CheckBox.IsCheckedProperty, binding);
                    (bdr.Child as CheckBox).IsEnabled = element.LB.IsInModeling;
                    return;
                }
            }
            // Checking if the property name is "Index"
            else if (propertyName == "Index")
            {
                // Checking if the element is of type CApLBEditorInternalEntryParameter
                if (element is CApLBEditorInternalEntryParameter)
                {
                    return;
                }
            }
            // Checking if the property name is "ApplyTo"
            else if (propertyName == "ApplyTo")
            {
                // Checking if the element is of type CApLBEditorAction and has an ActionType of Conveyor
                CApLBEditorAction action = element as CApLBEditorAction;
                if ((action != null) && (action.ActionType == ActionTypes.ConveyorAction))
                {
                    return;
                }
            }

            // Call the base implementation
            base.CreateCellContent(grid, bdr, range);

            // Check if the value property
            if (propertyName == "Value")
            {
                // Limiting the numeric value
                C1NumericBox numBox = bdr.Child as C1NumericBox;
                if (numBox != null)
                {
                    switch (element.HWType)
                    {
                        case TxPlcHardwareType.Byte:
                            numBox.Minimum = Byte.MinValue; //0
                            numBox.Maximum = Byte.MaxValue; //255
                            break;
                        case TxPlcHardwareType.DWord:
                            numBox.Minimum = UInt32.MinValue; //0
                            numBox.Maximum = UInt32.MaxValue; //4,294,967,295
                            break;
                        case TxPlcHardwareType.Real:
                            numBox.Format = "N" + 2;
                            numBox.Minimum = float.MinValue;
                            numBox.Maximum = float.MaxValue;
                            break;
                        case TxPlcHardwareType.Word:
                            numBox.Minimum = UInt16.MinValue; //0
                            numBox.Maximum = UInt16.MaxValue; //65535
                            break;
                        case TxPlcHardwareType.Int:
                            numBox.Minimum = Int32.MinValue; //-2,147,483,648
                            numBox.Maximum = Int32.MaxValue; //2,147,483,647
                            break;
                        case TxPlcHardwareType.Sint:
                            numBox.Minimum = Int16.MinValue; //-32768
                            numBox.Maximum = Int16.MaxValue; //32767
                            break;
                    }
                }
            }


            //set tooltip for cell
            TextBlock txtBlock = bdr.Child as TextBlock;
            if (txtBlock != null)
            {
                System.Windows.Controls.ToolTipService.SetToolTip(bdr, txtBlock.Text);
                //Check for changes in the textblock,if took place,modify the tooltip
                bdr.TargetUpdated += new EventHandler<System.Windows.Data.DataTransferEventArgs>(bdr_TargetUpdated);
                bdr.ToolTipOpening += new System.Windows.Controls.ToolTipEventHandler(bdr_ToolTipOpening);

                //align to top if more than one line
                char[] charSeparators = Environment.NewLine.ToCharArray();
                string[] lines = txtBlock.Text.Split(charSeparators);
                if (lines.Count() > 1)
                {
                    txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                }
                else
                {
                    txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                }
            }


            (bdr.Child as System.Windows.FrameworkElement).IsEnabled = element.LB.IsInModeling;
        }


        // Overriding the CreateCellContentEditor method from the CellFactory class
        public override void CreateCellContentEditor(C1FlexGrid grid, Border bdr, CellRange range)
        {
            // Getting the data item associated with the current row in the grid
            CApLBEditorLBElement element = grid.Rows[range.Row].DataItem as CApLBEditorLBElement;
            // Getting the name of the bound property for the current column in the grid
            string propertyName = grid.Columns[range.Column].BoundPropertyName;

            // Checking if the property name is "Value"
            if (propertyName == "Value")
            {
                // Checking if the HW type of the element is Bool
                if (element.HWType == TxPlcHardwareType.Bool)
                {
                    // Creating a CheckBox and assigning it to the border's child
                    bdr.Child = new CheckBox();
                    Binding binding = new Binding("Value");
                    binding.Source = element;
                    binding.Mode = BindingMode.TwoWay;
                    bdr.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    bdr.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    (bdr.Child as CheckBox).SetBinding(CheckBox.IsCheckedProperty, binding);
                    (bdr.Child as CheckBox).IsEnabled = element.LB.IsInModeling;
                    return;
                }
            }
            // Checking if the property name is "Index"
            else if (propertyName == "Index")
            {
                // Checking if the element is of type CApLBEditorInternalEntryParameter
                if (element is CApLBEditorInternalEntryParameter)
                {
                    return;
                }
            }
            // Checking if the property name is "ApplyTo"
            else if (propertyName == "ApplyTo")
            {
                // Checking if the element is of type CApLBEditorAction and has an ActionType of Conveyor
                CApLBEditorAction action = element as CApLBEditorAction;
                if ((action != null) && (action.ActionType == ActionTypes.ConveyorAction))
                {
                    return;
                }
            }


            // Call the base implementation
            base.CreateCellContentEditor(grid, bdr, range);

            // Check if the value property
            if (propertyName == "Value")
            {
                // Limiting the numeric value
                C1NumericBox numBox = bdr.Child as C1NumericBox;
                if (numBox != null)
                {
                    switch (element.HWType)
                    {
                        case TxPlcHardwareType.Byte:
                            numBox.Minimum = Byte.MinValue; //0
                            numBox.Maximum = Byte.MaxValue; //255
                            break;
                        case TxPlcHardwareType.DWord:
                            numBox.Minimum = UInt32.MinValue; //0
                            numBox.Maximum = UInt32.MaxValue; //4,294,967,295
                            break;
                        case TxPlcHardwareType.Real:
                            numBox.Format = "N" + 2;
                            numBox.Minimum = float.MinValue;
                            numBox.Maximum = float.MaxValue;
                            break;
                        case TxPlcHardwareType.Word:
                            numBox.Minimum = UInt16.MinValue; //0
                            numBox.Maximum = UInt16.MaxValue; //65535
                            break;
                        case TxPlcHardwareType.Int:
                            numBox.Minimum = Int32.MinValue; //-2,147,483,648
                            numBox.Maximum = Int32.MaxValue; //2,147,483,647
                            break;
                        case TxPlcHardwareType.Sint:
                            numBox.Minimum = Int16.MinValue; //-32768
                            numBox.Maximum = Int16.MaxValue; //32767
                            break;
                    }
                }
            }


            (bdr.Child as System.Windows.FrameworkElement).IsEnabled = element.LB.IsInModeling;
        }

        // Overriding the CreateColumnHeaderContent method from the CellFactory class
        public override void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange range)
        {

            if (range.Column == 0) //Status
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/LBEditor/Icons/invalid_header.ico"));
                bdr.Child = image;
                ToolTipService.SetToolTip(bdr.Child, CApLBEditorServices.GetResourceManager().GetString("STATUS"));
                return;

            }
            else if (range.Column == 8) //highlight
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/LBEditor/Icons/favorites_header.png"));
                bdr.Child = image;
                ToolTipService.SetToolTip(bdr.Child, CApLBEditorServices.GetResourceManager().GetString("HIGHLIGHT"));
                return;
            }


            //Set tooltip to column (params with long names)
            base.CreateColumnHeaderContent(grid, bdr, range);
            TextBlock txtBlock = bdr.Child as System.Windows.Controls.TextBlock;
            if (txtBlock != null)
            {
                ToolTipService.SetToolTip(bdr, txtBlock.Text);
                bdr.ToolTipOpening += new System.Windows.Controls.ToolTipEventHandler(bdr_ToolTipOpening);
            }
        }

        #region [ToolTip Event Handlers]

        private void bdr_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            Border bdr = sender as Border;
            if (bdr != null)
            {
                TextBlock txtBlock = bdr.Child as System.Windows.Controls.TextBlock;
                if (txtBlock != null)
                {
                    System.Windows.Controls.ToolTipService.SetToolTip(bdr, txtBlock.Text);

                    //align to top if more than one line
                    char[] charSeparators = Environment.NewLine.ToCharArray();
                    string[] lines = txtBlock.Text.Split(charSeparators);
                    if (lines.Count() > 1)
                    {
                        txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    }
                    else
                    {
                        txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    }
                }
            }
        }

        private void bdr_ToolTipOpening(object sender, System.Windows.Controls.ToolTipEventArgs e)
        {
            if ((sender as System.Windows.Controls.Decorator).Child is System.Windows.Controls.TextBlock)
            {
                double cellTextBlockWidth = ((sender as System.Windows.Controls.Decorator).Child as System.Windows.Controls.TextBlock).ActualWidth;
                double cellWidth = (sender as System.Windows.Controls.Border).ActualWidth;
                double cellTextBlockHorizontalMargin = ((sender as System.Windows.Controls.Decorator).Child as System.Windows.Controls.TextBlock).Margin.Left + ((sender as System.Windows.Controls.Decorator).Child as System.Windows.Controls.TextBlock).Margin.Right;
                double cellBorderHorizontalPadding = (sender as System.Windows.Controls.Border).Padding.Left + (sender as System.Windows.Controls.Border).Padding.Right;

                double cellTextBlockHeight = ((sender as System.Windows.Controls.Decorator).Child as System.Windows.Controls.TextBlock).ActualHeight;
                double cellHeight = (sender as System.Windows.Controls.Border).ActualHeight;
                double cellTextBlockVerticalMargin = ((sender as System.Windows.Controls.Decorator).Child as System.Windows.Controls.TextBlock).Margin.Top + ((sender as System.Windows.Controls.Decorator).Child as System.Windows.Controls.TextBlock).Margin.Bottom;
                double cellBorderVerticalPadding = (sender as System.Windows.Controls.Border).Padding.Top + (sender as System.Windows.Controls.Border).Padding.Bottom;

                //we cancel the tooltip when the text is not cut off
                if ((((cellTextBlockWidth + cellTextBlockHorizontalMargin + cellBorderHorizontalPadding) <= cellWidth))
                      && (((cellTextBlockHeight + cellTextBlockVerticalMargin + cellBorderVerticalPadding) <= cellHeight)))
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

    }
}
