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
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                using (TestDatabase.Open())
                {
                    ServiceRecord exam = new ServiceRecord { RecordId = Guid.NewGuid(), FileHash = "hash" };
                    ProjectRepository.InsertAsync(exam).Wait();
                    ExamViewModel viewModel = SessionStartTests.NewViewModel(exam);

                    viewModel.StartSession(exam, null, new List<Guid> { Guid.NewGuid() }, "Candidate", ExamSession.ExamMode.PreparationExam, new ExamSnapshot());
                    viewModel.KeepSession(754.25);
                    Guid saved = viewModel.CurrentSession.ExamId;

                    viewModel.StartSession(exam, null, new List<Guid> { Guid.NewGuid() }, "Candidate", ExamSession.ExamMode.VirtualExam, new ExamSnapshot());
                    viewModel.CurrentSession.State = ExamSession.SessionState.FinishedSession;
                    viewModel.CurrentSession.Priority = 730;
                    viewModel.CurrentSession.Percentage = 12.5;
                    viewModel.CurrentSession.Progress = 1;
                    SessionRepository.UpdateAsync(viewModel.CurrentSession).Wait();

                    viewModel.LoadSessions().Wait();
                    ExamSession savedRead = viewModel.SavedSessions.Single();
                    Assert.Equal(saved, savedRead.ExamId);
                    Assert.Equal(754.25, savedRead.Percentage);
                    Assert.Equal(ExamSession.ExamMode.PreparationExam, savedRead.Mode);
                    ExamSession finishedRead = viewModel.FinishedSessions.Single();
                    Assert.Equal((730, 12.5, 1), (finishedRead.Priority, finishedRead.Percentage, finishedRead.Progress));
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
                viewModel.StartSession(exam, null, new List<Guid> { answered, open }, "Candidate", ExamSession.ExamMode.VirtualExam, new ExamSnapshot());
                ExamAttempt attempt = viewModel.CurrentSession.FindAttempt(answered);
                attempt.Answer = "AC";
                attempt.IsMarked = true;
                SessionItemRepository.UpdateAsync(attempt).Wait();
                viewModel.KeepSession(60);

                viewModel.LoadSessions().Wait();
                List<ExamAttempt> resumed = SessionItemRepository.GetBySessionAsync(viewModel.SavedSessions.Single().ExamId).Result;

                ExamAttempt readAnswered = resumed.Single(x => x.QuestionId == answered);
                Assert.Equal(("AC", true), (readAnswered.Answer, readAnswered.IsMarked));
                ExamAttempt readOpen = resumed.Single(x => x.QuestionId == open);
                Assert.Equal(("", false), (readOpen.Answer, readOpen.IsMarked));
            }
        }
    }
}
