// Stand-in for the shared framework's FilePathUtils (Pelvirio.ApplicationFramework), which no
// registry serves: the program's own temp folder and the paths of the files written in it.
using System;
using System.IO;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// Paths of the temp files the program writes.
    /// </summary>
    public static class FilePathUtils
    {
        /// <summary>
        /// The program's folder under the system temp folder, created when missing.
        /// </summary>
        public static string TempFolderPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LorviNix")).FullName; }
        }

        /// <summary>
        /// The full path of fileName inside TempFolderPath; an empty name gets a newly generated one.
        /// </summary>
        public static string BuildFullFilePath(string fileName)
        {
            return Path.Combine(TempFolderPath, string.IsNullOrEmpty(fileName) ? Guid.NewGuid().ToString("N") : fileName);
        }
    }
}
