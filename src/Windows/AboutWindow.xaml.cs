/*
 * Shows the about dialog with the running assembly's version, the license owner or an unregistered
 * notice, and a button that deactivates the license after the server confirms it. Escape, the
 * close button and a drag on the title bar are handled here, and the web site link opens through
 * DialogService.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.Windows {
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window {
        public static App CurrentApp{ get { return (App)Application.Current; } }
        
        public AboutWindow() {
            InitializeComponent();
        }
        
        private void CloseButton_Click(System.Object sender, RoutedEventArgs e) {
            Close();
        }
        
        private void Window_KeyUp(System.Object sender, KeyEventArgs e) {
            if (global::System.Windows.Input.Key.Escape == e.Key) Close();
        }
        
        private void Window_Loaded(System.Object sender, RoutedEventArgs e) {
            // The version is read from the assembly file at the executing assembly's location on
            // disk.
            System.Version version = System.Reflection.AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetExecutingAssembly().Location).Version;
            // The label is a prefix decrypted at run time followed by the version as
            // Version.ToString formats it, for example 1.2.0.0.
            this.versionText.Text = StringHelpers.DecryptAes("DvmyTmgg8loLjZyzQVBMxg==") + version.ToString();
            // RefreshLicense picks which state is shown; only when it returns true is
            // CurrentActivation read for the owner name and the deactivate button shown.
            if (ExamViewModel.Instance.RefreshLicense()) {
                this.licenseText.Text = ActivationManager.GetInstance().CurrentActivation.Activation.Owner.Name;
                this.deactivateButton.Visibility = System.Windows.Visibility.Visible;
            }
            else {
                this.licenseText.Text = Simulator.Properties.Resources.TextUnregisteredVersion;
                this.deactivateButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        
        private void WebSite_MouseLeftButtonDown(System.Object sender, MouseButtonEventArgs e) => DialogService.OpenUrl(Simulator.Properties.Resources.UrlWebSite);
        
        private void DeactivateButton_Click(System.Object sender, RoutedEventArgs e) {
            // Any exception here, including one from the server check, is swallowed and the window
            // is left as it was.
            try {
                if (System.Windows.MessageBox.Show(Simulator.Properties.Resources.Question_DeactivateLicense, Simulator.Properties.Resources.AppName, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes) == global::System.Windows.MessageBoxResult.Yes) {
                    // The task's Result is awaited synchronously; a null or false answer from the
                    // server leaves the license and the window unchanged.
                    bool? server_ok = Simulator.DataClasses.ActivationManager.ValidateActivationAsync(Simulator.DataClasses.ActivationManager.GetInstance().GetActivationId(), Simulator.DataClasses.ActivationManager.GetInstance().CurrentActivation.Activation).Result;
                    if (server_ok.HasValue && server_ok.Value) {
                        this.licenseText.Text = Simulator.Properties.Resources.TextUnregisteredVersion;
                        this.deactivateButton.Visibility = global::System.Windows.Visibility.Collapsed;
                        // The window is updated first, then the activation is removed and
                        // RefreshLicense is called again to re-read the license state.
                        Simulator.DataClasses.ActivationManager.GetInstance().Deactivate();
                        Simulator.DataClasses.ExamViewModel.Instance.RefreshLicense();
                    }
                }
            }
            catch {
            }
        }
        
        private void TitleBar_PreviewMouseLeftButtonDown(System.Object sender, MouseButtonEventArgs e) {
            // DragMove moves the window with the mouse for as long as the left button stays down.
            DragMove();
        }
    }
}
