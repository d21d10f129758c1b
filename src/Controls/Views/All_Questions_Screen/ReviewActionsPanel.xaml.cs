using System.Windows;
using System.Windows.Controls;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.Controls.Views.All_Questions_Screen
{
    public partial class ReviewActionsPanel : UserControl
    {
        public ReviewActionsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the exam window to review all questions.
        /// </summary>
        private void lfb0c0d0da49133251566344c85128d88(object sender, RoutedEventArgs e)
        {
            ExamViewModel.Instance.Window.ReviewAll();
        }

        /// <summary>
        /// Ends review mode through the exam window.
        /// </summary>
        private void l468cdb1e16acbfaea3ed75db3d4872a8(object sender, RoutedEventArgs e)
        {
            ExamViewModel.Instance.Window.EndReview();
        }
    }
}
