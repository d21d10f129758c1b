/*
 * Code-behind for a panel whose single handler asks the shared exam window to set up its
 * variables.
 */
using Simulator.DataClasses;
using System.Windows;
using System.Windows.Controls;

namespace Simulator.Controls.Views.Exam_Details_Screen
{
    /// <summary>
    /// Interaction logic for ExamDetailsPanel.xaml
    /// </summary>
    public partial class ExamDetailsPanel : UserControl
    {
        public ExamDetailsPanel() => InitializeComponent();

        private void SetupButton_Click(object sender, RoutedEventArgs e)
        {
            // Same call that the configurator panel's button makes.
            ExamViewModel.Instance.Window.SetupVariables();
        }
    }
}
