/*
 * Shows one group of questions as a list and takes its layout from the shared ExamViewModel. With
 * saved sessions it uses a practice-review or virtual-exam-review layout, depending on IsLocked.
 * Otherwise it uses the exam layout and gives the list keyboard focus. A double-click or Enter
 * opens the selected question in the main window, and a new group restores the highlight on the
 * view model's selected question.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.DataClasses;
namespace Simulator.Controls.Views.All_Questions_Screen
{
    public partial class QuestionListView : UserControl
    {
        public static App CurrentApp => (App)Application.Current;
        public QuestionListView()
        {
            InitializeComponent();
        }
        #region Events
        private void QuestionListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var contentGroup = DataContext as ContentGroup;
            var questionGroup = DataContext as QuestionGroup;
            // Any other data context, including null, leaves the template and the grid visibility
            // as they were.
            if (contentGroup == null && questionGroup == null) return;
            if (ExamViewModel.Instance.UseSavedSessions)
            {
                ExamGrid.Visibility = Visibility.Collapsed;
                if (ExamViewModel.Instance.IsLocked)
                {
                    // FindResource throws if a key is missing, so all three template keys must be
                    // in the resources this control can reach.
                    QuestionList.ItemTemplate = FindResource("listReviewPractive") as DataTemplate;
                    PracticeGrid.Visibility = Visibility.Visible;
                    VirtualExamGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    QuestionList.ItemTemplate = FindResource("listReviewVirtualExam") as DataTemplate;
                    PracticeGrid.Visibility = Visibility.Collapsed;
                    VirtualExamGrid.Visibility = Visibility.Visible;
                }
            }
            else
            {
                VirtualExamGrid.Visibility = Visibility.Collapsed;
                PracticeGrid.Visibility = Visibility.Collapsed;
                ExamGrid.Visibility = Visibility.Visible;
                QuestionList.ItemTemplate = FindResource("listExam") as DataTemplate;
                // Only the exam layout takes keyboard focus, so Enter in QuestionList_KeyUp works
                // at once without a click first.
                QuestionList.Focus();
                Keyboard.Focus(QuestionList);
            }
        }

        private void QuestionList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A selection that is not a Question, including no selection, is ignored.
            Question s = QuestionList.SelectedItem as Question;
            if (s != null)
            {
                ExamViewModel.Instance.Window.ShowQuestion(s);
            }
        }

        private void QuestionList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Question question = QuestionList.SelectedItem as Question;
                if (question != null)
                {
                    ExamViewModel.Instance.Window.ShowQuestion(question);
                }
            }
        }

        private void QuestionList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            QuestionGroup l = QuestionList.DataContext as QuestionGroup;
            if (l == null) return;
            // Only a QuestionGroup context restores the selection; with a ContentGroup nothing is
            // selected here.
            if (l.Answers.Contains(ExamViewModel.Instance.SelectedQuestion))
            {
                QuestionList.SelectedIndex = l.Answers.IndexOf(ExamViewModel.Instance.SelectedQuestion);
            }
        }
        #endregion
    }
}
