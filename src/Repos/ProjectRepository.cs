/*
 * Maps rows of the SQLite `files` table to and from ServiceRecord objects. Each public method
 * builds a fixed SQL string and runs it on the shared SqliteDatabase.Instance inside Task.Run.
 * Parameters go in a NameValueCollection of strings. Reads turn result rows into records through
 * ParseExamFile, which relies on the column order of the SELECT lists. Writes convert DateTime
 * values to Unix timestamps with UnixTime.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using DataRowExtensions = Simulator.ServiceClasses.DataRowExtensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;

namespace Simulator.Repos
{
    /// <summary>
    /// All members are static and the class holds no state, so every call goes straight to the
    /// database singleton.
    /// </summary>
    public class ProjectRepository
    {
        /// <summary>
        /// Get record model from DataTable row
        /// </summary>
        /// <param name="dRow"></param>
        /// <returns></returns>
        private static ServiceRecord ParseExamFile(DataRow dRow)
        {
            // Columns are read by position, not by name, so any change to a SELECT column list
            // must keep this index order. Indexes 8 and 9 hold Unix times: `accessed_at` becomes
            // UpdatedAt and `added_at` becomes CreatedAt.
            ServiceRecord examFile = new ServiceRecord
            {
                RecordId = DataRowExtensions.GetGuid(dRow, 0),
                Name = DataRowExtensions.GetString(dRow, 1),
                SourcePath = DataRowExtensions.GetString(dRow, 2),
                FileHash = DataRowExtensions.GetString(dRow, 3),
                ExamName = DataRowExtensions.GetString(dRow, 4),
                ExamNumber = DataRowExtensions.GetString(dRow, 5),
                QuestionCount = DataRowExtensions.GetInt(dRow, 6),
                ExamCount = DataRowExtensions.GetInt(dRow, 7),
                UpdatedAt = UnixTime.UnixToDateTime(DataRowExtensions.GetLong(dRow, 8)),
                CreatedAt = UnixTime.UnixToDateTime(DataRowExtensions.GetLong(dRow, 9)),
                Score = DataRowExtensions.GetInt(dRow, 10),
            };

            return examFile;
        }

        /// <summary>
        /// Get all records
        /// </summary>
        /// <returns></returns>
        public static Task<List<ServiceRecord>> GetAllAsync()
        {
            // The query is awaited inside Task.Run, so the whole read runs on a thread-pool thread
            // rather than the caller's context.
            return Task.Run(async () =>
            {
                List<ServiceRecord> result = new List<ServiceRecord>();

                // The column order here must match the positions used by ParseExamFile: id at 0
                // through score at 10.
                String sql = "SELECT `id`, `name`, `path`, `hash`, `exam_name`, `exam_number`, `exam_qst`, `exam_exm`, `accessed_at`, `added_at`, `score` FROM `files`";

                DataTable examFileTable = await SqliteDatabase.Instance.QueryAsync(sql, null);
                // If QueryAsync yields null, a fresh empty row collection is iterated, so the
                // method returns an empty list instead of throwing.
                foreach (DataRow dRow in examFileTable?.Rows ?? new DataTable().Rows)
                {
                    result.Add(ParseExamFile(dRow));
                }

                return result;
            });
        }

        /// <summary>
        /// Get record
        /// </summary>
        /// <param name="id">Record id</param>
        /// <returns></returns>
        public static Task<ServiceRecord> GetByIdAsync(Guid id)
        {
            return Task.Run(async () =>
            {
                String sql = "SELECT `id`, `name`, `path`, `hash`, `exam_name`, `exam_number`, `exam_qst`, `exam_exm`, `accessed_at`, `added_at`, `score` FROM `files` WHERE `id`=@id";

                // The Guid is sent as its default string form, the same form InsertAsync stores,
                // so lookups match only ids written that way.
                DataTable examFileTable = await SqliteDatabase.Instance.QueryAsync(sql, new NameValueCollection { { "@id", id.ToString() } });

                // `examFileTable?.Rows?.Count` is null when the table is null, and `0 < null` is
                // false, so a missing table and an empty table both return null. Otherwise only
                // the first row is parsed.
                return (0 < examFileTable?.Rows?.Count) ? ParseExamFile(examFileTable.Rows[0]) : null;
            });
        }

        /// <summary>
        /// Get record by hash
        /// </summary>
        /// <param name="fileHash">File hash</param>
        /// <returns></returns>
        public static Task<ServiceRecord> GetByHashAsync(String fileHash)
        {
            return Task.Run(async () =>
            {
                String sql = "SELECT `id`, `name`, `path`, `hash`, `exam_name`, `exam_number`, `exam_qst`, `exam_exm`, `accessed_at`, `added_at`, `score` FROM `files` WHERE `hash`=@hash";

                // Hashes are not assumed unique here. With several matching rows, only the first
                // row returned is used, and the query has no ORDER BY.
                DataTable examFileTable = await SqliteDatabase.Instance.QueryAsync(sql, new NameValueCollection { { "@hash", fileHash } });

                return (0 < examFileTable?.Rows?.Count) ? ParseExamFile(examFileTable.Rows[0]) : null;
            });
        }

        /// <summary>
        /// Get record by name
        /// </summary>
        /// <param name="name">File name</param>
        /// <returns></returns>
        public static Task<ServiceRecord> GetByNameAsync(String name)
        {
            return Task.Run(async () =>
            {
                // As with the hash lookup, several rows with the same name collapse to the first
                // row returned.
                String sql = "SELECT `id`, `name`, `path`, `hash`, `exam_name`, `exam_number`, `exam_qst`, `exam_exm`, `accessed_at`, `added_at`, `score` FROM `files` WHERE `name`=@name";

                DataTable examFileTable = await SqliteDatabase.Instance.QueryAsync(sql, new NameValueCollection { { "@name", name } });

                return (0 < examFileTable?.Rows?.Count) ? ParseExamFile(examFileTable.Rows[0]) : null;
            });
        }

        /// <summary>
        /// Create record
        /// </summary>
        /// <param name="examFile"></param>
        /// <returns></returns>
        public static Task<Boolean> InsertAsync(ServiceRecord examFile)
        {
            return Task.Run(async () =>
            {
                // The caller's object is changed: both timestamps are overwritten with local time
                // before the insert, so any values set beforehand are discarded.
                examFile.CreatedAt = DateTime.Now;
                examFile.UpdatedAt = DateTime.Now;

                String sql = "INSERT INTO `files` " +
                    "(`id`, `name`, `path`, `hash`, `exam_name`, `exam_number`, `exam_qst`, `exam_exm`, `accessed_at`, `added_at`, `score`) " +
                    "VALUES " +
                    "(@id, @name, @path, @hash, @exam_name, @exam_number, @exam_qst, @exam_exm, @accessed_at, @added_at, @score)";

                // Every value is sent as a string. Counts and score use ToString, and the two
                // timestamps are first converted to Unix seconds. The returned Boolean is whatever
                // ExecuteWithParametersAsync reports.
                return await SqliteDatabase.Instance.ExecuteWithParametersAsync(sql, new NameValueCollection {
                    {"@id", examFile.RecordId.ToString()},
                    {"@name", examFile.Name},
                    {"@path", examFile.SourcePath},
                    {"@hash", examFile.FileHash},
                    {"@exam_name", examFile.ExamName},
                    {"@exam_number", examFile.ExamNumber},
                    {"@exam_qst", examFile.QuestionCount.ToString()},
                    {"@exam_exm", examFile.ExamCount.ToString() },
                    {"@accessed_at", UnixTime.DateTimeToUnix(examFile.UpdatedAt).ToString()},
                    {"@added_at", UnixTime.DateTimeToUnix(examFile.CreatedAt).ToString()},
                    {"@score", examFile.Score.ToString()},
                });
            });
        }

        /// <summary>
        /// Update record
        /// </summary>
        /// <param name="examFile"></param>
        /// <returns></returns>
        public static Task<Boolean> UpdateAsync(ServiceRecord examFile)
        {
            return Task.Run(async () =>
            {
                // All columns, including both timestamps, are written exactly as they stand on the
                // object. Nothing is refreshed here, and `id` only selects the row.
                String sql = "UPDATE `files` " +
                    "SET `name`=@name, `path`=@path, `hash`=@hash, `exam_name`=@exam_name, `exam_number`=@exam_number, `exam_qst`=@exam_qst, `exam_exm`=@exam_exm, `accessed_at`=@accessed_at, `added_at`=@added_at, `score`=@score " +
                    "WHERE `id`=@id";

                return await SqliteDatabase.Instance.ExecuteWithParametersAsync(sql, new NameValueCollection {
                    {"@id", examFile.RecordId.ToString()},
                    {"@name", examFile.Name},
                    {"@path", examFile.SourcePath},
                    {"@hash", examFile.FileHash},
                    {"@exam_name", examFile.ExamName},
                    {"@exam_number", examFile.ExamNumber},
                    {"@exam_qst", examFile.QuestionCount.ToString()},
                    {"@exam_exm", examFile.ExamCount.ToString() },
                    {"@accessed_at", UnixTime.DateTimeToUnix(examFile.UpdatedAt).ToString()},
                    {"@added_at", UnixTime.DateTimeToUnix(examFile.CreatedAt).ToString()},
                    {"@score", examFile.Score.ToString()},
                });
            });
        }

        /// <summary>
        /// Delete record
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Task<Boolean> DeleteAsync(Guid id)
        {
            return Task.Run(async () =>
            {
                // Matches the row by the same Guid string form used on insert and lookup.
                String sql = "DELETE FROM `files` WHERE `id`=@id";

                return await SqliteDatabase.Instance.ExecuteWithParametersAsync(sql, new NameValueCollection { { "@id", id.ToString() } });
            });
        }
    }
}
