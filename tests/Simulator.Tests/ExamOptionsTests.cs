/*
 * Checks that the options chosen for an exam survive a round trip. ExamSnapshot.SaveProgress
 * stores them and LoadProgress reads them back for an ExamFile with the same hash, including which
 * attachments stay selected. A second check confirms that ExamFile's own Save and Load keep Rank
 * and Score.
 */
using Simulator.DataClasses;
using Xunit;

namespace Simulator.Tests
{
    public class ExamOptionsTests
    {
        [Fact]
        public void OptionsChosenForAnExamAreReadBackForThatExam()
        {
            using (TestDatabase.Open())
            {
                ExamSection kept = new ExamSection { Id = System.Guid.NewGuid() };
                // This attachment is saved as unselected; it is then flipped to selected before
                // loading, so only stored state can turn it back off.
                ExamSection dropped = new ExamSection { Id = System.Guid.NewGuid(), IsSelected = false };
                ExamViewModel viewModel = SessionStartTests.NewViewModel();
                viewModel.SelectedCourse = new Exam();
                viewModel.SelectedCourse.Attachments.Add(kept);
                viewModel.SelectedCourse.Attachments.Add(dropped);
                // Every field is set away from its default so each one can be checked after the
                // reload.
                viewModel.Config = new ExamFile("exam-hash")
                {
                    Title = "Candidate", IsLocked = true, IsHidden = true, IsArchived = true, WarningMinutes = 25,
                    Rank = 3, Score = 9, IsEnabled = false, IsVisible = true, DurationMinutes = 45
                };
                new ExamSnapshot().SaveProgress(viewModel.Config, viewModel.SelectedCourse);

                dropped.IsSelected = true;
                // A brand-new ExamFile with the same hash, so every value read below must come
                // from storage.
                viewModel.Config = new ExamFile("exam-hash");
                new ExamSnapshot().LoadProgress(viewModel.Config, viewModel);

                ExamFile read = viewModel.Config;
                // The selected question is not restored by the load.
                Assert.Null(read.SelectedQuestion);
                Assert.True(read.IsLocked && read.IsHidden && read.IsArchived && read.IsVisible);
                Assert.False(read.IsEnabled);
                Assert.Equal((25, 3, 9, 45, "Candidate"), (read.WarningMinutes, read.Rank, read.Score, read.DurationMinutes, read.Title));
                Assert.True(kept.IsSelected);
                Assert.False(dropped.IsSelected);

                // For a different hash the per-exam flags come back at their defaults, but Title
                // still reads "Candidate".
                viewModel.Config = new ExamFile("other-hash");
                new ExamSnapshot().LoadProgress(viewModel.Config, viewModel);
                Assert.False(viewModel.Config.IsLocked);
                Assert.Equal("Candidate", viewModel.Config.Title);

                // The exam's own settings file keeps the custom range too.
                new ExamFile("file-hash") { Rank = 3, Score = 9 }.Save();
                // A new instance with the same hash, loaded explicitly, so the values come from
                // the saved file.
                ExamFile loaded = new ExamFile("file-hash");
                loaded.Load();
                Assert.Equal((3, 9), (loaded.Rank, loaded.Score));
            }
        }
    }
}
