// Stand-in for ToolsHelper.Tool.Com7zHelpers of the maker's ToolsHelper library (not available):
// unpacks the archives a device's file relay service hands over: gzip layers around a cpio archive
// (odc "070707" or newc "070701"/"070702"), into a folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ToolsHelper.Tool
{
    public class Com7zHelpers
    {
        private static Com7zHelpers _instence;

        public static Com7zHelpers getInstence()
        {
            if (_instence == null)
                _instence = new Com7zHelpers();
            return _instence;
        }

        /// <summary>Unpacks up to `levels` layers (gzip, then cpio) of archivePath into outFolder.</summary>
        public bool DeCompress(string archivePath, string outFolder, int levels)
        {
            try
            {
                byte[] data = File.ReadAllBytes(archivePath);
                Directory.CreateDirectory(outFolder);
                for (int level = 0; level < Math.Max(1, levels); level++)
                {
                    if (data.Length > 2 && data[0] == 0x1f && data[1] == 0x8b)
                    {
                        data = Gunzip(data);
                        continue;
                    }
                    if (IsCpio(data))
                    {
                        ExtractCpio(data, outFolder);
                        return true;
                    }
                    break;
                }
                if (IsCpio(data))
                {
                    ExtractCpio(data, outFolder);
                    return true;
                }
                File.WriteAllBytes(Path.Combine(outFolder, Path.GetFileNameWithoutExtension(archivePath)), data);
                return true;
            }
            catch (Exception ex)
            {
                SysLog.LogMessager.Write("DeCompress " + archivePath + ": " + ex.Message, SysLog.LogMessager.LogMessageType.Error);
                return false;
            }
        }

        private static byte[] Gunzip(byte[] data)
        {
            using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                gz.CopyTo(output);
                return output.ToArray();
            }
        }

        private static bool IsCpio(byte[] data)
        {
            if (data.Length < 6)
                return false;
            string magic = Encoding.ASCII.GetString(data, 0, 6);
            return magic == "070707" || magic == "070701" || magic == "070702";
        }

        private static void ExtractCpio(byte[] data, string outFolder)
        {
            string root = Path.GetFullPath(outFolder);
            int pos = 0;
            while (pos + 6 <= data.Length)
            {
                string magic = Encoding.ASCII.GetString(data, pos, 6);
                bool newc = magic != "070707";
                int mode, nameSize, headerSize;
                long fileSize;
                if (newc)
                {
                    headerSize = 110;
                    mode = (int)Hex(data, pos + 14, 8);
                    fileSize = Hex(data, pos + 54, 8);
                    nameSize = (int)Hex(data, pos + 94, 8);
                }
                else
                {
                    headerSize = 76;
                    mode = (int)Octal(data, pos + 18, 6);
                    nameSize = (int)Octal(data, pos + 59, 6);
                    fileSize = Octal(data, pos + 65, 11);
                }
                string name = Encoding.UTF8.GetString(data, pos + headerSize, nameSize - 1);
                pos += headerSize + nameSize;
                if (newc)
                    pos = (pos + 3) & ~3;
                if (name == "TRAILER!!!")
                    break;
                string target = Path.GetFullPath(Path.Combine(root, name.TrimStart('/', '.')));
                if (target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    int type = mode & 0xF000;
                    if (type == 0x4000)
                    {
                        Directory.CreateDirectory(target);
                    }
                    else if (type == 0x8000)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (FileStream fs = File.Create(target))
                            fs.Write(data, pos, (int)fileSize);
                    }
                }
                pos += (int)fileSize;
                if (newc)
                    pos = (pos + 3) & ~3;
            }
        }

        private static long Hex(byte[] data, int offset, int length)
        {
            return Convert.ToInt64(Encoding.ASCII.GetString(data, offset, length), 16);
        }

        private static long Octal(byte[] data, int offset, int length)
        {
            return Convert.ToInt64(Encoding.ASCII.GetString(data, offset, length), 8);
        }
    }
}
