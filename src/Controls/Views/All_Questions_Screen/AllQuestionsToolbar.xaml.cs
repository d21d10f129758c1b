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
        
        /// <summary>
        /// Opens the interface window at the ListOfAllQuestions section.
        /// </summary>
        private void l0cff2f3db482a9f746e82bb721cca7d5(object sender, RoutedEventArgs e)
        {
            DialogService.ShowInterfaceWindow(NavigationWindow.Section.ListOfAllQuestions);
        }

        /// <summary>
        /// Opens the options window.
        /// </summary>
        private void l8029a0d82a633b5575623de4b1e4a4cd(object sender, RoutedEventArgs e)
        {
            DialogService.ShowOptionsWindow();
        }
    }
}
