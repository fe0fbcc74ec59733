/*
 * Implements the shared file-system interface by forwarding each call directly to System.IO, so
 * framework exceptions for missing paths or denied access reach the caller unchanged.
 * RootFolderPath is the personal documents folder and CacheFolderPath comes from CommonUtils. Only
 * the recursive listing adds logic of its own: it walks subfolders depth-first and skips any
 * folder it cannot read.
 */
using System;
using Common.Droid.Utils;
using Xamarin.Forms.Internals;

namespace Common.Droid.DependencyServices
{
    /// <summary>
    /// Asks the Xamarin linker to keep this type even when no code references it directly.
    /// </summary>
    [Preserve]
    public class FileSystem : Common.DependencyServices.IFileSystem
    {
        public override string RootFolderPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        public override string CacheFolderPath
        {
            get
            {
                return CommonUtils.CachePath;
            }
        }

        public override bool DirectoryExists(string directoryPath)
        {
            return System.IO.Directory.Exists(directoryPath);
        }

        /// <summary>
        /// With recursively set, RecursiveGetFiles walks the tree and skips unreadable folders;
        /// otherwise only the top folder is listed and any error propagates.
        /// </summary>
        public override String[] GetDirectoryFiles(string directoryPath, bool recursively = false)
        {
            if (recursively)
            {
                return RecursiveGetFiles(directoryPath).ToArray();
            }

            return System.IO.Directory.GetFiles(directoryPath);
        }

        public override String[] GetDirectories(string directoryPath)
        {
            return System.IO.Directory.GetDirectories(directoryPath);
        }

        public override void CreateDirectory(string directoryPath)
        {
            System.IO.Directory.CreateDirectory(directoryPath);
        }

        public override void DeleteDirectory(string directoryPath, bool recursive = true)
        {
            // Recursive by default, so a non-empty folder is removed together with everything
            // inside it.
            System.IO.Directory.Delete(directoryPath, recursive);
        }

        public override void DeleteFile(string filePath)
        {
            System.IO.File.Delete(filePath);
        }


        public override bool FileExists(string filePath)
        {
            return System.IO.File.Exists(filePath);
        }


        public override string ReadAllText(string filePath)
        {
            return System.IO.File.ReadAllText(filePath);
        }

        public override byte[] ReadAllBytes(string filePath)
        {
            return System.IO.File.ReadAllBytes(filePath);
        }

        public override void WriteAllBytes(string filePath, byte[] data)
        {
            System.IO.File.WriteAllBytes(filePath, data);
        }

        public override void WriteAllText(string filePath, string data)
        {
            System.IO.File.WriteAllText(filePath, data);
        }

        public override System.IO.Stream OpenStreamRead(string filePath)
        {
            return System.IO.File.OpenRead(filePath);
        }

        public override System.IO.Stream OpenStreamWrite(string filePath)
        {
            // FileMode.Create truncates an existing file or creates a new one, so any earlier
            // content is lost.
            return System.IO.File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        }

        public override void MoveFile(string sourceFilePath, string destinationFilePath)
        {
            // File.Move throws if the destination already exists; it does not overwrite.
            System.IO.File.Move(sourceFilePath, destinationFilePath);
        }

        public override void CopyFile(string sourceFilePath, string destinationFilePath, bool overwrite)
        {
            // With overwrite false, an existing destination makes the copy throw.
            System.IO.File.Copy(sourceFilePath, destinationFilePath, overwrite);
        }

        public override DateTime FileAccessTime(string filePath)
        {
            // Returned in UTC.
            return System.IO.File.GetLastAccessTimeUtc(filePath);
        }

        public override DateTime FileWriteTime(string filePath)
        {
            // Returned in local time, unlike FileAccessTime, so the two are not directly
            // comparable.
            return System.IO.File.GetLastWriteTime(filePath);
        }

        public override long FileSize(string filePath)
        {
            // FileInfo.Length throws FileNotFoundException when the path does not name an existing
            // file.
            var fi = new System.IO.FileInfo(filePath);
            return fi.Length;
        }

        // Recursively returns all files in folder
        private static System.Collections.Generic.List<string> RecursiveGetFiles(string dirPath)
        {
            var files = new System.Collections.Generic.List<string>();
            var subdirectories = new System.Collections.Generic.List<string>();
            // If a folder cannot be listed, the exception is swallowed and the folder contributes
            // nothing. If GetFiles succeeds but GetDirectories fails, that folder's own files are
            // still kept and its subfolders are skipped.
            try
            {
                files.AddRange(System.IO.Directory.GetFiles(dirPath));
                subdirectories.AddRange(System.IO.Directory.GetDirectories(dirPath));
            }
            catch (Exception)
            {
            }

            // Each subfolder's files are appended after the current folder's, giving a depth-first
            // pre-order listing.
            foreach (string subdirectory in subdirectories)
                files.AddRange(RecursiveGetFiles(subdirectory));

            return files;
        }

    }
}
