/*
 * Holds the shared state of the exam screens and carries a session from start to finish through
 * the repositories. SortExams fills Exams, which LoadSessions then uses to attach each finished or
 * saved session to its record and drop the rest. StartSession writes a new session with one
 * attempt row per question id and reloads it as CurrentSession, while navigation walks
 * ActiveGroups or SavedGroups as UseSavedSessions selects. ComputeStatistics scores the active
 * questions, writes each attempt back and sets Statistics, which SaveSession needs; KeepSession
 * stores an unfinished session instead. License state comes from the activation manager, either on
 * request or from a background check.
 */
using Simulator.Repos;
using Simulator.ServiceClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
namespace Simulator.DataClasses
{
    public class ExamViewModel : ObservableBase
    {
        static ExamViewModel instance;
        /// <summary>
        /// Created on first read and returned from then on; GetInstance returns the same object.
        /// The public constructor still lets other instances exist beside it.
        /// </summary>
        public static ExamViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new ExamViewModel();
                return instance;
            }
        }
        public static ExamViewModel GetInstance() => Instance;
        /// <summary>
        /// A plain auto-property, so setting it raises no change notification, unlike the
        /// properties that go through SetProperty.
        /// </summary>
        public bool IsBusy { get; set; } = false;

        private Exam selectedCourse = null;
        private ExamStatistics statistics = null;
        private Question selectedQuestion = null;
        public Exam SelectedCourse { get => selectedCourse; set => SetProperty(ref selectedCourse, value, nameof(SelectedCourse)); }
        public ExamStatistics Statistics { get => statistics; set => SetProperty(ref statistics, value, nameof(Statistics)); }
        public Question SelectedQuestion { get => selectedQuestion; set => SetProperty(ref selectedQuestion, value, nameof(SelectedQuestion)); }
        public ServiceRecord SelectedExam { get; set; }

        private bool isLocked = false;
        public bool IsLocked { get => isLocked; set => SetProperty(ref isLocked, value, nameof(IsLocked)); }

        public string FilePath { get; set; }
        public string FileHash { get; set; }
        public string StoredFilePath { get; set; }

        private int attempts = 0;
        public int Attempts { get => attempts; set => SetProperty(ref attempts, value, nameof(Attempts)); }

        private bool isUpdateReady = false;
        public bool IsUpdateReady { get => isUpdateReady; set => SetProperty(ref isUpdateReady, value, nameof(IsUpdateReady)); }
        public string UpdateFilePath = "";
        /// <summary>
        /// Chooses which group list FindGroupContaining, GetNextQuestion and GetPreviousQuestion
        /// walk; the constructor sets it to false.
        /// </summary>
        public bool UseSavedSessions { get; set; }
        /// <summary>
        /// Only Warnings is created by the constructor; ActiveGroups and SavedGroups start null and
        /// must be assigned before the pruning, navigation, counting or statistics methods run.
        /// </summary>
        public ObservableCollection<string> Warnings { get; set; }
        public string UpdateVersion = "";
        private bool isLicensed = false;
        public bool IsLicensed { get => isLicensed; set => SetProperty(ref isLicensed, value, nameof(IsLicensed)); }
        public ObservableCollection<object> ActiveGroups { get; set; }
        /// <summary>
        /// Removes groups that hold no questions, going backward so a removal does not shift
        /// entries not yet visited. Every entry is expected to be a QuestionGroup; any other object
        /// becomes null through the as cast and reading its Answers throws.
        /// </summary>
        public void PruneActiveGroups()
        {
            for (int i = ActiveGroups.Count - 1; i >= 0; i--)
                if ((ActiveGroups[i] as QuestionGroup).Answers.Count == 0)
                    ActiveGroups.Remove(ActiveGroups[i]);
        }
        public ObservableCollection<object> SavedGroups { get; set; }
        /// <summary>
        /// Pruning matters for navigation: GetNextQuestion and GetPreviousQuestion return null when
        /// the neighbouring group is empty rather than skipping past it, so an empty group left in
        /// the list ends navigation there.
        /// </summary>
        public void PruneSavedGroups()
        {
            for (int i = SavedGroups.Count - 1; i >= 0; i--)
                if ((SavedGroups[i] as QuestionGroup).Answers.Count == 0)
                    SavedGroups.Remove(SavedGroups[i]);
        }
        private ExamFile _config = null;
        public ExamFile Config { get => _config; set { SetProperty(ref _config, value, nameof(Config)); } }
        public MainWindow Window = null;
        public CountdownTimer Progress { get; set; } = new CountdownTimer();
        /// <summary>
        /// Where the time spent in the exam counts from: the start of a new session or a retake,
        /// or for a resumed session the resume less the seconds it had when saved.
        /// </summary>
        public DateTime ExamStartedAt = DateTime.Now;
        public string HeaderText = StringHelpers.DecryptAes("M7Gg/FVTEfxkCZlqbjGlmfTNCjxf6gIO4K22GWIbktg=");
        public enum Actions
        {
            Exam, RestoreSession
        }
        public Actions CurrentAction = Actions.Exam;
        public ObservableCollection<ServiceRecord> AllExams = new ObservableCollection<ServiceRecord>();
        private ObservableCollection<ExamSession> finishedSessions = new ObservableCollection<ExamSession>();
        public ObservableCollection<ExamSession> savedSessions = new ObservableCollection<ExamSession>();
        /// <summary>
        /// The property reads and writes the public field AllExams, so both names share one
        /// collection, but only assignments through Exams go through SetProperty.
        /// </summary>
        public ObservableCollection<ServiceRecord> Exams { get => AllExams; set => SetProperty(ref AllExams, value, nameof(Exams)); }
        public ExamViewModel()
        {
            IsBusy = false;
            UseSavedSessions = false;
            Warnings = new ObservableCollection<string>();
        }
        /// <summary>
        /// Exams is replaced after the query finishes, sorted ascending by Group or
        /// with the most recently updated first.
        /// </summary>
        public async Task SortExams(AppSettings.FileSort sort)
        {
            var records = await ProjectRepository.GetAllAsync();
            // Any sort value other than EXAM_NUMBER falls to the UpdatedAt ordering.
            if (sort == AppSettings.FileSort.EXAM_NUMBER) Exams = new ObservableCollection<ServiceRecord>(records.OrderBy(x => x.ExamNumber));
            else Exams = new ObservableCollection<ServiceRecord>(records.OrderByDescending(x => x.UpdatedAt));
        }
        public ExamSession CurrentSession { get; set; }
        public ObservableCollection<ExamSession> FinishedSessions { get => finishedSessions; set => SetProperty(ref finishedSessions, value, nameof(FinishedSessions)); }
        public ObservableCollection<ExamSession> SavedSessions { get => savedSessions; set => SetProperty(ref savedSessions, value, nameof(SavedSessions)); }
        /// <summary>
        /// Returns the first group in the chosen list whose Answers holds the question under ==, or
        /// null. A null question never matches, since a found null would read the same as not
        /// found.
        /// </summary>
        internal object FindGroupContaining(Question question)
        {
            if (UseSavedSessions)
            {
                foreach (var item in SavedGroups)
                    if ((item as QuestionGroup).Answers.FirstOrDefault(x => x == question) != null)
                        return item;
            }
            else
            {
                foreach (var item in ActiveGroups)
                    if ((item as QuestionGroup).Answers.FirstOrDefault(x => x == question) != null)
                        return item;
            }
            return null;
        }
        /// <summary>
        /// Within a group the next question is at IndexOf + 1. Example: with three questions and
        /// the third selected, index 3 is not below Count 3, so the first question of the following
        /// group is returned. Null comes back at the end of the last group, before an empty next
        /// group, or when SelectedQuestion is in no group.
        /// </summary>
        public Question GetNextQuestion()
        {
            var part = FindGroupContaining(SelectedQuestion) as QuestionGroup;
            if (part != null)
            {
                var index = part.Answers.IndexOf(SelectedQuestion) + 1;
                if (part.Answers.Count > index) return part.Answers[index];
                else
                {
                    if (UseSavedSessions)
                    {
                        var index1 = SavedGroups.IndexOf(part) + 1;
                        if (SavedGroups.Count > index1)
                        {
                            part = SavedGroups.ElementAt(index1) as QuestionGroup;
                            if (part != null && part.Answers.Count > 0)
                                return part.Answers.FirstOrDefault();
                        }
                    }
                    else
                    {
                        var index1 = ActiveGroups.IndexOf(part) + 1;
                        if (ActiveGroups.Count > index1)
                        {
                            part = ActiveGroups.ElementAt(index1) as QuestionGroup;
                            if (part != null && part.Answers.Count > 0)
                                return part.Answers.FirstOrDefault();
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Mirrors GetNextQuestion: from the first question of a group it returns the last question
        /// of the preceding group, and null from the first group or when SelectedQuestion is in no
        /// group.
        /// </summary>
        public Question GetPreviousQuestion()
        {
            QuestionGroup part = FindGroupContaining(SelectedQuestion) as QuestionGroup;
            if (part != null)
            {
                var index = part.Answers.IndexOf(SelectedQuestion) - 1;
                if (index >= 0) return part.Answers[index];
                else
                {
                    if (UseSavedSessions)
                    {
                        var index1 = SavedGroups.IndexOf(part) - 1;
                        if (index1 >= 0)
                        {
                            part = SavedGroups.ElementAt(index1) as QuestionGroup;
                            if (part != null && part.Answers.Count > 0)
                                return part.Answers.LastOrDefault();
                        }
                    }
                    else
                    {
                        var index1 = ActiveGroups.IndexOf(part) - 1;
                        if (index1 >= 0)
                        {
                            part = ActiveGroups.ElementAt(index1) as QuestionGroup;
                            if (part != null && part.Answers.Count > 0)
                                return part.Answers.LastOrDefault();
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// FinishedSessions and SavedSessions are replaced
        /// only after both queries finish, each limited to 30 rows.
        /// </summary>
        internal async Task LoadSessions()
        {
            FinishedSessions = new ObservableCollection<ExamSession>(await SessionRepository.GetByTypeAsync(ExamSession.SessionState.FinishedSession, 30));
            SavedSessions = new ObservableCollection<ExamSession>(await SessionRepository.GetByTypeAsync(ExamSession.SessionState.SavedSession, 30));
            // Sessions whose FileId matches no loaded exam record are dropped. Going backward
            // keeps RemoveAt from shifting entries that have not yet been visited. Exams must
            // already be filled, or every session is removed.
            for (int i = FinishedSessions.Count - 1; i >= 0; i--)
            {
                FinishedSessions[i].Setup = Exams.FirstOrDefault(x => x.RecordId == FinishedSessions[i].FileId);
                if (FinishedSessions[i].Setup == null)
                    FinishedSessions.RemoveAt(i);
            }
            for (int i = SavedSessions.Count - 1; i >= 0; i--)
            {
                SavedSessions[i].Setup = Exams.FirstOrDefault(x => x.RecordId == SavedSessions[i].FileId);
                if (SavedSessions[i].Setup == null)
                    SavedSessions.RemoveAt(i);
            }
        }
        /// <summary>
        /// Blocks on each repository call through Result. If no project matches record.FileHash,
        /// reading RecordId throws. If the session insert returns false, no attempts are written
        /// and CurrentSession keeps its earlier value.
        /// </summary>
        public void StartSession(ServiceRecord record, Exam exam, List<Guid> itemNumbers, string title, ExamSession.ExamMode mode, ExamSnapshot snapshot)
        {
            var project = ProjectRepository.GetByHashAsync(record.FileHash).Result;
            // The id is made here so the attempt rows can point at the session before it is read
            // back.
            var examId = Guid.NewGuid();
            if (SessionRepository.InsertAsync(new ExamSession()
            {
                Id = examId,
                StartedAt = DateTime.Now,
                FileId = (project).RecordId,
                Mode = mode,
                Candidate = title,
                Params = snapshot.ToJson(),
                Setup = record,
                State = ExamSession.SessionState.NewSession
            }).Result)
            {
                // One insert per question id is started and all are awaited together; each attempt
                // starts at score 0, empty answer and unmarked. A repeated id gets a separate row.
                List<Task> tasks = new List<Task>();
                foreach (var participantId in itemNumbers)
                {
                    tasks.Add(SessionItemRepository.InsertAsync(new ExamAttempt()
                    {
                        Id = Guid.NewGuid(),
                        SessionId = examId,
                        QuestionId = participantId,
                        Score = 0,
                        Answer = "",
                        IsMarked = false
                    }));
                }
                Task.WaitAll(tasks.ToArray());
                // The stored session is read back and Setup is set on it again, as LoadSessions
                // does for listed sessions, and its attempts are loaded for FindAttempt in
                // ComputeStatistics.
                CurrentSession = SessionRepository.GetByIdAsync(examId).Result;
                CurrentSession.Setup = record;
                CurrentSession.Attempts = SessionItemRepository.GetBySessionAsync(CurrentSession.Id).Result;
                // Resets the clock so Duration in ComputeStatistics counts from the start of this
                // session.
                ExamStartedAt = DateTime.Now;
            }
        }
        /// <summary>
        /// Collects ids from ActiveGroups only, whatever UseSavedSessions says, in group order and
        /// then question order.
        /// </summary>
        internal List<Guid> GetQuestionIds()
        {
            List<Guid> ids = new List<Guid>();
            foreach (var item in ActiveGroups)
                foreach (var question in (item as QuestionGroup).Answers)
                    ids.Add(question.Id);
            return ids;
        }
        /// <summary>
        /// Needs SelectedCourse, CurrentSession and ActiveGroups set. Each score is rounded to a
        /// whole number with the default midpoint rule, which goes to the even value: 999.6 and
        /// 999.5 both become 1000 and count as correct, while 998.5 becomes 998.
        /// </summary>
        public void ComputeStatistics()
        {
            ExamStatistics stats = new ExamStatistics();
            stats.QuestionCount = CountQuestions();
            stats.PassingScore = this.SelectedCourse.Counter;
            List<double> scores = new List<double>();
            foreach (QuestionGroup item in ActiveGroups)
                foreach (var question in item.Answers)
                {
                    var score = Math.Round(question.CalculateScore(), 0);
                    scores.Add(score);
                    if (score == 1000)
                        stats.CorrectCount++;
                    else
                    {
                        // A blank or whitespace-only answer counts as incomplete and any other
                        // answer as incorrect. A null UserAnswer throws here.
                        if (string.IsNullOrEmpty(question.UserAnswer.Trim()))
                            stats.IncompleteCount++;
                        else
                            stats.IncorrectCount++;
                    }
                    if (question.IsMarked)
                        stats.MarkedCount++;
                    // A question with no matching attempt still counts toward the statistics but
                    // is not stored; each update is awaited before the next question.
                    ExamAttempt attempt = this.CurrentSession.FindAttempt(question.Id);
                    if (attempt != null)
                    {
                        attempt.Answer = question.StoredAnswer;
                        attempt.IsMarked = question.IsMarked;
                        attempt.Score = score;
                        SessionItemRepository.UpdateAsync(attempt).Wait();
                    }
                }
            // The average is truncated by the cast: scores 1000, 0 and 0 average 333.33 and give
            // 333.
            stats.AverageScore = (int)scores.Average();
            // For a resumed session ExamStartedAt has been set back by the seconds saved earlier,
            // so this duration includes the time spent before the session was kept.
            stats.Duration = DateTime.Now - this.ExamStartedAt;
            // Success percentage from questions at full score (1000): 7 of 20 gives 7 * 100.0 / 20
            // = 35. The 100.0 keeps the division in floating point. With no active questions QuestionCount
            // is 0, so the division yields NaN or infinity and the cast to int gives an undefined
            // value.
            stats.PercentCorrect = (int)Math.Round(stats.CorrectCount * 100.0 / stats.QuestionCount, 2);
            this.Statistics = stats;
        }
        /// <summary>
        /// Counts questions in ActiveGroups only; ComputeStatistics uses it as QuestionCount.
        /// </summary>
        internal int CountQuestions()
        {
            int count = 0;
            foreach (QuestionGroup item in ActiveGroups)
                count += (item as QuestionGroup).Answers.Count;
            return count;
        }
        /// <summary>
        /// The same count over SavedGroups.
        /// </summary>
        internal int CountSavedQuestions()
        {
            int count = 0;
            foreach (QuestionGroup item in SavedGroups)
                count += (item as QuestionGroup).Answers.Count;
            return count;
        }
        /// <summary>
        /// Needs ComputeStatistics to have run, as it reads Statistics; the stored Result is 1 for
        /// a pass and 0 when IsFailed is true.
        /// </summary>
        internal void SaveSession()
        {
            this.CurrentSession.State = ExamSession.SessionState.FinishedSession;
            this.CurrentSession.Score = this.Statistics.AverageScore;
            this.CurrentSession.ElapsedSeconds = this.Statistics.Duration.TotalSeconds;
            this.CurrentSession.Result = this.Statistics.IsFailed ? 0 : 1;
            SessionRepository.UpdateAsync(this.CurrentSession).Wait();
        }
        /// <summary>
        /// Stores the unfinished session as saved, with the seconds spent on it, so the welcome
        /// screen lists it and resuming restores the time left.
        /// </summary>
        internal void KeepSession(double elapsedSeconds)
        {
            // Score and Result are left as they were, since no statistics exist yet for an
            // unfinished session.
            this.CurrentSession.State = ExamSession.SessionState.SavedSession;
            this.CurrentSession.ElapsedSeconds = elapsedSeconds;
            SessionRepository.UpdateAsync(this.CurrentSession).Wait();
        }
        /// <summary>
        /// Returns at once while the check runs on a thread-pool task, so IsLicensed can change
        /// later from that thread. Deactivation happens only when the check returns false; any
        /// exception is swallowed and leaves the license state as it was. The refresh goes to the
        /// shared Instance, not to this object.
        /// </summary>
        public void CheckLicense()
        {
            Task.Run(() =>
            {
                try
                {
                    if (ActivationManager.GetInstance().CheckActivationAsync().Result == false)
                    {
                        ActivationManager.GetInstance().Deactivate();
                        ExamViewModel.Instance.RefreshLicense();
                    }
                }
                catch { }
            });
        }
        /// <summary>
        /// Copies the activation manager's current flag into IsLicensed and returns that same
        /// value.
        /// </summary>
        public bool RefreshLicense()
        {
            IsLicensed = ActivationManager.GetInstance().IsActivated;
            return IsLicensed;
        }
    }
}
