/*
 * Stores and reads exam attempt records in the session_items table through the shared
 * SqliteDatabase.Instance connection. Each public method runs its work inside Task.Run and passes
 * parameterized SQL with a NameValueCollection in which every value is a string: Guids as their
 * text form, the marked flag as "1" or "0", and the session state as its integer value. Every read
 * goes through MapRow, so the column order in each SELECT is what keeps the mapping correct. The
 * delete methods remove items one at a time by id, by session, or by a subquery on the sessions
 * table (its file_id or type).
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using DataRowExtensions = Simulator.ServiceClasses.DataRowExtensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Simulator.Repos
{
    /// <summary>
    /// Static and stateless, so every call reaches the database afresh and nothing is cached
    /// between calls.
    /// </summary>
    public class SessionItemRepository
    {
        /// <summary>
        /// Reads columns by position, so the order must match the SELECT lists below: id,
        /// session_id, question_id, answer, score, marked.
        /// </summary>
        private static ExamAttempt MapRow(DataRow row)
        {
            var item = new ExamAttempt
            {
                Id = DataRowExtensions.GetGuid(row, 0),
                SessionId = DataRowExtensions.GetGuid(row, 1),
                QuestionId = DataRowExtensions.GetGuid(row, 2),
                Answer = DataRowExtensions.GetString(row, 3),
                Score = DataRowExtensions.GetInt(row, 4),
                IsMarked = DataRowExtensions.GetBool(row, 5)
            };

            return item;
        }
        /// <summary>
        /// The result is never null: a session with no items, or a null table from the query,
        /// yields an empty list.
        /// </summary>
        public static Task<List<ExamAttempt>> GetBySessionAsync(Guid sessionId) => Task.Run(async () =>
        {
            var result = new List<ExamAttempt>();
            var query = $"SELECT `id`, `session_id`, `question_id`, `answer`, `score`, `marked` FROM `session_items` WHERE `session_id`=@session_id";

            var table = await SqliteDatabase.Instance.QueryAsync(query, new NameValueCollection
            {
                { "@session_id", sessionId.ToString() },
            });

            // When the query returns a null table, a new empty DataTable supplies a zero-length
            // Rows collection, so the loop runs zero times instead of throwing.
            foreach (DataRow row in table?.Rows ?? new DataTable().Rows)
            {
                result.Add(MapRow(row));
            }

            return result;
        });

        public static Task<ExamAttempt> GetByIdAsync(Guid id) => Task.Run(async () =>
        {
            var query = $"SELECT `id`, `session_id`, `question_id`, `answer`, `score`, `marked` FROM `session_items` WHERE `id`=@id";

            var table = await SqliteDatabase.Instance.QueryAsync(query, new NameValueCollection
            {
                { "@id", id.ToString() },
            });

            // With a null table or null Rows, the lifted comparison 0 < null is false, so the
            // method returns null rather than throwing. With a Count of 1 or more, only row 0 is
            // mapped and any further rows are ignored.
            if (0 < table?.Rows?.Count)
                return MapRow(table.Rows[0]);

            return null;
        });

        /// <summary>
        /// Yields at most one item per session and question pair. If the table holds several rows
        /// for the pair, only the first row the query returns is used.
        /// </summary>
        public static Task<ExamAttempt> GetBySessionAndQuestionAsync(Guid sessionId, Guid questionId) => Task.Run(async () =>
        {
            var query = $"SELECT `id`, `session_id`, `question_id`, `answer`, `score`, `marked` FROM `session_items` WHERE `session_id`=@session_id AND `question_id`=@question_id";

            var table = await SqliteDatabase.Instance.QueryAsync(query, new NameValueCollection
            {
                { "@session_id", sessionId.ToString() },
                { "@question_id", questionId.ToString() },
            });

            // Same null-safe check as in GetByIdAsync: no table or no rows gives null.
            if (0 < table?.Rows?.Count)
                return MapRow(table.Rows[0]);

            return null;
        });

        /// <summary>
        /// QuestionId is written to question_id and Answer to answer, which matches how
        /// MapRow reads them back. A null Answer is stored as an empty string, so it reads
        /// back as that rather than null.
        /// </summary>
        public static Task<bool> InsertAsync(ExamAttempt item) => Task.Run(async () =>
        {
            var query = $"INSERT INTO `session_items` (`id`, `session_id`, `question_id`, `answer`, `score`, `marked`) VALUES (@id, @session_id, @question_id, @answer, @score, @marked)";
            return await SqliteDatabase.Instance.ExecuteWithParametersAsync(query, new NameValueCollection
            {
                { "@id", item.Id.ToString() },
                { "@session_id", item.SessionId.ToString() },
                { "@question_id", item.QuestionId.ToString() },
                { "@answer", (item.Answer?.ToString() ?? "") },
                { "@score", item.Score.ToString() },
                { "@marked", item.IsMarked ? "1" : "0" },
            });
        });

        /// <summary>
        /// Rewrites every column except id, including session_id and question_id, so the caller
        /// must pass a fully populated item. A null Answer is stored as an empty string, as it is
        /// in InsertAsync.
        /// </summary>
        public static Task<bool> UpdateAsync(ExamAttempt item) => Task.Run(async () =>
        {
            // The row is matched on Id alone. An id that has no row changes nothing in the table.
            var query = $"UPDATE `session_items` SET `session_id`=@session_id, `question_id`=@question_id, `answer`=@answer, `score`=@score, `marked`=@marked WHERE `id`=@id";
            return await SqliteDatabase.Instance.ExecuteWithParametersAsync(query, new NameValueCollection
            {
                { "@id", item.Id.ToString() },
                { "@session_id", item.SessionId.ToString() },
                { "@question_id", item.QuestionId.ToString() },
                { "@answer", (item.Answer?.ToString() ?? "") },
                { "@score", item.Score.ToString() },
                { "@marked", item.IsMarked ? "1" : "0" },
            });
        });

        public static Task<bool> DeleteByIdAsync(Guid id) => Task.Run(async () =>
        {
            var query = $"DELETE FROM `session_items` WHERE `id`=@id";

            return await SqliteDatabase.Instance.ExecuteWithParametersAsync(query, new NameValueCollection
            {
                { "@id", id.ToString() }
            });
        });

        /// <summary>
        /// Only the items are removed, never the sessions rows. The subquery selects every session
        /// whose file_id matches, and the outer delete removes all of their items in one statement.
        /// </summary>
        public static Task<bool> DeleteByFileIdAsync(Guid fileId) => Task.Run(async () =>
        {
            var query = $"DELETE FROM `session_items` WHERE `session_id` IN (SELECT `id` FROM `sessions` WHERE `file_id`=@file_id)";

            return await SqliteDatabase.Instance.ExecuteWithParametersAsync(query, new NameValueCollection
            {
                { "@file_id", fileId.ToString() }
            });
        });

        /// <summary>
        /// Removes all items of one session. The row in the sessions table is left as it is.
        /// </summary>
        public static Task<bool> DeleteBySessionAsync(Guid sessionId) => Task.Run(async () =>
        {
            var query = $"DELETE FROM `session_items` WHERE `session_id`=@session_id";

            return await SqliteDatabase.Instance.ExecuteWithParametersAsync(query, new NameValueCollection
            {
                { "@session_id", sessionId.ToString() }
            });
        });

        /// <summary>
        /// The enum is cast to its underlying integer and sent as text, so a state whose value is 2
        /// is compared as "2" against sessions.type. Sessions themselves are not deleted.
        /// </summary>
        public static Task<bool> DeleteByTypeAsync(ExamSession.SessionState type) => Task.Run(async () =>
        {
            var query = $"DELETE FROM `session_items` WHERE `session_id` IN (SELECT `id` FROM `sessions` WHERE `type`=@type)";

            return await SqliteDatabase.Instance.ExecuteWithParametersAsync(query, new NameValueCollection
            {
                { "@type", ((int)type).ToString() }
            });
        });
    }
}
