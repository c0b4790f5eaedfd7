// Stand-in for ZipStorer, the single-file zip library with which the program unpacks a downloaded
// update (DrawingAppMainWindow.Startup.cs, client_DownloadFileCompleted). It has only the members the program
// calls, and does the work over the framework's System.IO.Compression.ZipArchive.
using System.Collections.Generic;

namespace System.IO.Compression
{
    /// <summary>
    /// Reads the entries of a zip file and extracts them.
    /// </summary>
    public class ZipStorer
    {
        /// <summary>
        /// One entry of the zip file's central directory.
        /// </summary>
        public struct ZipFileEntry
        {
            /// <summary>Name of the entry in the zip file, with its folders ('/' separated)</summary>
            public string FilenameInZip;
        }

        private ZipArchive zipArchive;

        /// <summary>
        /// Opens an existing zip file, for reading (FileAccess.Read) or for update.
        /// </summary>
        public static ZipStorer Open(string _filename, FileAccess _access)
        {
            FileStream stream = new FileStream(_filename, FileMode.Open, _access == FileAccess.Read ? FileAccess.Read : FileAccess.ReadWrite);
            ZipStorer zip = new ZipStorer();
            zip.zipArchive = new ZipArchive(stream, _access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update);
            return zip;
        }

        /// <summary>
        /// Lists the entries of the zip file.
        /// </summary>
        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> result = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entry in zipArchive.Entries)
            {
                result.Add(new ZipFileEntry() { FilenameInZip = entry.FullName });
            }
            return result;
        }

        /// <summary>
        /// Extracts one entry to the given file; a folder entry only makes the folder.
        /// </summary>
        /// <returns>false when the entry is not in the zip file</returns>
        public bool ExtractFile(ZipFileEntry _zfe, string _filename)
        {
            ZipArchiveEntry entry = zipArchive.GetEntry(_zfe.FilenameInZip);
            if (entry == null)
            {
                return false;
            }

            if (_zfe.FilenameInZip.EndsWith("/"))
            {
                Directory.CreateDirectory(_filename);
                return true;
            }

            string folder = Path.GetDirectoryName(_filename);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (Stream input = entry.Open())
            using (FileStream output = new FileStream(_filename, FileMode.Create, FileAccess.Write))
            {
                input.CopyTo(output);
            }
            File.SetLastWriteTime(_filename, entry.LastWriteTime.DateTime);
            return true;
        }

        /// <summary>
        /// Closes the zip file.
        /// </summary>
        public void Close()
        {
            zipArchive.Dispose();
        }
    }
}
