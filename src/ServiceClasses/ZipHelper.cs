using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

namespace Simulator.ServiceClasses
{
    public static class ZipHelper
    {
        /// <summary>
        /// Extracts every entry of the archive into the folder and returns the files' names
        /// relative to it, in archive order. Throws when the archive cannot be read.
        /// </summary>
        public static List<string> ExtractArchive(string archivePath, string folder)
        {
            new FastZip().ExtractZip(archivePath, folder, null);
            List<string> names = new List<string>();
            using (ZipFile archive = new ZipFile(archivePath))
                foreach (ZipEntry entry in archive)
                    if (entry.IsFile) names.Add(entry.Name);
            return names;
        }
    }
}
