/*
 * Toolbar for the all-questions screen whose two buttons only hand off to DialogService. Help
 * opens the interface window at the ListOfAllQuestions section, and settings opens the options
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Windows;
namespace Simulator.Controls.Views.All_Questions_Screen
{
    public partial class AllQuestionsToolbar : UserControl
    {
        public AllQuestionsToolbar()
        {
            InitializeComponent();
        }
        
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            DialogService.ShowInterfaceWindow(NavigationWindow.Section.ListOfAllQuestions);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            DialogService.ShowOptionsWindow();
        }
    }
}
