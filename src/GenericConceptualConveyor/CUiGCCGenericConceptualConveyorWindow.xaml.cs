/*
 * A window for creating or editing a conceptual conveyor, driven by a view model taken from its
 * XAML resources. On load it fixes the window height, installs the curve validator and lets the
 * view model close the window. For new conveyors it restores the last tolerances, speed and skid
 * flag from window settings, and it writes them back whenever the window closes. The
 * control-points window opens from here, and this window stays disabled until that one closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.WPF;
using SolroTor.Utils;

namespace SolroTor.GenericConceptualConveyor
{
    /// <summary>
    /// Interaction logic for CUiGCCGenericConceptualConveyorWindow.xaml
    /// </summary>
    public partial class CUiGCCGenericConceptualConveyorWindow : TxWindow
    {

        /// <summary>
        /// When true, an existing conveyor is being edited, so values restored from settings are
        /// not applied over it.
        /// </summary>
        private bool _isEdit;

        #region Constants

        private const string _MOVING_SURFACE_COLLISION_TOLERANCE = "MovingSurfaceCollisionTolerance";
        /// <summary>
        /// These strings are the keys used to store and restore values, so changing one stops
        /// earlier saved values from being found.
        /// </summary>
        private const string _MOVING_SURFACE_CONVEYING_TOLERANCE = "MovingSurfaceCoonveyingTolerance";
        private const string _MAX_SPEED = "MaxSpeed";
        private const string _IS_SKID = "IsSkid";

        #endregion

        private CUiCPControlPoints _controlPoints;
        private CApGCCGenericConceptualConveyorViewModel viewModel;
        #region initializing

        public CUiGCCGenericConceptualConveyorWindow(bool isEdit)
        {
            InitializeComponent();

            _isEdit = isEdit;
        }

        private void TxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting both limits to the measured height stops the user from resizing vertically.
            // Only the expander handler below changes the height afterwards.
            MinHeight = ActualHeight;
            MaxHeight = ActualHeight;

            // Everything below, and the control-points window, depends on this resource being the
            // view model declared in XAML.
            viewModel = Resources["GenericConceptualConveyorViewModel"] as CApGCCGenericConceptualConveyorViewModel;
            editCtrlCurve.SetValidator(new CApGCCCurveValidator(viewModel.ConveyorData.ParentComponent));
            viewModel.CloseAction = () => Close();
            Closing += viewModel.OnWindowClosing;
            
            if (!_isEdit)
            {
                LoadValuesFromRegistry();
                editCtrlCurve.Focus();
            }
        }

        #endregion


        #region GUI Events

        private void Expander_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // we modify the size of the window if it was loaded - considering the expander's size had changed (e.g. expanded / collapsed)
            if (IsLoaded)
            {
                // Example: a 400-high window whose expander grows from 100 to 250 gets new limits
                // of 550. The IsLoaded check skips size changes raised during first layout.
                double newHeight = ActualHeight + (e.NewSize.Height - e.PreviousSize.Height);
                MinHeight = newHeight;
                MaxHeight = newHeight;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The null check lets this cleanup run safely, because the Closed handlers may already
            // have cleared the field.
            if (_controlPoints != null)
            {
                _controlPoints.Close();
                _controlPoints = null;
            }
        }

        private void TxWindow_Closed(object sender, EventArgs e)
        {
            StoreValuesToRegistry();
            if (_controlPoints != null)
            {
                _controlPoints.Close();
                _controlPoints = null;
            }
        }
        #endregion

        private void editCtrlCurve_Picked(object sender, TxObjEditBoxCtrl_PickedEventArgs args)
        {
            if (args.IsValidObjectPicked)
            {
                viewModel.ConveyorData.CurveObject = args.Object;
            }
        }

        private void btnControlPoints_Click(object sender, RoutedEventArgs e)
        {
            _controlPoints = new CUiCPControlPoints(viewModel);
            // The Closed handler re-enables this window and drops the reference, so the
            // control-points window can be opened again.
            _controlPoints.Closed += _controlPoints_Closed;
            _controlPoints.Show();
            // Disabling this window keeps the user working in the control-points window alone
            // while it is open.
            IsEnabled = false;
        }

        private void _controlPoints_Closed(object sender, EventArgs e)
        {
            // Unsubscribing keeps the closed window from holding a reference back to this one.
            _controlPoints.Closed -= _controlPoints_Closed;
            _controlPoints = null;
            IsEnabled = true;
        }

        private void StoreValuesToRegistry()
        {
            // Values are written on every close, including Cancel and edit mode, so the next new
            // conveyor starts from them.
            TxWindowSettings.StoreWindowValue(this, _MOVING_SURFACE_CONVEYING_TOLERANCE, numBoxConveyingTolerance.Value);
            TxWindowSettings.StoreWindowValue(this, _MOVING_SURFACE_COLLISION_TOLERANCE, numBoxCollisionTolerance.Value);
            TxWindowSettings.StoreWindowValue(this, _MAX_SPEED, numBoxSpeed.Value);
            TxWindowSettings.StoreWindowValue(this, _IS_SKID, chkIsSkid.IsChecked);
        }

        private void LoadValuesFromRegistry()
        {
            double lastValue = 0.0;
            bool lastChecked = false;


            // A value is applied only when it was found and parses. Otherwise the control keeps
            // the value it already had.
            if (LoadDoubleValueFromRegistry(_MOVING_SURFACE_COLLISION_TOLERANCE, out lastValue))
                numBoxCollisionTolerance.Value = lastValue;
            if (LoadDoubleValueFromRegistry(_MOVING_SURFACE_CONVEYING_TOLERANCE, out lastValue))
                numBoxConveyingTolerance.Value = lastValue;
            if (LoadDoubleValueFromRegistry(_MAX_SPEED, out lastValue))
                numBoxSpeed.Value = lastValue;
            if (LoadBoolValueFromRegistry(_IS_SKID, out lastChecked))
                chkIsSkid.IsChecked = lastChecked;

        }

        private bool LoadDoubleValueFromRegistry(string name, out double value)
        {
            bool success = false;

            object valueObject = null;
            // A stored value that is not a string becomes null under the as-cast, so TryParse
            // fails and the method returns false with value 0.
            TxWindowSettings.RestoreWindowValue(this, name, out valueObject);
            if (valueObject != null)
            {
                // TryParse uses the current culture, so a value saved under another decimal
                // separator may not parse.
                success = double.TryParse(valueObject as string, out value);
            }
            else
                value = 0.0;

            return success;
        }

        private bool LoadBoolValueFromRegistry(string name, out bool value)
        {
            bool success = false;

            object valueObject = null;
            TxWindowSettings.RestoreWindowValue(this, name, out valueObject);
            if (valueObject != null)
            {
                // bool.TryParse accepts only "True" or "False", ignoring case and surrounding
                // spaces. Anything else leaves the checkbox unchanged.
                success = bool.TryParse(valueObject as string, out value);
            }
            else
                value = false;

            return success;
        }
    }




}
