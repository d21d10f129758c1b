/*
 * Panel with two buttons that pass straight to the exam window held by ExamViewModel. One starts a
 * review of all questions and the other ends the review.
 */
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

        private void ReviewButton_Click(object sender, RoutedEventArgs e)
        {
            ExamViewModel.Instance.Window.ReviewAll();
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            ExamViewModel.Instance.Window.EndReview();
        }
    }
}
