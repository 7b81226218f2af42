// Stand-in for ToolsHelper.Tool.Win32API of the maker's ToolsHelper library (not available):
// GetPrivateProfileString / WritePrivateProfileString as a managed INI reader and writer, so that
// they work the same on Windows and under Mono. Section and key names match without regard to case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ToolsHelper.Tool
{
    public static class Win32API
    {
        private static readonly object _lock = new object();

        /// <summary>Copies the key's value (or defaultValue, or "") into returnedString, cut to
        /// size - 1 characters, and returns the number of characters copied.</summary>
        public static int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedString, int size, string filePath)
        {
            string value = null;
            lock (_lock)
            {
                List<string> lines = ReadLines(filePath);
                // A null section or key gives the default value here, unlike Windows, which then
                // returns all section names or all key names of the file.
                int sectionStart = FindSection(lines, section);
                if (sectionStart >= 0)
                {
                    int keyLine = FindKey(lines, sectionStart, key);
                    if (keyLine >= 0)
                        value = ValueOf(lines[keyLine]);
                }
            }
            if (value == null)
                value = (defaultValue ?? "").Trim();
            if (size > 0 && value.Length > size - 1)
                value = value.Substring(0, Math.Max(0, size - 1));
            if (returnedString != null)
            {
                returnedString.Length = 0;
                returnedString.Append(value);
            }
            return value.Length;
        }

        /// <summary>Sets the key in the section, creating the file and section when missing; a null
        /// value removes the key, a null key removes the whole section.</summary>
        public static bool WritePrivateProfileString(string section, string key, string value, string filePath)
        {
            if (string.IsNullOrEmpty(section) || string.IsNullOrEmpty(filePath))
                return false;
            try
            {
                lock (_lock)
                {
                    List<string> lines = ReadLines(filePath);
                    int sectionStart = FindSection(lines, section);
                    if (key == null)
                    {
                        if (sectionStart >= 0)
                            lines.RemoveRange(sectionStart, SectionEnd(lines, sectionStart) - sectionStart);
                    }
                    else if (sectionStart < 0)
                    {
                        if (value != null)
                        {
                            lines.Add("[" + section + "]");
                            lines.Add(key + "=" + value);
                        }
                    }
                    else
                    {
                        int keyLine = FindKey(lines, sectionStart, key);
                        if (value == null)
                        {
                            if (keyLine >= 0)
                                lines.RemoveAt(keyLine);
                        }
                        else if (keyLine >= 0)
                        {
                            lines[keyLine] = key + "=" + value;
                        }
                        else
                        {
                            int end = SectionEnd(lines, sectionStart);
                            while (end > sectionStart + 1 && lines[end - 1].Trim().Length == 0)
                                end--;
                            lines.Insert(end, key + "=" + value);
                        }
                    }
                    string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                    if (!string.IsNullOrEmpty(folder))
                        Directory.CreateDirectory(folder);
                    // The file is always written as UTF-8 without a byte order mark, unlike
                    // Windows, which writes ANSI text unless the file is already Unicode.
                    File.WriteAllLines(filePath, lines.ToArray(), new UTF8Encoding(false));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static List<string> ReadLines(string filePath)
        {
            List<string> lines = new List<string>();
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                lines.AddRange(File.ReadAllLines(filePath, Encoding.UTF8));
            return lines;
        }

        /// <summary>Index of the section's header line, or -1.</summary>
        private static int FindSection(List<string> lines, string section)
        {
            if (section == null)
                return -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]")
                    && string.Equals(line.Substring(1, line.Length - 2).Trim(), section.Trim(), StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>Index of the line after the section's last line.</summary>
        private static int SectionEnd(List<string> lines, int sectionStart)
        {
            int i = sectionStart + 1;
            while (i < lines.Count && !lines[i].TrimStart().StartsWith("["))
                i++;
            return i;
        }

        private static int FindKey(List<string> lines, int sectionStart, string key)
        {
            if (key == null)
                return -1;
            int end = SectionEnd(lines, sectionStart);
            for (int i = sectionStart + 1; i < end; i++)
            {
                string line = lines[i];
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith(";")
                    && string.Equals(line.Substring(0, eq).Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>The text after '=', trimmed, without one pair of surrounding quotes.</summary>
        private static string ValueOf(string line)
        {
            string value = line.Substring(line.IndexOf('=') + 1).Trim();
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                value = value.Substring(1, value.Length - 2);
            return value;
        }
    }
}
