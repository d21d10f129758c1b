/*
 * Wraps a single SQLite connection, usually reached through the lazily created shared Instance.
 * Open must run before any query method, since every method builds its commands from the stored
 * connection, and Close releases it. Each query method resets _error to an empty string, binds
 * named parameters, calls PrepareCommand, then executes. Failures are caught, written to standard
 * error by LogError, and turned into false, null or -1 rather than thrown. The async methods run
 * on the thread pool through Task.Run but share the same connection and _error field with the
 * synchronous ones.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.Collections.Generic;

namespace Simulator.ServiceClasses
{
    public class SqliteDatabase
    {
        /// <summary>
        /// Created on first read of Instance; the public constructor still lets other instances
        /// exist beside it.
        /// </summary>
        private static SqliteDatabase _instance;
        string _dbName;
        string _error;
        public string Error { get { return this._error; } }
        SQLiteConnection _connection;

        public SqliteDatabase()
        {
        }

        /// <summary>
        /// Returns the same object on every read once it has been created.
        /// </summary>
        public static SqliteDatabase Instance
        {
            get
            {
                if (SqliteDatabase._instance == null)
                {
                    SqliteDatabase._instance = new SqliteDatabase();
                }
                return SqliteDatabase._instance;
            }
        }

        /// <summary>
        /// Also changes the working directory of the whole process to the database's folder, so
        /// opening "C:\data\exam.db" makes "C:\data" current. A name without a directory part makes
        /// GetDirectoryName return an empty string, and setting that as the current directory
        /// throws.
        /// </summary>
        public void Open(string dbName)
        {
            this._dbName = dbName;

            Directory.SetCurrentDirectory(Path.GetDirectoryName(this._dbName));
            this._connection = new SQLiteConnection("Data Source=" + this._dbName + ";Version=3;New=True;Compress=True;");
            this._connection.Open();
        }

        /// <summary>
        /// Clearing all pools and forcing a collection with finalizers lets pooled or unfinalized
        /// SQLite objects let go of the database file. A second call, or a call before Open, throws
        /// because _connection is then null.
        /// </summary>
        public void Close()
        {
            this._connection.Close();
            this._connection.Dispose();
            this._connection = null;

            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Runs the text as is, with no parameters; the task yields true on success.
        /// </summary>
        public Task<bool> ExecuteAsync(string query)
        {
            return Task.Run(() =>
            {
                try
                {
                    this._error = "";
                    using (SQLiteCommand command = this._connection.CreateCommand())
                    {
                        this.PrepareCommand(command);
                        command.CommandText = query;
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // Callers only see false; the cause goes to the log.
                    this.LogError(ex.Message + ": " + query);
                    return false;
                }
                return true;
            });
        }
        /// <summary>
        /// A null args throws inside the try, so the task yields false. Every value is bound as a
        /// string taken from the collection.
        /// </summary>
        public Task<bool> ExecuteWithParametersAsync(string query, NameValueCollection args)
        {
            return Task.Run(() =>
            {
                try
                {
                    this._error = "";
                    using (SQLiteCommand command = this._connection.CreateCommand())
                    {
                        command.CommandText = query;
                        foreach (string key in args.AllKeys)
                        {
                            command.Parameters.AddWithValue(key, args[key]);
                        }
                        this.PrepareCommand(command);
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    this.LogError(ex.Message + ": " + query);
                    return false;
                }
            });
        }
        /// <summary>
        /// Yields the first result table, or null on any failure; unlike the other methods, the log
        /// line here omits the query text.
        /// </summary>
        public Task<DataTable> QueryAsync(string query, NameValueCollection args = null)
        {
            return Task.Run(() =>
            {
                try
                {
                    this._error = "";
                    DataTable table = new DataTable();
                    using (SQLiteCommand command = this._connection.CreateCommand())
                    {
                        command.CommandText = query;
                        if (args != null)
                        {
                            foreach (string key in args.AllKeys)
                            {
                                command.Parameters.AddWithValue(key, args[key]);
                            }
                        }
                        this.PrepareCommand(command);
                        var adapter = new SQLiteDataAdapter(command);
                        var dataSet = new DataSet();
                        adapter.Fill(dataSet);
                        // A statement that returns no result set leaves the DataSet with no
                        // tables, so this index throws and the task yields null.
                        table = dataSet.Tables[0];
                    }
                    return table;
                }
                catch (Exception ex)
                {
                    this.LogError(ex.Message);
                    return null;
                }
            });
        }
        /// <summary>
        /// Runs synchronously. A NULL or missing scalar makes ToString throw, so it yields -1, the
        /// same value as any other failure. A COUNT of 3 comes back as "3" and then 3.
        /// </summary>
        public int ExecuteScalarInt(string query, NameValueCollection args)
        {
            try
            {
                this._error = "";
                using (SQLiteCommand command = this._connection.CreateCommand())
                {
                    command.CommandText = query;
                    foreach (string key in args.AllKeys)
                        command.Parameters.AddWithValue(key, args[key]);
                    this.PrepareCommand(command);
                    return Convert.ToInt32(command.ExecuteScalar().ToString());
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.Message + ": " + query);
                return -1;
            }
        }
        /// <summary>
        /// Concatenates the first column of every returned row into one array. No rows gives an
        /// empty array, NULL cells add nothing, and any failure gives null.
        /// </summary>
        public byte[] QueryBlob(string query, NameValueCollection args)
        {
            try
            {
                this._error = "";
                using (SQLiteCommand command = this._connection.CreateCommand())
                {
                    command.CommandText = query;
                    foreach (string key in args.AllKeys) command.Parameters.AddWithValue(key, args[key]);
                    this.PrepareCommand(command);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            while (reader.Read())
                            {
                                byte[] blob = Read(reader);
                                ms.Write(blob, 0, blob.Length);
                            }

                            reader.Close();
                            return ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.Message + ": " + query);
                return null;
            }
        }

        /// <summary>
        /// Copies the first column of the current row in 2048-byte chunks until GetBytes returns 0.
        /// A 5000-byte blob reads as 2048, 2048 and 904 bytes, then 0, with offset advancing by
        /// each amount read.
        /// </summary>
        private byte[] Read(SQLiteDataReader reader)
        {
            if (reader.IsDBNull(0)) return new byte[0];

            byte[] chunk = new byte[2048];
            long bytesRead = 0L;
            long offset = 0L;
            using (MemoryStream ms = new MemoryStream())
            {
                while (0 < (bytesRead = reader.GetBytes(0, offset, chunk, 0, chunk.Length)))
                {
                    ms.Write(chunk, 0, (int)bytesRead);
                    offset += bytesRead;
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Binds content as a byte array under paramName, while the other args are bound as
        /// strings. Yields true only when at least one row was changed.
        /// </summary>
        internal bool SaveBlob(string query, NameValueCollection args, string paramName, byte[] content)
        {
            try
            {
                this._error = "";
                using (SQLiteCommand command = this._connection.CreateCommand())
                {
                    command.CommandText = query;
                    foreach (string key in args.AllKeys) command.Parameters.AddWithValue(key, args[key]);
                    command.Parameters.AddWithValue(paramName, content);
                    this.PrepareCommand(command);
                    int result = command.ExecuteNonQuery();
                    return result > 0;
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.Message + ": " + query);
                return false;
            }
        }

        /// <summary>
        /// Has an empty body. Every query method calls it after binding parameters, but
        /// ExecuteAsync calls it before setting the command text.
        /// </summary>
        public void PrepareCommand(SQLiteCommand command)
        {
        }

        /// <summary>
        /// The only place failures are reported; the Error property is not set here.
        /// </summary>
        public void LogError(string text)
        {
            Console.Error.WriteLine("> > > > > > > > > > > > > > \r\nSQL ERROR:\r\n" + text);
        }

        public bool RecordExists(Guid persistenceId, string table)
        {
            // Wraps the table name in backticks and doubles any backtick inside it, so "a`b"
            // becomes `a``b` and stays one identifier. A null table name becomes an empty
            // identifier.
            string query = "SELECT COUNT(`id`) FROM `" + (table ?? "").Replace("`", "``") + "` WHERE `id`=@id";
            NameValueCollection args = new NameValueCollection()
            {
                { "@id", persistenceId.ToString() }
            };
            // Goes through the shared instance, not this one; a query failure returns -1, which
            // counts as not existing.
            return Instance.ExecuteScalarInt(query, args) > 0;
        }
        /// <summary>
        /// Values keep their own object types here, unlike the NameValueCollection methods, which
        /// bind strings. A statement that runs but changes no rows yields false, the same as a
        /// failure.
        /// </summary>
        public bool ExecuteWithDictionary(string query, Dictionary<string, object> collection)
        {
            try
            {
                this._error = "";
                using (SQLiteCommand command = this._connection.CreateCommand())
                {
                    command.CommandText = query;
                    foreach (string name in collection.Keys) command.Parameters.AddWithValue(name, collection[name]);
                    this.PrepareCommand(command);
                    int result = command.ExecuteNonQuery();
                    return result > 0;
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.Message + ": " + query);
                return false;
            }
        }
    }
}
