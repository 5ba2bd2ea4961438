using VelmeLia.Core.Interfaces;
using System;
using System.IO;
using Xamarin.Essentials;

// Also served through DependencyService, where FileManagerUtil and Settings look it up.
[assembly: Xamarin.Forms.Dependency(typeof(VelmeLia.Droid.FileManager))]

namespace VelmeLia.Droid
{
    /// <summary>
    /// All file names are relative to the app's internal files directory (on Android also the
    /// personal folder; off a phone .NET gives no personal folder, so the app data folder is named).
    /// </summary>
    public class FileManager : IFileManager
    {
        #region miembros IFileManager

        public string PathPersonalFolder()
        {
            return FileSystem.AppDataDirectory;
        }

        public void SaveFile(string filename, byte[] data)
        {
            string internalFolder = FileSystem.AppDataDirectory;
            // Replaces any existing file of that name.
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(internalFolder, filename), data);
        }

        public byte[] GetFile(string filename)
        {
            string internalFolder = FileSystem.AppDataDirectory;
            // Throws when the file is missing, so call IsFileExist first.
            return System.IO.File.ReadAllBytes(System.IO.Path.Combine(internalFolder, filename));
        }

        public void DeleteFile(string filename)
        {
            string internalFolder = FileSystem.AppDataDirectory;
            // File.Delete does nothing when the file does not exist.
            System.IO.File.Delete(System.IO.Path.Combine(internalFolder, filename));
        }

        public bool IsFileExist(string filename)
        {
            // A null or empty name counts as missing instead of reaching Path.Combine.
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            string internalFolder = FileSystem.AppDataDirectory;
            return System.IO.File.Exists(System.IO.Path.Combine(internalFolder, filename));
        }

        #endregion

        public string ExternalFolder()
        {
            // Folder in shared external storage, created on the first call.
            var path = Android.OS.Environment.ExternalStorageDirectory.ToString() + "/VelmeLia";

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }
    }
}
