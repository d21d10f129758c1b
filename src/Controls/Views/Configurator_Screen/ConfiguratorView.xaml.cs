/*
 * Code-behind for the exam configuration screen: it fills the scope, range and time controls from
 * saved options, writes the user's choices back, and turns the chosen questions into the groups of
 * a new exam session. When the data context changes, saved options are loaded through ExamSnapshot
 * and shown. On begin, OnBeginExam sets the mode flags, SaveSettings stores the choices, and
 * BuildExam collects questions either from one set or from the whole course. Config on the shared
 * ExamViewModel carries the options between these steps, with Rank and Score holding the start and
 * end of the custom range. The radio and set-selection handlers keep the range boxes' limits in
 * step with the number of questions in scope.
 */
using Material.Icons;
using Microsoft.Win32;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Simulator.Controls.Views.Configurator_Screen
{
    /// <summary>
    /// Interaction logic for ConfiguratorView.xaml
    /// </summary>
    public partial class ConfiguratorView : UserControl
    {

        #region Properties
        /// <summary>
        /// Gives typed access to the running application by casting Application.Current to App; the
        /// cast throws if the current application is of another type.
        /// </summary>
        public static App CurrentApp
        {
            get { return (App)Application.Current; }
        }
        #endregion

        #region Constructors
        public ConfiguratorView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Reads from the ExamViewModel singleton rather than from the new DataContext value, so
        /// the screen shows whatever options LoadProgress restores into that singleton's Config.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ExamSnapshot snapshot = new ExamSnapshot();
            // Restores saved options into Config before any of them is read; the duration default,
            // radio choices and range values below all depend on these restored values.
            snapshot.LoadProgress(ExamViewModel.Instance.Config, ExamViewModel.Instance);
            // A positive course time limit always wins. Otherwise the saved duration, which
            // LoadProgress has put in Config, is used if positive, else 120 minutes.
            if (0 >= ExamViewModel.Instance.SelectedCourse.TimeLimitMinutes)
            {
                if (0 >= ExamViewModel.Instance.Config.DurationMinutes)
                {
                    ExamViewModel.Instance.Config.DurationMinutes = 120;
                }
            }
            else
            {
                ExamViewModel.Instance.Config.DurationMinutes = ExamViewModel.Instance.SelectedCourse.TimeLimitMinutes;
            }
            // SaveSettings clears SelectedQuestion outside set mode, so a null here reopens the
            // screen on all questions. The first entry of the course's Questions is still
            // preselected when there is one.
            if (ExamViewModel.Instance.Config.SelectedQuestion == null)
            {
                if (0 < ExamViewModel.Instance.SelectedCourse.Questions.Count)
                {
                    ExamViewModel.Instance.Config.SelectedQuestion = ExamViewModel.Instance.SelectedCourse.Questions[0];
                }
                AllQuestionsRadio.IsChecked = true;
            }
            else
            {
                BySetRadio.IsChecked = true;
            }
            // CountPoints gives the course-wide question count, which sizes the range boxes, the
            // radio label and the slider alike.
            int questionCount = ExamViewModel.Instance.SelectedCourse.CountPoints();
            AllQuestionsRadio.Content = "All questions from the entire file (" + questionCount + " questions)";
            // The start may go from 1 to count-1 and the end from 2 to count. With 50 questions
            // that is 1-49 and 2-50. The maximums go first: a minimum is clamped to the maximum.
            RangeStartBox.MaxValue = questionCount - 1;
            RangeEndBox.MaxValue = questionCount;
            RangeStartBox.MinValue = 1;
            RangeEndBox.MinValue = 2;
            // SaveSettings writes zero to both Rank and Score when the range boxes are disabled,
            // so only a pair of nonzero values reopens the custom range; Rank 0 with Score 20
            // falls back to the whole range.
            if (ExamViewModel.Instance.Config.Rank != 0 && ExamViewModel.Instance.Config.Score != 0)
            {
                CustomRangeRadio.IsChecked = true;
                RangeStartBox.Value = ExamViewModel.Instance.Config.Rank;
                RangeEndBox.Value = ExamViewModel.Instance.Config.Score;
            }
            else
            {
                // The default range spans the whole course, for example 1 to 50 with 50 questions.
                WholeRangeRadio.IsChecked = true;
                RangeStartBox.Value = 1;
                RangeEndBox.Value = questionCount;
            }
            slider.Maximum = questionCount;
        }
        public void OnStartClick(object sender, RoutedEventArgs e)
        {
            // Returns to the start screen without storing any of the choices made here.
            ExamViewModel.Instance.Window.ShowStartScreen();
        }
        private void OnBeginExam(object sender, EventArgs e)
        {
            // The review option counts only while its box is enabled, so a checked but disabled
            // box still stores false in Config.IsVisible.
            if (ReviewCheckBox.IsEnabled && ReviewCheckBox.IsChecked.Value)
                ExamViewModel.Instance.Config.IsVisible = true;
            else
                ExamViewModel.Instance.Config.IsVisible = false;

            // The two branches differ only in the view model's lock flag and the session mode.
            // UseSavedSessions is cleared before SaveSettings, which returns early while it is
            // set, so the choices get stored before the exam is built.
            if (PreparationCheckBox.IsChecked.Value == true)
            {
                ExamViewModel.Instance.IsLocked = true;
                ExamViewModel.Instance.UseSavedSessions = false;
                SaveSettings(ExamViewModel.Instance.Config);
                BuildExam(ExamSession.ExamMode.PreparationExam);
            }
            else if (PreparationCheckBox.IsChecked.Value == false)
            {
                ExamViewModel.Instance.IsLocked = false;
                ExamViewModel.Instance.UseSavedSessions = false;
                SaveSettings(ExamViewModel.Instance.Config);
                BuildExam(ExamSession.ExamMode.VirtualExam);
            }
        }
        /// <summary>
        /// Writes the screen's choices into the view model's Config and persists them with
        /// SaveProgress; nothing is stored when DataContext is not an ExamViewModel or saved
        /// sessions are in use.
        /// </summary>
        private void SaveSettings(ExamFile config)
        {
            ExamViewModel viewModel = this.DataContext as ExamViewModel;
            if (viewModel == null) return;
            if (viewModel.UseSavedSessions) return;
            // Outside set mode the set id and selected set are cleared, which makes
            // OnDataContextChanged reopen on all questions next time.
            if (false == BySetRadio.IsChecked.Value)
            {
                viewModel.Config.Id = Guid.Empty;
                viewModel.Config.SelectedQuestion = null;
            }
            // The range is kept only while both boxes are enabled; otherwise zeros are stored,
            // which OnDataContextChanged reads as the whole range.
            if (RangeStartBox.IsEnabled && RangeEndBox.IsEnabled)
            {
                viewModel.Config.Rank = RangeStartBox.Value;
                viewModel.Config.Score = RangeEndBox.Value;
            }
            else
            {
                viewModel.Config.Rank = 0;
                viewModel.Config.Score = 0;
            }
            ExamSnapshot snapshot = new ExamSnapshot();
            snapshot.SaveProgress(viewModel.Config, viewModel.SelectedCourse);
        }
        /// <summary>
        /// Builds the exam's groups from the saved options and the screen, then shuffles, caps,
        /// numbers and resets the questions, and starts the session when at least one remains. A
        /// question is taken either because its section is selected (whole range) or because its
        /// running position lies in the range, never by both tests.
        /// </summary>
        private void BuildExam(ExamSession.ExamMode mode)
        {
            ExamViewModel viewModel = this.DataContext as ExamViewModel;
            if (viewModel == null) return;
            if (viewModel.SavedGroups != null) viewModel.SavedGroups.Clear();
            // position is a 1-based counter over every question visited, carried across groups and
            // the loose-question set, so the range applies to the whole traversal order rather
            // than to each group separately.
            int position = 1;
            // Min and Max allow a reversed range: Rank 30 with Score 10 selects positions 10
            // through 30, both ends included.
            int rangeStart = Math.Min(viewModel.Config.Rank, viewModel.Config.Score);
            int rangeEnd = Math.Max(viewModel.Config.Rank, viewModel.Config.Score);
            bool useRange = false;
            bool wholeRange = WholeRangeRadio.IsChecked.Value;
            // Negative bounds are raised to zero before the range is taken again; Rank -3 with
            // Score 8 becomes 0 to 8, which in effect means positions 1 to 8.
            if (false == wholeRange)
            {
                if (0 > viewModel.Config.Rank) viewModel.Config.Rank = 0;
                if (0 > viewModel.Config.Score) viewModel.Config.Score = 0;
                rangeStart = Math.Min(viewModel.Config.Rank, viewModel.Config.Score);
                rangeEnd = Math.Max(viewModel.Config.Rank, viewModel.Config.Score);
                useRange = true;
            }
            ObservableCollection<object> groups = new ObservableCollection<object>();
            // In set mode only the set chosen in SetComboBox is used; with none selected, groups
            // stays empty and the no-questions message follows.
            if (true == BySetRadio.IsChecked.Value)
            {
                Assessment assessment = SetComboBox.SelectedItem as Assessment;
                if (assessment != null)
                {
                    foreach (object item in assessment.Items)
                    {
                        // Groups whose IsShown is false are skipped entirely and do not advance
                        // position, so range numbers count only questions in shown groups.
                        if ((item as QuestionGroup).IsShown)
                        {
                            // ContentGroup is tested before QuestionGroup so a content group is
                            // copied through its own constructor rather than rebuilt as a plain
                            // group holding only the title.
                            if (item is ContentGroup)
                            {
                                ContentGroup contentGroup = new ContentGroup(item as ContentGroup);
                                foreach (Question question in (item as QuestionGroup).Answers)
                                {
                                    if (wholeRange)
                                    {
                                        // In whole-range mode a question is kept only when its
                                        // section is found among the course Attachments and is
                                        // selected; a question whose section is not listed there
                                        // is dropped.
                                        ExamSection section = viewModel.SelectedCourse.Attachments.FirstOrDefault(x => x.Id == question.Section.Id);
                                        if (section != null && section.IsSelected) contentGroup.Answers.Add(question);
                                    }
                                    else
                                    {
                                        bool include = true;
                                        if (useRange)
                                        {
                                            if (rangeStart > position || position > rangeEnd)
                                                include = false;
                                        }
                                        if (include) contentGroup.Answers.Add(question);
                                    }
                                    position += 1;
                                }
                                // Unlike the whole-course branch, set-mode groups are added even
                                // when no question passed the filter.
                                groups.Add(contentGroup);
                            }
                            else if (item is QuestionGroup)
                            {
                                QuestionGroup questionGroup = null;
                                QuestionGroup newGroup = new QuestionGroup();
                                newGroup.Title = (item as QuestionGroup).Title;
                                questionGroup = newGroup;
                                foreach (Question question in (item as QuestionGroup).Answers)
                                {
                                    if (wholeRange)
                                    {
                                        ExamSection section = viewModel.SelectedCourse.Attachments.FirstOrDefault(x => x.Id == question.Section.Id);
                                        if (section != null && section.IsSelected) questionGroup.Answers.Add(question);
                                    }
                                    else
                                    {
                                        bool include = true;
                                        if (useRange)
                                        {
                                            if (rangeStart > position || position > rangeEnd)
                                                include = false;
                                        }
                                        if (include) questionGroup.Answers.Add(question);
                                    }
                                    position += 1;
                                }
                                groups.Add(questionGroup);
                            }
                        }
                    }
                    // Questions held directly by the set, outside any group, are numbered after
                    // all grouped questions, so with 20 grouped questions the first loose one is
                    // position 21.
                    if (0 < assessment.Questions.Count)
                    {
                        QuestionGroup setGroup = new QuestionGroup()
                        {
                            Title = "Question Set"
                        };
                        foreach (Question question in assessment.Questions)
                        {
                            if (wholeRange)
                            {
                                ExamSection section = viewModel.SelectedCourse.Attachments.FirstOrDefault(x => x.Id == question.Section.Id);
                                if (section != null && section.IsSelected) setGroup.Answers.Add(question);
                            }
                            else
                            {
                                bool include = true;
                                if (useRange)
                                {
                                    if (rangeStart > position || position > rangeEnd)
                                        include = false;
                                }
                                if (include) setGroup.Answers.Add(question);
                            }
                            position += 1;
                        }
                        groups.Add(setGroup);
                    }
                }
            }
            else
            {
                // Without a set, every assessment in the course is walked in order, and each
                // group's copy is kept only if it ends up with at least one question.
                foreach (Assessment assessment in viewModel.SelectedCourse.Questions)
                {
                    foreach (object item in assessment.Items)
                    {
                        if (item is ContentGroup)
                        {
                            ContentGroup groupCopy = (item as ContentGroup).Copy();
                            foreach (Question question in (item as ContentGroup).Answers)
                            {
                                if (wholeRange)
                                {
                                    ExamSection section = viewModel.SelectedCourse.Attachments.FirstOrDefault(x => x.Id == question.Section.Id);
                                    if (section != null && section.IsSelected) groupCopy.Answers.Add(question);
                                }
                                else
                                {
                                    bool include = true;
                                    if (useRange)
                                    {
                                        if (rangeStart > position || position > rangeEnd)
                                            include = false;
                                    }
                                    if (include) groupCopy.Answers.Add(question);
                                }
                                position += 1;
                            }
                            if (0 < groupCopy.Answers.Count) groups.Add(groupCopy);
                        }
                        else if (item is QuestionGroup)
                        {
                            QuestionGroup groupCopy = (item as QuestionGroup).Copy();
                            foreach (Question question in (item as QuestionGroup).Answers)
                            {
                                if (wholeRange)
                                {
                                    ExamSection section = viewModel.SelectedCourse.Attachments.FirstOrDefault(x => x.Id == question.Section.Id);
                                    if (section != null && section.IsSelected) groupCopy.Answers.Add(question);
                                }
                                else
                                {
                                    bool include = true;
                                    if (useRange)
                                    {
                                        if (rangeStart > position || position > rangeEnd)
                                            include = false;
                                    }
                                    if (include) groupCopy.Answers.Add(question);
                                }
                                position += 1;
                            }
                            if (0 < groupCopy.Answers.Count) groups.Add(groupCopy);
                        }
                    }
                }
                // Loose questions of all assessments go into one trailing set after every grouped
                // question of the course, so they take the highest positions: with two assessments
                // of 10 grouped and 5 loose questions each, the grouped ones are 1 to 20 and the
                // loose ones 21 to 30.
                QuestionGroup setGroup = new QuestionGroup()
                {
                    Title = "Question Set"
                };
                foreach (Assessment assessment in viewModel.SelectedCourse.Questions)
                {
                    foreach (Question question in assessment.Questions)
                    {
                        if (wholeRange)
                        {
                            ExamSection section = viewModel.SelectedCourse.Attachments.FirstOrDefault(x => x.Id == question.Section.Id);
                            if (section != null && section.IsSelected) setGroup.Answers.Add(question);
                        }
                        else
                        {
                            bool include = true;
                            if (useRange)
                            {
                                if (rangeStart > position || position > rangeEnd)
                                    include = false;
                            }
                            if (include) setGroup.Answers.Add(question);
                        }
                        position += 1;
                    }
                }
                if (0 < setGroup.Answers.Count) groups.Add(setGroup);
            }
            viewModel.ActiveGroups = groups;
            // Config.IsLocked reorders the questions within each group; it is a different flag
            // from the view model's IsLocked set in OnBeginExam.
            if (viewModel.Config.IsLocked)
            {
                foreach (QuestionGroup group in viewModel.ActiveGroups)
                {
                    group.ShuffleAnswers();
                }
            }
            // IsHidden shuffles each question's own answers, skipping questions with one answer or
            // none.
            if (viewModel.Config.IsHidden)
            {
                foreach (QuestionGroup group in viewModel.ActiveGroups)
                {
                    foreach (Question question in group.Answers)
                    {
                        if (1 < question.Answers.Count) question.ShuffleAnswers();
                    }
                }
            }
            // IsArchived caps the total at WarningMinutes questions, counted across groups in
            // order. Each group is walked from its end so RemoveAt leaves the unvisited indices
            // valid, which also means a group crossing the cap keeps its last questions: with a
            // cap of 12 and groups of 10 and 5, the first keeps all 10 and the second keeps its
            // last two.
            if (viewModel.Config.IsArchived)
            {
                int limitCount = 0;
                foreach (QuestionGroup group in viewModel.ActiveGroups)
                {
                    for (int i = group.Answers.Count - 1; i >= 0; i--)
                    {
                        limitCount += 1;
                        if (limitCount > viewModel.Config.WarningMinutes) group.Answers.RemoveAt(i);
                    }
                }
            }
            viewModel.PruneActiveGroups();
            // The time-limit switch is kept with the options, which retake and resume read.
            viewModel.Config.IsEnabled = TimeLimitCheckBox.IsChecked.Value;
            // No timer runs for a session that has no question.
            if (TimeLimitCheckBox.IsChecked.Value && 0 < viewModel.CountQuestions())
            {
                // The typed minutes are raised to at least 5, so "3" gives 5 and "45" gives 45.
                // The value is written to the course, where OnDataContextChanged later takes it as
                // the duration.
                int minutes = ValueConverter.StringToInt(TimeLimitTextBox.Text);
                ExamViewModel.Instance.SelectedCourse.TimeLimitMinutes = 5 > minutes ? 5 : minutes;
                ExamViewModel.Instance.Progress.Remaining = TimeSpan.FromMinutes(ExamViewModel.Instance.SelectedCourse.TimeLimitMinutes);
                ExamViewModel.Instance.Progress.Start();
            }
            // Tags number the questions from 1 across all groups after shuffling and capping, so
            // they follow the final order; answers, feedback and marks left from an earlier run
            // are cleared at the same time.
            int tagNumber = 1;
            foreach (QuestionGroup group in viewModel.ActiveGroups)
            {
                foreach (Question question in group.Answers)
                {
                    question.UserAnswer = "";
                    question.Tag = (tagNumber++).ToString();
                    question.Feedback = "";
                    question.IsMarked = false;
                }
            }
            if (0 < viewModel.CountQuestions())
            {
                foreach (object item in viewModel.ActiveGroups) (item as QuestionGroup).ClearAnswers();
                // The session receives the ids of the remaining questions, the title typed on the
                // screen, the chosen mode and a snapshot of the current options and course.
                viewModel.StartSession(viewModel.SelectedExam, ExamViewModel.Instance.SelectedCourse, viewModel.GetQuestionIds(), TitleTextBox.Text, mode, new ExamSnapshot(viewModel.Config, viewModel.SelectedCourse));
                viewModel.Attempts = viewModel.CountQuestions();
                viewModel.Window.ShowExam();
            }
            else
            {
                // Reached when a missing set, the filters or the cap left no question; no session
                // starts and the exam view is not shown.
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// Resets the range limits to the whole course when all questions are chosen, matching what
        /// OnDataContextChanged sets.
        /// </summary>
        private void OnAllQuestionsChecked(object sender, RoutedEventArgs e)
        {
            ExamViewModel viewModel = this.DataContext as ExamViewModel;
            if (viewModel == null) return;
            int questionCount = viewModel.SelectedCourse.CountPoints();
            RangeStartBox.MaxValue = questionCount - 1;
            RangeEndBox.MaxValue = questionCount;
            RangeStartBox.MinValue = 1;
            RangeEndBox.MinValue = 2;
        }
        /// <summary>
        /// Sizes the range limits to the chosen set's own question count; nothing changes unless
        /// the set radio is checked and both a view model and a selected set exist.
        /// </summary>
        private void OnBySetChecked(object sender, RoutedEventArgs e)
        {
            if (BySetRadio.IsChecked.Value == true)
            {
                ExamViewModel viewModel = this.DataContext as ExamViewModel;
                if (viewModel == null) return;
                Assessment assessment = SetComboBox.SelectedItem as Assessment;
                if (assessment == null) return;
                int questionCount = assessment.CountQuestions();
                RangeStartBox.MaxValue = questionCount - 1;
                RangeEndBox.MaxValue = questionCount;
                RangeStartBox.MinValue = 1;
                RangeEndBox.MinValue = 2;
            }
        }
        /// <summary>
        /// Lets a new set choice resize the range limits; passing null for the event arguments
        /// works because OnBySetChecked never reads them.
        /// </summary>
        private void OnSetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnBySetChecked(this, null);
        }
        #endregion
    }
}
