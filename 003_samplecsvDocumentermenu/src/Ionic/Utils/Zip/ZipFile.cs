using System;
using System.IO;
using System.IO.Compression;

namespace Ionic.Utils.Zip
{
    /// <summary>
    /// A zip archive read from a file. Read checks that the file is an archive, so a file that is
    /// not one throws BadReadException before anything is extracted.
    /// </summary>
    public class ZipFile : IDisposable
    {
        private ZipArchive _archive;

        private ZipFile(ZipArchive archive)
        {
            _archive = archive;
        }

        public static ZipFile Read(string zipFileName)
        {
            FileStream stream = File.OpenRead(zipFileName);
            try
            {
                return new ZipFile(new ZipArchive(stream, ZipArchiveMode.Read));
            }
            catch (InvalidDataException ex)
            {
                stream.Dispose();
                throw new BadReadException("Not a zip archive: " + zipFileName, ex);
            }
        }

        /// <summary>
        /// Extracts every entry below baseDirectory, creating the folders the entry names hold.
        /// An existing file is replaced only when wantOverwrite is set.
        /// </summary>
        public void ExtractAll(string baseDirectory, bool wantOverwrite)
        {
            foreach (ZipArchiveEntry entry in _archive.Entries)
            {
                string target = Path.Combine(baseDirectory, entry.FullName);
                if (entry.FullName.EndsWith("/"))
                {
                    Directory.CreateDirectory(target);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (File.Exists(target) && !wantOverwrite)
                {
                    continue;
                }
                using (Stream input = entry.Open())
                using (FileStream output = File.Create(target))
                {
                    input.CopyTo(output);
                }
            }
        }

        public void Dispose()
        {
            if (_archive != null)
            {
                _archive.Dispose();
                _archive = null;
            }
        }
    }
}
