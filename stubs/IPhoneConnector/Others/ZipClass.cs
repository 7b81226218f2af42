// Stand-in for the IpodFileSystem zip helper: lists the files of a folder and zips files into one archive.
using System.IO;
using System.IO.Compression;

namespace IpodFileSystem
{
    public static class ZipClass
    {
        public static string[] GetFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
        }

        /// <summary>Zips the files (by file name) into zipFile at the given level (0 stores, 9 compresses most).</summary>
        public static void MakeZipFile(string[] files, string zipFile, int level, string password, string comment)
        {
            if (File.Exists(zipFile))
                File.Delete(zipFile);
            CompressionLevel compression = level == 0 ? CompressionLevel.NoCompression : level < 5 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                    if (File.Exists(file))
                        zip.CreateEntryFromFile(file, Path.GetFileName(file), compression);
            }
        }
    }
}
