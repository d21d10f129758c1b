using System;
using System.IO;
using System.Runtime.CompilerServices;
using Simulator.ServiceClasses;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Simulator.Tests
{
    /// <summary>
    /// A fresh database in a temporary folder, created as the program's first start creates it.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "simulator-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The program's data folder goes under Root, so the user's real folders stay untouched.
        /// </summary>
        [ModuleInitializer]
        internal static void KeepUserFoldersUntouched()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            // On Linux the program's "\\" separators make its data folder a sibling of Root.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                foreach (string folder in Directory.GetDirectories(Path.GetTempPath(), Path.GetFileName(Root) + "*"))
                    Directory.Delete(folder, true);
            };
        }

        private readonly string previousDirectory = Directory.GetCurrentDirectory();

        public static TestDatabase Open()
        {
            TestDatabase database = new TestDatabase();
            Directory.CreateDirectory(Root);
            FileSystemHelper.EnsureDirectory(AppPaths.DataFolder);
            FileSystemHelper.EnsureDirectory(AppPaths.ConfFolder);
            string path = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".db");
            File.Create(path).Close();
            SqliteDatabase.Instance.Open(path);
            DatabaseSchema.CreateTables();
            return database;
        }

        public void Dispose()
        {
            SqliteDatabase.Instance.Close();
            Directory.SetCurrentDirectory(previousDirectory);
        }
    }
}
