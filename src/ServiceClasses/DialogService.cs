/*
 * Static helpers that open modal windows owned by the application's main window, show message
 * boxes, and start external processes. ShowPurchaseWindow refreshes the shared exam view model's
 * license after its dialog closes, and ConfirmDemoCancel can cancel a caller's background worker.
 * Launch failures in OpenUrl and OpenCalculator are swallowed without any report.
 */
using System;


using System.Windows;


using Simulator.DataClasses;
using Simulator.Windows;

using System.ComponentModel;

namespace Simulator.ServiceClasses {
    public class DialogService {

        /// <summary>
        /// ShowDialog blocks until the window closes; the window opens at the section passed in,
        /// which defaults to MainInterface.
        /// </summary>
        public static void ShowInterfaceWindow(NavigationWindow.Section currentSection = NavigationWindow.Section.MainInterface) {
            NavigationWindow navigationWindow = new NavigationWindow();
            navigationWindow.Owner = Application.Current.MainWindow;
            navigationWindow.CurrentSection = currentSection;
            navigationWindow.ShowDialog();
        }

        public static void ShowOptionsWindow() {
            Settings settingsPopup = new Settings();
            settingsPopup.Owner = Application.Current.MainWindow;
            settingsPopup.ShowDialog();
        }

        /// <summary>
        /// Returns true only when the dialog is accepted with the first button, Yes, selected. Any
        /// other choice, or accepting with the second button, returns false.
        /// </summary>
        public static Boolean ConfirmFinishExam() {
            ChoiceDialog confirmDialog = new ChoiceDialog(Application.Current.MainWindow, Properties.Resources.AreYouSureFinishExam, "", new string[] { Properties.Resources.Button_Yes, Properties.Resources.Button_No });
            var dialogResult = confirmDialog.ShowDialog();
            if (dialogResult.Value) {
                if (confirmDialog.SelectedIndex == 0) {
                    return true;
                }
            }
            return false;
        }



        #region Common Function
        /// <summary>
        /// If the shell launch fails, the method tries Internet Explorer directly. A second failure
        /// is ignored, so the caller gets no feedback either way.
        /// </summary>
        public static void OpenUrl(String url) {
            try {
                // The shell opens the address in the default browser.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            } catch {
                try {
                    System.Diagnostics.Process.Start("IExplore.exe", url);
                } catch {

                }
            }
        }

        internal static void OpenCalculator() {
            try {
                System.Diagnostics.Process.Start("calc.exe");
            } catch {

            }
        }


        #endregion
        #region Handle Message Box
        internal static void OpenDownloadPage() {
            OpenUrl(Properties.Resources.UrlDownload);
        }
        public static void PromptNewFileFormat() {
            // Answering Yes opens the download page; No does nothing.
            if (MessageBoxResult.Yes == MessageBox.Show(Properties.Resources.Message_NewFileFormat, Properties.Resources.AppName, MessageBoxButton.YesNo, MessageBoxImage.Hand)) {
                OpenUrl(Properties.Resources.UrlDownload);
            }
        }
        /// <summary>
        /// Answering No requests cancellation of the worker and returns true.
        /// BackgroundWorker.CancelAsync requires WorkerSupportsCancellation to be set on the
        /// worker.
        /// </summary>
        public static Boolean ConfirmDemoCancel(BackgroundWorker bg) {
            if (MessageBoxResult.No == MessageBox.Show(Properties.Resources.Message_DemoMode, Properties.Resources.TextErrorDecryptFile, MessageBoxButton.YesNo, MessageBoxImage.Warning)) {
                bg.CancelAsync();
                return true;
            }
            return false;
        }

        internal static void ShowPurchaseWindow() {
            LicenseWindow licensePopup = new LicenseWindow();
            licensePopup.Owner = Application.Current.MainWindow;
            licensePopup.ShowDialog();

            // Runs after the modal window closes, so any code entered there is reflected in the
            // view model.
            ExamViewModel.Instance.RefreshLicense();
        }
        #endregion
    }
}
