using PhoneCleanView.Utilities;
using PhoneCleanView.View.Windows;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows.Input;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Windows
{
    /// <summary>
    /// The send-log window: Send packs the program's log folder into a zip and hands it to the mail
    /// program (Simple MAPI, over the window's handle) addressed to the support address; where
    /// support is a web page, or no mail program takes it, the support page opens and the zip is
    /// shown in Explorer. Cancel only closes the window.
    /// </summary>
    public class SendLogWinViewModel : ViewModelBase
    {
        private IntPtr _windowHandle;

        public SendLogWindow sendLogWindow;

        public SendLogWinViewModel(IntPtr windowHandle)
        {
            _windowHandle = windowHandle;
        }

        private ICommand _sendLogCommand;
        public ICommand SendLogCommand
        {
            get
            {
                if (_sendLogCommand == null)
                {
                    _sendLogCommand = new RelayCommand(param => SendLogMethod());
                }
                return _sendLogCommand;
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => CloseWindow());
                }
                return _cancelCommand;
            }
        }

        private void SendLogMethod()
        {
            string support = AgentsCustom.CreateInstence().GetProductAssignUrl("SupportUrl");
            string zipPath = PackLogs();
            LogMessager.WriteInfo("Send log:" + zipPath);
            // A support value holding "@" is taken as a mail address; any other non-empty value is
            // treated as a web page.
            bool isMail = !string.IsNullOrEmpty(support) && support.Contains("@");
            // Short-circuit order matters: SendMail runs only when support is a mail address and a
            // zip exists, and a failed send falls through to the fallback.
            if (!isMail || string.IsNullOrEmpty(zipPath) || !SendMail(support.Replace("mailto:", ""), zipPath))
            {
                // When mail was the channel and failed, no page opens; only the zip is shown.
                if (!isMail && !string.IsNullOrEmpty(support))
                {
                    ToolsHelperView.OpenWebPage(support);
                }
                if (!string.IsNullOrEmpty(zipPath))
                {
                    // "/select," opens Explorer with the zip highlighted; the quotes keep a path
                    // with spaces as one argument.
                    Process.Start("explorer.exe", "/select,\"" + zipPath + "\"");
                }
            }
            CloseWindow();
        }

        private string PackLogs()
        {
            try
            {
                string logFolder = Path.GetDirectoryName(LogMessager.LogFilePath);
                // The name changes once per second; a second pack within the same second finds the
                // file already there, CreateFromDirectory throws, and "" is returned.
                string zipPath = Path.Combine(Path.GetTempPath(), "PhoneClean_Log_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
                ZipFile.CreateFromDirectory(logFolder, zipPath);
                return zipPath;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Pack log failed:" + ex.Message);
                // An empty path tells the caller to skip both mail and Explorer.
                return "";
            }
        }

        private bool SendMail(string address, string zipPath)
        {
            // The device serial comes from the window's Tag; with no window or Tag the note text
            // stays empty.
            string serial = sendLogWindow != null && sendLogWindow.Tag != null ? sendLogWindow.Tag.ToString() : "";
            // The "SMTP:" prefix gives MAPI the address type along with the address.
            MapiRecipDesc recip = new MapiRecipDesc { RecipClass = MAPI_TO, Name = address, Address = "SMTP:" + address };
            // Position -1 leaves the attachment out of the body text.
            MapiFileDesc file = new MapiFileDesc { Position = -1, PathName = zipPath, FileName = Path.GetFileName(zipPath) };
            // MapiMessage holds recipients and files as pointers, so both descriptors are copied
            // into unmanaged memory. DestroyStructure must run before FreeHGlobal to free the
            // strings StructureToPtr allocated.
            IntPtr recipPtr = Marshal.AllocHGlobal(Marshal.SizeOf(recip));
            IntPtr filePtr = Marshal.AllocHGlobal(Marshal.SizeOf(file));
            Marshal.StructureToPtr(recip, recipPtr, false);
            Marshal.StructureToPtr(file, filePtr, false);
            try
            {
                MapiMessage message = new MapiMessage
                {
                    Subject = ToolsHelperView.GetWindowTitle() + " " + LangResManager.GetResourceValue("PhoneClean_Version") + " log",
                    NoteText = string.IsNullOrEmpty(serial) ? "" : "Device: " + serial,
                    RecipCount = 1,
                    Recips = recipPtr,
                    FileCount = 1,
                    Files = filePtr
                };
                // MAPI_LOGON_UI and MAPI_DIALOG show the compose window so the user can edit or
                // cancel, owned by the send-log window.
                int error = MAPISendMail(IntPtr.Zero, _windowHandle, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                LogMessager.WriteInfo("MAPISendMail:" + error);
                // 1: the user closed the mail without sending.
                return error == 0 || error == 1;
            }
            catch (Exception ex)
            {
                // A missing MAPI32.DLL or a marshalling failure lands here and triggers the
                // fallback.
                LogMessager.WriteInfo("MAPISendMail failed:" + ex.Message);
                return false;
            }
            finally
            {
                Marshal.DestroyStructure(recipPtr, typeof(MapiRecipDesc));
                Marshal.DestroyStructure(filePtr, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(recipPtr);
                Marshal.FreeHGlobal(filePtr);
            }
        }

        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public int Flags;
            public IntPtr Originator;
            public int RecipCount;
            public IntPtr Recips;
            public int FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int Reserved;
            public int RecipClass;
            public string Name;
            public string Address;
            public int EIDSize;
            public IntPtr EntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int Reserved;
            public int Flags;
            public int Position;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }

        private void CloseWindow()
        {
            if (sendLogWindow != null)
            {
                sendLogWindow.Close();
            }
        }
    }
}
