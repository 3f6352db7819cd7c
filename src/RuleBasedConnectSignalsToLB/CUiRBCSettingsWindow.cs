/*
 * Dialog for choosing the rules file and the partial-match and match-all options, bound to the
 * main view model. It keeps a working import result, _currentImportInfo, apart from the one the
 * rules app has applied. Browsing, refreshing or typing a new path replaces the working result,
 * and only OK applies it and the options, closes the window and tells the view model when the
 * match rules changed. If the window closes after a refresh that was not applied, that result is
 * handed back to the rules app unapplied, so a later OK still sees it as changed.
 */
using System;
using System.Runtime.CompilerServices;
using Tecnomatix.Engineering;
using Tecnomatix.Engineering.Commands;
using Tecnomatix.Engineering.Olp;
using Tecnomatix.Engineering.Ui;
using Tecnomatix.Engineering.Ui.WPF;


namespace SolroTor.RuleBasedConnectSignalsToLB
{
	public partial class CUiRBCSettingsWindow : TxWindow
    {
        public CUiRBCSettingsWindow(CApRBCMainViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;

            // On first open the rules are imported. Later opens reuse the last result and
            // re-import only if its file has since appeared or vanished.
            if (!ViewModel.AutoMatchRulesApp.FirstImportTried)
            {
                ViewModel.AutoMatchRulesApp.ImportRulesIfNeeded();
                _currentImportInfo = ViewModel.AutoMatchRulesApp.ImportInfo;
            }
            else
            {
                _currentImportInfo = ViewModel.AutoMatchRulesApp.ImportInfo;
                if (IsFileExistStateChanged(_currentImportInfo))
                {
                    RefreshImport(_currentImportInfo.FilePath);
                }
            }
            // Must follow the import step, since each update reads _currentImportInfo.
            UpdateRulesPath();
            UpdateIsValidRulesPath();
            UpdateAllowPartialLBMatch();
            UpdateMatchAll();
            UpdateStatusBar();
            UpdateOkEnabledState();
        }

        public void SetVerticalSizeToContent()
        {
            this.MinHeight = 0;
            this.MaxHeight = double.PositiveInfinity;
            this.SizeToContent = System.Windows.SizeToContent.Height;
            this.UpdateLayout();
            // Pins both height limits to the measured height, so the window can be resized only
            // horizontally.
            this.MaxHeight = this.MinHeight = this.ActualHeight;
        }

        public void SetMinWidth()
        {
            this.MinWidth = 460;

        }
        private bool _isLoaded;

        private void TxWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can be raised more than once, so sizing runs on the first load only.
            if (_isLoaded)
                return;
            _isLoaded = true;
            SetMinWidth();
            SetVerticalSizeToContent();
        }

        private void TxWindow_Closed(object sender, EventArgs e)
        {
            // Hands back a refreshed result only when it was not applied and the rules app still
            // points at the same file.
            if (!_currentImportInfoApplied && _currentImportInfoRefreshed && _currentImportInfo != null && ViewModel.AutoMatchRulesApp.ImportInfo != null && (_currentImportInfo.FilePath == ViewModel.AutoMatchRulesApp.ImportInfo.FilePath))
            {
                ViewModel.AutoMatchRulesApp.RefreshImportInfoWithoutApply(_currentImportInfo);
            }
        }

        private void buttonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A typed path that was never refreshed is imported now. A failed import can disable
            // OK, which is why the check comes after it.
            if (_currentImportInfo != null && (_currentImportInfo.FilePath != pathEditBox.Text))
            {
                RefreshImport(pathEditBox.Text);
            }
            if (!buttonOK.IsEnabled)
            {
                return;
            }
            // Also counts a result refreshed in an earlier session and returned unapplied on
            // close.
            bool importInfoChanged = (_currentImportInfoRefreshed || (_currentImportInfo != null && _currentImportInfo.RefreshedWithoutApply));
            bool allowPartialLBMatchChanged = IsChangedAllowPartialMatch();
            if (importInfoChanged)
            {
                ApplyImportInfo();
            }
            else
            {
                _currentImportInfoApplied = true;
            }
            if (allowPartialLBMatchChanged || importInfoChanged)
            {
                ApplyAllowPartialLBMatch();
            }
            ApplyMatchAll();
            // The window closes before the view model reacts to the changed rules.
            this.Close();

