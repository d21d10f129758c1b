using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Windows;
using System.Windows;
using System.Windows.Controls;

namespace Simulator.Controls.Views.Exam_Details_Screen
{
    /// <summary>
    /// Interaction logic for ExamDetailsView.xaml
    /// </summary>
    public partial class ExamDetailsView : UserControl
    {
        public ExamDetailsView() => InitializeComponent();

        //Start Button
        private void StartButton_Click(object sender, RoutedEventArgs e) => ExamViewModel.Instance.Window.ActivateExamControl();
        /// <summary>
        /// Help opens the navigation window at the main interface section, not the new-session
        /// section that the configurator screen's help opens.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e) => DialogService.ShowInterfaceWindow(NavigationWindow.Section.MainInterface);
        private void OptionsButton_Click(object sender, RoutedEventArgs e) => DialogService.ShowOptionsWindow();
    }
}
