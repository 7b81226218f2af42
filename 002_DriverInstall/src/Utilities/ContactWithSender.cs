using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DriverInstall.Utilities
{
    /// <summary>
    /// Sends a text to the window that started this program as WM_COPYDATA, in the layout the
    /// receiver reads (CopyDataStruct with an ANSI, NUL-terminated lpData).
    /// </summary>
    public static class ContactWithSender
    {
        private const int WM_COPYDATA = 0x004A;

        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref CopyDataStruct lParam);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// hwnd names the receiver; when it is 0 the window is looked up by windowName.
        /// </summary>
        public static void SendMessage(string windowName, long hwnd, string message)
        {
            IntPtr target = new IntPtr(hwnd);
            if (target == IntPtr.Zero && !string.IsNullOrEmpty(windowName))
            {
                target = FindWindow(null, windowName);
            }
            if (target == IntPtr.Zero)
            {
                return;
            }
            CopyDataStruct cds;
            cds.dwData = IntPtr.Zero;
            cds.cbData = Encoding.Default.GetByteCount(message) + 1;
            cds.lpData = message;
            SendMessage(target, WM_COPYDATA, IntPtr.Zero, ref cds);
        }
    }
}
