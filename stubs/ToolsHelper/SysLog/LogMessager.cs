// Stand-in for ToolsHelper.SysLog.LogMessager of the maker's ToolsHelper library (not available):
// appends timestamped lines to <app-data folder>\Log\<program>.log.
using System;
using System.IO;
using System.Text;
using ToolsHelper.Tool;

namespace ToolsHelper.SysLog
{
    public static class LogMessager
    {
        /// <summary>Every spelling the programs use; the upper-case ones name the same levels.</summary>
        public enum LogMessageType
        {
            Debug,
            Info,
            INFO = Info,
            Warn,
            Error,
            ERROR = Error,
            ErrorWithMail,
            Exception,
            EXCEPTION = Exception,
            Fatal,
            FatalError
        }

        private static readonly object _lock = new object();
        private static string _logFilePath;

        /// <summary>The file the lines go to; set by Init, or on the first write.</summary>
        public static string LogFilePath
        {
            get
            {
                if (_logFilePath == null)
                    Init();
                return _logFilePath;
            }
        }

        public static void Init()
        {
            lock (_lock)
            {
                string folder = Path.Combine(CommonTools.GetAPPDATAPath(), "Log");
                Directory.CreateDirectory(folder);
                _logFilePath = Path.Combine(folder, CommonTools.ProgramFolderName + ".log");
            }
        }

        public static void Write(string message, LogMessageType type = LogMessageType.Error)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                DateTime.Now, type.ToString().ToUpperInvariant(), message, Environment.NewLine);
            try
            {
                string path = LogFilePath;
                lock (_lock)
                {
                    File.AppendAllText(path, line, Encoding.UTF8);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public static void WriteInfo(string message)
        {
            Write(message, LogMessageType.Info);
        }

        public static void WriteDebug(string message)
        {
            Write(message, LogMessageType.Debug);
        }
    }
}
