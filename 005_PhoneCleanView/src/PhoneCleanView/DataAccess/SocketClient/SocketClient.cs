using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.SocketClient
{
    /// <summary>
    /// Line-based loopback TCP connection to the silent-clean service: one UTF-8 line per
    /// message each way.
    /// </summary>
    public class SocketClient
    {
        private TcpClient _client;
        private NetworkStream _stream;

        public delegate void ReceiveMessageHandler(string message);
        public event ReceiveMessageHandler ReceiveMessageEvent;

        public bool IsConnected
        {
            get { return _client != null && _client.Connected; }
        }

        public bool Connect(int port)
        {
            try
            {
                _client = new TcpClient();
                // Loopback only. The service must be running on this machine.
                _client.Connect("127.0.0.1", port);
                _stream = _client.GetStream();
                // The thread is a background thread, so it does not keep the process alive. Each
                // successful Connect starts its own reader.
                Thread receiveThread = new Thread(ReceiveMessage) { Name = "SilentSocketReceive", IsBackground = true };
                receiveThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Connect silent clean service failed:" + ex.Message);
                _client = null;
                return false;
            }
        }

        public bool Send(string message)
        {
            try
            {
                // The newline ends the message. A message that contains a newline arrives as two
                // lines.
                byte[] data = Encoding.UTF8.GetBytes(message + "\n");
                // Before a successful Connect, _stream is null. The exception is caught and false
                // is returned.
                _stream.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Send silent clean message failed:" + ex.Message);
                return false;
            }
        }

        private void ReceiveMessage()
        {
            try
            {
                StreamReader reader = new StreamReader(_stream, Encoding.UTF8);
                string line;
                // ReadLine returns null when the service closes the connection. Close then makes
                // IsConnected false, so the next CheckConnect reconnects.
                while ((line = reader.ReadLine()) != null)
                {
                    if (ReceiveMessageEvent != null)
                    {
                        // The handler runs on the receive thread, not the UI thread.
                        ReceiveMessageEvent(line);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Silent clean service connection closed:" + ex.Message);
            }
            Close();
        }

        public void Close()
        {
            if (_client != null)
            {
                _client.Close();
            }
        }
    }
}
