namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// Values equal the Win32 ShowWindow command constants, so they must not be renumbered while
    /// passed to native calls.
    /// </summary>
    public enum ShowWindowCommands
    {
        /// <summary>
        /// 移除窗口，并激活其他窗口
        /// </summary>
        SW_HIDE = 0,
        /// <summary>
        /// 激活并显示一个窗口残余恢复为初始大小和位置，再次执行ShowWindow函数时须使用SW_SHOWNORMAL标志。
        /// </summary>
        SW_SHOWNORMAL = 1,
        /// <summary>
        /// Alias sharing 1 with SW_SHOWNORMAL; converting 1 back to a name may give either.
        /// </summary>
        SW_NORMAL = 1,
        /// <summary>
        /// 激活窗口并且最小化，激活的窗口仍然保持激活
        /// </summary>
        SW_SHOWMINIMIZED = 2,
        /// <summary>
        /// 激活窗口并且最大化，激活的窗口保持激活状态
        /// </summary>
        SW_SHOWMAXIMIZED = 3,
        /// <summary>
        /// Alias sharing 3 with SW_SHOWMAXIMIZED.
        /// </summary>
        SW_MAXIMIZE = 3,
        /// <summary>
        /// 显示一个窗口，并且要求这个窗口以最近的大小和位置显示，激活窗口仍然保持激活状态
        /// </summary>
        SW_SHOWNOACTIVATE = 4,
        /// <summary>
        /// 以窗口原始分位显示一个窗口，激活窗口仍然维持激活状态
        /// </summary>
        SW_SHOW = 5,
        /// <summary>
        /// 最小化指定窗口，并且激活Z序中下一个顶层窗口
        /// </summary>
        SW_MINIMIZE = 6,
        /// <summary>
        /// 窗口最小化，激活窗口仍然维持激活状态
        /// </summary>
        SW_SHOWMINNOACTIVE = 7,
        /// <summary>
        /// 以窗口原始位置显示一个窗口，激活窗口仍然维持激活状态
        /// </summary>
        SW_SHOWNA = 8,
        /// <summary>
        /// 激活并显示窗口，如果窗口最小化或最大化，则系统将窗口恢复到初始大小和位置，在恢复
        /// 最小化窗口时，这个标志应设为：SW_RESTORE
        /// </summary>
        SW_RESTORE = 9,
        /// <summary>
        /// 依STARTUPINFO结构中指定的SW_FLAG标志设定显示状态，STARTUPINFO结构是由启动应用程序的程
        /// 序传给CreateProcess函数的
        /// </summary>
        SW_SHOWDEFAULT = 10,
        /// <summary>
        /// Highest value, equal to SW_SHOWDEFAULT.
        /// </summary>
        SW_MAX = 10
    }
}