            bool matchRulesChanged = importInfoChanged || allowPartialLBMatchChanged;
            if (matchRulesChanged)
            {
                ViewModel.PerformActionsOnLBMatchRulesChanged();
            }
        }

        private void buttonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {}

        private void btnBrowse_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CApRulesImportInfo info = ViewModel.AutoMatchRulesApp.BrowseToImport(pathEditBox.Text);
            UpdateCurrentImportInfo(info);
        }

        private void btnRefresh_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshImport(pathEditBox.Text);
        }

        private void RefreshImport(string path)
        {
            CApRulesImportInfo info = ViewModel.AutoMatchRulesApp.RefreshImport(path);
            UpdateCurrentImportInfo(info);
        }

        private CApRBCMainViewModel ViewModel
        {
            // Null if DataContext holds anything other than the main view model.
            get { return DataContext as CApRBCMainViewModel; }
        }
        private void UpdateCurrentImportInfo(CApRulesImportInfo info)
        {
            // A null result or a user-aborted browse leaves the working state as it was.
            if (info != null && info.ImportResult != CApImportRulesParams.eImportResult.UserAbort)
            {
                _currentImportInfo = info;
                _currentImportInfoRefreshed = true;
                // A new result clears any OK block set while typing; whether OK is enabled then
                // depends on whether the import succeeded.
                _disableOK = false;
                UpdateRulesPath();
                UpdateIsValidRulesPath();
                UpdateStatusBar();
                UpdateOkEnabledState();
            }
        }

        private void ApplyImportInfo()
        {
            ViewModel.AutoMatchRulesApp.ApplyImportInfo(_currentImportInfo);
            _currentImportInfoApplied = true;
        }

        private void ApplyAllowPartialLBMatch()
        {
            // The dialog edits the view model's Settings_ copies, and only these Apply calls copy
            // them back to the rules app.
            ViewModel.AutoMatchRulesApp.AllowPartialLBMatch = ViewModel.Settings_AllowPartialLBMatch;
        }

        private bool IsChangedAllowPartialMatch()
        {
            return !(ViewModel.AutoMatchRulesApp.AllowPartialLBMatch == ViewModel.Settings_AllowPartialLBMatch);
        }

        private void ApplyMatchAll()
        {
            ViewModel.AutoMatchRulesApp.MatchAll = ViewModel.Settings_MatchAll;
        }
        private void UpdateRulesPath()
        {
            if (_currentImportInfo != null)
            {
                ViewModel.Settings_RulesPath = _currentImportInfo.FilePath;
            }
            else
            {
                // With no import result, the path shows the rules app's default.
                ViewModel.Settings_RulesPath = CApRulesApp.DefaultImportPath;
            }
        }

        private void UpdateIsValidRulesPath()
        {
            ViewModel.Settings_IsValidRulesPath = IsValidTypedRulesPath();
        }

        private bool IsValidTypedRulesPath()
        {
            string existingRulesFile = CApRBCUtils.GetExistingFileName(pathEditBox.Text);
            if (existingRulesFile != null)
            {
                return true;
            }
            return false;
        }

        private void UpdateStatusBar()
        {
            if (_currentImportInfo != null)
            {
                ViewModel.Settings_StatusMessageType = (_currentImportInfo.ImportFailed ? StatusBarMessageTypes.Error : StatusBarMessageTypes.Good);
                ViewModel.Settings_StatusMessage = _currentImportInfo.Message;
            }
            else
            {
                ViewModel.Settings_StatusMessageType = StatusBarMessageTypes.None;
                ViewModel.Settings_StatusMessage = string.Empty;
            }
        }

        private void pathEditBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateIsValidRulesPath();
            // Before any refresh, typing a path other than the current result's disables OK unless
            // the typed path names an existing file. After a refresh, typing leaves that block
            // alone.
            if (!_currentImportInfoRefreshed && (_currentImportInfo != null && _currentImportInfo.FilePath != pathEditBox.Text))
            {
                _disableOK = !ViewModel.Settings_IsValidRulesPath;
            }
            UpdateOkEnabledState();
        }

        private void UpdateOkEnabledState()
        {
            // For example, with no refresh yet and no block, OK is enabled; after a refresh, it is
            // enabled only if that import did not fail. _currentImportInfo is non-null whenever
            // the refreshed flag is set, since both are set together.
            bool state = false;
            if (!_disableOK)
            {
                if (!_currentImportInfoRefreshed)
                {
                    state = true;
                }
                else if (!_currentImportInfo.ImportFailed)
                {
                    state = true;
                }
            }
            buttonOK.IsEnabled = state;
        }

        private void UpdateAllowPartialLBMatch()
        {
            ViewModel.Settings_AllowPartialLBMatch = ViewModel.AutoMatchRulesApp.AllowPartialLBMatch;
        }

        private void UpdateMatchAll()
        {
            ViewModel.Settings_MatchAll = ViewModel.AutoMatchRulesApp.MatchAll;
        }

        /// <summary>
        /// True when a file that was missing now exists, or an imported file is gone; any other
        /// result never triggers a re-import.
        /// </summary>
        private bool IsFileExistStateChanged(CApRulesImportInfo info)
        {
            bool retVal = false;
            if (info != null)
            {
                if (info.ImportResult == CApImportRulesParams.eImportResult.FileNotFound)
                {
                    if (CApRBCUtils.FileExists(info.FilePath))
                    {
                        retVal = true;
                    }
                }
                // if import result is ok, check if file still exists 
                // it can be deleted from disk
                else if ((info.ImportResult == CApImportRulesParams.eImportResult.None))
                {
                    if (!CApRBCUtils.FileExists(info.FilePath))
                    {
                        retVal = true;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Set by OK, so the close handler does not hand back an info that OK has just applied.
        /// </summary>
        private bool _currentImportInfoApplied;
        /// <summary>
        /// The working import result; it starts as the rules app's current one.
        /// </summary>
        private CApRulesImportInfo _currentImportInfo;
        /// <summary>
        /// Set once a browse or refresh in this window has produced a result.
        /// </summary>
        private bool _currentImportInfoRefreshed;
        /// <summary>
        /// Set while a typed path names no existing file, and cleared by the next accepted result.
        /// </summary>
        private bool _disableOK;
        }
}
