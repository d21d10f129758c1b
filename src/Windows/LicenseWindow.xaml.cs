/*
 * Code-behind for the license window. Apply runs the demo license check and closes the window only
 * when the view model's license refresh reports success; Order opens the order page in the
 * browser. The title area drags the window, and the close button or Escape dismisses it.
 */
using System.Windows;


using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.Windows
{
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();

        }

        private void BtnApplyCode_Click(object sender, RoutedEventArgs e)
        {
            // The check runs first, then RefreshLicense decides whether to close; if it returns
            // false, the window stays open so the user can retry.
            ExamViewModel.Instance.Window.CheckDemoLicenseValid();
            if (ExamViewModel.Instance.RefreshLicense())
            {
                Close();
            }
        }

        private void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            DialogService.OpenUrl(Properties.Resources.UrlOrder);
        }


        #region Basic Popup
        private void HandleMainWindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging it with the mouse.
            this.DragMove();
        }

        private void closePopup_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window, the same as the close button.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
        #endregion
    }
}
