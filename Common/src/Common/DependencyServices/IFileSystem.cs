/*
 * Declares the file and directory operations that platform code implements, and builds two
 * stream-copy helpers on top of OpenStreamWrite. Shared code gets the platform instance through
 * DependencyServiceFactory.FileSystem. Both WriteStream overloads read the source from its current
 * position to its end and flush the output before disposing it. They return the output stream's
 * final position, which equals the bytes written when that stream starts at zero.
 */
using System;
using System.IO;
using System.Threading;

namespace Common.DependencyServices
{
    public abstract class IFileSystem
    {
        public abstract string RootFolderPath
        {
            get;
        }
        public abstract string CacheFolderPath
        {
            get;
        }

        public abstract bool DirectoryExists(string directoryPath);
        public abstract void CreateDirectory(string directoryPath);
        public abstract void DeleteDirectory(string directoryPath, bool recursive = true);
        public abstract string[] GetDirectoryFiles(string directoryPath, bool recursively = false);
        public abstract string[] GetDirectories(string directoryPath);

        public abstract void DeleteFile(string filePath);
        public abstract bool FileExists(string filePath);
        public abstract string ReadAllText(string filePath);
        public abstract byte[] ReadAllBytes(string filePath);
        public abstract void WriteAllBytes(string filePath, byte[] data);
        public abstract void WriteAllText(string filePath, string data);
        public abstract DateTime FileAccessTime(string filePath);
        public abstract DateTime FileWriteTime(string filePath);
        public abstract long FileSize(string filePath);
        public abstract Stream OpenStreamRead(string filePath);
        public abstract Stream OpenStreamWrite(string filePath);
        public long WriteStream(string filePath, Stream stream)
        {
            using (var outStream = OpenStreamWrite(filePath))
            {
                stream.CopyTo(outStream);
                outStream.Flush();
                // Position is read inside the using block because a disposed stream can no longer
                // report it.
                return outStream.Position;
            }
        }
        /// <summary>
        /// This overload reports progress. bytesDownloaded is passed by ref so another thread can
        /// poll it during the copy, and Interlocked.Add keeps each increment atomic. It is never
        /// reset here, so totals accumulate across calls unless the caller zeroes it first.
        /// </summary>
        public long WriteStream(string filePath, Stream stream, ref long bytesDownloaded)
        {
            using (var outStream = OpenStreamWrite(filePath))
            {
                // The copy uses 8 KB chunks, so a 20,000-byte source reads 8192, 8192, 3616 and
                // then 0.
                byte[] buffer = new byte[8192];
                // Starting at 1 makes the loop body run at least once. The final read returns 0 at
                // end of stream, and its zero-length write and add change nothing before the loop
                // exits.
                var bytesRead = 1;
                while (bytesRead > 0)
                {
                    bytesRead = stream.Read(buffer, 0, buffer.Length);
                    outStream.Write(buffer, 0, bytesRead);
                    Interlocked.Add(ref bytesDownloaded, bytesRead);
                }
                outStream.Flush();
                return outStream.Position;
            }
        }
        public abstract void MoveFile(string sourceFilePath, string destinationFilePath);
        public abstract void CopyFile(string sourceFilePath, string destinationFilePath, bool overwrite);
    }
}
