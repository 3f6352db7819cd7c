/*
 * Builds the rows of a conveyor jog drive grid by wrapping the controls of a CUiDriveControl in
 * Borders and handing them to its AddRowToGrid. InitGrid makes a fresh header row on each call,
 * while AddDriveUnitToGrid keeps its Borders in fields and reuses them on later calls. Both read
 * the name of the grid's last column definition and give each cell a -7 right margin unless that
 * cell's column is the last one. Both pass cells in one order: slider, value, lower limit, upper
 * limit, position, joint.
 */
namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    using System.Windows.Controls;
    using SolroTor.GenericConceptualConveyor.ConveyorJog.Resources;
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Ui;

    class DriveLayoutBuilder
    {
        //ROW BORDERS
        private Border jointBorder; //JOINT COLUMN
        /// <summary>
        /// These Border fields start null and are created on the first AddDriveUnitToGrid call,
        /// then reused, so later calls only re-set their margins and children.
        /// </summary>
        private Border sliderBorder; //SLIDER COLUMN
        private Border valueBorder; //VALUE COLUMN
        private Border lowSoftLimitBorder; //LOWER LIMIT COLUMN
        private Border upperSoftLimitBorder; //UPPER LIMIT COLUMN
        private Border positionBorder; //POSITION COLUMN


        /// <summary>
        /// The drive control that owns the grid and the row controls placed in it; it is set only
        /// by the constructor.
        /// </summary>
        protected CUiDriveControl driveControl;

        internal DriveLayoutBuilder(CUiDriveControl jointsControl)
        {
            this.driveControl = jointsControl; 
        }
        /// <summary>
        /// Additional initializations for the drive control.
        /// </summary>
        public void AditionalGridInit()
        {
            // Disables the whole drive control, so none of its row controls take input.
            this.driveControl.IsEnabled = false;
        }
        /// <summary>
        /// Returns the number of joints displayed inside the grid.
        /// </summary>
        /// <returns>The joints count.</returns>
        public int JointsCountInGrid()
        {
            // A constant: this builder lays out a single drive row.
            return 1;
        }
        /// <summary>
        /// Adds the drive unit to grid
        /// </summary>
        public void AddDriveUnitToGrid()
        {
            // Name of the rightmost column definition, compared below with each cell's column ID;
            // an empty column collection makes the index -1 and throws.
            string lastColumn = this.driveControl.jointsGrid.ColumnDefinitions[this.driveControl.jointsGrid.ColumnDefinitions.Count - 1].Name;
            //JOINT COLUMN
            if (jointBorder == null)
            {             
                jointBorder = new Border();
                // The joint cell is given no child, so it shows only as an empty Border.
                jointBorder.BorderThickness = new System.Windows.Thickness(0);              
            }

            if (lastColumn != ColumnsIDS.Joint)
            {
                // A negative right margin lets the cell reach 7 units past its column edge; the
                // last column keeps a zero margin so the row ends flush with the grid.
                jointBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); //Joint Column       
            }
            else
            {
                // Reset to zero because the reused Border may still hold -7 from an earlier call.
                jointBorder.Margin = new System.Windows.Thickness(0, 0, 0, 0); //Joint Column       
            }
            //SLIDER COLUMN
            if (sliderBorder == null)
            {
                sliderBorder = new Border();
                // Padding of 2 left/right and 4 top/bottom around the slider.
                sliderBorder.Padding = new System.Windows.Thickness(2, 4, 2, 4);
            }                  
            sliderBorder.Child = this.driveControl.JointSlider;
            // The slider cell is compared with ColumnsIDS.Steering, and it has no branch that
            // resets its margin to zero.
            if (lastColumn != ColumnsIDS.Steering)
            {
                sliderBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); //slider Column            
            }

            //VALUE COLUMN
            if (valueBorder == null)
            {
                valueBorder = new Border();
            }
            if (lastColumn != ColumnsIDS.Value)
            {
                valueBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); //Value column           
            }
            else
            {
                // Reset, as for the joint cell, since the Border is reused between calls.
                valueBorder.Margin = new System.Windows.Thickness(0, 0, 0, 0); //Value column           
            }
            // Puts the control's ConveyorJogPositionCtrl in the value column.
            valueBorder.Child = this.driveControl.ConveyorJogPositionCtrl;

            //LOW SOFT LIMIT COLUMN
            if (lowSoftLimitBorder == null)
            {
                lowSoftLimitBorder = new Border();
            }
            if (lastColumn != ColumnsIDS.LowerLimit)
            {
                lowSoftLimitBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); //lower limit column 
            }
            else
            {
                lowSoftLimitBorder.Margin = new System.Windows.Thickness(0, 0, 0, 0); //lower limit column 
            }
            // Puts the control's LowLimit in the lower limit column.
            lowSoftLimitBorder.Child = this.driveControl.LowLimit;

            //UPPER SOFT LIMIT COLUMN
            if (upperSoftLimitBorder == null)
            {
                upperSoftLimitBorder = new Border();
            }         
            if (lastColumn != ColumnsIDS.UpperLimit)
            {
                upperSoftLimitBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); //upper limit column 
            }
            else
            {
                upperSoftLimitBorder.Margin = new System.Windows.Thickness(0, 0, 0, 0); //upper limit column 
            }
            // Puts the control's UpperSoftLimit in the upper limit column.
            upperSoftLimitBorder.Child = this.driveControl.UpperSoftLimit;

            //POSITION COLUMN
            if (positionBorder == null)
            {
                positionBorder = new Border();
            }
          
            if (lastColumn != ColumnsIDS.Position)
            {
                positionBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); //Target position column      
            }

            else
            {
                positionBorder.Margin = new System.Windows.Thickness(0, 0, 0, 0); //Target position column      
            }
            // Puts the control's PositionsComboBox in the position column.
            positionBorder.Child = this.driveControl.PositionsComboBox;
            // Arguments go in the order slider, value, lower limit, upper limit, position, joint;
            // InitGrid passes its header cells in the same order.
            this.driveControl.AddRowToGrid(this.sliderBorder, this.valueBorder, this.lowSoftLimitBorder, this.upperSoftLimitBorder, this.positionBorder, this.jointBorder);
        }

        /// <summary>
        /// Initiates the drive grid.
        /// </summary>
        public void InitGrid()
        {

            // Same last-column lookup as in AddDriveUnitToGrid. Here every Border is new, with a
            // zero margin by default, so only the -7 case needs setting.
            string lastColumn = this.driveControl.jointsGrid.ColumnDefinitions[this.driveControl.jointsGrid.ColumnDefinitions.Count - 1].Name;
   
            //JOINT HEADER
            Border jointBorder = new Border();
            jointBorder.BorderThickness = new System.Windows.Thickness(0);  
          
            if (lastColumn != ColumnsIDS.Joint)
            {
                jointBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0);
            }

            //VALUE HEADER
            Border valueBorder = new Border();
            // The caption adds the application's linear unit name in brackets after the value
            // column name.
            valueBorder.Child = new TextBlock { Name = "ValueHeader",Text = StringTable.ValueColumnNiceName + " (" + TxApplication.Options.Units.LinearUnitName + ")", HorizontalAlignment = System.Windows.HorizontalAlignment.Center};
            // Spans three grid columns. At the end this Border is passed in the first slot, where
            // rows put the slider, and null goes in the value slot.
            Grid.SetColumnSpan(valueBorder, 3);
            if (lastColumn != ColumnsIDS.Value)
            {
                valueBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0);
            }

            //LOW SOFT LIMIT HEADER
            Border lowSoftLimitBorder = new Border();
            // Pack URI pointing to an image resource in the SolroTor assembly.
            System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/SolroTor;component/GenericConceptualConveyor/ConveyorJog/Resources/LowerLimit.png", System.UriKind.Relative));
            // An 11 by 19 icon stands in for a text caption, and the tooltip gives the lower limit
            // name.
            lowSoftLimitBorder.Child = new System.Windows.Controls.Image { Source = bi, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Height = 11, Width = 19, ToolTip = StringTable.LowerLimitNiceName };
            if (lastColumn != ColumnsIDS.LowerLimit)
            {
                lowSoftLimitBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); 
            }

            //UPPER SOFT LIMIT HEADER
            Border upperSoftLimitBorder = new Border();
            bi = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/SolroTor;component/GenericConceptualConveyor/ConveyorJog/Resources/UpperLimit.png", System.UriKind.Relative));        
            // Same icon layout as the lower limit header, with the upper limit name as tooltip.
            upperSoftLimitBorder.Child = new System.Windows.Controls.Image { Source = bi, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Height = 11, Width = 19, ToolTip = StringTable.UpperLimitNiceName };           
            if (lastColumn != ColumnsIDS.UpperLimit)
            {
                upperSoftLimitBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0); 
            }

            //POSITION HEADER
            Border positionBorder = new Border();
            TextBlock positionText = new TextBlock { Text = StringTable.PossitionNiceName, HorizontalAlignment=System.Windows.HorizontalAlignment.Center };
            positionBorder.Child = positionText;          
            if (lastColumn != ColumnsIDS.Position)
            {
                positionBorder.Margin = new System.Windows.Thickness(0, 0, -7, 0);
            }
            // Null fills the value slot because the value header in the first slot already spans
            // three columns.
            this.driveControl.AddRowToGrid(valueBorder, null, lowSoftLimitBorder, upperSoftLimitBorder, positionBorder, jointBorder);
        }
    }
}
