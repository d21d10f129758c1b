/*
 * Reads and writes rows of the SQLite sessions table through the shared SqliteDatabase instance,
 * and runs each call on a thread-pool task. All SELECTs share one column list, which ReadSession
 * maps to ExamSession by position. Inserts and updates bind every column as a string parameter,
 * with StartedAt turned into Unix time and doubles formatted in the invariant culture. Each delete
 * first removes the matching session items through SessionItemRepository and only then deletes the
 * session rows.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using DataRowExtensions = Simulator.ServiceClasses.DataRowExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;

namespace Simulator.Repos {
	public class SessionRepository {
		/// <summary>
		/// Reads columns by position, so the order must match the SELECT lists below. Property
		/// names follow the columns: Id comes from `id`, FileId from `file_id`,
		/// Score from `score`, and so on.
		/// </summary>
		private static ExamSession ReadSession(DataRow row) {
			// Position 1 is `date_time`, stored as Unix time and converted back into StartedAt.
			// Position 4, `delta_time`, fills ElapsedSeconds, and position 6, `type`, fills State.
			return new ExamSession {
				Id = DataRowExtensions.GetGuid (row, 0),
				StartedAt = UnixTime.UnixToDateTime (DataRowExtensions.GetLong (row, 1)),
				FileId = DataRowExtensions.GetGuid (row, 2),
				Score = DataRowExtensions.GetInt (row, 3),
				ElapsedSeconds = DataRowExtensions.GetDouble (row, 4),
				Time = DataRowExtensions.GetDouble (row, 5),
				State = (ExamSession.SessionState)DataRowExtensions.GetInt (row, 6),
				Candidate = DataRowExtensions.GetString (row, 7),
				Params = DataRowExtensions.GetString (row, 8),
				Result = DataRowExtensions.GetInt (row, 9),
				Mode = (ExamSession.ExamMode)DataRowExtensions.GetInt (row, 10)
			};
		}

		public static Task<List<ExamSession>> GetAllAsync () {
			return Task.Run (async () => {
				List<ExamSession> result = new List<ExamSession> ();
				// Returns the newest sessions first. The eleven columns match positions 0 to 10 in
				// ReadSession, and `file_hash`, which the writes store, is not selected.
				string query = "SELECT `id`, `date_time`, `file_id`,            `score`, `delta_time`, `time`, `type`, `candidate`, `params`, `result`, `mode` FROM `sessions` ORDER BY `date_time` DESC ";

				DataTable table = await SqliteDatabase.Instance.QueryAsync (query, null);

				// A null table, from a failed query, gives an empty list.
				foreach (DataRow row in table?.Rows ?? new DataTable ().Rows) {
					result.Add (ReadSession (row));
				}

				return result;
			});
		}
		public static Task<List<ExamSession>> GetByTypeAsync (ExamSession.SessionState state, int limit= 10) {
			return Task.Run (async () => {
				List<ExamSession> result = new List<ExamSession> ();
				string query = "SELECT `id`, `date_time`, `file_id`,            `score`, `delta_time`, `time`, `type`, `candidate`, `params`, `result`, `mode` FROM `sessions` WHERE `type`=@type ORDER BY `date_time` DESC LIMIT 0, @limit";

				DataTable table = await SqliteDatabase.Instance.QueryAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@type", ((int)state).ToString()},
					{ "@limit", limit.ToString() }
				});

				// When table or Rows is null, the lifted comparison index < null is false, so the
				// loop never runs and an empty list comes back.
				for (int index = 0; index < table?.Rows?.Count; ++index) {
					result.Add (ReadSession (table.Rows [index]));
				}

				return result;
			});
		}
		/// <summary>
		/// Returns the session with that id, or null when no row matches or the query gives no
		/// table.
		/// </summary>
		public static Task<ExamSession> GetByIdAsync (Guid id) {
			return Task.Run (async () => {
				string query = "SELECT `id`, `date_time`, `file_id`,            `score`, `delta_time`, `time`, `type`, `candidate`, `params`, `result`, `mode` FROM `sessions` WHERE `id`=@id";

				DataTable table = await SqliteDatabase.Instance.QueryAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@id", id.ToString() }
				});

				// The body returns on the first row, so at most one row is read.
				for (int index = 0; index < table?.Rows?.Count; ++index) {
					return ReadSession (table.Rows [index]);
				}

				return null;
			});
		}

		public static Task<bool> InsertAsync (ExamSession session) {
			return Task.Run (async () => {
				string query = "INSERT INTO `sessions` (`id`, `date_time`, `file_id`, `file_hash`, `score`, `delta_time`, `time`, `type`, `candidate`, `params`, `result`, `mode`) VALUES (@id, @date_time, @file_id, @file_hash, @score, @delta_time, @time, @type, @candidate, @params, @result, @mode)";

				// The returned bool is whatever ExecuteWithParametersAsync reports for the
				// statement.
				return await SqliteDatabase.Instance.ExecuteWithParametersAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@id", session.Id.ToString () },
					{ "@date_time", UnixTime.DateTimeToUnix (session.StartedAt).ToString() },
					{ "@file_id", session.FileId.ToString () },
					{ "@file_hash", session.Setup?.FileHash ?? "" },
					{ "@score", session.Score.ToString () },
					{ "@delta_time", session.ElapsedSeconds.ToString (CultureInfo.InvariantCulture) },
					{ "@time", session.Time.ToString (CultureInfo.InvariantCulture) },
					{ "@type", ((int) session.State).ToString () },
					{ "@candidate", session.Candidate },
					{ "@params", session.Params },
					{ "@result", session.Result.ToString () },
					{ "@mode", ((int) session.Mode).ToString () }
				});
			});
		}
		public static Task<bool> UpdateAsync (ExamSession session) {
			return Task.Run (async () => {
				// The row is matched on `id`, which holds Id. Every other column is
				// overwritten.
				string query = "UPDATE `sessions` SET `date_time`=@date_time, `file_id`=@file_id, `file_hash`=@file_hash, `score`=@score, `delta_time`=@delta_time, `time`=@time, `type`=@type, `candidate`=@candidate, `params`=@params, `result`=@result, `mode`=@mode WHERE `id`=@id";

				// Binds the same twelve parameters as InsertAsync, so a column change has to be
				// made here, in InsertAsync, in the SELECT lists and in ReadSession.
				return await SqliteDatabase.Instance.ExecuteWithParametersAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@id", session.Id.ToString () },
					{ "@date_time", UnixTime.DateTimeToUnix (session.StartedAt).ToString() },
					{ "@file_id", session.FileId.ToString () },
					{ "@file_hash", session.Setup?.FileHash ?? "" },
					{ "@score", session.Score.ToString () },
					{ "@delta_time", session.ElapsedSeconds.ToString (CultureInfo.InvariantCulture) },
					{ "@time", session.Time.ToString (CultureInfo.InvariantCulture) },
					{ "@type", ((int) session.State).ToString () },
					{ "@candidate", session.Candidate },
					{ "@params", session.Params },
					{ "@result", session.Result.ToString () },
					{ "@mode", ((int) session.Mode).ToString () }
				});
			});
		}

		public static Task<bool> DeleteByIdAsync (Guid id) {
			return Task.Run (async () => {
				// Items for the session are removed before the session row, and the bool returned
				// comes only from the session delete.
				await SessionItemRepository.DeleteBySessionAsync (id);

				string query = "DELETE FROM `sessions` WHERE `id`=@id";

				return await SqliteDatabase.Instance.ExecuteWithParametersAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@id", id.ToString () }
				});
			});
		}
		public static Task<bool> DeleteByFileIdAsync (Guid fileId) {
			return Task.Run (async () => {
				// Items are matched on the file id here too, and they are removed before the
				// sessions that use that file.
				await SessionItemRepository.DeleteByFileIdAsync (fileId);

				string query = "DELETE FROM `sessions` WHERE `file_id`=@file_id";

				return await SqliteDatabase.Instance.ExecuteWithParametersAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@file_id", fileId.ToString () }
				});
			});
		}
		internal static Task<bool> DeleteByTypeAsync (ExamSession.SessionState state) {
			return Task.Run (async () => {
				// Removes the items of every session in this state, then the sessions themselves.
				// The bool reflects only the session delete.
				await SessionItemRepository.DeleteByTypeAsync (state);

				string query = "DELETE FROM `sessions` WHERE `type`=@type";

				return await SqliteDatabase.Instance.ExecuteWithParametersAsync (query, new System.Collections.Specialized.NameValueCollection {
					{ "@type", ((int)state).ToString () }
				});
			});
		}
	}
}
