/*
 * Builds a vertical stack of QuestionListView controls, one for each group of the ExamViewModel in
 * the data context. It takes SavedGroups in saved-session mode and ActiveGroups otherwise. Each
 * list's selection handler clears the selection in every other list, so at most one question is
 * highlighted across the whole stack. The mouse wheel scrolls the outer viewer instead of the
 * inner lists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Windows;
namespace Simulator.Controls.Views.All_Questions_Screen
{
    public partial class QuestionListsScroller : UserControl
    {
        public static App CurrentApp => (App)Application.Current;
        public QuestionListsScroller()
        {
            InitializeComponent();
        }

        #region Events
        private void QuestionStack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Each time the data context changes, the whole stack is rebuilt and the old list views
        /// are dropped.
        /// </summary>
        private void QuestionListsScroller_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ClearQuestionLists();
            LoadQuestionLists();
        }
        private void ClearQuestionLists()
        {
            QuestionStack.Children.Clear();
        }        
        private void LoadQuestionLists()
        {
            ClearQuestionLists();
            ExamViewModel data = DataContext as ExamViewModel;
            // A null ActiveGroups stops the load even in saved-session mode, where SavedGroups is
            // the collection used.
            if (data == null || data.ActiveGroups == null) return;
            if (data.UseSavedSessions)
            {
                foreach (var x in (DataContext as ExamViewModel).SavedGroups)
                {
                    QuestionListView l = new QuestionListView();
                    l.DataContext = x;
                    l.QuestionList.SelectionChanged += new SelectionChangedEventHandler(QuestionList_SelectionChanged);
                    // The list's Tag points back to its own view, so the selection handler can
                    // tell which view raised the event.
                    l.QuestionList.Tag = l;
                    QuestionStack.Children.Add(l);
                }
            }
            else
            {
                foreach (var x in (DataContext as ExamViewModel).ActiveGroups)
                {
                    QuestionListView l = new QuestionListView();
                    l.DataContext = x;
                    l.QuestionList.SelectionChanged += new SelectionChangedEventHandler(QuestionList_SelectionChanged);
                    l.QuestionList.Tag = l;
                    QuestionStack.Children.Add(l);
                }
            }
            
        }
        private void QuestionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing another list below sets its SelectedIndex to -1, which raises
            // SelectionChanged with no added items. Returning here stops that event from clearing
            // the other lists in turn.
            if (e.AddedItems.Count == 0) return;
            QuestionListView addedSender = ((sender as ListBox).Tag as QuestionListView);
            foreach (QuestionListView x in QuestionStack.Children)
            {
                if (addedSender != x)
                    x.QuestionList.SelectedIndex = -1;
            }
        }

        private void QuestionStack_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves the viewer by one line whatever its delta. Marking the event
            // handled keeps the inner lists from scrolling themselves.
            if (e.Delta < 0)
                QuestionScrollViewer.LineDown();   // Scroll Down
            else
                QuestionScrollViewer.LineUp();     // Scroll Up

            // Mark as handled so it stops bubbling up
            e.Handled = true;
        }
        #endregion
    }
}
