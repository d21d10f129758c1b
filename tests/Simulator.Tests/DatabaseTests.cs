/*
 * Checks the SQLite store through its repositories. The tests cover table creation on first start,
 * storing and finding exam records, and listing and deleting sessions together with their
 * attempts. They also cover removing an exam along with its files, how statements behave when
 * their tables are gone, and persistence of id bindings. Each test runs inside
 * TestDatabase.Open(), whose disposal ends its scope. The async calls are awaited by blocking on
 * .Result or .Wait(). AddSession is shared with other test classes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Simulator.DataClasses;
using Simulator.Repos;
using Simulator.ServiceClasses;
using Xunit;

namespace Simulator.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void FirstStartCreatesTablesAndVersionRow()
        {
            using (TestDatabase.Open())
            {
                // The version row is expected to read "1" right after the database is first
                // opened.
                DataTable version = SqliteDatabase.Instance.QueryAsync("SELECT `val` FROM `solsano` WHERE `var`='VERSION'").Result;
                Assert.Equal("1", version.Rows[0][0].ToString());
                // A non-null result for each table is taken as proof that the table was created.
                foreach (string table in new[] { "files", "sessions", "session_items", "bindings" })
                    Assert.NotNull(SqliteDatabase.Instance.QueryAsync("SELECT * FROM `" + table + "`").Result);
            }
        }

        [Fact]
        public void ExamRecordIsStoredFoundAndListed()
        {
            using (TestDatabase.Open())
            {
                // The hash, name and question count are each checked below through a different
                // lookup.
                ServiceRecord record = new ServiceRecord { RecordId = Guid.NewGuid(), Name = "exam.vcex", FileHash = "0123abcd", ExamName = "Exam", QuestionCount = 12 };
                Assert.True(ProjectRepository.InsertAsync(record).Result);

                Assert.Equal(12, ProjectRepository.GetByHashAsync("0123abcd").Result.QuestionCount);
                Assert.Equal(record.RecordId, ProjectRepository.GetByNameAsync("exam.vcex").Result.RecordId);
                Assert.Equal("exam.vcex", ProjectRepository.GetAllAsync().Result.Single().Name);
                // Looking up a name that was never stored yields null rather than throwing.
                Assert.Null(ProjectRepository.GetByNameAsync("other.vcex").Result);
            }
        }

        /// <summary>
        /// Inserts a session in the given state for the exam, plus one attempt per question id, and
        /// asserts that every insert succeeds. The exam itself need not be stored in the files
        /// table.
        /// </summary>
        internal static ExamSession AddSession(ServiceRecord exam, ExamSession.SessionState state, params Guid[] questions)
        {
            ExamSession session = new ExamSession { Id = Guid.NewGuid(), FileId = exam.RecordId, Setup = exam, State = state, StartedAt = DateTime.Now, Candidate = "Candidate", Params = "{}" };
            Assert.True(SessionRepository.InsertAsync(session).Result);
            foreach (Guid question in questions)
                Assert.True(SessionItemRepository.InsertAsync(new ExamAttempt { Id = Guid.NewGuid(), SessionId = session.Id, QuestionId = question }).Result);
            return session;
        }

        [Fact]
        public void SessionsListByStateAndDeleteWithTheirAttempts()
        {
            using (TestDatabase.Open())
            {
                ServiceRecord exam = new ServiceRecord { RecordId = Guid.NewGuid(), FileHash = "hash" };
                // The fixture has one saved session with one attempt and two finished sessions,
                // with two attempts and one attempt respectively.
                ExamSession saved = AddSession(exam, ExamSession.SessionState.SavedSession, Guid.NewGuid());
                ExamSession finished = AddSession(exam, ExamSession.SessionState.FinishedSession, Guid.NewGuid(), Guid.NewGuid());
                ExamSession other = AddSession(exam, ExamSession.SessionState.FinishedSession, Guid.NewGuid());

                Assert.Equal(saved.Id, SessionRepository.GetByTypeAsync(ExamSession.SessionState.SavedSession).Result.Single().Id);
                Assert.Equal(2, SessionRepository.GetByTypeAsync(ExamSession.SessionState.FinishedSession).Result.Count);

                // Deleting by id must also remove that session's attempts, while the other
                // finished session keeps its single attempt.
                Assert.True(SessionRepository.DeleteByIdAsync(finished.Id).Result);
                Assert.Null(SessionRepository.GetByIdAsync(finished.Id).Result);
                Assert.Empty(SessionItemRepository.GetBySessionAsync(finished.Id).Result);
                Assert.Single(SessionItemRepository.GetBySessionAsync(other.Id).Result);

                // Deleting by state removes only saved sessions and their attempts; the remaining
                // finished session survives.
                Assert.True(SessionRepository.DeleteByTypeAsync(ExamSession.SessionState.SavedSession).Result);
                Assert.Empty(SessionRepository.GetByTypeAsync(ExamSession.SessionState.SavedSession).Result);
                Assert.Empty(SessionItemRepository.GetBySessionAsync(saved.Id).Result);
                Assert.NotNull(SessionRepository.GetByIdAsync(other.Id).Result);
            }
        }

        [Fact]
        public void DeletingAnExamRemovesItsRecordSessionsAttemptsAndFiles()
        {
            using (TestDatabase.Open())
            {
                // Random hashes keep the exam's data and config file paths distinct across runs.
                ServiceRecord exam = new ServiceRecord { RecordId = Guid.NewGuid(), Name = "a.vcex", FileHash = Guid.NewGuid().ToString("N") };
                ServiceRecord kept = new ServiceRecord { RecordId = Guid.NewGuid(), Name = "b.vcex", FileHash = Guid.NewGuid().ToString("N") };
                ProjectRepository.InsertAsync(exam).Wait();
                ProjectRepository.InsertAsync(kept).Wait();
                ExamSession session = AddSession(exam, ExamSession.SessionState.FinishedSession, Guid.NewGuid());
                ExamSession keptSession = AddSession(kept, ExamSession.SessionState.FinishedSession, Guid.NewGuid());
                // Both files are written so their removal by DeleteExam can be observed.
                File.WriteAllText(AppPaths.DataFilePath(exam.FileHash), "data");
                File.WriteAllText(AppPaths.ConfFilePath(exam.FileHash), "{}");

                // DeleteExam must remove the record, its sessions, their attempts and both files,
                // leaving the second exam and its session untouched.
                Assert.True(ExamDataRemover.DeleteExam(exam));

                Assert.Null(ProjectRepository.GetByIdAsync(exam.RecordId).Result);
                Assert.Null(SessionRepository.GetByIdAsync(session.Id).Result);
                Assert.Empty(SessionItemRepository.GetBySessionAsync(session.Id).Result);
                Assert.False(File.Exists(AppPaths.DataFilePath(exam.FileHash)));
                Assert.False(File.Exists(AppPaths.ConfFilePath(exam.FileHash)));
                Assert.NotNull(ProjectRepository.GetByIdAsync(kept.RecordId).Result);
                Assert.Single(SessionItemRepository.GetBySessionAsync(keptSession.Id).Result);
            }
        }

        [Fact]
        public void FailedStatementsAreLoggedWithTheirCauseAndReadAsNoRecords()
        {
            using (TestDatabase.Open())
            {
                // Dropping the tables makes every following statement hit a "no such table" error.
                foreach (string table in new[] { "files", "sessions", "session_items" })
                    Assert.True(SqliteDatabase.Instance.ExecuteAsync("DROP TABLE `" + table + "`").Result);
                // Standard error is redirected to capture the logged causes, then restored in
                // finally so a failing assertion cannot leave it redirected for other tests.
                TextWriter previous = Console.Error;
                StringWriter log = new StringWriter();
                Console.SetError(log);
                try
                {
                    // On failure, reads come back as empty lists, RecordExists reports false and
                    // the execute calls return false, instead of throwing.
                    Assert.Empty(ProjectRepository.GetAllAsync().Result);
                    Assert.Empty(SessionRepository.GetAllAsync().Result);
                    Assert.Empty(SessionItemRepository.GetBySessionAsync(Guid.NewGuid()).Result);
                    Assert.False(SqliteDatabase.Instance.RecordExists(Guid.NewGuid(), "files"));
                    Assert.False(SqliteDatabase.Instance.ExecuteAsync("DELETE FROM `sessions`").Result);
                    Assert.False(SqliteDatabase.Instance.ExecuteWithParametersAsync("DELETE FROM `session_items` WHERE `id`=@id", new System.Collections.Specialized.NameValueCollection { { "@id", "1" } }).Result);
                }
                finally
                {
                    Console.SetError(previous);
                }
                // Each failure must be logged with the database's own message naming the missing
                // table.
                Assert.Contains("no such table: files", log.ToString());
                Assert.Contains("no such table: sessions", log.ToString());
                Assert.Contains("no such table: session_items", log.ToString());
            }
        }

        [Fact]
        public void IdBindingsSurviveAReload()
        {
            using (TestDatabase.Open())
            {
                Guid file = Guid.NewGuid();
                GuidRegistry first = new GuidRegistry();
                // The registry is scoped to one file id.
                first.Initialize(file);
                Guid question = first.GetQuestionId(3);
                Guid section = first.GetSectionId(3);
                // Question and section ids for the same index are distinct, and asking again for
                // index 3 returns the same id.
                Assert.NotEqual(question, section);
                Assert.Equal(question, first.GetQuestionId(3));
                // Persists the registry's bindings so a new instance can find them.
                PlaceholderData.SaveBindings(first.Records);

                GuidRegistry reloaded = new GuidRegistry();
                // A fresh registry for the same file must read back the saved ids instead of
                // minting new ones.
                reloaded.Initialize(file);
                Assert.Equal(question, reloaded.GetQuestionId(3));
                Assert.Equal(section, reloaded.GetSectionId(3));

                GuidRegistry otherFile = new GuidRegistry();
                otherFile.Initialize(Guid.NewGuid());
                // A different file gets its own ids even for the same index.
                Assert.NotEqual(question, otherFile.GetQuestionId(3));
            }
        }
    }
}
