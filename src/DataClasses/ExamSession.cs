namespace Simulator.DataClasses {
    using System;
    using System.Collections.Generic;
    using Simulator.ServiceClasses;
    using System.Linq;

    public class ExamSession:Simulator.ServiceClasses.ObservableBase {
        #region enums
        public enum SessionState {
            NewSession, FinishedSession, SavedSession
        }
        public enum ExamMode {
            VirtualExam = 1, PreparationExam = 2
        }
        #endregion

        #region attributes
        private ServiceRecord setup = null;
        private ExamMode mode = ExamMode.VirtualExam;
        private SessionState state = SessionState.NewSession;
        #endregion

        public double Time { get; set; }
        public Guid Id { get; set; }
        public Guid FileId { get; set; }
        public int Score { get; set; }
        public double ElapsedSeconds { get; set; }
        public string Code { get; set; }

        #region Candidate
        private string title;
        public string Candidate {
            get {
                // An empty or whitespace-only title falls back to a fixed default, so the getter
                // never returns null or blank.
                return string.IsNullOrWhiteSpace(title) ? Simulator.ServiceClasses.StringHelpers.DecryptAes("h2/rI5gGvffKwq0cySrA3A==") : title;
            }
            set {
                // Only ASCII letters, digits, whitespace, underscores and dots are kept; for
                // example "A-1 (x)" becomes "A1 x". A null value makes Regex.Replace throw.
                title = System.Text.RegularExpressions.Regex.Replace(value, @"[^a-zA-Z0-9\s_.]+", "", System.Text.RegularExpressions.RegexOptions.Compiled);
            }
        }
        #endregion


        public DateTime StartedAt { get; set; }
        public string Params { get; set; }
        public List<int> ItemNumbers { get; set; }
        public List<Guid> ItemIds { get; set; }
        public int Result { get; set; }

        /// <summary>
        /// Result of exactly zero counts as not started; any other value, including a negative
        /// one, counts as started.
        /// </summary>
        public bool IsNotStarted =>
            Result == 0;

        public bool IsStarted =>
            !IsNotStarted;

        /// <summary>
        /// Setup, Mode and State raise change notification through SetProperty; the plain
        /// auto-properties do not.
        /// </summary>
        public ServiceRecord Setup {
            get => setup;
            set => SetProperty(ref setup, value);
        }
        public List<ExamAttempt> Attempts { get; set; } = new List<ExamAttempt>();

        public ExamMode Mode {
            get => mode;
            set => SetProperty(ref mode, value);
        }
        public SessionState State {
            get => state;
            set => SetProperty(ref state, value);
        }

        /// <summary>
        /// Returns zero when Attempts has been set to null, so callers can read the count without a
        /// null check.
        /// </summary>
        public int AttemptCount {
            get {
                if (Attempts != null && 0 < Attempts.Count)
                    return Attempts.Count;
                else return 0;
            }
        }

        /// <summary>
        /// Returns the first attempt for the question, or null when there is none. Throws if
        /// Attempts is null.
        /// </summary>
        public ExamAttempt FindAttempt(Guid questionId) {
            return Attempts.FirstOrDefault(x => x.QuestionId.Equals(questionId));
        }
    }
}
