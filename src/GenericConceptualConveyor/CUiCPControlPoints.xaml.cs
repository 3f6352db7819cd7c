/*
 * Code-behind for a WPF window that edits the control points of a conceptual conveyor, with the
 * point data and curve operations held in a CApGCCGenericConceptualConveyorViewModel. The grid
 * selection drives everything else: it sets the view model's CurrentCotrolPoint, which fields are
 * enabled, which skid panel is shown, and whether a ghost skid is drawn at the point. Three toggle
 * buttons start pick modes through PickPoint, and unchecking any of them stops picking through
 * UnsubscribeForPickListener. A temporary dark green frame previews orientation alignment, and a
 * separate ghost frame carries the ghost skid objects; a depth counter stops the skid align combo
 * from reacting to moves this code makes itself. Loaded binds the view model, subscribes its
 * events and restores column widths; Closed reverses these steps, stores the widths and deletes
 * both temporary frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.FlexGrid;
using SolroTor.PlcExpression;
using EngineeringInternalExtension;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.DataTypes.Plc;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.WPF;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using Grid = System.Windows.Controls.Grid;
using WindowsFormsHost = System.Windows.Forms.Integration.WindowsFormsHost;

namespace SolroTor.GenericConceptualConveyor
{
    public partial class CUiCPControlPoints : TxWindow
    {
        #region Members

        #region private Constant Members

        /// <summary>
        /// Keys under which TxWindowSettings keeps the grid column widths; the load and store
        /// methods pair them as Name with column 0, Point with 1, Objects with 2, Stopper with 3
        /// and Orientation with 4, which differs from the order declared here.
        /// </summary>
        private const string _NAME_COLUMN_WIDTH = "NameColumnWidth";
        private const string _POINT_COLUMN_WIDTH = "PointColumnWidth";
        private const string _ORIENTATION_COLUMN_WIDTH = "OrientationColumnWidth";
        private const string _STOPPER_COLUMN_WIDTH = "StopperColumnWidth";
        private const string _OBJECTS_COLUMN_WIDTH = "ObjectsColumnWidth";

        /// <summary>
        /// Multiplied by the application's AngularMultiplier in _orientation_Load, so the spin step
        /// of the orientation control follows the current angular unit setting.
        /// </summary>
        private const int ORIENTATION_STEP_SIZE = 1;

        /// <summary>
        /// An extra space that we give to the rows when calculating their height
        /// The purpose of this is to avoid the height of rows to be calculated incorrectly when the window is opened the first time
        /// </summary>
        private const int EXTRA_ROW_SPACE = 4;
        #endregion // private Constant Members

        #region private handling the control members

        /// <summary>
        /// Assigned in the constructor and used by almost every handler; Closed sets it to null
        /// only after unsubscribing from all of its events.
        /// </summary>
        private CApGCCGenericConceptualConveyorViewModel _viewModel;
        /// <summary>
        /// Dark green preview frame shown while an orientation is chosen in the align-to combo;
        /// CreateTempFrame replaces it, and it is deleted when that combo loses focus and when the
        /// window closes.
        /// </summary>
        private TxFrame _tempFrame;
        /// <summary>
        /// Frame the ghost skid objects are attached to, so moving it moves them;
        /// UpdateGhostTempFrame creates it the first time a non-null location arrives, later calls
        /// move or blank it rather than recreate it, and Closed deletes it.
        /// </summary>
        private TxFrame _ghostTempFrame;

        #endregion // private handling the control members

        /// <summary> counter for protecting against recursion of events on _updateGhostTempFrame function</summary>
        private int _updateGhostFrameCounter;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Configures the PLC expression editor, keeps the view model and sorts its control points
        /// before the grid is bound in Loaded.
        /// </summary>
        public CUiCPControlPoints(CApGCCGenericConceptualConveyorViewModel viewModel)
        {
            InitializeComponent();

            // Operators are set in every mode, but the function list is only loaded when the
            // window is not running in a designer.
            _expressionEditor.Operators = CApPlcExpressionElementsFactory.Instance.Operators;

            if (IsInDesignMode == false)
                _expressionEditor.Functions = CApPlcExpressionElementsFactory.Instance.Functions;

            _expressionEditor.ExpressionBuilder = new CApPlcExpressionBuilder();
            _expressionEditor.ShouldListenToPick = true;

            _viewModel = viewModel;
            viewModel.SortControlPointsList();

            TxTypeFilter txTypeFilter = new TxTypeFilter(typeof(ITxObject));
            // Accepts any ITxObject for now; Loaded replaces this validator with
            // CApSkidCPValidator for both skid pickers.
            _skidPicker.SetValidator(new TxTypeFilterValidator(txTypeFilter));

            // Collpase the skid & shid destroy panels
            maingrid.RowDefinitions[2].Height = new GridLength(0);
        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Shows either the delete-skid panel or the create-skid panel in row 2 of the main grid,
        /// or collapses that row. Every expander is first collapsed and closed, so each branch
        /// starts from the same state. The delete case tests the argument, while the create case
        /// reads the type of CurrentCotrolPoint; the only caller passes that same type.
        /// </summary>
        private void SetSkidListVisibility(TxConveyorControlPointType controlPointType)
        {
            _destroySkidGridExpander.Visibility = Visibility.Collapsed;
            _xpndrDestroySkidListEditor.Visibility = Visibility.Collapsed;

            _xpndrSkidListEditor.IsExpanded = false;
            _xpndrDestroySkidListEditor.IsExpanded = false;

            _xpndrSkidListEditor.Visibility = Visibility.Collapsed;
            _skidGridExpander.Visibility = Visibility.Collapsed;

            // Delete-skid points: row 2 sizes to its content and only the delete expander is shown
            // open.
            if (controlPointType == TxConveyorControlPointType.SkidDelete)
            {
                maingrid.RowDefinitions[2].Height = GridLength.Auto;
                _destroySkidGridExpander.Visibility = Visibility.Visible;
                _xpndrDestroySkidListEditor.IsExpanded = true;
                _xpndrDestroySkidListEditor.Visibility = Visibility.Visible;
                _xpndrSkidListEditor.Visibility = Visibility.Collapsed;
                _skidGridExpander.Visibility = Visibility.Collapsed;
            }
            else if (_viewModel.ConveyorData.CurrentCotrolPoint.ControlPointType == TxConveyorControlPointType.SkidCreate)
            {
                maingrid.RowDefinitions[2].Height = GridLength.Auto;
                _destroySkidGridExpander.Visibility = Visibility.Collapsed;
                _xpndrDestroySkidListEditor.Visibility = Visibility.Collapsed;
                _xpndrSkidListEditor.IsExpanded = true;
                _xpndrSkidListEditor.Visibility = Visibility.Visible;
                _skidGridExpander.Visibility = Visibility.Visible;
                // The skid align combo only makes sense once a skid has been picked, because it
                // moves the ghost of the first skid in the list.
                if (_viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList != null && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList.Count > 0)
                {
                    _frameComboBoxSkidAlignTo.Enabled = true;
                }
                else
                {
                    _frameComboBoxSkidAlignTo.Enabled = false;
                }
            }
            else
            {
                // Any other point type gets a zero-height row; the expanders stay collapsed from
                // the reset at the top.
                maingrid.RowDefinitions[2].Height = new GridLength(0);
            }

            // Repaints the hosted combo so its new enabled state is drawn.
            _frameComboBoxSkidAlignTo.Invalidate();
        }

        #region Ui Update Methods

        /// <summary>
        /// Derives the enabled state of the editing controls from the grid selection. Delete needs
        /// any selection in a non-empty list, the expression editor needs exactly one selected
        /// point, and the orientation clear, align-to and reset-speed controls also need no stopper
        /// and no SkidCreate or SkidDelete point among the selection. For example, two selected
        /// points with one stopper enable only delete.
        /// </summary>
        private void EnableCotrolPropertiesFields()
        {
            bool orientationEnabled = true;
            // Check if at least one item is selected.

            bool itemSelected = _gridControlPoints.SelectedItem != null && _viewModel.ConveyorData.ControlPointsList.Count > 0;
            bool addButtonsEnabled = itemSelected;
            bool expressionEditorEnable = itemSelected && _gridControlPoints.SelectedItems.Count == 1;

            // In addition, none of the items is stopper
            foreach (CApGenericConceptualConveyorControlPoint cpSelected in _gridControlPoints.SelectedItems)
            {
                if (cpSelected.IsStopper == true)
                {
                    addButtonsEnabled = false;
                    break;
                }
            }

            foreach (CApGenericConceptualConveyorControlPoint cpSelected in _gridControlPoints.SelectedItems)
            {
                if (cpSelected.ControlPointType == TxConveyorControlPointType.SkidCreate ||
                    cpSelected.ControlPointType == TxConveyorControlPointType.SkidDelete)
                {
                    orientationEnabled = false;
                    break;
                }
            }

            // The expression text is cleared only when the editor is disabled and no point is
            // current, as after a multi-selection, which clears CurrentCotrolPoint in
            // SelectionChanged.
            if(expressionEditorEnable == false && _viewModel.ConveyorData.CurrentCotrolPoint == null)
            {
                _expressionEditor.Text = string.Empty;
            }
            
            _expressionEditor.IsEnabled = expressionEditorEnable;
            _btnDelControlPoint.IsEnabled = itemSelected;
            _btnDelControlPointOrientation.IsEnabled = addButtonsEnabled && orientationEnabled;
            _frameComboBoxAlignTo.Enabled = addButtonsEnabled && orientationEnabled;
            // Invalidate(true) repaints the WinForms combo together with its child controls.
            _frameComboBoxAlignTo.Invalidate(true);
            _btnResetToConveyorSpeed.IsEnabled = addButtonsEnabled && orientationEnabled;
        }

        #endregion // Ui Update Methods

        #region Control Points Methods

        /// <summary>
        /// Copies the grid's selected items into a separate list and hands that list to the view
        /// model for deletion.
        /// </summary>
        private void DeleteSelectedControlPoints()
        {
            List<CApGenericConceptualConveyorControlPoint> listCp = new List<CApGenericConceptualConveyorControlPoint>();

            foreach (CApGenericConceptualConveyorControlPoint cp in _gridControlPoints.SelectedItems)
            {
                listCp.Add(cp);
            }

            _viewModel.DeleteControlPoints(listCp);
        }

        /// <summary>
        /// Null-checked and cleared after deleting, so calling it again, as the close handler does,
        /// is a no-op.
        /// </summary>
        private void DeleteTempFrame()
        {
            if (_tempFrame != null)
            {
                _tempFrame.Delete();
                _tempFrame = null;
            }

        }

        /// <summary>
        /// Same pattern as DeleteTempFrame, for the ghost skid frame.
        /// </summary>
        private void DeleteGhostTempFrame()
        {
            if (_ghostTempFrame != null)
            {
                _ghostTempFrame.Delete();
                _ghostTempFrame = null;
            }

        }

        /// <summary>
        /// Deletes any earlier preview first, so at most one align-to frame exists at a time.
        /// </summary>
        private void CreateTempFrame(TxTransformation location)
        {
            DeleteTempFrame();
            TxFrame createFrame = TxFrameEx.CreateFrame(new TxFrameCreationDataEx("Align To Frame", location, true));
            createFrame.Color = TxColor.TxColorDarkGreen;

            _tempFrame = createFrame;
        }

        /// <summary>
        /// Has three cases: an existing frame is blanked when isVisible is false, or moved to
        /// location and displayed otherwise; with no frame yet and a non-null location a displayed
        /// frame is created; with no frame and a null location nothing happens. The counter is
        /// raised for the whole update so _frameComboBoxSkidAlignTo_ValidFrameSet ignores events
        /// raised meanwhile, and the display is refreshed at the end.
        /// </summary>
        private void UpdateGhostTempFrame(TxTransformation location, bool isVisible = true)
        {
            StartUpdateGhostFrame(); // use this to prevent a loop over events _frameComboBoxSkidAlignTo_ValidFrameSet & _updateGhostTempFrame

            if (_ghostTempFrame != null)
            {
                if (!isVisible)
                {
                    _ghostTempFrame.Blank();
                }
                else
                {
                    TxTransformation loc = new TxTransformation(location);
                    _ghostTempFrame.AbsoluteLocation = loc;
                    _ghostTempFrame.Display();
                }
            }
            else if (location != null)
            {
                // Only reached the first time; afterwards the same frame is reused by the branches
                // above.
                TxFrameCreationData createFrame = new TxFrameCreationData("Ghost Skid Frame", location);
                createFrame.SetAsDisplay();
                _ghostTempFrame = TxApplication.ActiveDocument.PhysicalRoot.CreateFrame(createFrame);
            }

            EndUpdateGhostFrame();

            TxApplication.RefreshDisplay();
        }

        #endregion // Control Points Methods


        #endregion // Methods

        #region Events Handlers

        #region Form Events

        /// <summary>
        /// Binds the main grid to the view model and subscribes to its five events, which
        /// TxWindow_Closed unsubscribes in the same set.
        /// </summary>
        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            maingrid.DataContext = _viewModel;

            _viewModel.ControlPointAdded += _viewModel_ControlPointAdded;
            _viewModel.ControlPointEdited += _viewModel_ControlPointEdited;
            _viewModel.PickListenerDeactivated += _viewModel_PickListenerDeactivated;
            _viewModel.SkidControlPointAdded += _viewModel_SkidControlPointAdded;
            _viewModel.DeleteSkidsControlPointAdded += _viewModel_DeleteSkidsControlPointAdded;

            // Runs before any row is selected, so the editing controls start in their no-selection
            // state.
            EnableCotrolPropertiesFields();
            LoadValuesFromRegistry();

            // Replaces the type-only validator set in the constructor, for both the create and
            // delete pickers.
            _skidPicker.SetValidator(new CApSkidCPValidator());
            _skidDestroyPicker.SetValidator(new CApSkidCPValidator());
        }

        /// <summary>
        /// This method is called when the user edits a control point value
        /// and the control point property has to be updated.
        /// </summary>
        private void _viewModel_ControlPointEdited(object sender)
        {
            // Re-reads the current point from the grid, resets the selection state of each
            // selected point, and for a SkidCreate point with skids rebuilds the first skid's
            // frame at the point's position while keeping its rotation. For example, a point moved
            // to (100, 0, 50) gets a skid frame translated to (100, 0, 50) with the old roll,
            // pitch and yaw, and the ghost frame follows it.
            _viewModel.ConveyorData.CurrentCotrolPoint = _gridControlPoints.SelectedItem as CApGenericConceptualConveyorControlPoint;
            foreach (CApGenericConceptualConveyorControlPoint cpSelected in _gridControlPoints.SelectedItems)
            {
                _viewModel.SetControlPointSelectionState(cpSelected, false);
                // The skid test reads CurrentCotrolPoint rather than the loop variable, so the
                // same update is repeated once per selected point.
                if (_viewModel.ConveyorData.CurrentCotrolPoint.ControlPointType == TxConveyorControlPointType.SkidCreate && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList != null && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList.Count > 0)
                {
                    TxTransformation newSkidFrame = new TxTransformation();
                    newSkidFrame.Translation = _viewModel.ConveyorData.CurrentCotrolPoint.Point;
                    newSkidFrame.RotationRPY_XYZ = _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList[0].RelativeSkidFrame.RotationRPY_XYZ;
                    _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList[0].RelativeSkidFrame = newSkidFrame;
                    _ghostTempFrame.AbsoluteLocation = newSkidFrame;
                }
            }
            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// This function is called deactivate pick mode and return the state
        /// of the control point select.
        /// </summary>
        private void _viewModel_PickListenerDeactivated()
        {
            // Unchecking the toggle buttons raises their Unchecked handlers, which stop the view
            // model's pick listener.
            exitCreateControlPointMode();
        }

        /// <summary>
        /// Hides the ghost while the view model is still set, then unbinds and unsubscribes, stops
        /// picking, stores the column widths and restores the points' selection state. The view
        /// model is dropped only after its last use here, and the temporary frames are deleted last
        /// because that needs no view model.
        /// </summary>
        private void TxWindow_Closed(object sender, EventArgs e)
        {
            SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, false);

            maingrid.DataContext = null;
            _viewModel.ControlPointAdded -= _viewModel_ControlPointAdded;
            _viewModel.ControlPointEdited -= _viewModel_ControlPointEdited;
            _viewModel.PickListenerDeactivated -= _viewModel_PickListenerDeactivated;
            _viewModel.SkidControlPointAdded -= _viewModel_SkidControlPointAdded;
            _viewModel.DeleteSkidsControlPointAdded -= _viewModel_DeleteSkidsControlPointAdded;
            _viewModel.UnsubscribeForPickListener();
            StoreValuesToRegistry();

            // Restore the selection on all curve points
            _viewModel.RestoreControlPointsSelectionState(false);
            TxApplication.RefreshDisplay();
            _viewModel = null;
            DeleteTempFrame();
            DeleteGhostTempFrame();
        }
        #endregion // Form Events

        /// <summary>
        /// Draw the ghost skid as a specific frame.
        /// </summary>
        /// <param name="cp"></param>
        private void SetGhostVisibilityState(CApGenericConceptualConveyorControlPoint cp, bool isVisible)
        {
            // Acts only on a SkidCreate point that has a ghost list. To show, each ghost is
            // displayed, the ghost frame is placed at the first skid's frame, the ghost is moved
            // so its conveying frame lands on that frame and is attached to it, and the skid align
            // combo is set to that location. To hide, the ghost frame is blanked and each ghost is
            // blanked and detached.
            if(cp != null && cp.ControlPointType == TxConveyorControlPointType.SkidCreate && cp.GhostSkidObjectsList != null)
            {
                foreach(ITxObject ghostSkid in cp.GhostSkidObjectsList)
                {
                    var placeable = (ITxDisplayableObject)ghostSkid;
                    if (placeable != null)
                    {
                        // The counter counts depth, so the End call inside UpdateGhostTempFrame
                        // does not clear the guard while this outer update is still running.
                        StartUpdateGhostFrame();

                        if (isVisible)
                        {
                            placeable.Display();
                          
                            TxTransformation loc = new TxTransformation();
                            // Every ghost takes its location from SkidObjectsList[0], so this
                            // branch relies on that list having at least one entry.
                            loc.Translation = cp.SkidObjectsList[0].RelativeSkidFrame.Translation;
                            loc.RotationRPY_XYZ = cp.SkidObjectsList[0].RelativeSkidFrame.RotationRPY_XYZ;

                            UpdateGhostTempFrame(loc, isVisible);
                            JumpGhostSkidToLocation(placeable as ITxLocatableObject, _ghostTempFrame.AbsoluteLocation);
                            ((ITxLocatableObject)placeable).AttachTo(_ghostTempFrame);

                            // The guard is still raised here, so a call to
                            // _frameComboBoxSkidAlignTo_ValidFrameSet during this step returns at
                            // once instead of moving the ghost frame again.
                            _frameComboBoxSkidAlignTo.SetCurrentFrame("SkidTemporalFrameSolution", _ghostTempFrame.AbsoluteLocation);
                        }
                        else
                        {
                            UpdateGhostTempFrame(null, isVisible);
                            placeable.Blank();
                            ((ITxLocatableObject)placeable).Detach();
                        }

                        EndUpdateGhostFrame();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the ghost so that its conveying frame ends up at convFrameAbsLocation while the
        /// ghost keeps its offset to that frame, by computing target times the inverse of the
        /// conveying frame times the ghost location.
        /// </summary>
        private void JumpGhostSkidToLocation(ITxLocatableObject ghostSkid, TxTransformation convFrameAbsLocation)
        {
            // Any exception from reading the conveying frame or moving the ghost is caught and
            // ignored. Worked case: a conveying frame 100 along Z above a ghost at the origin with
            // no rotation, and an identity target, gives a new ghost location of (0, 0, -100).
            try
            {
                TxFrame convFrame = TxEngineeringDataInternal.GetConceptualSkidConveyingFrame(ghostSkid);

                TxTransformation convAbsLocation = convFrame.AbsoluteLocation;
                TxTransformation ghostAbsLocation = ghostSkid.AbsoluteLocation;
                TxTransformation convInverse = convAbsLocation.Inverse;
                TxTransformation newAbsLocation = convFrameAbsLocation * convInverse * ghostAbsLocation;
                ghostSkid.AbsoluteLocation = newAbsLocation;
            }
            catch (Exception)
            {

            }
        }

        #region CP List & Details

        /// <summary>
        /// Clears both picker texts and the selection state of every point, then sets
        /// CurrentCotrolPoint. An empty list or a multi-selection sets it to null, and a single
        /// selection sets it to the selected row, shows the matching skid panel and fills the
        /// picker text. Finally each selected point is marked, the editing controls are updated,
        /// the rows are resized and the display is refreshed.
        /// </summary>
        private void _gridControlPoints_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            _skidPicker.Text = "";
            _skidDestroyPicker.Text = "";
            _viewModel.RestoreControlPointsSelectionState(false);

            if (_viewModel.ConveyorData.ControlPointsList.Count == 0)
            {
                _viewModel.ConveyorData.CurrentCotrolPoint = null;
            }
            else
            {
                if (_gridControlPoints.SelectedItems.Count == 1)
                {
                    // The previous current point's ghost is hidden before switching, so only the
                    // newly selected point can show one.
                    SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, false);
                    _viewModel.ConveyorData.CurrentCotrolPoint = _gridControlPoints.SelectedItem as CApGenericConceptualConveyorControlPoint;
                    SetSkidListVisibility(_viewModel.ConveyorData.CurrentCotrolPoint.ControlPointType);
                    if (_viewModel.ConveyorData.CurrentCotrolPoint.ControlPointType == TxConveyorControlPointType.SkidCreate && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList != null && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList.Count > 0)
                    {
                        _skidPicker.Text = _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList[0].SkidObject.Name;
                        // Only SkidCreate points show a ghost; the SkidDelete branch below hides
                        // it instead.
                        SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, true);
                    }
                    if (_viewModel.ConveyorData.CurrentCotrolPoint.ControlPointType == TxConveyorControlPointType.SkidDelete && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList != null && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList.Count > 0)
                    {
                        _skidDestroyPicker.Text = _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList[0].SkidObject.Name;
                        SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, false);
                    }
                }
                else
                {
                    SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, false);
                    _viewModel.ConveyorData.CurrentCotrolPoint = null;
                }

                foreach (CApGenericConceptualConveyorControlPoint cpSelected in _gridControlPoints.SelectedItems)
                {
                    _viewModel.SetControlPointSelectionState(cpSelected, false);
                }
            }

            EnableCotrolPropertiesFields();

            // Update the height of the rows to fit their contents
            _gridControlPoints.AutoSizeRows(0, _gridControlPoints.Rows.Count - 1, EXTRA_ROW_SPACE, true);

            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// Re-fits every row to its content whenever the grid is resized, with EXTRA_ROW_SPACE
        /// added to each row.
        /// </summary>
        private void _gridControlPoints_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _gridControlPoints.AutoSizeRows(0, _gridControlPoints.Rows.Count - 1, EXTRA_ROW_SPACE, true);
        }

        /// <summary>
        /// Unchecking the button stops picking through its Unchecked handler before the grid is
        /// moved to the new point.
        /// </summary>
        private void _viewModel_ControlPointAdded(object sender)
        {
            _btnControlPoint.IsChecked = false;
            setUICtrlState();
        }

        /// <summary>
        /// Focus moves to the skid picker so a skid can be picked for the point just added.
        /// </summary>
        private void _viewModel_SkidControlPointAdded(object sender)
        {
            _btnSkidControlPoint.IsChecked = false;
            setUICtrlState();
            _skidPicker.Focus();
        }

        /// <summary>
        /// Same as the skid case, but focus goes to the picker for skids to destroy.
        /// </summary>
        private void _viewModel_DeleteSkidsControlPointAdded(object sender)
        {
            _btnDeleteSkidControlPoint.IsChecked = false;
            setUICtrlState();
            _skidDestroyPicker.Focus();
        }

        /// <summary>
        /// Hides the ghost of the row that was selected, then selects CurrentCotrolPoint in the
        /// grid and narrows the selection to the first cell of its row.
        /// </summary>
        private void setUICtrlState()
        {
            SetGhostVisibilityState((CApGenericConceptualConveyorControlPoint)_gridControlPoints.SelectedItem, false);
            _gridControlPoints.Focus();

            _gridControlPoints.SelectedItem = _viewModel.ConveyorData.CurrentCotrolPoint;
            _gridControlPoints.Select(_gridControlPoints.Selection.Row, 0, _gridControlPoints.Selection.Row, 0, true);

            _gridControlPoints.Invalidate();
        }


        private void _gridControlPoints_CellEditEnded(object sender, CellEditEventArgs e)
        {
            // Column 0 holds the name, so only edits there rename the point's drawing in the
            // scene; the rows are resized because the new name can change their height.
            if (e.Column == 0)
            {
                //If the name is changed update it
                _viewModel.UpdateControlPointDrawerName(_viewModel.ConveyorData.CurrentCotrolPoint);
                _gridControlPoints.AutoSizeRows(0, _gridControlPoints.Rows.Count - 1, EXTRA_ROW_SPACE, true);
            }
        }

        private void _gridControlPoints_ResizingColumn(object sender, CellRangeEventArgs e)
        {
            // Ends any open cell edit before a column is resized.
            _gridControlPoints.FinishEditing();
        }

        private void _gridControlPoints_ResizedColumn(object sender, CellRangeEventArgs e)
        {
            _gridControlPoints.AutoSizeRows(0, _gridControlPoints.Rows.Count - 1, EXTRA_ROW_SPACE, true);
        }

        /// <summary>
        /// Rows scrolled into view are fitted to their content as well.
        /// </summary>
        private void _gridControlPoints_ScrollPositionChanged(object sender, EventArgs e)
        {
            _gridControlPoints.AutoSizeRows(0, _gridControlPoints.Rows.Count - 1, EXTRA_ROW_SPACE, true);
        }
        #endregion // CP List & Details

        #region Buttons Events

        /// <summary>
        /// Update the enabled state of the control point fields when the stopper state changes
        /// </summary>
        private void CbxStopper_OnClick(object sender, RoutedEventArgs e)
        {

            // The stopper flag feeds the addButtonsEnabled check, so the fields are re-evaluated
            // and the grid is repainted.
            EnableCotrolPropertiesFields();
            _gridControlPoints.Invalidate();
        }

        /// <summary>
        /// Leaves only the delete-skid toggle visible and checks it last; unchecking the other two
        /// first runs their Unchecked handlers, which stop the old pick listener before the Checked
        /// handler starts the new pick mode.
        /// </summary>
        private void _btnCreateDeleteSkidControlPoint_Click()
        {
            _btnControlPoint.Visibility = Visibility.Collapsed;
            _btnSkidControlPoint.Visibility = Visibility.Collapsed;
            _btnDeleteSkidControlPoint.Visibility = Visibility.Visible;
            _btnSkidControlPoint.IsChecked = false;
            _btnControlPoint.IsChecked = false;
            _btnDeleteSkidControlPoint.IsChecked = true;
        }

        /// <summary>
        /// Same pattern as the delete-skid method, leaving only the plain control point toggle
        /// visible and checked.
        /// </summary>
        private void _btnCreateControlPoint_Click()
        {
            _btnControlPoint.Visibility = Visibility.Visible;
            _btnSkidControlPoint.Visibility = Visibility.Collapsed;
            _btnDeleteSkidControlPoint.Visibility = Visibility.Collapsed;
            _btnSkidControlPoint.IsChecked = false;
            _btnControlPoint.IsChecked = true;
            _btnDeleteSkidControlPoint.IsChecked = false;
        }

        /// <summary>
        /// Same pattern, leaving only the skid control point toggle visible and checked.
        /// </summary>
        private void _btnCreateSkidControlPoint_Click()
        {
            _btnControlPoint.Visibility = Visibility.Collapsed;
            _btnSkidControlPoint.Visibility = Visibility.Visible;
            _btnDeleteSkidControlPoint.Visibility = Visibility.Collapsed;
            _btnControlPoint.IsChecked = false;
            _btnDeleteSkidControlPoint.IsChecked = false;
            _btnSkidControlPoint.IsChecked = true;
        }
        /// <summary>
        /// Clear the orientation for the selected control points
        /// </summary>
        private void _btnDelControlPointOrientation_Click(object sender, RoutedEventArgs e)
        {
            // Any active pick mode is left first; a null orientation removes the explicit
            // orientation of each selected point, and each drawing is refreshed to match.
            exitCreateControlPointMode();

            foreach (CApGenericConceptualConveyorControlPoint cp in _gridControlPoints.SelectedItems)
            {
                cp.Orientation = null;
                UpdateControlPointOrientationDrawer(cp);
            }
            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// Restores the control points from the curve, dropping the edits made here; Close then
        /// runs TxWindow_Closed for the remaining cleanup.
        /// </summary>
        private void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, false);
            _viewModel.RestoreControlPointsfromCurve();
            this.Close();
        }

        private void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Applies the edits to the conveyor before closing; the close handler does the
            // cleanup.
            _viewModel.ApplyControlPointsChanges();
            this.Close();
        }

        /// <summary>
        /// Delete the selected control point
        /// </summary>
        private void _btnDelControlPoint_Click(object sender, RoutedEventArgs e)
        {
            exitCreateControlPointMode();
            DeleteSelectedControlPoints();
        }
        #endregion // Buttons Events

        #region Keyboard Events

        private void TxWindow_KeyDown(object sender, KeyEventArgs e)
        {

            // Delete removes the selected points without leaving pick mode, unlike the delete
            // button.
            if (e.Key == Key.Delete)
            {
                DeleteSelectedControlPoints();
                return;
            }
            if (e.Key == Key.Escape)
            {
                exitCreateControlPointMode();
                return;
            }

        }
        #endregion // Keyboard Events

        #region Mouse Events

        /// <summary>
        /// A mouse press anywhere on the window leaves any active pick mode.
        /// </summary>
        private void TxWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            exitCreateControlPointMode();
  }

        #endregion // Mouse Events

        #region Common Functions

        /// <summary>
        /// Reset the speed property of the selected control points to null.
        /// That will force the conveyor to use its speed when this cp is reached.
        /// </summary>
        private void _btnResetToConveyorSpeed_Click(object sender, RoutedEventArgs e)
        {
            // A null speed makes the point follow the conveyor speed, which _speed_Load then
            // displays in its place.
            exitCreateControlPointMode();

            foreach (CApGenericConceptualConveyorControlPoint cp in _gridControlPoints.SelectedItems)
            {
                cp.Speed = null;
            }
        }

        /// <summary>
        /// Switch the callback that will be called when user picks a point
        /// on the convyor curve between Add/Delete a control point
        /// </summary>
        private void _btnControlPoint_Checked(object sender, RoutedEventArgs e)
        {
            // Checking starts picking points for plain control points; unchecking stops the view
            // model's pick listener.
            enterCreateControlPointMode();
        }
        private void _btnControlPoint_Unchecked(object sender, RoutedEventArgs e)
        {
            _viewModel.UnsubscribeForPickListener();
        }
        private void enterCreateControlPointMode()
        {
            // The CurvePoint value tells the view model which kind of control point a pick on the
            // curve should create.
            _viewModel.PickPoint(CApGCCGenericConceptualConveyorViewModel.CurvePoint.AddControl);
        }
        private void enterCreateSkidControlPointMode()
        {
            _viewModel.PickPoint(CApGCCGenericConceptualConveyorViewModel.CurvePoint.AddSkidControl);
        }

        private void enterCreateDeleteSkidControlPointMode()
        {
            _viewModel.PickPoint(CApGCCGenericConceptualConveyorViewModel.CurvePoint.AddDeleteSkidControl);
        }
        /// <summary>
        /// To disable the over flow button on the planeId ToolBar
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Hides the overflow part of the toolbar template and removes the main panel's border
            // margin; FindName returns null when the template has no part with that name, and each
            // step is skipped in that case.
            ToolBar toolBar = sender as ToolBar;

            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }

            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
        }

        #region The control points pick methdos

        /// <summary>
        /// Unchecks only toggles that are checked; each uncheck raises its Unchecked handler, which
        /// stops the pick listener. An indeterminate (null) state is left unchanged.
        /// </summary>
        private void exitCreateControlPointMode()
        {
            if (_btnControlPoint.IsChecked.HasValue)
            {
                if (_btnControlPoint.IsChecked.Value)
                {
                    _btnControlPoint.IsChecked = false;
                }
            }
            if (_btnSkidControlPoint.IsChecked.HasValue)
            {
                if (_btnSkidControlPoint.IsChecked.Value)
                {
                    _btnSkidControlPoint.IsChecked = false;
                }
            }
            if (_btnDeleteSkidControlPoint.IsChecked.HasValue)
            {
                if (_btnDeleteSkidControlPoint.IsChecked.Value)
                {
                    _btnDeleteSkidControlPoint.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Switch the callback that will be called when user picks a point
        /// on the conveyor curve for add skid control points
        /// </summary>
        private void _btnSkidControlPoint_Checked(object sender, RoutedEventArgs e)
        {
            // Checking starts picking points for skid creation; unchecking stops the pick
            // listener.
            enterCreateSkidControlPointMode();
        }
        private void _btnSkidControlPoint_Unchecked(object sender, RoutedEventArgs e)
        {
            _viewModel.UnsubscribeForPickListener();
        }
        private void _btnDeleteSkidControlPoint_Checked(object sender, RoutedEventArgs e)
        {
            // Checking starts picking points for skid deletion; unchecking stops the pick
            // listener.
            enterCreateDeleteSkidControlPointMode();
        }
        private void _btnDeleteSkidControlPoint_Unchecked(object sender, RoutedEventArgs e)
        {
            _viewModel.UnsubscribeForPickListener();
        }
        #endregion // The control points pick methdos

        #endregion // Common Functions

        #region Orientations fields events

        /// <summary>
        /// Gives every selected point the roll, pitch and yaw of the chosen frame and refreshes
        /// each point's drawing, then shows the dark green preview frame at that location. The
        /// translation of the chosen frame is not stored in the points.
        /// </summary>
        private void TxFrameComboBoxCtrl_ValidFrameSet(object sender, TxFrameComboBoxCtrl_ValidFrameSetEventArgs args)
        {
            foreach (CApGenericConceptualConveyorControlPoint cp in _gridControlPoints.SelectedItems)
            {
                cp.Orientation = args.Location.RotationRPY_XYZ;
                UpdateControlPointOrientationDrawer(cp);
            }

            CreateTempFrame(args.Location);
            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// The hosted WinForms combo is told it lost focus, and the orientation preview frame is
        /// removed.
        /// </summary>
        private void _frameComboBoxGridCtrlHost_LostFocus(object sender, RoutedEventArgs e)
        {
            WindowsFormsHost windowsFormsHost = sender as WindowsFormsHost;
            TxFrameComboBoxCtrl currFrameCombobox = windowsFormsHost.Child as TxFrameComboBoxCtrl;
            currFrameCombobox.LoseFocus();
            DeleteTempFrame();
            TxApplication.RefreshDisplay();
        }

        /// <summary>
        /// Creates the orientation vector on first edit and then writes only the X component; the Y
        /// and Z handlers below do the same for their own component.
        /// </summary>
        private void _orientation_ValueXChanged(object sender, EventArgs e)
        {
            Tx3DVectorCtrl orientationVectorCtrl = sender as Tx3DVectorCtrl;

            if (_viewModel.ConveyorData.CurrentCotrolPoint.Orientation == null)
            {
                _viewModel.ConveyorData.CurrentCotrolPoint.Orientation = new TxVector();
            }

            _viewModel.ConveyorData.CurrentCotrolPoint.Orientation.X = orientationVectorCtrl.X;
            UpdateControlPointOrientationDrawer(_viewModel.ConveyorData.CurrentCotrolPoint);
            TxApplication.RefreshDisplay();
        }

        private void _orientation_ValueYChanged(object sender, EventArgs e)
        {
            Tx3DVectorCtrl orientationVectorCtrl = sender as Tx3DVectorCtrl;

            if (_viewModel.ConveyorData.CurrentCotrolPoint.Orientation == null)
            {
                _viewModel.ConveyorData.CurrentCotrolPoint.Orientation = new TxVector();
            }

            _viewModel.ConveyorData.CurrentCotrolPoint.Orientation.Y = orientationVectorCtrl.Y;
            UpdateControlPointOrientationDrawer(_viewModel.ConveyorData.CurrentCotrolPoint);
            TxApplication.RefreshDisplay();
        }

        private void _orientation_ValueZChanged(object sender, EventArgs e)
        {
            Tx3DVectorCtrl orientationVectorCtrl = sender as Tx3DVectorCtrl;

            if (_viewModel.ConveyorData.CurrentCotrolPoint.Orientation == null)
            {
                _viewModel.ConveyorData.CurrentCotrolPoint.Orientation = new TxVector();
            }

            _viewModel.ConveyorData.CurrentCotrolPoint.Orientation.Z = orientationVectorCtrl.Z;
            UpdateControlPointOrientationDrawer(_viewModel.ConveyorData.CurrentCotrolPoint);
            TxApplication.RefreshDisplay();
        }

        private void _orientation_Load(object sender, EventArgs e)
        {
            Tx3DVectorCtrl orientationCntrl = sender as Tx3DVectorCtrl;
            // For example, with an AngularMultiplier of m the step is 1 × m.
            orientationCntrl.StepSize = ORIENTATION_STEP_SIZE * TxApplication.Options.Units.AngularMultiplier;

            // With no explicit orientation the control keeps whatever values it already shows.
            if (_viewModel.ConveyorData.CurrentCotrolPoint.Orientation != null)
            {
                orientationCntrl.X = _viewModel.ConveyorData.CurrentCotrolPoint.Orientation.X;
                orientationCntrl.Y = _viewModel.ConveyorData.CurrentCotrolPoint.Orientation.Y;
                orientationCntrl.Z = _viewModel.ConveyorData.CurrentCotrolPoint.Orientation.Z;
                orientationCntrl.Value = _viewModel.ConveyorData.CurrentCotrolPoint.Orientation;
            }
        }

        /// <summary>
        /// This is called when the value of the control point orientaiton is changed by an external event.
        /// </summary>
        /// <param name="cp"></param>
        private void UpdateControlPointOrientationDrawer(CApGenericConceptualConveyorControlPoint cp)
        {
            // Forwards to the view model, which redraws the orientation marker of that point.
            _viewModel.UpdateControlPointOrientationDrawer(cp);
        }

        #endregion // Orientations fields events

        #region Speed fields events

        /// <summary>
        /// Shows the point's own speed, or the conveyor speed when the point has none; for example,
        /// with a null point speed and a conveyor speed of 500 the box shows 500.
        /// </summary>
        private void _speed_Load(object sender, RoutedEventArgs e)
        {
            TxNumericEditBoxControl currentSpeed = sender as TxNumericEditBoxControl;

            if (_viewModel.ConveyorData.CurrentCotrolPoint.Speed != null)
            {
                currentSpeed.Value = _viewModel.ConveyorData.CurrentCotrolPoint.Speed.Value;
            }
            else
            {
                currentSpeed.Value = _viewModel.ConveyorData.Speed;
            }
        }

        /// <summary>
        /// Every change stores an explicit speed, even one equal to the conveyor speed, so the
        /// point stops following the conveyor speed until reset.
        /// </summary>
        private void _speed_ValueChanged(object sender, RoutedEventArgs e)
        {
            TxNumericEditBoxControl currentSpeed = sender as TxNumericEditBoxControl;
            _viewModel.ConveyorData.CurrentCotrolPoint.Speed = currentSpeed.Value;
        }
        #endregion  // Speed fields events

        #region Registry functions

        /// <summary>
        /// Loads the dialog box registry entries.
        /// </summary>
        private void LoadValuesFromRegistry()
        {
            // Each width is read as a string and parsed to a double; a missing or unparsable value
            // leaves that column at its default width.
            object regVal;

            TxWindowSettings.RestoreWindowValue(this, _NAME_COLUMN_WIDTH, out regVal);
            double colWidth;
            if ((regVal != null) && double.TryParse(regVal as string, out colWidth))
            {
                // A plain GridLength of colWidth is a fixed width in device-independent pixels.
                _gridControlPoints.Columns[0].Width = new GridLength(colWidth);
            }

            TxWindowSettings.RestoreWindowValue(this, _POINT_COLUMN_WIDTH, out regVal);
            if ((regVal != null) && double.TryParse(regVal as string, out colWidth))
            {
                _gridControlPoints.Columns[1].Width = new GridLength(colWidth);
            }

            TxWindowSettings.RestoreWindowValue(this, _OBJECTS_COLUMN_WIDTH, out regVal);
            if ((regVal != null) && double.TryParse(regVal as string, out colWidth))
            {
                _gridControlPoints.Columns[2].Width = new GridLength(colWidth);
            }

            TxWindowSettings.RestoreWindowValue(this, _STOPPER_COLUMN_WIDTH, out regVal);
            if ((regVal != null) && double.TryParse(regVal as string, out colWidth))
            {
                _gridControlPoints.Columns[3].Width = new GridLength(colWidth);
            }

            TxWindowSettings.RestoreWindowValue(this, _ORIENTATION_COLUMN_WIDTH, out regVal);
            if ((regVal != null) && double.TryParse(regVal as string, out colWidth))
            {
                _gridControlPoints.Columns[4].Width = new GridLength(colWidth);
            }
        }

        /// <summary>
        /// Stores dialog box registry entries.
        /// </summary>
        private void StoreValuesToRegistry()
        {

            // Stores the rendered widths of the five columns under the same keys that
            // LoadValuesFromRegistry reads.
            TxWindowSettings.StoreWindowValue(this, _NAME_COLUMN_WIDTH, _gridControlPoints.Columns[0].ActualWidth);
            TxWindowSettings.StoreWindowValue(this, _POINT_COLUMN_WIDTH, _gridControlPoints.Columns[1].ActualWidth);
            TxWindowSettings.StoreWindowValue(this, _OBJECTS_COLUMN_WIDTH, _gridControlPoints.Columns[2].ActualWidth);
            TxWindowSettings.StoreWindowValue(this, _STOPPER_COLUMN_WIDTH, _gridControlPoints.Columns[3].ActualWidth);
            TxWindowSettings.StoreWindowValue(this, _ORIENTATION_COLUMN_WIDTH, _gridControlPoints.Columns[4].ActualWidth);


        }

        #endregion // Registry functions

        #region The skid & deflash destroy picker functions

        /// <summary>
        /// Replaces the current point's skid data with the single picked object. Its ghost is
        /// deleted and the list is cleared first, then a frame is built at the point's position
        /// with the rotation of the skid's conveying frame, or of the object's own location when it
        /// has none. A wait cursor is shown during the work and the previous cursor is restored at
        /// the end.
        /// </summary>
        private void populatePickedSkidData(ITxObject skidObj)
        {
            Cursor tempCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            // delete the ghost skid
            List<CApGenericConceptualConveyorControlPoint> listSelectedItem = new List<CApGenericConceptualConveyorControlPoint>();
            listSelectedItem.Add(_viewModel.ConveyorData.CurrentCotrolPoint);
            _viewModel.DeleteGhosSkidControlPoint(listSelectedItem);

            // Clear the skid object list
            if (_viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList != null)
            {
                _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList.Clear();
            }

            TxTransformation transformation = new TxTransformation();
            transformation.Translation = _viewModel.ConveyorData.CurrentCotrolPoint.Point;
            
            // Get the object conveyor skid frame from the clr object.
            TxFrame conveyoFrame = TxEngineeringDataInternal.GetConceptualSkidConveyingFrame(skidObj);
            if (conveyoFrame != null)
            {
                // For example, a conveying frame rotated 90 degrees about Z on a point at (200, 0,
                // 0) gives a skid frame at (200, 0, 0) with that 90 degree rotation.
                transformation.RotationRPY_XYZ = conveyoFrame.AbsoluteLocation.RotationRPY_XYZ;
            }
            else
            {
                transformation.RotationRPY_XYZ = ((ITxLocatableObject)skidObj).AbsoluteLocation.RotationRPY_XYZ;
            }

            _viewModel.ConveyorData.CurrentCotrolPoint.AddItemToSkidObjectsList(new TxPlcControlPointSkidData(transformation, skidObj));
            
            System.Windows.Forms.Cursor.Current = tempCursor;
        }

        /// <summary>
        /// The align combo is disabled first and stays disabled when the pick is invalid; after a
        /// valid pick it is enabled, the skid data is rebuilt and the ghost is shown at the new
        /// skid frame.
        /// </summary>
        private void _skidPicker_Picked(object sender, TxObjEditBoxCtrl_PickedEventArgs args)
        {
            _frameComboBoxSkidAlignTo.Enabled = false;

            if (args.IsValidObjectPicked == false)
            {
                _skidPicker.Text = "";
                return;
            }

            _frameComboBoxSkidAlignTo.Enabled = true;
            _frameComboBoxSkidAlignTo.Invalidate();


            populatePickedSkidData(args.Object);

            // Moves or creates the ghost frame at the new skid frame before
            // SetGhostVisibilityState attaches the ghosts to it.
            UpdateGhostTempFrame(_viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList[0].RelativeSkidFrame);
            SetGhostVisibilityState(_viewModel.ConveyorData.CurrentCotrolPoint, true);

            TxApplication.RefreshDisplay();
        }
        /// <summary>
        /// For a skid-delete point only the skid data is recorded; no ghost is shown and the align
        /// combo is not touched.
        /// </summary>
        private void _skidDestroyPicker_Picked(object sender, TxObjEditBoxCtrl_PickedEventArgs args)
        {

            if (args.IsValidObjectPicked == false)
            {
                _skidDestroyPicker.Text = "";
                return;
            }

            populatePickedSkidData(args.Object);



        }

        /// <summary>
        /// When the alignment option is changed we need to move the ghost skid
        /// </summary>
        private void _frameComboBoxSkidAlignTo_ValidFrameSet(object sender, TxFrameComboBoxCtrl_ValidFrameSetEventArgs args)
        {
            // Ignores frames set while this code is itself moving the ghost frame, such as the
            // SetCurrentFrame call in SetGhostVisibilityState, which keeps the two from triggering
            // each other.
            if (IsExecutingUpdateGhostFrame)
                return;

            // The same location is applied once per selected point; with nothing selected the
            // ghost frame does not move.
            foreach (CApGenericConceptualConveyorControlPoint cp in _gridControlPoints.SelectedItems)
            {
                UpdateGhostTempFrame(args.Location);
            }
        }

        /// <summary>
        /// When the skid align combo loses focus, the ghost frame's current position is saved as
        /// the first skid's frame, and then the ghost frame is blanked.
        /// </summary>
        private void _frameComboBoxSkidCtrlHost_LostFocus(object sender, RoutedEventArgs e)
        {
            WindowsFormsHost windowsFormsHost = sender as WindowsFormsHost;
            TxFrameComboBoxCtrl currFrameCombobox = windowsFormsHost.Child as TxFrameComboBoxCtrl;
            currFrameCombobox.LoseFocus();

            if (_viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList != null && _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList.Count > 0)
            {
                _viewModel.ConveyorData.CurrentCotrolPoint.SkidObjectsList[0].RelativeSkidFrame = new TxTransformation(_ghostTempFrame.AbsoluteLocation);
            }
            UpdateGhostTempFrame(null, false);
        }

        #endregion // The skid & deflash destroy picker functions

        #region Ghost frame logic protection

        /// <summary>
        /// True while at least one Start call has no matching End call yet.
        /// </summary>
        private bool IsExecutingUpdateGhostFrame
        {
            get { return _updateGhostFrameCounter > 0; }
        }
        private void StartUpdateGhostFrame()
        {
            _updateGhostFrameCounter++;
        }

        /// <summary>
        /// The count never drops below zero, so an unmatched End call cannot cancel a later Start.
        /// </summary>
        private void EndUpdateGhostFrame()
        {
            if (_updateGhostFrameCounter > 0)
                _updateGhostFrameCounter--;
        }

        #endregion // Ghost frame logic protection

        #endregion

    }
}
