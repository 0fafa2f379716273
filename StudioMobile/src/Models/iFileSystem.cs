/*
 * Saves, loads and opens files by name, passing their data as bytes.
 */
namespace StudioMobile.Models
{
    public interface IFileSystem
    {
        void SaveFile(string fileName, byte[] data);
        byte[] LoadFile(string fileName);
        void OpenFile(string fileName, string mimeType);
    }
}
