/*
 * Builds every file and folder location the application uses, each property recomputing its path
 * on every read from a per-user data root, the executable's folder or a temporary directory. Most
 * getters only combine path parts. ExamBaseFolder and KeysFolder call into FileSystemHelper, and
 * KeysFolder also creates its folder and depends on the ActivationManager singleton, so reading it
 * can throw. EnsureFolders creates the whole tree in one pass and discards any exception.
 */
using Simulator.DataClasses;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Simulator.ServiceClasses
{
    public class AppPaths
    {
        public static string ExamBaseFolder
        {
            // Each read calls CreateTempDirectory again, so ExamFilePath and EnsureFolders go
            // through that call every time they use this property.
            get => FileSystemHelper.CreateTempDirectory("ProfExam");
        }

        public static string ExecutableFolder
        {
            get => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public static string ResourcesFolder
        {
            get => Path.Combine(ExecutableFolder, "resources");
        }

        public static string DataRootFolder
        {
            get => FileSystemHelper.GetAppDataPath("ProfExam 8");
        }

        public static string ConfigFilePath
        {
            get => Path.Combine(DataRootFolder, "simulator_v8.conf");
        }

        public static string AppFilePath
        {
            get => Path.Combine(DataRootFolder, "simulator_v8.app");
        }

        public static string DatabaseFilePath
        {
            get => Path.Combine(DataRootFolder, "simulator8.db");
        }

        public static string KeysFolder
        {
            get
            {
                // The keys sit under a subfolder named after the encrypted activation id, for
                // example DataRootFolder/<id>/.keys, so a different id makes KeysFolder and
                // KeyFilePath point at a different directory.
                string keysFolder = Path.Combine(DataRootFolder, ActivationManager.GetInstance().GetEncryptedActivationId(), ".keys");
                FileSystemHelper.EnsureDirectory(keysFolder);
                return keysFolder;
            }
        }

        public static string DataFolder
        {
            get => Path.Combine(DataRootFolder, ".data");
        }

        public static string ConfFolder
        {
            get => Path.Combine(DataRootFolder, ".conf");
        }

        /// <summary>
        /// KeysFolder comes last, so if it throws, the other folders are already made.
        /// </summary>
        public static void EnsureFolders()
        {
            // The first exception stops the remaining steps and is discarded, so callers cannot
            // tell which folders were created.
            try
            {
                FileSystemHelper.EnsureDirectory(ExamBaseFolder);
                FileSystemHelper.EnsureDirectory(DataRootFolder);
                FileSystemHelper.EnsureDirectory(DataFolder);
                FileSystemHelper.EnsureDirectory(ConfFolder);
                FileSystemHelper.EnsureDirectory(KeysFolder);
            }
            catch
            {

            }
        }

        public static string DataFilePath(string fileName)
        {
            return Path.Combine(DataFolder, fileName);
        }

        public static string KeyFilePath(string fileName)
        {
            return Path.Combine(KeysFolder, fileName);
        }

        public static string ConfFilePath(string fileName)
        {
            // The extension is appended here, so callers pass a bare name: ConfFilePath("exam")
            // gives DataRootFolder/.conf/exam.conf.
            return Path.Combine(ConfFolder, fileName + ".conf");
        }
                
        public static string ExamFilePath(string fileName)
        {
            return Path.Combine(ExamBaseFolder, fileName);
        }
    }
}
