/*
 * Builds the SQLite schema on the shared SqliteDatabase instance. CreateTables makes the base
 * tables, records schema version 1 in a key/value table, then calls Upgrade, which adds the
 * bindings table. Each statement is waited on, so they run strictly in order and the method
 * returns only once the schema exists.
 */
using Simulator.Properties;

namespace Simulator.ServiceClasses
{
    public class DatabaseSchema
    {
        /// <summary>
        /// These statements have no IF NOT EXISTS, so this is meant for an empty database only.
        /// Existing databases go through Upgrade alone.
        /// </summary>
        public static void CreateTables()
        {
            //Crear la tabla de archivos
            SqliteDatabase.Instance.ExecuteAsync(@"CREATE TABLE `files` (`id` VARCHAR (50) PRIMARY KEY, `name` TEXT, `path` TEXT, `hash` VARCHAR (32), `exam_name` TEXT, `exam_number` TEXT, `exam_qst` INTEGER DEFAULT (0), `exam_exm` INTEGER DEFAULT (0), `accessed_at` INTEGER DEFAULT (0), `added_at` INTEGER DEFAULT (0), `score` INTEGER DEFAULT (0));").Wait();
            SqliteDatabase.Instance.ExecuteAsync(@"CREATE TABLE `sessions` (`id` VARCHAR (50) PRIMARY KEY, `date_time` INTEGER, `file_id` VARCHAR (50), `file_hash` VARCHAR (32), `score` INTEGER, `delta_time` REAL, `time` REAL, `type` INTEGER (1) DEFAULT (0), `candidate` TEXT, `params` TETX, `result` INTEGER, `mode` INTEGER (1) DEFAULT (0));").Wait();
            SqliteDatabase.Instance.ExecuteAsync(@"CREATE TABLE `session_items` (`id` VARCHAR (50) PRIMARY KEY, `session_id` VARCHAR (50), `question_id` VARCHAR (50), `answer` TEXT, `score` INTEGER, `marked` INTEGER (1)  DEFAULT (0));").Wait();
            SqliteDatabase.Instance.ExecuteAsync(@"CREATE TABLE `solsano` (`var` TEXT, `val` TEXT);").Wait();
            SqliteDatabase.Instance.ExecuteAsync(@"INSERT INTO `solsano` (`var`, `val`) VALUES ('VERSION', '1');").Wait(); //Registra la versión del esquema
            Upgrade();
        }

        /// <summary>
        /// Adds what a database made before the id bindings lacks.
        /// </summary>
        public static void Upgrade()
        {
            // IF NOT EXISTS lets this run on old and new databases alike. The composite key allows
            // one source per target, kind and item.
            SqliteDatabase.Instance.ExecuteAsync(@"CREATE TABLE IF NOT EXISTS `bindings` (`target_id` VARCHAR (50), `kind` INTEGER, `item` INTEGER, `source_id` VARCHAR (50), PRIMARY KEY (`target_id`, `kind`, `item`));").Wait();
        }
    }
}
