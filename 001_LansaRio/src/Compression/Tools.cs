using System.IO;
using System.IO.Compression;

namespace LansaRio.Compression {
    public static class Tools {

        /// <summary>
        /// Extracts the zip archive into dir, replacing existing files if overwrite is set.
        /// </summary>
        public static void ExtractToDirectory(string zipFile, string dir, bool overwrite) {
            using (ZipArchive archive = ZipFile.OpenRead(zipFile)) {
                foreach (ZipArchiveEntry entry in archive.Entries) {
                    string path = Path.Combine(dir, entry.FullName);
                    if (entry.Name == "") {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, overwrite);
                }
            }
        }
    }
}
