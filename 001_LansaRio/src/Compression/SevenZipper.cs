using System;
using System.IO;

namespace LansaRio.Compression {
    public static class SevenZipper {

        /// <summary>
        /// Extracts a 7z archive into targetDir with 7-Zip: on Windows 7za.exe from startupPath, on Linux 7za or 7z from the PATH.
        /// </summary>
        public static void extractSevenZipFile(string startupPath, string archive, string targetDir, bool overwrite) {
            string exe = Path.Combine(startupPath, "7za.exe");
            if (Common.RunningOnLinux)
                exe = Common.executeBlocking("sh", "-c \"command -v 7za\"").Item1 == 0 ? "7za" : "7z";
            var result = Common.executeBlocking(exe, "x -y " + (overwrite ? "-aoa" : "-aos") + " -o\"" + targetDir + "\" \"" + archive + "\"", 0, null, true);
            if (result.Item1 != 0)
                throw new IOException("Extracting " + archive + " failed: " + string.Join(Environment.NewLine, result.Item2));
        }
    }
}
