/*
 * Score-screen view whose handlers start a new round of an exam from results held in the shared
 * ExamViewModel.Instance. The retake handlers remove unwanted questions from ActiveGroups in
 * place, prune, call RetakeExam to reshuffle, restart the timer and reset each question, then
 * clear answers and reload the window with UseSavedSessions false. The ...Types handlers leave
 * ActiveGroups untouched, build a fresh SavedGroups list from chosen questions and reload with
 * UseSavedSessions true. btnRetakeMistakes shows a four-choice dialog and routes to one retake
 * handler. When no question is left, each path shows a message instead of reloading.
 */
using Simulator.DataClasses;
using Simulator.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Simulator.Controls.Views.Exam_Score_Screen
{
    public partial class ExamScoreView : UserControl
    {
        public ExamScoreView()
        {
            InitializeComponent();
        }

        private void ExamScoreView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the control's DataContext rather than e.NewValue; any DataContext that is not
            // an ExamViewModel leaves IsBusy unchanged.
            var DC = DataContext as ExamViewModel;

            if (DC != null)
                DC.IsBusy = false;
        }

        #region Retake

        /// <summary>
        /// Keeps only questions that were answered and score below 1000, then restarts them. The
        /// filters read UserAnswer, Score and IsMarked, so they must run before RetakeExam resets
        /// those fields.
        /// </summary>
        private void btnRetakeAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (object group in ExamViewModel.Instance.ActiveGroups)
            {
                // A question is dropped if it scored 1000 or more, or has a null or empty
                // UserAnswer. ToList takes a snapshot first, so Remove does not change the
                // sequence still being enumerated.
                var questionsToRemove = (group as QuestionGroup).Answers.Where(x => x.Score >= 1000 || string.IsNullOrEmpty(x.UserAnswer)).ToList();
                foreach (Question questionToRemove in questionsToRemove) (group as QuestionGroup).Answers.Remove(questionToRemove);
            }

            // Pruning runs after every group has been filtered, so a group can end up with no
            // questions left before RetakeExam sees the groups.
            ExamViewModel.Instance.PruneActiveGroups();
            RetakeExam();
            // The count is taken after RetakeExam has run, so a filter that removed every question
            // lands in the message branch and no reload happens.
            if (0 < ExamViewModel.Instance.CountQuestions())
            {
                foreach (object group in ExamViewModel.Instance.ActiveGroups) (group as QuestionGroup).ClearAnswers();
                // Attempts is set to the number of questions that survived the filter, e.g. 2
                // questions kept from group A and 1 from B gives 3.
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = false;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void btnRetakeIncorrect_Click(object sender, RoutedEventArgs e)
        {
            foreach (object group in ExamViewModel.Instance.ActiveGroups)
            {
                // Keeps only questions whose trimmed UserAnswer is empty, so an answer made only
                // of spaces still counts as unanswered and stays.
                var questionsToRemove = (group as QuestionGroup).Answers.Where(x => !string.IsNullOrEmpty(x.UserAnswer.Trim())).ToList();
                foreach (Question questionToRemove in questionsToRemove) (group as QuestionGroup).Answers.Remove(questionToRemove);
            }

            ExamViewModel.Instance.PruneActiveGroups();
            RetakeExam();
            if (0 < ExamViewModel.Instance.CountQuestions())
            {
                // Same finish as the other retake handlers: answers cleared per group, Attempts
                // set, saved sessions turned off, then the window reloads.
                foreach (object group in ExamViewModel.Instance.ActiveGroups) (group as QuestionGroup).ClearAnswers();
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = false;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Keeps only questions with IsMarked set. This is the flag RetakeExam later clears.
        /// </summary>
        private void btnRetakeMarked_Click(object sender, RoutedEventArgs e)
        {
            foreach (object group in ExamViewModel.Instance.ActiveGroups)
            {
                // Questions with IsMarked false are removed. The ToList snapshot lets Remove run
                // safely.
                var questionsToRemove = (group as QuestionGroup).Answers.Where(x => !x.IsMarked).ToList();
                foreach (Question questionToRemove in questionsToRemove) (group as QuestionGroup).Answers.Remove(questionToRemove);
            }

            ExamViewModel.Instance.PruneActiveGroups();
            RetakeExam();
            if (0 < ExamViewModel.Instance.CountQuestions())
            {
                foreach (object group in ExamViewModel.Instance.ActiveGroups) (group as QuestionGroup).ClearAnswers();
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = false;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void btnRetakeAllQuestions_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other retake handlers, nothing is removed first, so every active question
            // is reset and asked again.
            RetakeExam();
            if (0 < ExamViewModel.Instance.CountQuestions())
            {
                foreach (object group in ExamViewModel.Instance.ActiveGroups) (group as QuestionGroup).ClearAnswers();
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = false;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Shared by all four retake handlers. It must run after their filters, and it only touches
        /// questions still in ActiveGroups.
        /// </summary>
        private void RetakeExam()
        {
            //Randomize Question Order
            if (ExamViewModel.Instance.Config.IsLocked)
            {
                // With Config.IsLocked set, each group reorders its own question list. Questions
                // never move between groups.
                foreach (QuestionGroup grp in ExamViewModel.Instance.ActiveGroups)
                {
                    grp.ShuffleAnswers();
                }
            }

            //Randomize Answers
            if (ExamViewModel.Instance.Config.IsHidden)
            {
                foreach (QuestionGroup grp in ExamViewModel.Instance.ActiveGroups)
                {
                    foreach (Question mod in grp.Answers)
                    {
                        // Questions with one answer or none are skipped, since there is nothing to
                        // reorder.
                        if (1 < mod.Answers.Count) mod.ShuffleAnswers();
                    }
                }
            }

            //Check TimeLimit Timer
            if (ExamViewModel.Instance.Config.IsEnabled && 0 < ExamViewModel.Instance.CountQuestions())
            {
                int ExamDuration = ExamViewModel.Instance.Config.DurationMinutes;
                // Clamps the limit to at least 5 minutes: DurationMinutes 3 gives 5, while 90
                // stays 90. The clamped value is written to SelectedCourse before Remaining is
                // built from it.
                ExamViewModel.Instance.SelectedCourse.TimeLimitMinutes = 5 > ExamDuration ? 5 : ExamDuration;
                ExamViewModel.Instance.Progress.Remaining = TimeSpan.FromMinutes(ExamViewModel.Instance.SelectedCourse.TimeLimitMinutes);
                ExamViewModel.Instance.Progress.Start();
            }

            //Initialize Value
            ExamViewModel.Instance.ExamStartedAt = DateTime.Now;
            // Tags number the questions in one run across all groups, starting at 1. A group of 2
            // followed by a group of 3 gives "1","2" and then "3","4","5".
            int i = 1;
            foreach (QuestionGroup grp in ExamViewModel.Instance.ActiveGroups)
            {
                foreach (Question obj in grp.Answers)
                {
                    obj.UserAnswer = "";
                    obj.Tag = (i++).ToString();
                    obj.Feedback = "";
                    // Clearing IsMarked here is why the marked filter has to run before this
                    // method.
                    obj.IsMarked = false;
                }
            }
        }

        private void btnAllTypes_Click(object sender, RoutedEventArgs e)
        {
            // SavedGroups is created on first use, then emptied, so each click starts from an
            // empty list.
            if (ExamViewModel.Instance.SavedGroups == null) ExamViewModel.Instance.SavedGroups = new ObservableCollection<Object>();
            ExamViewModel.Instance.SavedGroups.Clear();

            foreach (Object obj in ExamViewModel.Instance.ActiveGroups)
            {
                // ContentGroup is tested before QuestionGroup, so a ContentGroup item goes through
                // the copy constructor rather than the plain path that copies only Title.
                if (obj is ContentGroup)
                {
                    ContentGroup grp = new ContentGroup(obj as ContentGroup);

                    // Keeps answered questions whose score does not round to 1000. With
                    // Math.Round's default to-even rounding, 999.6 and 999.5 both round to 1000
                    // and are left out, while 999.4 rounds to 999 and is kept.
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        if (1000 != Math.Round(quesMod.CalculateScore(), 0) && !string.IsNullOrEmpty(quesMod.UserAnswer)) grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
                else if (obj is QuestionGroup)
                {
                    // A new group is created that carries only the source Title; questions are
                    // then added from the source group's Answers.
                    QuestionGroup grp = new QuestionGroup();
                    grp.Title = (obj as QuestionGroup).Title;
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        if (1000 != Math.Round(quesMod.CalculateScore(), 0) && !string.IsNullOrEmpty(quesMod.UserAnswer)) grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
            }

            // Pruning runs once, after every group has been added, and the count check below uses
            // the pruned saved list.
            ExamViewModel.Instance.PruneSavedGroups();

            // The test counts SavedGroups questions, while Attempts on the next line takes
            // CountQuestions.
            if (0 < ExamViewModel.Instance.CountSavedQuestions())
            {
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                // Set true here, unlike the retake handlers. OnCloseRequested sets it back to
                // false.
                ExamViewModel.Instance.UseSavedSessions = true;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void btnCorrectTypes_Click(object sender, RoutedEventArgs e)
        {
            if (ExamViewModel.Instance.SavedGroups == null) ExamViewModel.Instance.SavedGroups = new ObservableCollection<Object>();
            ExamViewModel.Instance.SavedGroups.Clear();

            foreach (Object obj in ExamViewModel.Instance.ActiveGroups)
            {
                if (obj is ContentGroup)
                {
                    ContentGroup grp = new ContentGroup(obj as ContentGroup);
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        if (quesMod.IsEmptyAnswer()) grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
                else if (obj is QuestionGroup)
                {
                    QuestionGroup grp = new QuestionGroup();
                    grp.Title = (obj as QuestionGroup).Title;
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        if (quesMod.IsEmptyAnswer()) grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
            }

            ExamViewModel.Instance.PruneSavedGroups();

            if (0 < ExamViewModel.Instance.CountSavedQuestions())
            {
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = true;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Selects the questions with IsMarked set.
        /// </summary>
        private void btnIncorrectTypes_Click(object sender, RoutedEventArgs e)
        {
            if (ExamViewModel.Instance.SavedGroups == null) ExamViewModel.Instance.SavedGroups = new ObservableCollection<Object>();
            ExamViewModel.Instance.SavedGroups.Clear();

            foreach (Object obj in ExamViewModel.Instance.ActiveGroups)
            {
                if (obj is ContentGroup)
                {
                    ContentGroup grp = new ContentGroup(obj as ContentGroup);
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        if (quesMod.IsMarked) grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
                else if (obj is QuestionGroup)
                {
                    QuestionGroup grp = new QuestionGroup();
                    grp.Title = (obj as QuestionGroup).Title;
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        if (quesMod.IsMarked) grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
            }

            ExamViewModel.Instance.PruneSavedGroups();

            if (0 < ExamViewModel.Instance.CountSavedQuestions())
            {
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = true;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void btnQuestionTypes_Click(object sender, RoutedEventArgs e)
        {
            if (ExamViewModel.Instance.SavedGroups == null) ExamViewModel.Instance.SavedGroups = new ObservableCollection<Object>();
            ExamViewModel.Instance.SavedGroups.Clear();

            foreach (Object obj in ExamViewModel.Instance.ActiveGroups)
            {
                if (obj is ContentGroup)
                {
                    ContentGroup grp = new ContentGroup(obj as ContentGroup);
                    // Every question is copied, with no filter, so the saved list matches
                    // ActiveGroups apart from what PruneSavedGroups drops.
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
                else if (obj is QuestionGroup)
                {
                    QuestionGroup grp = new QuestionGroup();
                    grp.Title = (obj as QuestionGroup).Title;
                    foreach (Question quesMod in (obj as QuestionGroup).Answers)
                        grp.Answers.Add(quesMod);
                    ExamViewModel.Instance.SavedGroups.Add(grp);
                }
            }

            ExamViewModel.Instance.PruneSavedGroups();

            if (0 < ExamViewModel.Instance.CountSavedQuestions())
            {
                ExamViewModel.Instance.Attempts = ExamViewModel.Instance.CountQuestions();
                ExamViewModel.Instance.UseSavedSessions = true;
                ExamViewModel.Instance.Window.ReloadEvent();
            }
            else
            {
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void btnRetakeMistakes_Click(object sender, System.EventArgs e)
        {
            int incompleteQuestionsCount = ExamViewModel.Instance.Statistics.IncompleteCount;
            int incorrectQuestionsCount = ExamViewModel.Instance.Statistics.IncorrectCount;
            int markedQuestionsCount = ExamViewModel.Instance.Statistics.MarkedCount;
            // Each option text is a resource label followed by its count in parentheses, and the
            // array order fixes the button indexes 0 to 3 used below.
            var options = new string[] { Properties.Resources.Text_IncompleteQuestions + " (" + incompleteQuestionsCount + ")", Properties.Resources.Text_IncorrectQuestions + " (" + incorrectQuestionsCount + ")",
                Properties.Resources.Text_MarkedQuestions + " (" + markedQuestionsCount + ")", Properties.Resources.Text_AllQuestions + " (" + ExamViewModel.Instance.Statistics.QuestionCount + ")" };

            ChoiceDialog optionsQuestion = new ChoiceDialog(ExamViewModel.Instance.Window, Properties.Resources.Question_RetakeExam, Properties.Resources.Question_RetakeExamMore, options);

            // Options with a zero count are disabled, so the dialog cannot start a retake with
            // nothing to ask. The all-questions option at index 3 is never disabled.
            if (incompleteQuestionsCount == 0)
            {
                optionsQuestion.DisableButton(0);
            }

            if (incorrectQuestionsCount == 0)
            {
                optionsQuestion.DisableButton(1);
            }

            if (markedQuestionsCount == 0)
            {
                optionsQuestion.DisableButton(2);
            }

            // Nothing happens unless ShowDialog returns true.
            if (optionsQuestion.ShowDialog().Value)
            {
                switch (optionsQuestion.SelectedIndex)
                {
                    case 0:
                        // Index 0, the incomplete option, runs the handler that keeps only
                        // unanswered questions.
                        btnRetakeIncorrect_Click(this, null);
                        break;
                    case 1:
                        // Index 1, the incorrect option, runs the handler that keeps answered
                        // questions scoring below 1000.
                        btnRetakeAll_Click(this, null);
                        break;
                    // Index 2 (marked) keeps the IsMarked questions.
                    case 2:
                        btnRetakeMarked_Click(this, null);
                        break;
                    case 3:
                        // Index 3 resets every active question without filtering.
                        btnRetakeAllQuestions_Click(this, null);
                        break;
                }
            }
        }

        #endregion

        private void OnCloseRequested(object sender, EventArgs e)
        {
            // Turning saved sessions off before hiding the dialog means a later reload works from
            // ActiveGroups again, not from a SavedGroups list built by a ...Types handler.
            ExamViewModel.Instance.UseSavedSessions = false;
            ExamViewModel.Instance.Window.HideAppMessageDialog();
        }
    }
}
