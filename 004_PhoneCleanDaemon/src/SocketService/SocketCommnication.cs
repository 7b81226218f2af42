using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.SocketService
{
    /// <summary>
    /// Loopback TCP server the cleaning app (PhoneClean) connects to. One message is one UTF-8
    /// line: the app sends "serial|status", the server sends one SlientDataModel JSON per line.
    /// The port is PHONECLEAN_SILENT_PORT when set, else DefaultPort.
    /// </summary>
    public class SocketCommnication
    {
        public const int DefaultPort = 50210;

        //所有已连接的PhoneClean客户端.
        private static List<TcpClient> _clients = new List<TcpClient>();

        private TcpListener _listener;

        public delegate void NoticeCleanHandler();

        /// <summary>
        /// 收到PhoneClean消息(序列号, 状态).
        /// </summary>
        public event DGShowMsg NoticeReciveEvent;

        /// <summary>
        /// PhoneClean断开连接, 它占用的usb设备已释放.
        /// </summary>
        public event NoticeCleanHandler NoticeCleanEvent;

        public static int GetServicePort()
        {
            int port;
            string setting = Environment.GetEnvironmentVariable("PHONECLEAN_SILENT_PORT");
            if (!string.IsNullOrEmpty(setting) && int.TryParse(setting, out port))
            {
                // Any integer is accepted here; one outside 0–65535 makes the TcpListener
                // constructor throw, which LauchService logs.
                return port;
            }
            return DefaultPort;
        }

        public void LauchService()
        {
            try
            {
                // Bound to loopback only, so only processes on this machine can connect.
                _listener = new TcpListener(IPAddress.Loopback, GetServicePort());
                _listener.Start();
                // Background threads don't keep the process alive when the app exits.
                Thread acceptThread = new Thread(AcceptClient) { Name = "SocketAcceptThread", IsBackground = true };
                acceptThread.Start();
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Lauch socket service failed:" + ex.Message);
            }
        }

        private void AcceptClient()
        {
            while (true)
            {
                TcpClient client = null;
                try
                {
                    // Blocks until a client connects; once the listener is stopped it throws and
                    // the loop ends.
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Socket accept stopped:" + ex.Message);
                    return;
                }
                lock (_clients)
                {
                    _clients.Add(client);
                }
                // client is a fresh local each iteration, so every thread's lambda captures its
                // own connection.
                Thread receiveThread = new Thread(() => ReceiveMessage(client)) { Name = "SocketReceiveThread", IsBackground = true };
                receiveThread.Start();
            }
        }

        private void ReceiveMessage(TcpClient client)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // LastIndexOf lets the serial itself contain '|'; e.g. "ab|c|2" gives serial
                    // "ab|c" and status 2.
                    int index = line.LastIndexOf('|');
                    int status;
                    // index > 0 rejects an empty serial; a line without a numeric status is logged
                    // and skipped.
                    if (index > 0 && int.TryParse(line.Substring(index + 1), out status))
                    {
                        if (NoticeReciveEvent != null)
                        {
                            // Raised on this client's receive thread, not on the UI thread.
                            NoticeReciveEvent(line.Substring(0, index), status);
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Unknown socket message:" + line);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Socket receive stopped:" + ex.Message);
            }
            // Runs after a normal close and after an error alike, so every disconnect raises
            // NoticeCleanEvent once.
            lock (_clients)
            {
                _clients.Remove(client);
            }
            client.Close();
            if (NoticeCleanEvent != null)
            {
                NoticeCleanEvent();
            }
        }

        /// <summary>
        /// 向所有已连接的PhoneClean发送消息.
        /// </summary>
        public static void SendMessage(string message)
        {
            // The newline ends the message, giving one line per message.
            byte[] data = Encoding.UTF8.GetBytes(message + "\n");
            // The lock is held during the writes, so a blocked client delays every send and every
            // add or remove.
            lock (_clients)
            {
                foreach (TcpClient client in _clients.ToArray())
                {
                    try
                    {
                        // A failed write is only logged; the client stays listed until its receive
                        // thread ends.
                        client.GetStream().Write(data, 0, data.Length);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Socket send failed:" + ex.Message);
                    }
                }
            }
        }
    }
}
