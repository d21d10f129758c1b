/*
 * Tests how an exam session is started and how saved and finished sessions are loaded. Each test
 * uses its own fresh database, opened in a using block so it is closed afterwards. Sessions reach
 * the database through the repositories and come back through LoadSessions, which matches them to
 * the view model's Exams. View models come from NewViewModel, which sets only Exams.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Simulator.DataClasses;
using Simulator.Repos;
using Xunit;

namespace Simulator.Tests
{
    public class SessionStartTests
    {
        /// <summary>
        /// The view model without its constructor, whose exam timer needs WPF's dispatcher.
        /// </summary>
        internal static ExamViewModel NewViewModel(params ServiceRecord[] exams)
        {
            // Every field stays at its default, so the tests may only use members that work with
            // just Exams set.
            ExamViewModel viewModel = (ExamViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ExamViewModel));
            viewModel.Exams = new ObservableCollection<ServiceRecord>(exams);
            return viewModel;
        }

        [Fact]
        public void StartedSessionIsRecordedWithOneAttemptPerQuestionAndListed()
        {
            using (TestDatabase.Open())
            {
                ServiceRecord exam = new ServiceRecord { RecordId = Guid.NewGuid(), Name = "a.vcex", FileHash = "aaaa" };
                ProjectRepository.InsertAsync(exam).Wait();
                ExamViewModel viewModel = NewViewModel(exam);
                List<Guid> questions = new List<Guid> { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
                // A day-old value lets the check below show that StartSession resets the start
                // time.
                viewModel.ExamStartedAt = DateTime.Now.AddDays(-1);

                viewModel.StartSession(exam, null, questions, "Candidate", ExamSession.ExamMode.VirtualExam, new ExamSnapshot());

                Assert.Equal(exam.RecordId, viewModel.CurrentSession.FileId);
                // Sorting both sides compares the question ids regardless of attempt order, while
                // still requiring exactly three attempts.
                Assert.Equal(questions.OrderBy(x => x), viewModel.CurrentSession.Attempts.Select(x => x.QuestionId).OrderBy(x => x));
                Assert.NotNull(viewModel.CurrentSession.FindAttempt(questions[1]));
                // The time spent in the exam counts from this start, not from an earlier exam's.
                Assert.InRange(DateTime.Now - viewModel.ExamStartedAt, TimeSpan.Zero, TimeSpan.FromMinutes(1));

                // Marking the session finished and saving it should move it to FinishedSessions
                // when the lists are reloaded.
                viewModel.CurrentSession.State = ExamSession.SessionState.FinishedSession;
                SessionRepository.UpdateAsync(viewModel.CurrentSession).Wait();
                viewModel.LoadSessions().Wait();
                Assert.Equal(viewModel.CurrentSession.Id, viewModel.FinishedSessions.Single().Id);
                // Same, not Equal: the loaded session is linked to the very record held in Exams.
                Assert.Same(exam, viewModel.FinishedSessions.Single().Setup);
            }
        }

        [Fact]
        public void SessionWhoseExamIsGoneIsDroppedFromTheLists()
        {
            using (TestDatabase.Open())
            {
                ServiceRecord kept = new ServiceRecord { RecordId = Guid.NewGuid(), FileHash = "kept" };
                ServiceRecord gone = new ServiceRecord { RecordId = Guid.NewGuid(), FileHash = "gone" };
                DatabaseTests.AddSession(kept, ExamSession.SessionState.SavedSession);
                DatabaseTests.AddSession(gone, ExamSession.SessionState.SavedSession);
                // The missing exam has both a saved and a finished session, so both lists are
                // checked for dropping it.
                DatabaseTests.AddSession(gone, ExamSession.SessionState.FinishedSession);

                // Only the kept exam is known to the view model.
                ExamViewModel viewModel = NewViewModel(kept);
                viewModel.LoadSessions().Wait();

                Assert.Equal(kept.RecordId, viewModel.SavedSessions.Single().FileId);
                Assert.Empty(viewModel.FinishedSessions);
            }
        }
    }
}
