/*
 * Turns a file name into a full local path, with the path chosen by the implementing class.
 */
namespace VelmeLia.Database.Interfaces
{
    public interface IDatabase
    {
        string GetLocalFilePath(string filename);
    }
}
