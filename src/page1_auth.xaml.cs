/*
 * Drives the plugin's login page. On load it attaches its handlers, hides the warnings, marks the
 * metadata page for reset and fills the form from the saved remember-me record. Next stays
 * disabled until both fields hold non-blank text; clicking it authenticates through the shared
 * VimeoApi, then saves or clears the remember-me record and navigates to Pages[1]. Handlers
 * attached in Loaded are removed in Unloaded, so showing the page again does not stack duplicates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Cyrofen.GoldenGate.DataModel.UVS;
using Cyrofen.GoldenGate.PluginCommon;
using VimeoWrapper;
using System.Windows.Input;

namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    /// <summary>
    /// Interaction logic for page1_auth.xaml
    /// </summary>
    public partial class Page1_Auth : System.Windows.Controls.UserControl
    {
        public Page1_Auth()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Page1_Auth_Loaded);
            this.Unloaded += new RoutedEventHandler(Page1_Auth_Unloaded);
        }

        private void Page1_Auth_Loaded(object sender, RoutedEventArgs args)
        {
            // The glass frame is off while this page is shown and is turned back on in
            // Page1_Auth_Unloaded.
            VimeoPlugin.Instance.AppService.EnableAeroGlassFrame = false;
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            btnNext.Click += new RoutedEventHandler(btnNext_Click);
            pbxPassword.PasswordChanged += new RoutedEventHandler(pbxPassword_PasswordChanged);
            tbxUsername.TextChanged += new TextChangedEventHandler(tbxUsername_TextChanged);
            // GotFocus bubbles, so one handler on the page sees focus moving into any child
            // control.
            this.AddHandler(Control.GotFocusEvent, new RoutedEventHandler(OnTextBoxGetKeyboardFocus));
            DoPage1();
        }
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            string username = tbxUsername.Text;
            string password = pbxPassword.Password;
            bool bRememberMe = cbxRememberMe.IsChecked.Value;
            // Verification runs only when token generation returns 0, because || stops at the
            // first non-zero code. Either failure shows both warnings, since the result does not
            // say which field was wrong.
            if (CommonOperations.VimeoApi.GenerateVimeoAuthenticationToken(username, password) != 0 ||
                CommonOperations.VimeoApi.VerifyAuthTokenValidate() != 0)
            {
                Warning_Username.Visibility = Visibility.Visible;
                Warning_Password.Visibility = Visibility.Visible;
                popInvalidLogin.IsOpen = true;
                return;
            }
            // Runs only after a successful login. With the box unchecked, it overwrites any saved
            // credentials with an empty record. Its return code is ignored.
            CommonOperations.WriteRememberMe(bRememberMe, username, password);
            VimeoPlugin.Instance.Host.HostFrame.Navigate(VimeoPlugin.Instance.Pages[1]);
        }
        private void Page1_Auth_Unloaded(object sender, RoutedEventArgs args)
        {
            btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
            btnNext.Click -= new RoutedEventHandler(btnNext_Click);
            VimeoPlugin.Instance.AppService.EnableAeroGlassFrame = true;
            // Removing with a new delegate works because delegates compare equal when their target
            // and method match.
            this.RemoveHandler(Control.GotFocusEvent, new RoutedEventHandler(OnTextBoxGetKeyboardFocus));
            pbxPassword.PasswordChanged -= new RoutedEventHandler(pbxPassword_PasswordChanged);
            tbxUsername.TextChanged -= new TextChangedEventHandler(tbxUsername_TextChanged);
        }

        public bool IsLogoutFirst = false;

        public void btnCancel_Click(object sender, RoutedEventArgs args)
        {
            MessageBoxResult result = CommonOperations.ShowMessageBox(StringHelper.VimeoCancelUpload, "", MessageBoxImage.Asterisk, 
                MessageBoxButton.YesNo);

            // A failed message box returns OK, which is not Yes, so the plugin stays open.
            if (result == MessageBoxResult.Yes)
            {
                VimeoPlugin.Instance.Close();
            }
        }
        private int DoPage1()
        {
            Warning_Password.Visibility = Visibility.Hidden;
            Warning_Username.Visibility = Visibility.Hidden;
            popInvalidLogin.IsOpen = false;
            ((Page2_Metadata)VimeoPlugin.Instance.Pages[1]).IsResetMetadata = true;//每次滑下来，都会到第二页，所以，均认为是可以重设信息的。
            bool bRememberMe = false;
            string strUsername = "";
            string strPassword = "";
            // The locals' starting values are what the form shows when ReadRememberMe returns
            // early.
            CommonOperations.ReadRememberMe(ref bRememberMe, ref strUsername, ref strPassword);
            cbxRememberMe.IsChecked = bRememberMe;
            tbxUsername.Text = strUsername;
            pbxPassword.Password = strPassword;
            // Assigning unchanged text raises no TextChanged, so the button state is also checked
            // here.
            CheckEmptyUserPass();
            return 0;
        }
        #region Keyboard focus event trace
        private void OnTextBoxGetKeyboardFocus(object sender, RoutedEventArgs args)
        {
            // Matches the exact runtime type name, so a subclass of TextBox or PasswordBox is
            // ignored.
            if (args.OriginalSource.GetType().Name == "TextBox")
            {
                // Selecting all lets typing replace the old value, and hiding the warnings clears
                // the failed-login hint as soon as the user returns to either field.
                if (((TextBox)args.OriginalSource).Name == "tbxUsername")
                {
                    ((TextBox)args.OriginalSource).SelectAll();
                    Warning_Password.Visibility = Visibility.Hidden;
                    Warning_Username.Visibility = Visibility.Hidden;
                    popInvalidLogin.IsOpen = false;
                    args.Handled = true;
                }
            }
            else if (args.OriginalSource.GetType().Name == "PasswordBox")
            {
                if (((PasswordBox)args.OriginalSource).Name == "pbxPassword")
                {
                    ((PasswordBox)args.OriginalSource).SelectAll();
                    Warning_Password.Visibility = Visibility.Hidden;
                    Warning_Username.Visibility = Visibility.Hidden;
                    popInvalidLogin.IsOpen = false;
                    args.Handled = true;
                }
            }
        }

        private void tbxUsername_TextChanged(object sender, TextChangedEventArgs args)
        {
            CheckEmptyUserPass();
            args.Handled = true;
        }

        private void pbxPassword_PasswordChanged(object sender, RoutedEventArgs args)
        {
            CheckEmptyUserPass();
            args.Handled = true;
        }

        private void CheckEmptyUserPass()
        {
            // Whitespace-only input counts as empty, so a user name of three spaces keeps Next
            // disabled. btnNext_Click still sends the untrimmed values.
            if (tbxUsername.Text.Trim() == "" || pbxPassword.Password.Trim() == "")
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }
        }
        #endregion Keyboard focus event trace

        #region XAML event handlers
        private void OnForgetPasswordClick(object sender, RequestNavigateEventArgs args)
        {
            // A missing or malformed URL is swallowed. Marking the event handled in finally keeps
            // it from bubbling further up to the host frame.
            try
            {
                VimeoPlugin.Instance.AppService.OpenUrl(new Uri(CommonOperations.VimeoApi.CurrentForgetPasswordUrl));
            }
            catch (System.Exception)
            {
            }
            finally
            {
                args.Handled = true;
            }
        }
        public void OnJoinVimeoClick(object sender, RoutedEventArgs args)
        {
            try
            {
                VimeoPlugin.Instance.AppService.OpenUrl(new Uri(CommonOperations.VimeoApi.CurrentJoinVimeoUrl));
            }
            catch (System.Exception)
            {
            }
            finally
            {
                args.Handled = true;
            }
        }
        #endregion
    }
}
