/*
 * Checks that sessions kept part-way and finished sessions load back through ExamViewModel with
 * their scores, times and modes. It also checks that a resumed session's attempts keep their
 * answers and marks. The first test runs under en-US and de-DE, whose decimal separators differ,
 * so a value like 754.25 must survive storage in both cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Simulator.DataClasses;
using Simulator.Repos;
using Xunit;

namespace Simulator.Tests
{
    public class SavedSessionTests
    {
        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void SavedAndFinishedSessionsAreListedWithTheirScoreAndTime(string culture)
        {
            // The culture is swapped for the test and restored in finally, so other tests are not
            // affected.
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                using (TestDatabase.Open())
                {
                    ServiceRecord exam = new ServiceRecord { RecordId = Guid.NewGuid(), FileHash = "hash" };
                    ProjectRepository.InsertAsync(exam).Wait();
                    // Shared helper from SessionStartTests that builds a view model for the stored
                    // exam.
                    ExamViewModel viewModel = SessionStartTests.NewViewModel(exam);

                    viewModel.StartSession(exam, null, new List<Guid> { Guid.NewGuid() }, "Candidate", ExamSession.ExamMode.PreparationExam, new ExamSnapshot());
                    // Keeping the session stores it as a saved session with 754.25 elapsed
                    // seconds.
                    viewModel.KeepSession(754.25);
                    Guid saved = viewModel.CurrentSession.Id;

                    viewModel.StartSession(exam, null, new List<Guid> { Guid.NewGuid() }, "Candidate", ExamSession.ExamMode.VirtualExam, new ExamSnapshot());
                    // The second session is made finished by setting its fields and writing them
                    // straight through the repository.
                    viewModel.CurrentSession.State = ExamSession.SessionState.FinishedSession;
                    viewModel.CurrentSession.Score = 730;
                    viewModel.CurrentSession.ElapsedSeconds = 12.5;
                    viewModel.CurrentSession.Result = 1;
                    SessionRepository.UpdateAsync(viewModel.CurrentSession).Wait();

                    // LoadSessions fills SavedSessions and FinishedSessions by state.
                    viewModel.LoadSessions().Wait();
                    ExamSession savedRead = viewModel.SavedSessions.Single();
                    Assert.Equal(saved, savedRead.Id);
                    // Must match exactly, even under de-DE where the decimal separator is a comma.
                    Assert.Equal(754.25, savedRead.ElapsedSeconds);
                    Assert.Equal(ExamSession.ExamMode.PreparationExam, savedRead.Mode);
                    ExamSession finishedRead = viewModel.FinishedSessions.Single();
                    Assert.Equal((730, 12.5, 1), (finishedRead.Score, finishedRead.ElapsedSeconds, finishedRead.Result));
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Fact]
        public void ResumingReadsBackTheAttemptsWithTheirAnswersAndMarks()
        {
            using (TestDatabase.Open())
            {
                ServiceRecord exam = new ServiceRecord { RecordId = Guid.NewGuid(), FileHash = "hash" };
                ProjectRepository.InsertAsync(exam).Wait();
                ExamViewModel viewModel = SessionStartTests.NewViewModel(exam);
                Guid answered = Guid.NewGuid(), open = Guid.NewGuid();
                // Two questions: one gets answered and marked, the other is left untouched.
                viewModel.StartSession(exam, null, new List<Guid> { answered, open }, "Candidate", ExamSession.ExamMode.VirtualExam, new ExamSnapshot());
                ExamAttempt attempt = viewModel.CurrentSession.FindAttempt(answered);
                attempt.Answer = "AC";
                attempt.IsMarked = true;
                // The attempt is written before the session is kept, so both changes are stored.
                SessionItemRepository.UpdateAsync(attempt).Wait();
                viewModel.KeepSession(60);

                viewModel.LoadSessions().Wait();
                // Attempts are read straight from the repository using the saved session's id.
                List<ExamAttempt> resumed = SessionItemRepository.GetBySessionAsync(viewModel.SavedSessions.Single().Id).Result;

                ExamAttempt readAnswered = resumed.Single(x => x.QuestionId == answered);
                Assert.Equal(("AC", true), (readAnswered.Answer, readAnswered.IsMarked));
                ExamAttempt readOpen = resumed.Single(x => x.QuestionId == open);
                // An untouched attempt reads back as an empty answer string, not null, and
                // unmarked.
                Assert.Equal(("", false), (readOpen.Answer, readOpen.IsMarked));
            }
        }
    }
}
