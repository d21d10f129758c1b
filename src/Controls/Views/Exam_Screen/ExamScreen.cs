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
        public static App CurrentApp => (App)Application.Current;

        public ExamScreen() => InitializeComponent();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MultipleChoicePanel.DataContext = null;
            SingleChoicePanel.DataContext = null;
            TrueFalsePanel.DataContext = null;
            MatchingPanel.DataContext = null;
            OrderingPanel.DataContext = null;
            EssayPanel.DataContext = null;

            // The panels' data contexts were all cleared above, so an old question is never left
            // bound. This early return skips the hiding below, so each panel keeps its previous
            // visibility with a null context.
            if (!(DataContext is ExamViewModel viewModel) ||
                viewModel.SelectedQuestion == null) return;

            // Hide every layout before showing one, so at most one panel is visible. A Kind
            // outside these six cases leaves all of them hidden.
            MultipleChoicePanel.Visibility = Visibility.Hidden;
            SingleChoicePanel.Visibility = Visibility.Hidden;
            TrueFalsePanel.Visibility = Visibility.Hidden;
            MatchingPanel.Visibility = Visibility.Hidden;
            OrderingPanel.Visibility = Visibility.Hidden;
            EssayPanel.Visibility = Visibility.Hidden;

            switch (viewModel.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    MultipleChoicePanel.DataContext = viewModel.SelectedQuestion;
                    // With saved sessions the solution area is shown as soon as the question
                    // loads. Otherwise it starts hidden.
                    if (viewModel.UseSavedSessions) MultipleChoicePanel.SetAnswerPanelVisible(true);
                    else MultipleChoicePanel.SetAnswerPanelVisible(false);
                    MultipleChoicePanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Secondary:
                    SingleChoicePanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) SingleChoicePanel.SetActionPanelVisible(true);
                    else SingleChoicePanel.SetActionPanelVisible(false);
                    SingleChoicePanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Tertiary:
                    TrueFalsePanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) TrueFalsePanel.UpdateResponseVisibility(true);
                    else TrueFalsePanel.UpdateResponseVisibility(false);
                    TrueFalsePanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Quaternary:
                    MatchingPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) MatchingPanel.UpdateAnswerVisibility(true);
                    else MatchingPanel.UpdateAnswerVisibility(false);
                    MatchingPanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Quinary:
                    OrderingPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) OrderingPanel.ToggleAnswerPanel(true);
                    else OrderingPanel.ToggleAnswerPanel(false);
                    OrderingPanel.Visibility = Visibility.Visible;
                    break;
                case ContentObjectKind.Senary:
                    EssayPanel.DataContext = viewModel.SelectedQuestion;
                    if (viewModel.UseSavedSessions) EssayPanel.ToggleToolbar(true);
                    else EssayPanel.ToggleToolbar(false);
                    EssayPanel.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Reports whether the solution area of the layout for the selected question's kind is
        /// visible. SelectedQuestion must not be null here.
        /// </summary>
        private bool IsSolutionVisible()
        {
            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    return MultipleChoicePanel.AnswerPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Secondary:
                    return SingleChoicePanel.ActionPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Tertiary:
                    return TrueFalsePanel.ResponsePanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Quaternary:
                    return MatchingPanel.OverlayPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Quinary:
                    return OrderingPanel.ResultPanel.Visibility == Visibility.Visible;
                case ContentObjectKind.Senary:
                    return EssayPanel.Toolbar.Visibility == Visibility.Visible;
                default:
                    return false;
            }
        }

        public void SaveUserAnswer()
        {
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    MultipleChoicePanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Secondary:
                    SingleChoicePanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Tertiary:
                    TrueFalsePanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Quaternary:
                    MatchingPanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Quinary:
                    OrderingPanel.readNewUserAnswer();
                    break;
                case ContentObjectKind.Senary:
                    EssayPanel.readNewUserAnswer();
                    break;
            }

            // The panel has already written its answer. The question's Comment is then copied onto
            // the matching attempt. When no attempt exists, nothing is stored.
            var result = ExamViewModel.Instance.CurrentSession.FindAttempt(ExamViewModel.Instance.SelectedQuestion.Id);
            if (result != null)
            {
                result.StudentName = ExamViewModel.Instance.SelectedQuestion.Comment;
                // The update is started without being awaited, so this method returns before the
                // store is written.
                SessionItemRepository.UpdateAsync(result);
            }
        }

        /// <summary>
        /// Clears only the panel for the current question's kind and saves nothing. The cleared
        /// state is stored on the next SaveUserAnswer.
        /// </summary>
        private void ResetAnswers()
        {
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    MultipleChoicePanel.ClearAnswers();
                    break;
                case ContentObjectKind.Secondary:
                    SingleChoicePanel.ClearAnswers();
                    break;
                case ContentObjectKind.Tertiary:
                    TrueFalsePanel.ClearAnswer();
                    break;
                case ContentObjectKind.Quaternary:
                    MatchingPanel.ClearAnswer();
                    break;
                case ContentObjectKind.Quinary:
                    OrderingPanel.ClearSelections();
                    break;
                case ContentObjectKind.Senary:
                    EssayPanel.ClearSelectedAnswers();
                    break;
            }
        }

        public void ClearCurrentAnswer(object sender, EventArgs e)
        {
            // This only acts on a locked exam that is not replaying saved sessions.
            if (!ExamViewModel.Instance.IsLocked ||
                ExamViewModel.Instance.UseSavedSessions) return;

            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            // Save first so the panel's current answer is stored before its solution area is
            // toggled.
            SaveUserAnswer();

            switch (ExamViewModel.Instance.SelectedQuestion.Kind)
            {
                case ContentObjectKind.Primary:
                    MultipleChoicePanel.SetAnswerPanelVisible(null);
                    break;
                case ContentObjectKind.Secondary:
                    SingleChoicePanel.SetActionPanelVisible(null);
                    break;
                case ContentObjectKind.Tertiary:
                    TrueFalsePanel.UpdateResponseVisibility(null);
                    break;
                case ContentObjectKind.Quaternary:
                    MatchingPanel.UpdateAnswerVisibility(null);
                    break;
                case ContentObjectKind.Quinary:
                    OrderingPanel.ToggleAnswerPanel(null);
                    break;
                case ContentObjectKind.Senary:
                    EssayPanel.ToggleToolbar(null);
                    break;
            }
        }

        /// <summary>
        /// Opens the calculator dialog.
        /// </summary>
        public void RequestHelp(object sender, EventArgs e) => DialogService.OpenCalculator();

        public void OpenDetailsWindow(object sender, EventArgs e)
        {
            var found =
                ExamViewModel.Instance.FindGroupContaining(ExamViewModel.Instance.SelectedQuestion);

            // Only questions inside a ContentGroup have a details window. For any other question
            // this does nothing.
            if (found is ContentGroup group)
            {
                // Save before the modal window opens, so the group shown includes the current
                // answer.
                SaveUserAnswer();

                var detailsWindow = new DetailsWindow2 { Owner = Application.Current.MainWindow };
                detailsWindow.ViewModel.LoadGroup(group);
                detailsWindow.ShowDialog();
            }
        }

        public void OnTimeLimitChanged(object sender, EventArgs e)
        {
            const int none = 0;
            // The lifted comparison is false when SelectedQuestion or Statistics is null, for
            // example 0 == null. Only a count of exactly 0 skips the refresh.
            if (none == ExamViewModel.Instance.SelectedQuestion?.Statistics?.ImageCount) return;

            SaveUserAnswer();
            ExamViewModel.Instance.Window.RefreshQuestion();
        }
        
        //Next Exercise
        public void OnPlayClicked(object sender, EventArgs e)
        {
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            SaveUserAnswer();

            double score =
                ExamViewModel.Instance.Config.IsReady
                    ? ExamViewModel.Instance.SelectedQuestion.CalculateScore()
                    : 1000;

            // In study mode the first press reveals the solution and the next press moves on;
            // elsewhere ClearCurrentAnswer shows nothing, so the press moves on at once.
            if (ExamViewModel.Instance.Config.IsReady &&
                ExamViewModel.Instance.Config.IsVisible &&
                ExamViewModel.Instance.IsLocked && !ExamViewModel.Instance.UseSavedSessions &&
                !IsSolutionVisible()) ClearCurrentAnswer(this, null);

            else
            {
                var question =
                    ExamViewModel.Instance.GetNextQuestion();
                // A null result means there is no next question, so the overview is shown.
                if (question != null)
                    ExamViewModel.Instance.Window
                        .ShowQuestion(question);
                else ExamViewModel.Instance.Window
                    .ShowOverview();
            }
        }

        //Previous Exercise
        public void OnResumeClicked(object sender, EventArgs e)
        {
            if (ExamViewModel.Instance.SelectedQuestion == null) return;

            SaveUserAnswer();

            var question = ExamViewModel.Instance.GetPreviousQuestion();
            // On the first question there is no previous one and the screen stays as it is.
            if (question != null)
                ExamViewModel.Instance.Window
                    .ShowQuestion(question);
        }

        //Reset All Answers
        public void OnResetClicked(object sender, EventArgs e)
        {
            // Saved sessions are read-only here.
            if (ExamViewModel.Instance.UseSavedSessions) return;
            // Yes is the default button. Only an explicit Yes goes on to clear.
            if (MessageBox.Show(Properties.Resources.TextResetAnswers, Properties.Resources.AppName, MessageBoxButton.YesNo,
                MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes) return;
            ResetAnswers();
        }

        public void OnHintClicked(object sender, EventArgs e)
        {
            // The section is picked from the question's kind, and Primary and Secondary share one
            // section. SelectedQuestion must not be null.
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

        public void OnStopClicked(object sender, EventArgs e)
        {
            // Save before leaving, because the overview replaces this screen.
            SaveUserAnswer();
            ExamViewModel.Instance.Window.ShowOverview();
        }

        public void OnNextClicked(object sender, EventArgs e) => ExamViewModel.Instance.Window.Finish();

        /// <summary>
        /// A letter or digit key picks an option of a choice question.
        /// </summary>
        public void SelectAnswerByKey(System.Windows.Input.Key key)
        {
            switch (ExamViewModel.Instance.SelectedQuestion?.Kind)
            {
                case ContentObjectKind.Primary:
                    MultipleChoicePanel.ProcessKeyPress(key);
                    break;
                case ContentObjectKind.Secondary:
                    SingleChoicePanel.SelectAnswerByKey(key);
                    break;
            }
        }
    }
}
