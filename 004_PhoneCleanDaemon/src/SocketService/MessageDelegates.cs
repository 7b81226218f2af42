namespace PhoneCleanDaemon.SocketService
{
    /// <summary>
    /// 这个定义了一个关闭信息的委托
    /// </summary>
    /// <param name="strMsg"></param>
    public delegate void DGCloseMsg(string strMsg);

    /// <summary>
    /// 这个定义了一个显示信息的委托
    /// </summary>
    /// <param name="msg"></param>
    public delegate void DGShowMsg(string serianumber, int status);
}
