using System.IO;
using StudioMobile.Models;

// Stand-in for the phone's file storage (IFileSystem): files are saved and loaded in the Files
// folder inside the data folder; opening one prints the file the phone would open.
namespace StudioMobile.ConsoleHost
{
    /// <summary>
    /// The app's file storage.
    /// </summary>
    public sealed class FileSystemStandIn : IFileSystem
    {
        /// <summary>
        /// The folder the files are kept in.
        /// </summary>
        public static string FilesFolder => Path.Combine(ConsolePlatform.DataFolder, "Files");

        /// <summary>
        /// Writes the file into the Files folder.
        /// </summary>
        public void SaveFile(string fileName, byte[] data)
        {
            Directory.CreateDirectory(FilesFolder);
            File.WriteAllBytes(PathOf(fileName), data);
        }

        /// <summary>
        /// The file's bytes, or null when there is no such file.
        /// </summary>
        public byte[] LoadFile(string fileName)
        {
            return File.Exists(PathOf(fileName)) ? File.ReadAllBytes(PathOf(fileName)) : null;
        }

        /// <summary>
        /// Prints the file the phone would open.
        /// </summary>
        public void OpenFile(string fileName, string mimeType)
        {
            ConsolePlatform.Log($"[open file] {PathOf(fileName)} ({mimeType})");
        }

        static string PathOf(string strFileName)
        {
            return Path.Combine(FilesFolder, Path.GetFileName(strFileName));
        }
    }
}
