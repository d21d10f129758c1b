/*
 * Code-behind for an exam screen that holds one answer panel per question kind and sends each
 * action to the panel that matches the selected question's Kind. When the DataContext changes, the
 * selected question is bound to its panel, only that panel is shown, and its solution area is set
 * from UseSavedSessions. The button handlers read the shared ExamViewModel.Instance rather than
 * the DataContext. Most handlers that leave, refresh or cover the question call SaveUserAnswer
 * first. That call has the panel write its answer, then copies it onto the session attempt and
 * persists it.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Windows;
using System.Windows;
using System.Windows.Controls;
using System;
using Simulator.Properties;
using Simulator.Repos;

namespace Simulator.Controls.Views.Exam_Screen
{
    public partial class ExamScreen
    {
        /// <summary>
        /// The hard cast throws InvalidCastException if Application.Current is not an App.
        /// </summary>
        public static App CurrentApp => (App)Application.Current;

        public ExamScreen() => InitializeComponent();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every panel is unbound before the type check, so an early return still leaves no
            // panel holding the previous question. On that early return the panels keep whatever
            // Visibility they had before.
            SingleChoicePanel.DataContext = null;
            MultipleChoicePanel.DataContext = null;
            TypedAnswerPanel.DataContext = null;
            PointPanel.DataContext = null;
            AreaSelectionPanel.DataContext = null;
            DragAndDropPanel.DataContext = null;

            if (!(DataContext is ExamViewModel viewModel) ||
                viewModel.SelectedQuestion == null) return;

            // All panels are hidden before the switch, so at most one is visible afterwards. A
            // Kind that matches no case leaves all six hidden.
            SingleChoicePanel.Visibility = Visibility.Hidden;
            MultipleChoicePanel.Visibility = Visibility.Hidden;
            TypedAnswerPanel.Visibility = Visibility.Hidden;
            PointPanel.Visibility = Visibility.Hidden;
            AreaSelectionPanel.Visibility = Visibility.Hidden;
            DragAndDropPanel.Visibility = Visibility.Hidden;

            switch (viewModel.SelectedQuestion.Kind)
            {
                // Each case passes UseSavedSessions as a plain true or false to set the panel's
                // solution area. ToggleSolution passes null to the same methods instead.
                case ContentObjectKind.Primary:
                    SingleChoicePanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) SingleChoicePanel.SetAnswerPanelVisible(true);
                    else SingleChoicePanel.SetAnswerPanelVisible(false);
                    SingleChoicePanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Secondary:
                    MultipleChoicePanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) MultipleChoicePanel.SetActionPanelVisible(true);
                    else MultipleChoicePanel.SetActionPanelVisible(false);
                    MultipleChoicePanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Tertiary:
                    TypedAnswerPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) TypedAnswerPanel.UpdateResponseVisibility(true);
                    else TypedAnswerPanel.UpdateResponseVisibility(false);
                    TypedAnswerPanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Quaternary:
                    PointPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) PointPanel.UpdateAnswerVisibility(true);
                    else PointPanel.UpdateAnswerVisibility(false);
                    PointPanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Quinary:
                    AreaSelectionPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) AreaSelectionPanel.ToggleAnswerPanel(true);
                    else AreaSelectionPanel.ToggleAnswerPanel(false);
                    AreaSelectionPanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Senary:
                    DragAndDropPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) DragAndDropPanel.ToggleSolutionPanel(true);
                    else DragAndDropPanel.ToggleSolutionPanel(false);
                    DragAndDropPanel.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// This reads ExamViewModel.Instance instead of the DataContext and dereferences
        /// SelectedQuestion without a null check. Its only caller checks for null first.
        /// </summary>
        private bool IsSolutionVisible()
        {
            // Each kind reports whether its own solution element is visible. For example, a
            // Quaternary question checks PointPanel.OverlayPanel. An unknown kind counts as not
            // visible.
            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    return SingleChoicePanel.AnswerPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Secondary:
                    return MultipleChoicePanel.ActionPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Tertiary:
                    return TypedAnswerPanel.ResponsePanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Quaternary:
                    return PointPanel.OverlayPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Quinary:
                    return AreaSelectionPanel.ResultPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Senary:
                    return DragAndDropPanel.SolutionPanel.Visibility == Visibility.Visible;
                default:
                    return false;
            }
        }

        public void SaveUserAnswer()
        {
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            // Only the panel for the current kind is asked to read its answer. With no matching
            // case nothing is read, but the attempt below is still updated from StoredAnswer.
            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    SingleChoicePanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Secondary:
                    MultipleChoicePanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Tertiary:
                    TypedAnswerPanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Quaternary:
                    PointPanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Quinary:
                    AreaSelectionPanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Senary:
                    DragAndDropPanel.readNewUserAnswer();
                    break;
            }

            // The panel has already written its answer. The question's StoredAnswer is then copied onto
            // the matching attempt. When no attempt exists, nothing is stored.
            var result = ExamViewModel.Instance.CurrentSession.FindAttempt(ExamViewModel.Instance.SelectedQuestion.Id);
            if (result != null)
            {
                result.Answer = ExamViewModel.Instance.SelectedQuestion.StoredAnswer;
                // The returned task is not awaited, so SaveUserAnswer returns without waiting for
                // the update.
                SessionItemRepository.UpdateAsync(result);
            }
        }

        /// <summary>
        /// Only the panel of the selected question is cleared. Nothing here writes to the session
        /// attempt, so the cleared state reaches storage on the next SaveUserAnswer.
        /// </summary>
        private void ResetAnswers()
        {
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    SingleChoicePanel.ClearAnswers();
                    break;
                case ContentObjectKind.Secondary:
                    MultipleChoicePanel.ClearAnswers();
                    break;
                case ContentObjectKind.Tertiary:
                    TypedAnswerPanel.ClearAnswer();
                    break;
                case ContentObjectKind.Quaternary:
                    PointPanel.ClearAnswer();
                    break;
                case ContentObjectKind.Quinary:
                    AreaSelectionPanel.ClearSelections();
                    break;
                case ContentObjectKind.Senary:
                    DragAndDropPanel.ClearSelectedAnswers();
                    break;
            }
        }

        public void ToggleSolution(object sender, EventArgs e)
        {
            // The solution can only be toggled when the exam is locked and saved sessions are off.
            // In saved-session mode, OnDataContextChanged has already set the solution state.
            if (!ExamViewModel.Instance.IsLocked ||
                ExamViewModel.Instance.UseSavedSessions) return;

            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            // The answer is saved before the solution area changes, so the stored answer is the
            // one given before any solution is shown.
            SaveUserAnswer();

            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    SingleChoicePanel.SetAnswerPanelVisible(null);
                    break;
                case ContentObjectKind.Secondary:
                    MultipleChoicePanel.SetActionPanelVisible(null);
                    break;
                case ContentObjectKind.Tertiary:
                    TypedAnswerPanel.UpdateResponseVisibility(null);
                    break;
                case ContentObjectKind.Quaternary:
                    PointPanel.UpdateAnswerVisibility(null);
                    break;
                case ContentObjectKind.Quinary:
                    AreaSelectionPanel.ToggleAnswerPanel(null);
                    break;
                case ContentObjectKind.Senary:
                    DragAndDropPanel.ToggleSolutionPanel(null);
                    break;
            }
        }

        public void OpenCalculator(object sender, EventArgs e) => DialogService.OpenCalculator();

        public void OpenDetailsWindow(object sender, EventArgs e)
        {
            // FindGroupContaining's result is used only when it is a ContentGroup. Otherwise
            // nothing is saved and no window opens.
            var found =
                ExamViewModel.Instance.FindGroupContaining(ExamViewModel.Instance.SelectedQuestion);

            if (found is ContentGroup group)
            {
                // The answer is saved before the modal window, because ShowDialog blocks this
                // handler until the case study window closes.
                SaveUserAnswer();

                // Setting the owner to the main window ties the dialog to it while it is open.
                var caseStudyWindow = new CaseStudyWindow { Owner = Application.Current.MainWindow };
                caseStudyWindow.ViewModel.LoadGroup(group);
                caseStudyWindow.ShowDialog();
            }
        }

        public void OnExhibitsClicked(object sender, EventArgs e)
        {
            const int none = 0;
            // The lifted comparison is false when SelectedQuestion or Exhibits is null, for
            // example 0 == null. Only a count of exactly 0 skips the refresh.
            if (none == ExamViewModel.Instance.SelectedQuestion?.Exhibits?.ImageCount) return;

            // The answer is saved before RefreshQuestion, so the stored answer is current when the
            // question is drawn again.
            SaveUserAnswer();
            ExamViewModel.Instance.Window.RefreshQuestion();
        }
        
        //Next Exercise
        public void OnNextQuestionClicked(object sender, EventArgs e)
        {
            // This guard also covers IsSolutionVisible in the condition below. That method
            // dereferences SelectedQuestion, and && reaches it only after all the other checks
            // pass.
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            SaveUserAnswer();

            double score =
                ExamViewModel.Instance.Config.IsReady
                    ? ExamViewModel.Instance.SelectedQuestion.CalculateScore()
                    : 1000;

            // In study mode the first press reveals the solution and the next press moves on;
            // elsewhere ToggleSolution shows nothing, so the press moves on at once.
            if (ExamViewModel.Instance.Config.IsReady &&
                ExamViewModel.Instance.Config.IsVisible &&
                ExamViewModel.Instance.IsLocked && !ExamViewModel.Instance.UseSavedSessions &&
                !IsSolutionVisible()) ToggleSolution(this, null);

            else
            {
                // A null next question means the end of the list, so the overview is shown
                // instead.
                var question =
                    ExamViewModel.Instance.GetNextQuestion();
                if (question != null)
                    ExamViewModel.Instance.Window
                        .ShowQuestion(question);
                else ExamViewModel.Instance.Window
                    .ShowOverview();
            }
        }

        //Previous Exercise
        public void OnPreviousQuestionClicked(object sender, EventArgs e)
        {
            // The answer is saved even when there is no previous question, in which case the
            // screen stays where it is.
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            SaveUserAnswer();

            var question = ExamViewModel.Instance.GetPreviousQuestion();
            // Unlike the next button, a null result here changes nothing on screen.
            if (question != null)
                ExamViewModel.Instance.Window
                    .ShowQuestion(question);
        }

        //Reset All Answers
        public void OnResetClicked(object sender, EventArgs e)
        {
            // Resetting is blocked in saved-session mode, the same mode in which ToggleSolution
            // does nothing.
            if (ExamViewModel.Instance.UseSavedSessions) return;
            // Yes is the default button. Any other result, including closing the box, cancels the
            // reset.
            if (MessageBox.Show(Properties.Resources.TextResetAnswers, Properties.Resources.AppName, MessageBoxButton.YesNo,
                MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes) return;
            ResetAnswers();
        }

        public void OnHelpClicked(object sender, EventArgs e)
        {
            // SelectedQuestion is dereferenced without a null check here. Primary and Secondary
            // share one help section, and an unmatched kind opens nothing.
            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                case ContentObjectKind.Secondary:
                    DialogService.ShowInterfaceWindow(NavigationWindow
                        .Section.MultipleChoice);
                    break;
                case ContentObjectKind.Tertiary:
                    DialogService.ShowInterfaceWindow(NavigationWindow
                        .Section.Feedback);
                    break;
                case ContentObjectKind.Quaternary:
                    DialogService.ShowInterfaceWindow(NavigationWindow
                        .Section.Settings);
                    break;
                case ContentObjectKind.Quinary:
                    DialogService.ShowInterfaceWindow(NavigationWindow
                        .Section.Help);
                    break;
                case ContentObjectKind.Senary:
                    DialogService.ShowInterfaceWindow(NavigationWindow
                        .Section.Credits);
                    break;
            }
        }

        public void OnAllQuestionsClicked(object sender, EventArgs e)
        {
            // The answer is saved unconditionally, so a null SelectedQuestion falls to
            // SaveUserAnswer's own guard.
            SaveUserAnswer();
            ExamViewModel.Instance.Window.ShowOverview();
        }

        public void OnFinishClicked(object sender, EventArgs e) => ExamViewModel.Instance.Window.Finish();

        /// <summary>
        /// A letter or digit key picks an option of a choice question.
        /// </summary>
        public void SelectAnswerByKey(System.Windows.Input.Key key)
        {
            // The null-conditional makes a missing question give a null Kind, which matches no
            // case. Key presses are forwarded only for Primary and Secondary questions, and the
            // other kinds ignore them.
            switch (ExamViewModel.Instance.SelectedQuestion?.Kind)
            {
                case ContentObjectKind.Primary:
                    // The single-choice panel takes the key through ProcessKeyPress, while the
                    // multiple-choice panel uses SelectAnswerByKey.
                    SingleChoicePanel.ProcessKeyPress(key);
                    break;
                case ContentObjectKind.Secondary:
                    MultipleChoicePanel.SelectAnswerByKey(key);
                    break;
            }
        }
    }
}
