/*
 * Shows and changes this machine's licence through a LicenseViewModel that the window binds to and
 * that LoadLicenseInfo fills from the licence refreshed via ExamViewModel and ActivationManager.
 * Activation checks the email and key against patterns from the resources, sends them to
 * ActivationManager and waits for the result. It then reloads the licence on success, or shows a
 * refusal as a warning flag, a details dialog or a message box. Deactivation asks the user first
 * and goes ahead only if revalidating the current activation returns a value. IsBusy is raised
 * around each server call, and every licence reload clears the typed email and key.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Simulator.DataClasses;
using Simulator.Properties;
using Simulator.ServiceClasses;
using static Simulator.Windows.ActivationWindow;

namespace Simulator.Windows
{
    /// <summary>
    /// Логика взаимодействия для ActivationWindow.xaml
    /// </summary>
    public partial class ActivationWindow : Window
    {
        /// <summary>
        /// Created with the window, but only set as DataContext in Window_Loaded, after the licence
        /// has been loaded into it.
        /// </summary>
        public LicenseViewModel ViewModel { get; set; } = new LicenseViewModel();

        public ActivationWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Filling the model before setting DataContext means the bindings first read the
            // loaded licence rather than the empty defaults.
            ViewModel.LoadLicenseInfo();
            this.DataContext = ViewModel;
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            // Empty or badly formed input never reaches the server; the user gets the invalid code
            // message instead.
            if (ViewModel.IsInputValid())
            {
                // Clears the flags of any earlier refusal so that only the outcome of this attempt
                // is shown.
                ViewModel.IsExpired = ViewModel.IsBlocked = false;
                ViewModel.ShowWarning = false;
                ViewModel.IsBusy = true;
                // The request names this product and this machine, whose name the stored licence
                // must carry. The handler waits for the activation call to finish before it
                // continues.
                var activationResult = ActivationManager.ActivateAsync(
                    ViewModel.Email,
                    ViewModel.LicenseKey,
                    Properties.Resources.AppCodeName,
                    Environment.MachineName).Result;
                // A null result changes nothing on screen apart from IsBusy going back to false,
                // and no message is shown.
                if (activationResult != null)
                {
                    // A success whose code is anything other than Activated leaves the window as
                    // it is.
                    if (activationResult.IsSuccess)
                    {
                        if (activationResult.Code ==
                            DataClasses.ActivationResult.ActivationResultCode.Activated)
                        {
                            // Reloading shows the new product and expiry and also clears the email
                            // and key the user typed.
                            ViewModel.LoadLicenseInfo();
                        }
                    }
                    else
                    {
                        if (activationResult.Code ==
                            DataClasses.ActivationResult.ActivationResultCode.Blocked)
                        {
                            // Blocked and expired refusals are shown through flags the window
                            // binds to, not through a message box.
                            ViewModel.IsBlocked = ViewModel.ShowWarning = true;
                        }
                        else if (activationResult.Code ==
                            DataClasses.ActivationResult.ActivationResultCode.Expired)
                        {
                            ViewModel.IsExpired = ViewModel.ShowWarning = true;
                        }
                        else if (activationResult.Code ==
                            DataClasses.ActivationResult.ActivationResultCode.DetailsAvailable)
                        {
                            // Owner ties the details dialog to this window, and ShowDialog holds
                            // this handler until that dialog is closed.
                            DetailsWindow detailsWindow = new DetailsWindow
                            {
                                Owner = this,
                                Details = activationResult.Details
                            };
                            detailsWindow.ShowDialog();
                        }
                        else
                        {
                            // Every remaining refusal code is turned into text by RefusalText.
                            MessageBox.Show(RefusalText(activationResult.Code), Properties.Resources.Text_ActivationError, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
                ViewModel.IsBusy = false;
            }
            else
            {
                MessageBox.Show(Properties.Resources.InvalidRegistrationCodeEntered, Properties.Resources.Text_ActivationError, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// What the user is told for a refusal that has no line of its own in the window.
        /// </summary>
        private static string RefusalText(DataClasses.ActivationResult.ActivationResultCode code)
        {
            // NoResponse and SubscriptionNotFound join two resource lines with a newline, and any
            // code not listed here falls back to the generic activation error text.
            switch (code)
            {
                case DataClasses.ActivationResult.ActivationResultCode.NoResponse:
                    return Properties.Resources.TextUnableToConnectToServer + "\n" + Properties.Resources.Text_CheckInternetConnection;
                case DataClasses.ActivationResult.ActivationResultCode.NoActivationsLeft:
                    return Properties.Resources.Text_ActivationLimitsMaximum;
                case DataClasses.ActivationResult.ActivationResultCode.SubscriptionNotFound:
                    return Properties.Resources.Text_KeyNotFound + "\n" + Properties.Resources.Text_KeyNotFoundText;
                default:
                    return Properties.Resources.Text_ActivationError;
            }
        }

        private void DeactivateButton_Click(object sender, RoutedEventArgs e)
        {
            // Yes is the default button, and any other answer leaves the licence untouched.
            if (MessageBox.Show(Properties.Resources.Question_DeactivateLicense, Properties.Resources.AppName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                ViewModel.IsBusy = true;
                // Revalidates the stored activation id and activation. Deactivation happens only
                // if the awaited result has a value; otherwise nothing changes apart from IsBusy.
                if (ActivationManager.ValidateActivationAsync(ActivationManager.GetInstance().GetActivationId(),
                    ActivationManager.GetInstance().CurrentActivation.Activation).Result.HasValue)
                {
                    ActivationManager.GetInstance().Deactivate();
                    // Reloads the model so that the window shows the licence state left after
                    // deactivation.
                    ViewModel.LoadLicenseInfo();
                }
                ViewModel.IsBusy = false;
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
                return;
            }

            if (e.Key == Key.Return)
            {
                // Return activates only while one of the two input boxes has focus. The event
                // arguments are passed as null, and the click handler does not read them.
                if (EmailTextBox.IsFocused || KeyTextBox.IsFocused) ActivateButton_Click(sender, null);
            }
        }

        private void CloseLicenseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SupportLink_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DialogService.OpenUrl(Properties.Resources.UrlSupport);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is handled here on key down as well as in Window_KeyUp on key up.
            if (e.Key == Key.Escape) DialogResult = false;
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging its header.
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OrderLink_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DialogService.OpenUrl(Properties.Resources.UrlOrder);
        }

        /// <summary>
        /// Holds all the values the activation window binds to, and every setter goes through
        /// SetProperty.
        /// </summary>
        public class LicenseViewModel : ObservableBase
        {
            public string ProductInfo
            {
                get => productInfo;
                set => SetProperty(ref productInfo, value);
            }
            private string productInfo = "";
            public string ExpirationText
            {
                get => expirationText;
                set => SetProperty(ref expirationText, value);
            }
            private string expirationText = "";
            public string Email
            {
                get => email;
                set => SetProperty(ref email, value);
            }
            private string email = "";
            public string LicenseKey
            {
                get => licenseKey;
                set => SetProperty(ref licenseKey, value);
            }
            private string licenseKey = "";
            public bool IsBusy
            {
                get => isBusy;
                set => SetProperty(ref isBusy, value);
            }
            private bool isBusy = false;
            public bool ShowWarning
            {
                get => showWarning;
                set => SetProperty(ref showWarning, value);
            }
            private bool showWarning = false;
            public bool IsBlocked
            {
                get => isBlocked;
                set => SetProperty(ref isBlocked, value);
            }
            private bool isBlocked = false;
            public bool IsExpired
            {
                get => isExpired;
                set => SetProperty(ref isExpired, value);
            }
            private bool isExpired = false;
            public int LicenseState
            {
                get => licenseState;
                set => SetProperty(ref licenseState, value);
            }
            /// <summary>
            /// LoadLicenseInfo sets this to 1 when RefreshLicense succeeds and to 0 when it fails.
            /// </summary>
            private int licenseState = 0;

            /// <summary>
            /// Emptiness is checked first, so the regular expressions never see a null value. The
            /// key and the email must each match their own pattern from the resources.
            /// </summary>
            public bool IsInputValid()
            {
                if (String.IsNullOrEmpty(Email)) return false;
                else if (String.IsNullOrEmpty(LicenseKey)) return false;
                else if (!System.Text.RegularExpressions.Regex.IsMatch(LicenseKey, Properties.Resources.Regex_Key)) return false;
                else if (!System.Text.RegularExpressions.Regex.IsMatch(Email, Properties.Resources.Regex_Email)) return false;
                else return true;
            }

            public void LoadLicenseInfo()
            {
                // Both input fields are cleared on every load, whether or not a licence is found.
                Email = LicenseKey = "";
                if(DataClasses.ExamViewModel.Instance.RefreshLicense())
                {
                    LicenseState = 1;
                    // A product named A with version 2 is shown as "A (2)".
                    ProductInfo = ActivationManager.GetInstance().CurrentActivation.Activation.Product.Name + " (" + ActivationManager.GetInstance().CurrentActivation.Activation.Product.Version + ")";
                    // The licence type is compared with two decrypted constants: the first gives
                    // the lifetime text, the second a date from the expiration time. A type that
                    // matches neither leaves ExpirationText as it was before.
                    if (StringHelpers.DecryptAes("/tB1ZLbhw+R0FoI+uHeWlA==") == DataClasses.ActivationManager.GetInstance().CurrentActivation.Activation.LicenseType)
                    {
                        ExpirationText = Properties.Resources.Text_ExpirationDateLifetime;
                    }
                    else if (StringHelpers.DecryptAes("+/q9pCeRq96e5sP9wJb1vw==") == DataClasses.ActivationManager.GetInstance().CurrentActivation.Activation.LicenseType)
                    {
                        // ExpirationTime is read as Unix milliseconds and shown as a long date in
                        // local time, so 86400000 is one day after the Unix epoch.
                        ExpirationText = DateTimeOffset.FromUnixTimeMilliseconds(ActivationManager.GetInstance().CurrentActivation.Activation.ExpirationTime).LocalDateTime.ToLongDateString();
                    }
                }
                else
                {
                    // Without a licence, the product and expiry texts are blanked.
                    ProductInfo = "";
                    ExpirationText = "";
                    LicenseState = 0;
                }
            }
        }
    }
}
