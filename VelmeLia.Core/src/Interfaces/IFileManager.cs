/*
 * Abstracts file storage by filename: save bytes, read bytes, delete, existence check, plus two
 * folder-path queries.
 */
namespace VelmeLia.Core.Interfaces
{
    public interface IFileManager
    {
        string PathPersonalFolder();

        void SaveFile(string filename, byte[] data);

        byte[] GetFile(string filename);

        void DeleteFile(string filename);

        bool IsFileExist(string filename);

        string ExternalFolder();
    }
}
