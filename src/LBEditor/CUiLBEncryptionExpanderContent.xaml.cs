using System.Windows;
using System.Windows.Controls;

namespace SolroTor.LBEditor
{
    /// <summary>
    /// The encryption expander of the logic behavior (overview). It shows one panel for the password state
    /// of the logic behavior: set a password, change or delete it, or unlock the logic behavior. The typed
    /// passwords are kept in the logic behavior's encryption strings, so that they survive the expander
    /// being made again.
    /// </summary>
    public partial class CUiLBEncryptionExpanderContent : UserControl
    {
        /// <summary>
        /// The logic behavior of the editor.
        /// </summary>
        private CApLBEditorLB m_lb;

        /// <summary>
        /// True while the password boxes are filled from the encryption strings.
        /// </summary>
        private bool m_isUpdating;

        /// <summary>
        /// CTor.
        /// </summary>
        public CUiLBEncryptionExpanderContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the password boxes and shows the panel of the password state.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CApLBEditorLBEditor lbEditorVM = this.TryFindResource("lbEditorVM") as CApLBEditorLBEditor;
            if (lbEditorVM != null && lbEditorVM.Element != null)
            {
                m_lb = lbEditorVM.Element;
                UpdatePasswordBoxes();
                UpdatePanels();
            }
        }

        /// <summary>
        /// Keeps the typed passwords in the encryption strings.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_isUpdating || m_lb == null)
            {
                return;
            }

            CApEncryptionExpanderStrings strings = m_lb.EncryptionExpanderStrings;
            strings.NewPassword = m_newPasswordBox.Password;
            strings.ConfirmNewPassword = m_confirmNewPasswordBox.Password;
            strings.Password = m_passwordBox.Password;
            strings.ConfirmPassword = m_confirmPasswordBox.Password;
            strings.UnlockPassword = m_unlockPasswordBox.Password;
        }

        private void SetPassword_Button_Click(object sender, RoutedEventArgs e)
        {
            CApEncryptionExpanderStrings strings = m_lb.EncryptionExpanderStrings;
            if (CheckNewPassword(strings.NewPassword, strings.ConfirmNewPassword) && !m_lb.SetPassword(strings.NewPassword))
            {
                ShowWarning("INVALID_PASSWORD");
            }
            UpdatePasswordBoxes();
            UpdatePanels();
        }

        private void ChangePassword_Button_Click(object sender, RoutedEventArgs e)
        {
            CApEncryptionExpanderStrings strings = m_lb.EncryptionExpanderStrings;
            if (CheckNewPassword(strings.Password, strings.ConfirmPassword))
            {
                if (m_lb.ChangePassword(strings.Password))
                {
                    strings.Password = "";
                    strings.ConfirmPassword = "";
                }
                else
                {
                    ShowWarning("INVALID_PASSWORD");
                }
            }
            UpdatePasswordBoxes();
            UpdatePanels();
        }

        private void DeletePassword_Button_Click(object sender, RoutedEventArgs e)
        {
            m_lb.DeletePassword();
            UpdatePasswordBoxes();
            UpdatePanels();
        }

        /// <summary>
        /// Unlocks the logic behavior and reloads the editor, which could not read the locked elements.
        /// </summary>
        private void Unlock_Button_Click(object sender, RoutedEventArgs e)
        {
            CApEncryptionExpanderStrings strings = m_lb.EncryptionExpanderStrings;
            if (m_lb.Unlock(strings.UnlockPassword))
            {
                strings.UnlockPassword = "";

                CUiLBEditorWindow window = Window.GetWindow(this) as CUiLBEditorWindow;
                if (window != null)
                {
                    window.ReloadAfterUnlock();
                    (window.Resources["lbEditorVM"] as CApLBEditorLBEditor).NotifyPropertyChangedIsUnlocked();
                }
            }
            else
            {
                ShowWarning("WRONG_PASSWORD");
                UpdatePasswordBoxes();
                UpdatePanels();
            }
        }

        /// <summary>
        /// Whether a new password is confirmed and valid; warns when it is not.
        /// </summary>
        private bool CheckNewPassword(string password, string confirmation)
        {
            if (password != confirmation)
            {
                ShowWarning("PASSWORDS_DO_NOT_MATCH");
                return false;
            }
            if (!m_lb.IsPasswordValid(password))
            {
                ShowWarning("INVALID_PASSWORD");
                return false;
            }
            return true;
        }

        private void ShowWarning(string messageKey)
        {
            MessageBox.Show(CApLBEditorServices.GetResourceManager().GetString(messageKey),
                            CApLBEditorServices.GetResourceManager().GetString("WARNING"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
        }

        private void UpdatePasswordBoxes()
        {
            CApEncryptionExpanderStrings strings = m_lb.EncryptionExpanderStrings;
            m_isUpdating = true;
            m_newPasswordBox.Password = strings.NewPassword;
            m_confirmNewPasswordBox.Password = strings.ConfirmNewPassword;
            m_passwordBox.Password = strings.Password;
            m_confirmPasswordBox.Password = strings.ConfirmPassword;
            m_unlockPasswordBox.Password = strings.UnlockPassword;
            m_isUpdating = false;
        }

        private void UpdatePanels()
        {
            m_setPasswordPanel.Visibility = m_lb.PasswordState == LBPasswordState.NoPassword ? Visibility.Visible : Visibility.Collapsed;
            m_changePasswordPanel.Visibility = m_lb.PasswordState == LBPasswordState.WithPasswordUnlocked ? Visibility.Visible : Visibility.Collapsed;
            m_unlockPanel.Visibility = m_lb.PasswordState == LBPasswordState.WithPasswordLocked ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
