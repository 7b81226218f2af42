namespace PhoneCleanView.DataAccess.SocketClient
{
    /// <summary>
    /// Status numbers the silent-clean service (SilentCleanServer) reads from this app.
    /// </summary>
    public enum MessageType
    {
        usbConnect = 0,
        usbDisconnect = 1,
        enableWifiClean = 2,
        disableWifiClean = 3,
        registerNotice = 4,
        request = 10
    }
}
