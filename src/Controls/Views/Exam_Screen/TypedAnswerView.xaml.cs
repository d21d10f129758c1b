/*
 * A question view that shows a question's HTML in a read-only viewer beside a free-text answer
 * box, and stores typed text back into the session. When the data context changes to a Question,
 * the layout is reapplied and the box, viewer and response panel are reloaded. Each text change
 * copies the answer onto the Question and then onto the matching ExamAttempt, which is passed to
 * SessionItemRepository.UpdateAsync. Two grid arrangements are chosen by AppSettings and follow
 * its LayoutChanged event for as long as the control is loaded. The response panel's parts are
 * shown or hidden depending on ExamViewModel.Instance.IsLocked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.Repos;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// Content Panel control.
    /// </summary>
    public partial class TypedAnswerView : UserControl
    {
        #region Constructor

        public TypedAnswerView()
        {
            this.InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Runs on every question change. The layout is reapplied first, then the answer box and
        /// the response panel are loaded from the new Question. Any other data context leaves them
        /// as they were.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs before the type check, so a data context that is not a Question still gets the
            // current arrangement.
            this.ApplyLayout();

            Question od = DataContext as Question;
            if (od != null)
            {
                // Updates the Answer Control
                ResponsePanel.Visibility = ExamViewModel.Instance.IsLocked ? Visibility.Visible : Visibility.Collapsed;
                AnswerBox.Text = od.UserAnswer;
                // Editing is blocked whenever ExamViewModel reports UseSavedSessions.
                AnswerBox.IsReadOnly = ExamViewModel.Instance.UseSavedSessions;

                QuestionViewer.Document = XamlTextHelper.HtmlToDocument(od.QuestionHtml);
                // Scrolls the Content to the Beginning
                ScrollViewer sv = QuestionViewer.Template.FindName("PART_ContentHost", QuestionViewer) as ScrollViewer;
                // The template part may be missing or of another type, in which case the cast
                // yields null and the scroll is skipped.
                sv?.ScrollToHome();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // LayoutChanged is a static event. Pairing this subscription with the removal in
            // OnUnloaded keeps it from calling into the control, or holding on to it, after it
            // leaves the tree.
            AppSettings.LayoutChanged += this.AppSettings_LayoutChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged -= this.AppSettings_LayoutChanged;
        }

        private void AppSettings_LayoutChanged(object sender, EventArgs e)
        {
            this.ApplyLayout();
        }

        /// <summary>
        /// Rearranges the view according to the current layout.
        /// </summary>
        public void ApplyLayout()
        {
            // In Horizontal mode, the question fills row 0 across three columns and the answer
            // sits below it in row 2, with TopSplitter shown. Otherwise both span three rows and
            // the answer moves to column 2, side by side with the question, with BottomSplitter
            // shown.
            if (AppSettings.GetInstance().Layout == AppSettings.LayoutDirection.Horizontal)
            {
                Grid.SetRow(this.QuestionViewer, 0);
                Grid.SetColumnSpan(this.QuestionViewer, 3);
                Grid.SetRowSpan(this.QuestionViewer, 1);

                this.TopSplitter.Visibility = Visibility.Visible;
                this.BottomSplitter.Visibility = Visibility.Collapsed;

                Grid.SetRow(this.AnswerScrollViewer, 2);
                Grid.SetColumn(this.AnswerScrollViewer, 0);
                Grid.SetColumnSpan(this.AnswerScrollViewer, 3);
                Grid.SetRowSpan(this.AnswerScrollViewer, 1);

                Grid.SetRow(this.AnswerBorder, 2);
                Grid.SetColumn(this.AnswerBorder, 0);
                Grid.SetColumnSpan(this.AnswerBorder, 3);
                Grid.SetRowSpan(this.AnswerBorder, 1);

                this.QuestionViewer.Margin = new Thickness(50, 0, 10, 0);
                this.AnswerScrollViewer.Margin = new Thickness(50, 0, 10, 0);
            }
            else
            {
                Grid.SetRow(this.QuestionViewer, 0);
                Grid.SetColumnSpan(this.QuestionViewer, 1);
                Grid.SetRowSpan(this.QuestionViewer, 3);

                this.TopSplitter.Visibility = Visibility.Collapsed;
                this.BottomSplitter.Visibility = Visibility.Visible;

                Grid.SetRow(this.AnswerScrollViewer, 0);
                Grid.SetColumn(this.AnswerScrollViewer, 2);
                Grid.SetColumnSpan(this.AnswerScrollViewer, 1);
                Grid.SetRowSpan(this.AnswerScrollViewer, 3);

                Grid.SetRow(this.AnswerBorder, 0);
                Grid.SetColumn(this.AnswerBorder, 2);
                Grid.SetColumnSpan(this.AnswerBorder, 1);
                Grid.SetRowSpan(this.AnswerBorder, 3);

                this.QuestionViewer.Margin = new Thickness(20, 0, 0, 0);
                this.AnswerScrollViewer.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Synchronizes the response panel with the data context.
        /// </summary>
        internal void UpdateResponseVisibility(bool? force = null)
        {
            // With no argument, this toggles: a collapsed panel is shown and a visible one is
            // hidden. A value in force replaces the toggle, so UpdateResponseVisibility(true) on a
            // visible panel shows it again and refreshes its hint.
            bool refresh = (ResponsePanel.Visibility == Visibility.Collapsed); 
            if (force.HasValue) refresh = force.Value;

            if (refresh)
            {
                Question od = this.DataContext as Question;
                // Leaves everything untouched when the context is not a Question, even when force
                // is true.
                if (od == null) return;

                ResponsePanel.Visibility = Visibility.Visible;
                ResponsePanel.RefreshHint();

                // Only a locked exam reveals the result, correct answer, explanation and comments.
                // Otherwise these five parts are collapsed, and the panel stays visible with only
                // its refreshed hint.
                if (ExamViewModel.Instance.IsLocked)
                {
                    ResponsePanel.ResultHeader.Visibility = Visibility.Visible;
                    ResponsePanel.CorrectAnswer.Visibility = Visibility.Visible;
                    ResponsePanel.Explanation.Visibility = Visibility.Visible;
                    ResponsePanel.ExplanationHeader.Visibility = Visibility.Visible;
                    ResponsePanel.CommentPanel.Visibility = Visibility.Visible;
                }
                else 
                {
                    ResponsePanel.CommentPanel.Visibility = Visibility.Collapsed;
                    ResponsePanel.ResultHeader.Visibility = Visibility.Collapsed;
                    ResponsePanel.CorrectAnswer.Visibility = Visibility.Collapsed;
                    ResponsePanel.Explanation.Visibility = Visibility.Collapsed;
                    ResponsePanel.ExplanationHeader.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // While saved sessions are in use, a visible panel is never hidden by this path.
                if (!ExamViewModel.Instance.UseSavedSessions)
                {
                    ResponsePanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void onContentKeyUp(object sender, TextChangedEventArgs e)
        {
            Question od = DataContext as Question;
            if (od != null)
            {
                // Runs on every text change, not only on key release, so each edit copies the
                // answer and may issue a repository update.
                readNewUserAnswer();

                if (ResponsePanel.Visibility == Visibility.Visible)
                {
                    ResponsePanel.RefreshHint();
                }
            }
        }

        private void answerBox_ManualScroll(object sender, double e)
        {
            // The value is subtracted from the current offset, so a positive delta scrolls up. For
            // example, an offset of 120 and a delta of 40 give 80.
            AnswerScrollViewer.ScrollToVerticalOffset(AnswerScrollViewer.VerticalOffset - e);
        }

        /// <summary>
        /// Reads the new answer into the data context.
        /// </summary>
        internal void readNewUserAnswer()
        {
            Question od = DataContext as Question;
            if (od != null)
            {
                // UserAnswer and StoredAnswer always receive the same text.
                od.UserAnswer = AnswerBox.Text;
                // updateSessionItem reads UserAnswer, so both fields must be set before it runs.
                od.StoredAnswer = AnswerBox.Text;
                updateSessionItem();
            }
        }

        /// <summary>
        /// Deletes the answer in the current screen.
        /// </summary>
        internal void ClearAnswer()
        {
            Question od = DataContext as Question;
            if (od != null)
            {
                od.UserAnswer = "";
                od.StoredAnswer = "";
                // The box is cleared after the Question's fields, so any text-change handling that
                // follows sees an already empty answer.
                AnswerBox.Text = "";
                updateSessionItem();

                if (ResponsePanel.Visibility == Visibility.Visible)
                {
                    ResponsePanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// Updates the current session item with the data in the answer.
        /// </summary>
        private void updateSessionItem()
        {
            Question od = DataContext as Question;
            if (od != null)
            {
                // When no attempt matches the question id, the answer stays only on the Question
                // and nothing is stored.
                ExamAttempt sessionItem = ExamViewModel.Instance.CurrentSession.FindAttempt(od.Id);
                if (sessionItem != null)
                {
                    sessionItem.Answer = od.UserAnswer;
                    // Only the attempt's Answer is written here. The marked flag is written by the
                    // options panel's flag handler.
                    SessionItemRepository.UpdateAsync(sessionItem);
                }
            }
        }

        /// <summary>
        /// Blocks mouse wheel input while Ctrl is held.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The equality test matches Ctrl alone, so Ctrl+Shift with the wheel is not blocked.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Handling the tunneling preview event also stops the bubbling MouseWheel from
                // reaching child controls, such as the scroll viewers.
                e.Handled = true;
            }
        }
    }
}
