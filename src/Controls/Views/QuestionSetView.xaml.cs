/*
 * Rebuilds the question list of a resumed exam session when the control's DataContext becomes an
 * ExamViewModel. It deserializes the session's stored Params JSON into a snapshot and applies the
 * config and course to it. It then keeps only the course questions that have stored attempts,
 * fills in their answers and marks, and groups them. Finally it shuffles and numbers them,
 * restarts the timer from the saved elapsed seconds, and selects the first question or shows an
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Simulator.ServiceClasses;

namespace Simulator.Controls.Views
{
    public partial class QuestionSetView : UserControl
    {
        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        private static string Localize(string text)
        {
            return text;
        }
        /// <summary>
        /// Replaced each time the DataContext changes to an ExamViewModel.
        /// </summary>
        private DataClasses.ExamSnapshot snapshot = null;
        public QuestionSetView()
        {
            InitializeComponent();
        }
        
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DataClasses.ExamViewModel d = this.DataContext as DataClasses.ExamViewModel;
            // Any other DataContext, including null, leaves the current list and snapshot as they
            // were.
            if (d == null) return;
            
            snapshot =
                JsonConvert.DeserializeObject<DataClasses.ExamSnapshot>(
                    d.CurrentSession.Params
                );
            
            // The config and the selected course are applied to the snapshot before the list is
            // built.
            snapshot.apply(
                d.Config,
                d.SelectedCourse
            );

            BuildQuestionList(d.CurrentSession.Mode, snapshot);
        }

        private void BuildQuestionList(DataClasses.ExamSession.ExamMode mode, DataClasses.ExamSnapshot snapshot)
        {
            List<object> objs = new List<object>();
            // These are the stored attempts for the current exam. An attempt matches a question
            // when its QuestionId equals the question Id.
            List<DataClasses.ExamAttempt> usedFiles = Repos.SessionItemRepository.GetBySessionAsync(
                DataClasses.ExamViewModel.Instance.CurrentSession.Id
            ).Result;
            // Only the question ids, used by the membership checks below.
            List<Guid> used = usedFiles.Select(x => x.QuestionId).ToList();
            // The resumed session keeps its attempts, so answers, marks and scores are stored.
            DataClasses.ExamViewModel.Instance.CurrentSession.Attempts = usedFiles;
            // The time spent in the exam goes on from the seconds it had when saved.
            DataClasses.ExamViewModel.Instance.ExamStartedAt = DateTime.Now - TimeSpan.FromSeconds(DataClasses.ExamViewModel.Instance.CurrentSession.ElapsedSeconds);
            // For each assessment, every ContentGroup or QuestionGroup item can yield one group,
            // and its loose Questions can yield one more. Source order is kept.
            foreach (DataClasses.Assessment qset in DataClasses.ExamViewModel.Instance.SelectedCourse.Questions)
            {
                foreach (object objx in qset.Items)
                {
                    if (objx is DataClasses.ContentGroup)
                    {
                        // A ContentGroup is copied through its copy constructor, and the attempted
                        // questions are then added to the copy's Answers.
                        DataClasses.ContentGroup obj = new DataClasses.ContentGroup(objx as DataClasses.ContentGroup);
                        foreach (DataClasses.Question question in (objx as DataClasses.QuestionGroup).Answers)
                        {
                            // Questions without a stored attempt are skipped. Because used comes
                            // from the same attempts, every question that passes this check finds
                            // its attempt, so the empty-string and false fallbacks are not
                            // reached.
                            if (!used.Contains(question.Id)) continue;
                            DataClasses.ExamAttempt attempt = usedFiles.FirstOrDefault(x => x.QuestionId == question.Id);
                            question.UserAnswer = (attempt != null) ? attempt.Answer : "";
                            question.IsMarked = (attempt != null) ? attempt.IsMarked : false;
                            // The stored answer is also copied into StoredAnswer, which is what
                            // finishing stores again.
                            question.StoredAnswer = question.UserAnswer;
                            obj.Answers.Add(question);
                        }
                        // A group with no attempted questions is dropped, so every added group has
                        // at least one question.
                        if (0 < obj.Answers.Count) objs.Add(obj);
                    }
                    else if (objx is DataClasses.QuestionGroup)
                    {
                        // Only the Title is carried over. The questions are added from the
                        // original group's Answers.
                        DataClasses.QuestionGroup obj = new DataClasses.QuestionGroup{
                            Title =(objx as DataClasses.QuestionGroup).Title
                        };
                        foreach (DataClasses.Question question in (objx as DataClasses.QuestionGroup).Answers)
                        {
                            if (!used.Contains(question.Id)) continue;
                            DataClasses.ExamAttempt attempt = usedFiles.FirstOrDefault(x => x.QuestionId == question.Id);
                            question.UserAnswer = (attempt != null) ? attempt.Answer : "";
                            question.IsMarked = (attempt != null) ? attempt.IsMarked : false;
                            question.StoredAnswer = question.UserAnswer;
                            obj.Answers.Add(question);
                        }
                        if (0 < obj.Answers.Count) objs.Add(obj);
                    }
                }
                // Loose questions of an assessment are gathered under a group titled "Question
                // Set".
                if (0 < qset.Questions.Count)
                {
                    DataClasses.QuestionGroup obj = new DataClasses.QuestionGroup{
                        Title ="Question Set"
                    };
                    foreach (DataClasses.Question question in qset.Questions)
                    {
                        if (!used.Contains(question.Id)) continue;
                        DataClasses.ExamAttempt attempt = usedFiles.FirstOrDefault(x => x.QuestionId == question.Id);
                        question.UserAnswer = (attempt != null) ? attempt.Answer : "";
                        question.IsMarked = (attempt != null) ? attempt.IsMarked : false;
                        question.StoredAnswer = question.UserAnswer;
                        obj.Answers.Add(question);
                    }
                    if (0 < obj.Answers.Count) objs.Add(obj);
                }
            }
            // A new collection replaces the old one rather than being cleared and refilled.
            DataClasses.ExamViewModel.Instance.ActiveGroups =
                new ObservableCollection<object>(
                    objs
                );

            // randomize answer order
            if (DataClasses.ExamViewModel.Instance.Config.IsLocked)
            {
                // Every entry is cast to QuestionGroup here, including the ContentGroup copies.
                foreach (DataClasses.QuestionGroup group in DataClasses.ExamViewModel.Instance.ActiveGroups)
                {
                    group.ShuffleAnswers();
                }
            }

            // randomize list
            if (DataClasses.ExamViewModel.Instance.Config.IsHidden)
            {
                foreach (DataClasses.QuestionGroup group in DataClasses.ExamViewModel.Instance.ActiveGroups)
                {
                    foreach (DataClasses.Question item in group.Answers)
                    {
                        // Only questions with more than one answer are shuffled.
                        if (1 < item.Answers.Count) item.ShuffleAnswers();
                    }
                }
            }
            
            // Numbering runs after both shuffles, so the Tag follows the final order and continues
            // across groups. For example, groups of 2 and 3 questions get tags 1–2 and 3–5.
            int number = 1;
            foreach (DataClasses.QuestionGroup group in DataClasses.ExamViewModel.Instance.ActiveGroups)
            {
                foreach (DataClasses.Question question in group.Answers)
                {
                    question.Tag = (number++).ToString();
                }
            }

            if (DataClasses.ExamViewModel.Instance.Config.IsEnabled)
            {
                // Preparer exam question set timer
                int time = DataClasses.ExamViewModel.Instance.Config.DurationMinutes;
                // Remaining time is the duration minus the seconds stored in ElapsedSeconds. For
                // example, 60 minutes with 900 stored leaves 45 minutes. A stored value above the
                // duration gives a negative span.
                TimeSpan timeElapsed = TimeSpan.FromMinutes(time) - TimeSpan.FromSeconds(DataClasses.ExamViewModel.Instance.CurrentSession.ElapsedSeconds);
                DataClasses.ExamViewModel.Instance.Progress.Remaining = timeElapsed;
                // The timer starts only after Remaining is set from the saved time.
                DataClasses.ExamViewModel.Instance.Progress.Start();
            }
            
            if (DataClasses.ExamViewModel.Instance.CountQuestions() > 0)
            {
                // Taking Answers[0] of the first group relies on the filter above, which adds no
                // empty group.
                DataClasses.ExamViewModel.Instance.SelectedQuestion = (DataClasses.ExamViewModel.Instance.ActiveGroups[0] as DataClasses.QuestionGroup).Answers[0];
                // Attempts is set to the same question count that was checked above.
                DataClasses.ExamViewModel.Instance.Attempts = DataClasses.ExamViewModel.Instance.CountQuestions();
                DataClasses.ExamViewModel.Instance.Window.ShowQuestions();
            }
            else
            {
                // Show alert
                MessageBox.Show(Properties.Resources.Text_NoQuestionGenerate, Properties.Resources.AppName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}
