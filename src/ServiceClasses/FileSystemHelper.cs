/*
 * Wraps common file-system chores so that failures become neutral results instead of exceptions.
 * Missing files give size 0 or an empty hash, failed moves return false, and failed directory
 * creation is silent. Paths are built from the user's local or roaming application-data folder or
 * the temp folder, and the hashing helpers produce lowercase hex digests.
 */
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Simulator.ServiceClasses
{
    public class FileSystemHelper
    {
        /// <summary>
        /// The subfolder is appended only when folder is non-empty; folder "A" with subfolder "B"
        /// gives "&lt;LocalAppData&gt;\A\B".
        /// </summary>
        public static string GetLocalAppDataPath(string folder = "", string subfolder = "")
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (!string.IsNullOrEmpty(folder))
            {
                path = path + "\\" + folder;
                if (!string.IsNullOrEmpty(subfolder))
                {
                    path = path + "\\" + subfolder;
                }
            }
            return path;
        }

        public static long GetFileSize(string path)
        {
            var result = 0L;
            try
            {
                if (File.Exists(path))
                {
                    // FileShare.ReadWrite lets the size be read while another process still has
                    // the file open for writing.
                    using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        result = fs.Length;
                    }
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// The target is deleted first because File.Move throws when the destination exists.
        /// Returns true only if the source existed and the move completed.
        /// </summary>
        public static bool MoveFileSafely(string sourcePath, string targetPath)
        {
            try
            {
                //Si el archivo de origen existe
                if (File.Exists(sourcePath))
                {
                    //Verificar si el archivo destino existe, eliminarlo
                    DeleteFileSafely(targetPath);
                    //Verificar si el folder destino existe, si no existe se crea
                    EnsureDirectory(Path.GetDirectoryName(targetPath));
                    //Mover el archivo
                    File.Move(sourcePath, targetPath);
                    return true; //Todo salió bien
                }
            }
            catch (Exception) { }
            return false;
        }

        public static string GetAppDataPath(string folder)
        {
            // Unlike GetLocalAppDataPath, this uses the roaming folder and ends the path with a
            // backslash.
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + folder + "\\";
        }

        public static string CreateTempDirectory(string folder)
        {
            var appTempPath = Path.Combine(Path.GetTempPath(), folder);
            EnsureDirectory(appTempPath); //Crear el directorio temporal

            // Checks again because EnsureDirectory swallows failures. An empty string tells the
            // caller that no temp directory is available.
            if (Directory.Exists(appTempPath)) return appTempPath;
            return "";
        }

        public static void EnsureDirectory(string directory)
        {
            //Si el directorio ya existe, no hay necesidad de crearlo
            if (Directory.Exists(directory))
                return;
            try
            {
                Directory.CreateDirectory(directory);
            }
            catch (Exception) { }
        }

        public static void DeleteFileSafely(string filePath)
        {
            try
            {
                // File.Delete does not throw for a missing file, so this only hides errors such as
                // access denied or a locked file.
                File.Delete(filePath);
            }
            catch (Exception) { }
        }

        public static string Md5OfFile(string filePath)
        {
            try
            {
                using (var stream = File.OpenRead(filePath))
                    return GetHash<MD5>(stream);
            }
            catch (Exception) { }
            return "";
        }

        public static string GetHash<T>(Stream stream) where T : HashAlgorithm
        {
            StringBuilder sb = new StringBuilder();
            // Calls the parameterless static Create of T through reflection; for example,
            // GetHash<MD5> calls MD5.Create.
            MethodInfo create = typeof(T).GetMethod("Create", new Type[] { });
            T algorithm = (T)create.Invoke(null, null);
            try
            {
                Byte[] hash = algorithm.ComputeHash(stream);
                foreach (var b in hash)
                {
                    // Two lowercase hex digits per byte, so an MD5 digest becomes 32 characters,
                    // the width of the hash columns in the schema.
                    sb.Append(b.ToString("x2"));
                }
            }
            finally
            {
                if (algorithm != null)
                    algorithm.Dispose();
            }
            return sb.ToString();
        }
    }
}
