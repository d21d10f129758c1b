/*
 * Renders one multiple-choice Question, bound as the DataContext, as the question's HTML plus one
 * ExamFlagView per answer, titled with the character at the same position in
 * ExamViewModel.Instance.HeaderText. Checking or unchecking any option rebuilds the question's
 * UserAnswer (titles) and StoredAnswer (answer notes) from all the checkboxes and writes
 * StoredAnswer to the current session's attempt through SessionItemRepository. Keys are mapped to
 * titles to pick options. An action panel shows hints and, when the exam is locked, the result and
 * explanation sections and markers on the right answers. The grid arrangement follows the app's
 * layout setting and is reapplied on change while the control is loaded.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Repos;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// Interaction logic for MultipleChoiceView.xaml
    /// </summary>
    public partial class MultipleChoiceView : UserControl
    {
        public MultipleChoiceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole view for the new question, discarding the previous answer views
        /// together with their handlers.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs before the null check, so the layout is set even when the DataContext is not a
            // Question.
            ApplyLayout();

            Question vm = DataContext as Question;

            if (vm == null) return;

            if (ExamViewModel.Instance.IsLocked)
                ActionPanel.Visibility = Visibility.Visible;
            else
                ActionPanel.Visibility = Visibility.Collapsed;

            AnswerStack.Children.Clear();
            // HeaderText must have at least as many characters as there are answers, or the
            // indexing below throws.
            for (int i = 0; i < vm.Answers.Count; i++)
            {
                ExamFlagView radioButtonAndIndex = new ExamFlagView();
                radioButtonAndIndex.DataContext = vm.Answers[i];
                radioButtonAndIndex.TitleText.Text = ExamViewModel.Instance.HeaderText[i].ToString();
                radioButtonAndIndex.DocumentViewer.Document = XamlTextHelper.HtmlToDocument(vm.Answers[i].Answer);

                // The checkbox is set before the Checked and Unchecked handlers are attached, so
                // restoring a saved selection does not re-save the answer. A UserAnswer of "AC"
                // checks the options titled A and C.
                radioButtonAndIndex.FlagCheckBox.IsChecked = vm.UserAnswer.Contains(radioButtonAndIndex.TitleText.Text);

                radioButtonAndIndex.FlagCheckBox.Checked += Rbn_Checked;
                radioButtonAndIndex.FlagCheckBox.Unchecked += Rbn_Checked;

                AnswerStack.Children.Add(radioButtonAndIndex);
            }

            QuestionViewer.Document = XamlTextHelper.HtmlToDocument(vm.QuestionHtml);
            // The template part may be missing, for example before the template is applied, hence
            // the null-conditional call.
            var scrollViewer = QuestionViewer.Template.FindName("PART_ContentHost", QuestionViewer) as ScrollViewer;
            scrollViewer?.ScrollToHome();
        }

        /// <summary>
        /// The layout event is static and would keep referencing this control, so the handler is
        /// attached only while the control is loaded and removed in Unloaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged += AppSettings_LayoutChanged;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged -= AppSettings_LayoutChanged;
        }

        private void AppSettings_LayoutChanged(object sender, EventArgs e)
        {
            ApplyLayout();
        }

        /// <summary>
        /// Horizontal puts the question in row 0 across three columns and the answers in row 2
        /// below it. Vertical puts the question over three rows and the answers in column 2 beside
        /// it. Both branches set the same properties, so switching back and forth gives the same
        /// result each time.
        /// </summary>
        public void ApplyLayout()
        {
            if (AppSettings.GetInstance().Layout == AppSettings.LayoutDirection.Horizontal)
            {
                Grid.SetRow(QuestionViewer, 0);
                Grid.SetColumnSpan(QuestionViewer, 3);
                Grid.SetRowSpan(QuestionViewer, 1);
                TopSplitter.Visibility = Visibility.Visible;
                BottomSplitter.Visibility = Visibility.Collapsed;
                Grid.SetRow(ContentScroller, 2);
                Grid.SetColumn(ContentScroller, 0);
                Grid.SetColumnSpan(ContentScroller, 3);
                Grid.SetRowSpan(ContentScroller, 1);
                Grid.SetRow(AnswerBorder, 2);
                Grid.SetColumn(AnswerBorder, 0);
                Grid.SetColumnSpan(AnswerBorder, 3);
                Grid.SetRowSpan(AnswerBorder, 1);
                QuestionViewer.Margin = new Thickness(50, 0, 10, 0);
                ContentScroller.Margin = new Thickness(50, 0, 10, 0);
            }
            else
            {
                Grid.SetRow(QuestionViewer, 0);
                Grid.SetColumnSpan(QuestionViewer, 1);
                Grid.SetRowSpan(QuestionViewer, 3);
                TopSplitter.Visibility = Visibility.Collapsed;
                BottomSplitter.Visibility = Visibility.Visible;
                Grid.SetRow(ContentScroller, 0);
                Grid.SetColumn(ContentScroller, 2);
                Grid.SetColumnSpan(ContentScroller, 1);
                Grid.SetRowSpan(ContentScroller, 3);
                Grid.SetRow(AnswerBorder, 0);
                Grid.SetColumn(AnswerBorder, 2);
                Grid.SetColumnSpan(AnswerBorder, 1);
                Grid.SetRowSpan(AnswerBorder, 3);
                QuestionViewer.Margin = new Thickness(20, 0, 0, 0);
                ContentScroller.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked, so every change to any option saves the full
        /// selection again.
        /// </summary>
        private void Rbn_Checked(object sender, RoutedEventArgs e)
        {
            Question vm = DataContext as Question;
            if (vm != null)
            {
                readNewUserAnswer();

                if (ActionPanel.Visibility == Visibility.Visible)
                {
                    ActionPanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// Finds and retrieves a specific answer option based on its associated text identifier
        /// from the currently displayed question options within the user interface.
        /// </summary>
        /// <param name="text">The text identifier of the answer option to retrieve.</param>
        /// <returns>The matching answer option if found, otherwise <see langword="null"/>.</returns>
        public ExamFlagView FindAnswer(string text)
        {
            // Every child is assumed to be an ExamFlagView, and the first one whose title matches
            // is returned.
            foreach (ExamFlagView _ in AnswerStack.Children)
            {
                if (_.TitleText.Text == text) return _;
            }
            return null;
        }

        /// <summary>
        /// Digits 1 to 9 on the top row or the number pad map to the titles A to I, and letter keys
        /// map to their own title. For example, NumPad3 and C both select "C". A key with no
        /// matching title, or any other key, does nothing.
        /// </summary>
        internal void SelectAnswerByKey(Key key)
        {
            Question vm = DataContext as Question;
            if (vm == null) return;

            ExamFlagView rbn = null;
            switch (key)
            {
                case Key.D1:
                case Key.A:
                case Key.NumPad1:
                    rbn = FindAnswer("A");
                    break;
                case Key.D2:
                case Key.B:
                case Key.NumPad2:
                    rbn = FindAnswer("B");
                    break;
                case Key.D3:
                case Key.C:
                case Key.NumPad3:
                    rbn = FindAnswer("C");
                    break;
                case Key.D4:
                case Key.D:
                case Key.NumPad4:
                    rbn = FindAnswer("D");
                    break;
                case Key.D5:
                case Key.E:
                case Key.NumPad5:
                    rbn = FindAnswer("E");
                    break;
                case Key.D6:
                case Key.F:
                case Key.NumPad6:
                    rbn = FindAnswer("F");
                    break;
                case Key.D7:
                case Key.G:
                case Key.NumPad7:
                    rbn = FindAnswer("G");
                    break;
                case Key.D8:
                case Key.H:
                case Key.NumPad8:
                    rbn = FindAnswer("H");
                    break;
                case Key.D9:
                case Key.I:
                case Key.NumPad9:
                    rbn = FindAnswer("I");
                    break;
                case Key.J:
                    rbn = FindAnswer("J");
                    break;
                case Key.K:
                    rbn = FindAnswer("K");
                    break;
                case Key.L:
                    rbn = FindAnswer("L");
                    break;
                case Key.M:
                    rbn = FindAnswer("M");
                    break;
                case Key.N:
                    rbn = FindAnswer("N");
                    break;
                case Key.O:
                    rbn = FindAnswer("O");
                    break;
                case Key.P:
                    rbn = FindAnswer("P");
                    break;
                case Key.Q:
                    rbn = FindAnswer("Q");
                    break;
                case Key.R:
                    rbn = FindAnswer("R");
                    break;
                case Key.S:
                    rbn = FindAnswer("S");
                    break;
                case Key.T:
                    rbn = FindAnswer("T");
                    break;
                case Key.U:
                    rbn = FindAnswer("U");
                    break;
                case Key.V:
                    rbn = FindAnswer("V");
                    break;
                case Key.W:
                    rbn = FindAnswer("W");
                    break;
                case Key.X:
                    rbn = FindAnswer("X");
                    break;
                case Key.Y:
                    rbn = FindAnswer("Y");
                    break;
                case Key.Z:
                    rbn = FindAnswer("Z");
                    break;
                default:
                    break;
            }

            if (rbn != null)
            {
                rbn.HandleActionClick(this, null);
            }
        }

        /// <summary>
        /// Null toggles the panel, showing it if it is collapsed and hiding it otherwise. True or
        /// false forces that state.
        /// </summary>
        internal void SetActionPanelVisible(bool? visible = null)
        {
            bool vis = ActionPanel.Visibility == Visibility.Collapsed;
            if (visible.HasValue) vis = visible.Value;
            if (vis)
            {
                Question vm = DataContext as Question;
                // Without a question the panel is left unchanged.
                if (vm == null) return;

                ActionPanel.Visibility = Visibility.Visible;
                ActionPanel.RefreshHint();

                //show the message
                if (ExamViewModel.Instance.IsLocked)
                {
                    ActionPanel.ResultHeader.Visibility = Visibility.Visible;
                    ActionPanel.CorrectAnswer.Visibility = Visibility.Visible;
                    ActionPanel.Explanation.Visibility = Visibility.Visible;
                    ActionPanel.ExplanationHeader.Visibility = Visibility.Visible;
                    ActionPanel.CommentPanel.Visibility = Visibility.Visible;
                    foreach (ExamFlagView _ in AnswerStack.Children)
                    {
                        // Marks each option whose title appears in RightAnswers so the correct
                        // choices stand out in locked mode.
                        if (vm.RightAnswers.Contains(_.TitleText.Text))
                            _.SetPlaceholderVisibility(true);
                        else
                            _.SetPlaceholderVisibility(false);
                    }
                }
                else
                {
                    ActionPanel.CommentPanel.Visibility = Visibility.Collapsed;
                    ActionPanel.ResultHeader.Visibility = Visibility.Collapsed;
                    ActionPanel.CorrectAnswer.Visibility = Visibility.Collapsed;
                    ActionPanel.Explanation.Visibility = Visibility.Collapsed;
                    ActionPanel.ExplanationHeader.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // When saved sessions are in use, hiding is skipped entirely and the panel and
                // option borders stay as they are.
                if (!ExamViewModel.Instance.UseSavedSessions)
                {
                    ActionPanel.Visibility = Visibility.Collapsed;
                    //hide the message one, it will reset the buttons color by default
                    foreach (ExamFlagView _ in AnswerStack.Children)
                    {
                        _.HideBorders();
                    }
                }
            }
        }

        /// <summary>
        /// Subtracting dy means a positive dy scrolls up. For example, an offset of 300 with dy 40
        /// scrolls to 260.
        /// </summary>
        private void QuestionViewer_ScrollRequested(object sender, double dy)
        {
            ContentScroller.ScrollToVerticalOffset(ContentScroller.VerticalOffset - dy);
        }

        /// <summary>
        /// Rebuilds both strings from scratch in display order, so with options A and C checked
        /// UserAnswer becomes "AC". StoredAnswer becomes the two answers' notes joined together.
        /// Using IndexOf relies on the children being added in the same order as vm.Answers, which
        /// the DataContextChanged handler does.
        /// </summary>
        public void readNewUserAnswer()
        {
            Question vm = DataContext as Question;

            if (vm != null)
            {
                vm.UserAnswer = "";
                vm.StoredAnswer = "";
                foreach (ExamFlagView _ in AnswerStack.Children)
                {
                    if (_.FlagCheckBox.IsChecked.Value)
                    {
                        vm.UserAnswer += ExamViewModel.Instance.HeaderText[AnswerStack.Children.IndexOf(_)].ToString();

                        vm.StoredAnswer += vm.Answers[AnswerStack.Children.IndexOf(_)].Note;
                    }
                }

                //update the vm to save the answers in the session
                updateSessionItem();
            }
        }

        /// <summary>
        /// Unchecking a box that was checked raises Unchecked, which runs Rbn_Checked and saves the
        /// answer again. The explicit save below also covers the case where nothing was checked.
        /// </summary>
        internal void ClearAnswers()
        {
            Question vm = DataContext as Question;

            if (vm != null)
            {
                vm.UserAnswer = "";
                vm.StoredAnswer = "";

                //unselect all
                foreach (ExamFlagView _ in AnswerStack.Children)
                {
                    _.FlagCheckBox.IsChecked = false;
                }

                //update the vm to save the answers in the session
                updateSessionItem();

                //update the message
                if (ActionPanel.Visibility == Visibility.Visible)
                {
                    ActionPanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// Only StoredAnswer is written to the attempt, and nothing is saved if the current session
        /// has no attempt for this question's Id.
        /// </summary>
        private void updateSessionItem()
        {
            Question vm = DataContext as Question;

            if (vm != null)
            {
                ExamAttempt sessionItem = ExamViewModel.Instance.CurrentSession.FindAttempt(vm.Id);
                if (sessionItem != null)
                {
                    sessionItem.Answer = vm.StoredAnswer;
                    // The update is not awaited, so this method returns before the save finishes.
                    SessionItemRepository.UpdateAsync(sessionItem);
                }
            }
        }

        private void QuestionViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only plain Ctrl counts, not Ctrl with Shift. Marking the preview event handled stops
            // Ctrl+wheel from reaching the viewer's own wheel handling.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }
    }
}
