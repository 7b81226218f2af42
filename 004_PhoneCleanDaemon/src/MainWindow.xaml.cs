/*
 * Runs a hidden daemon window that watches iOS devices over USB and Wi-Fi and keeps a separate
 * cleaning process informed over a socket. Window_Loaded starts a thread that opens the socket
 * service and subscribes to the connection listener. Each Connected event caches the device, sends
 * a Connected message, registers a DeviceWindowVM in the shared SocketDevicesData singleton and
 * may start a scan thread. Status notices from the socket (USB plugged or unplugged, Wi-Fi on or
 * off, registration, resend request) stop or resume those scans through CommonContinueScanDevice.
 * Disconnected events undo that state, and the device serial number is the key tying every cache
 * together.
 */
using PhoneCleanDaemon.Utilities;
using PhoneCleanDaemon.ViewModel;
using IPhoneConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ToolsHelper.PcCommunicateTool;
using FileSystemAccess = IPhoneConnector.FileSystemAccess;
using System.Threading;
using ToolsHelper.Tool;
using PhoneCleanDaemon.SocketService;
using ToolsHelper.Enum;
using System.Collections.Concurrent;
using PhoneCleanDaemon.Model;
using PhoneCleanDaemon.ToolHelper;
using System.Windows.Controls;
using System.Windows.Documents;
using ToolsHelper.SysLog;
using ToolsHelper.RegisterInfo;
using PhoneCleanDaemon.DataAccess;
namespace PhoneCleanDaemon
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 全局的Ios设备实例
        /// </summary>
        private IPhoneConnector.IPhone _iPhone;

        /// <summary>
        /// Created and started on the MainThread worker in Window_Loaded; the rest of this class
        /// talks to the cleaning process through the static SocketCommnication.SendMessage.
        /// </summary>
        private SocketService.SocketCommnication commnication;

        /// <summary>
        /// Serial numbers the cleaning process reported as plugged in by USB (status 0). Entries
        /// are removed on status 1, and the list is cleared when that process is not running or
        /// signals a finished clean. While the process runs, a Connected event for a listed serial
        /// is skipped.
        /// </summary>
        public List<string> usbConnected = new List<string>();

        public bool isQuerySeriaNumber = true;

        //当Disconncted后，重新扫描的工作集. 
        private Dictionary<string, IPhoneConnector.IPhone> _cachesDevice = new Dictionary<string, IPhone>();

        //是否显示设备窗口.
        private bool IsShowWindow = false;

        //询问IOS设备序列号线程运行计数.
        private int _checkRunCount = 0;

        /// <summary>
        /// 构造函数
        /// </summary> 
        public MainWindow()
        {
            // Only builds the XAML; device listening and the socket service start later in
            // Window_Loaded.
            InitializeComponent();
        }

        /// <summary>
        /// 监听如插入心得ISO设备，或IOS设备掉线
        /// </summary>
        /// <param name="hWnd"></param>
        private void ListenForDeviceChanges(IntPtr hWnd)
        {
            //设置配置属性.
            ToolsHelper.RegisterInfo.SoftwareInfo info = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            // Both flags are set on the listener before ListenForEvents is called, so they are in
            // place when listening begins.
            IPhoneConnectionListener.IsSupportWifi = info.IsSupportWifi;
            IPhoneConnectionListener.IsSupportJailbreak = info.IsSupportJailbreak;

            // Every handler is attached before ListenForEvents, so no event raised once listening
            // begins is missed.
            IPhoneConnectionListener.Connecting += IPhoneConnectionListener_Connecting; //连接设备中
            IPhoneConnectionListener.Connected += IPhoneConnectionListener_Connected; //设备连接成功 
            IPhoneConnectionListener.Disconnected += IPhoneConnectionListener_Disconnected; //设备断开连接.
            IPhoneConnectionListener.FailToConnect += IPhoneConnectionListener_FailToConnect; //设备连接失败
            IPhoneConnectionListener.OpenServiceFaildEvent += IPhoneConnectionListener_OpenServiceFaildEvent; //开启设备服务失败.

            //监听苹果设备插入
            IPhoneConnectionListener.ListenForEvents(FileSystemAccess.Jbloader);

        }

        private void IPhoneConnectionListener_FailToConnect(string errMsg)
        {
            // A failed connection is only logged; no cache, view model or socket message is
            // touched.
            LogMessager.WriteInfo("Connect failed:" + errMsg);
        }

        /// <summary>
        /// 提示连接设备过程中
        /// </summary>
        /// <param name="message"></param>
        private void IPhoneConnectionListener_Connecting(string message)
        {
            LogMessager.WriteInfo("Connecting device...");
        }

        /// <summary>
        /// 启动设备失败.
        /// </summary>
        private void IPhoneConnectionListener_OpenServiceFaildEvent()
        {
            LogMessager.WriteInfo("Open Service Failed.");
        }

        /// <summary>
        /// 连接设备成功.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IPhoneConnectionListener_Connected(object sender, EventArgs e)
        {
            // Only IPhone senders are handled. The device becomes the current _iPhone, which
            // DeviceConnectedOperation and later disconnect messages read, so each new connection
            // replaces it.
            if (sender is IPhone)
            {
                _iPhone = sender as IPhone;
                string serialNumber = _iPhone.SerialNumber;
                //设备连接成功.
                if (string.IsNullOrEmpty(serialNumber))
                {
                    // A device without a serial number is dropped before any caching, since every
                    // dictionary here is keyed by that serial.
                    LogMessager.WriteInfo("Load device data error, serialNumber is null.");
                    return;
                }
                // Runs on every connection, repeated or not, before the device is cached.
                CheckExceedDays(serialNumber);
                // The first IPhone seen for a serial stays cached; on reconnection the older
                // instance is kept here while _iPhone holds the new one.
                if (!_cachesDevice.ContainsKey(serialNumber))
                {
                    _cachesDevice.Add(serialNumber, _iPhone);
                }
                //判断是否注册.
                ToolsHelper.RegisterInfo.SoftwareInfo software = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
                LogMessager.WriteInfo("Product IsRegister status:" + software.IsRegister.ToString());
                // When OpenWifiFileLock fails, the device is only logged as blocked by another
                // connection and nothing is sent.
                if (_iPhone.OpenWifiFileLock())
                {
                    //设备上次法获取后重新计算.
                    _iPhone.QueryDeviceDiskCapacityInfo();
                    LogMessager.WriteInfo("Connected Device Name:" + _iPhone.DeviceBaseInfo.DeviceName + "       SerialNumber:" + serialNumber);
                    // While the cleaning process runs, a serial it already announced over USB is
                    // left to it. When that process is not running, the USB list is cleared and
                    // the device is always handled here.
                    if (ToolsHelpeView.ProcessHasBeenlaunched())
                    {
                        if (!usbConnected.Contains(serialNumber))
                            DeviceConnectedOperation();
                        else
                        {
                            LogMessager.WriteInfo("Usb connected exist!");
                        }
                    }
                    else
                    {
                        usbConnected.Clear();
                        DeviceConnectedOperation();

                    }
                }
                else
                    LogMessager.WriteInfo("Exist other device connect.");
            }
        }

        /// <summary>
        /// 设备已存在再次连接.
        /// </summary>
        /// <param name="iphone"></param>
        /// <returns></returns>
        private SlientDataModel CreateConnectSocketData(IPhone iphone)
        {
            // Null arrives from CommonContinueScanDevice when the serial is not in _cachesDevice;
            // returning null makes both callers stop.
            if (iphone == null)
            {
                LogMessager.WriteInfo("device dta lost, create connect failed.");
                return null;
            }
            SocketDevicesData socketData = SocketDevicesData.CreateInstence();
            SlientDataModel conSlientData = new SlientDataModel();
            // CommandName and MessageName both carry the Connected enum name. Capacity figures are
            // copied as-is from DeviceBaseInfo, a null name or class falls back to placeholder
            // text, and the model is handed to UpdateSlientDataDict on the singleton as well as
            // returned.
            conSlientData.CommandName = CommandEnum.Connected.ToString();
            conSlientData.MessageName = CommandEnum.Connected.ToString();
            conSlientData.TotalDataAvailable = iphone.DeviceBaseInfo.TotalDataAvailable;
            conSlientData.TotalDataCapacity = iphone.DeviceBaseInfo.TotalDataCapacity;
            conSlientData.TotalDiskCapacity = iphone.DeviceBaseInfo.TotalDiskCapacity;
            conSlientData.TotalSystemAvailable = iphone.DeviceBaseInfo.TotalSystemAvailable;
            conSlientData.TotalSystemCapacity = iphone.DeviceBaseInfo.TotalSystemCapacity;
            conSlientData.SerialNumber = iphone.SerialNumber;
            conSlientData.DeviceName = iphone.DeviceBaseInfo.DeviceName != null ? iphone.DeviceBaseInfo.DeviceName.ToString() : "unkown Name";
            conSlientData.DeviceClass = iphone.DeviceBaseInfo.DeviceClass != null ? iphone.DeviceBaseInfo.DeviceClass.ToString() : "unkown Class";
            socketData.UpdateSlientDataDict(conSlientData);
            return conSlientData;
        }

        /// <summary>
        /// 设备进入连接成功后进行的操作.
        /// </summary>
        private void DeviceConnectedOperation()
        {
            // The serial-query watcher thread starts before anything else and runs for as long as
            // the device reports IsQuerySerialNumber.
            PingDeviceSerialNumber(_iPhone);
            SlientDataModel socketData = CreateConnectSocketData(_iPhone);
            // Stops here only when _iPhone is null.
            if (socketData == null)
                return;
            SocketDevicesData socketSlientData = SocketDevicesData.CreateInstence();
            // The Connected message goes out before the scan status is read.
            socketSlientData.SendMessageDataToPhoneClean(socketData, CommandEnum.Connected, CommandEnum.Connected.ToString());
            bool isScan = false;
            bool isClean = false;
            bool isCleanComplete = false;
            // Mind the ref order: clean-complete first, then scan, then clean. The scan thread
            // below starts only for isScan false, isCleanComplete false and isClean true; a true
            // isScan or isCleanComplete, or a false isClean, skips it.
            socketSlientData.ValidateWifiScanStatus(_iPhone.SerialNumber, ref isCleanComplete, ref isScan, ref isClean);
            // A fresh view model replaces any older one for the same serial, so state from a
            // previous connection is not reused.
            DeviceWindowVM deviceVM = new DeviceWindowVM(_iPhone);
            if (!socketSlientData.DeviceVMs.ContainsKey(_iPhone.SerialNumber))
                socketSlientData.DeviceVMs.Add(_iPhone.SerialNumber, deviceVM);
            else
                socketSlientData.DeviceVMs[_iPhone.SerialNumber] = deviceVM;
            if (!isScan && !isCleanComplete && isClean)
            {
                // The completion handler is attached only when a scan is launched here, and it
                // detaches itself on the first completion.
                deviceVM.CleanCompleteEvent += deviceVM_CleanCompleteEvent;
                //扫描清理完成所有任务.
                Thread workThread = new Thread(() =>
                {
                    deviceVM.ScanCleanData(false);
                }) { Name = "WIFIScanThread" };
                workThread.Start();
            }
            //Things to run on the UI thread.
            if (IsShowWindow && deviceVM != null)
            {
                // Window objects belong to the dispatcher thread, so creation goes through
                // Dispatcher.Invoke, which blocks this handler until the window is shown.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    //主窗口初始化结束后，打开当前窗口使之显示.
                    WindowCollection ownedWindows = this.OwnedWindows;
                    // Passes how many windows this window already owns, or 0 when the collection
                    // is null.
                    DeviceWindow devicewin = new DeviceWindow(ownedWindows == null ? 0 : ownedWindows.Count);
                    deviceVM.DeviceWinInstence = devicewin;
                    devicewin.DataContext = deviceVM;
                    devicewin.Owner = this;
                    // Tag holds the serial so DisconnectDevice and OpenMessgaeWindow can find this
                    // window again.
                    devicewin.Tag = _iPhone.SerialNumber;
                    devicewin.Show();
                }));
            }
        }

        private void IPhoneConnectionListener_Disconnected(object sender, EventArgs e)
        {
            if (sender is IPhone)
            {
                // DisconnectDevice runs wholly on the UI thread; its own Dispatcher.Invoke then
                // executes inline, because the caller is already on the dispatcher thread.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    //Things to run on the UI thread.
                    IPhone info = sender as IPhone;
                    DisconnectDevice(info);
                }));
                // After the device's objects are released, a collection is forced and the
                // working-set limit is reapplied through CommonTools.
                GC.Collect();
                CommonTools.SetMaxWorkingSpace(140867880);
            }
        }

        /// <summary>
        /// 设备断开，处理设备关闭掉的后续操作.
        /// </summary>
        /// <param name="iPhone"></param>
        private void DisconnectDevice(IPhone iPhone)
        {
            // Wi-Fi and sync sessions are ended first, before the caches that reference the device
            // are cleared.
            iPhone.DisconnectDeviceWifi();
            iPhone.EndSync();
            SocketDevicesData socketData = SocketDevicesData.CreateInstence();
            if (socketData.DeviceVMs.ContainsKey(iPhone.SerialNumber))
            {
                DeviceWindowVM vm = socketData.DeviceVMs[iPhone.SerialNumber];
                if (vm != null)
                {
                    // The flags are set before the VM is dropped from DeviceVMs, so the object a
                    // running scan thread captured carries the stopped and disconnected state.
                    vm.IsStop = true;
                    vm.IsScan =false;
                    vm.IsClean = false;
                    vm.IsDisconnect = true;
                    socketData.DeviceVMs.Remove(iPhone.SerialNumber);
                }
            }
            DeviceAppCaches.getInstence().RemoveAppEntry(iPhone.SerialNumber);
            App.Current.Dispatcher.Invoke((Action)(() =>
            {
                //检查，打开的DeviceWindow窗口关闭.
                WindowCollection ownedWindows = this.OwnedWindows;
                // Only the first DeviceWindow whose Tag matches is closed; the loop breaks right
                // after Close.
                if (ownedWindows != null && ownedWindows.Count > 0)
                {
                    foreach (Window win in ownedWindows)
                    {
                        if (win is DeviceWindow)
                        {
                            DeviceWindow devwin = win as DeviceWindow;
                            if (devwin.Tag == (object)iPhone.SerialNumber)
                            {
                                devwin.Close();
                                break;
                            }
                        }
                    }
                }
            }));
            // A DisConnected message is sent only when this serial had slient data, the cleaning
            // process is running and _iPhone is set. The entry is removed either way, so a second
            // disconnect of the same serial sends nothing.
            if (socketData.SlientDatas.ContainsKey(iPhone.SerialNumber))
            {
                if (ToolsHelpeView.ProcessHasBeenlaunched() && _iPhone != null)
                {
                    SlientDataModel disconectedData = new SlientDataModel();
                    disconectedData.CommandName = CommandEnum.DisConnected.ToString();
                    disconectedData.MessageName = "DisConnected";
                    disconectedData.SerialNumber = iPhone.SerialNumber;
                    socketData.UpdateSlientDataDict(disconectedData);
                    string resultMsg = JsonSerializer.Stringify(disconectedData);//序列化为JSON字符串
                    if (!string.IsNullOrEmpty(resultMsg))
                    {
                        SocketCommnication.SendMessage(resultMsg);
                    }
                }
                socketData.SlientDatas.Remove(iPhone.SerialNumber);
            }
            // Removed last; after this CommonContinueScanDevice can no longer rebuild data for the
            // serial until it connects again.
            if (_cachesDevice.ContainsKey(iPhone.SerialNumber))
                _cachesDevice.Remove(iPhone.SerialNumber);
        }

        /// <summary>
        /// Clean完成事件处理，关闭外部展示设备的窗口.
        /// </summary>
        private void deviceVM_CleanCompleteEvent(DeviceWindowVM deviceVM)
        {
            // Unsubscribes first, so each subscription handles at most one completion.
            deviceVM.CleanCompleteEvent -= deviceVM_CleanCompleteEvent;
            if (IsShowWindow)
            {
                // Returns when there is no Application instance, since the dispatcher is reached
                // through it.
                if (App.Current == null)
                    return;
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    //Things to run on the UI thread.
                    DeviceWindow win = deviceVM.DeviceWinInstence;
                    if (win != null)
                        win.Close();
                }));
            }
        }

        /// <summary>
        /// 主窗口事件处理init，widow 关闭，取消监听USB线插入与拔出事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            IntPtr winIntPtr = IntPtr.Zero;
            // Registers this window in MainWindowManage so CheckPhoneCleanRunStatus can reach
            // usbConnected from background threads.
            MainWindowManage.getInstence().MainWindow = this;
            // All startup work runs on a background thread, so the Loaded handler returns at once.
            Thread mainWorkThread = new Thread(() =>
            {
                ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().InitProgramDllInfo();
                LogMessager.WriteInfo("Lauch Socket Communication!");
                commnication = new SocketCommnication();
                // Both socket handlers are attached before LauchService, so notices arriving right
                // after the service starts are handled.
                commnication.NoticeReciveEvent += commnication_NoticeReciveEvent;
                commnication.NoticeCleanEvent += commnication_NoticeCleanEvent;
                commnication.LauchService();//启动有Silent版本通信.
                LogMessager.WriteInfo("Listen Device Changes!");
                // Device listening starts only after the socket service is launched, so Connected
                // messages already have a channel.
                ListenForDeviceChanges(winIntPtr);//监测IOS设备事件.
            }) { Name = "MainThread" };
            mainWorkThread.Start();
        }

        /// <summary>
        /// 收到Phonecelan通知，clean完成，清空PhoneClean启动后，usb连接设备列表.
        /// </summary>
        private void commnication_NoticeCleanEvent()
        {
            // Emptying the list lets the next Connected event for any of those serials be
            // processed instead of skipped.
            usbConnected.Clear();
        }

        /// <summary>
        /// Dispatches socket notices by status: 0 is USB plugged in, 1 USB unplugged, 2 Wi-Fi
        /// service started, 3 Wi-Fi service failed, 4 a registration result, and 10 together with
        /// the literal "Request" a resend request. An empty serial or any other status does
        /// nothing.
        /// </summary>
        private void commnication_NoticeReciveEvent(string deviceSerialNumber, int status)
        {

            ToolsHelper.RegisterInfo.SoftwareInfo constantsData = ToolsHelper.RegisterInfo.SoftwareInfo.getInstence();
            SocketDevicesData socketSlientData = SocketDevicesData.CreateInstence();
            if (!string.IsNullOrEmpty(deviceSerialNumber))
            {
                //连接usb-cable.
                if (status == 0)
                {
                    // On USB connect, the Wi-Fi scan for the same serial is halted: the flags are
                    // stopped, the junk scanner is told to skip, the view model is re-enabled and
                    // the Wi-Fi connection is closed. Failures are logged and do not propagate.
                    OpenMessgaeWindow("usb connect.", deviceSerialNumber);
                    if (!usbConnected.Contains(deviceSerialNumber))
                    {
                        usbConnected.Add((deviceSerialNumber));
                    }
                    LogMessager.WriteInfo("usb connect:" + deviceSerialNumber); 

                        try
                        {
                            //断开设备WIFI连接.
                            if (socketSlientData.DeviceVMs.ContainsKey(deviceSerialNumber))
                            {
                                DeviceWindowVM deviceVM = socketSlientData.DeviceVMs[deviceSerialNumber];
                                if (deviceVM != null)
                                {
                                    deviceVM.IsScan = false;
                                    deviceVM.IsStop = true;
                                    deviceVM.IsClean = false;
                                    if (deviceVM.deviceJunk != null)
                                    {
                                        deviceVM.deviceJunk.IsSkip = true;
                                        deviceVM.deviceJunk.SetScanSkip();
                                    }
                                    deviceVM.IsEnable = true;
                                    if (deviceVM._iPhone != null)
                                        deviceVM._iPhone.CloseConnection();//断开设备的wifi连接;
                                    LogMessager.WriteInfo("usb connect, wifi connect disconnect.");
                                }
                            }
                            else
                                LogMessager.WriteInfo("not wifi scan device data.");
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(ex.ToString());
                        }
                }
                else if (status == 1)
                {
                    // After the serial leaves usbConnected, the shared resume path runs for it.
                    OpenMessgaeWindow("usb disconnect.", deviceSerialNumber);
                    LogMessager.WriteInfo("usb disconnect:" + deviceSerialNumber);
                    if (usbConnected.Contains(deviceSerialNumber))
                    {
                        usbConnected.Remove(deviceSerialNumber);
                    }
                    //服务断开后,用usblockdown中的服务连接手机后继续扫描设备数据.

                    CommonContinueScanDevice(deviceSerialNumber);
                }
                //启动wifi服务成功
                else if (status == 2)
                {
                    OpenMessgaeWindow("wifi enable.", deviceSerialNumber);
                    LogMessager.WriteInfo("wifi enable:" + deviceSerialNumber);
                    CommonContinueScanDevice(deviceSerialNumber);
                }
                //启动wifi服务失败
                else if (status == 3)
                {
                    OpenMessgaeWindow("wifi disable.", deviceSerialNumber);
                    LogMessager.WriteInfo("wifi disable:" + deviceSerialNumber);
                    // Wi-Fi failure stops the scan the same way as status 0, but does not call
                    // CloseConnection or touch usbConnected.
                    if (socketSlientData.DeviceVMs.ContainsKey(deviceSerialNumber))
                    {
                        DeviceWindowVM deviceVM = socketSlientData.DeviceVMs[deviceSerialNumber];
                        if (deviceVM != null)
                        {
                            deviceVM.IsScan = false;
                            deviceVM.IsStop = true;
                            if (deviceVM.deviceJunk != null)
                            {
                                deviceVM.deviceJunk.SetScanSkip();
                                deviceVM.deviceJunk.IsSkip = true;
                            }
                            deviceVM.IsClean = false;
                            deviceVM.IsEnable = true;
                        }
                    }
                    else
                        LogMessager.WriteInfo("wifi disable, wifi connect disconnect.");
                }
                else if (status == 4)
                {
                    //检查授权情况.
                    string serialNumber = "";
                    bool isRegister=false;
                    // The payload is read as serial-flag. For example, "ABC-true" gives serial
                    // "ABC" and flag true, and Verify then decides. "ABC-yes" makes
                    // Convert.ToBoolean throw, so the flag becomes false and the method returns
                    // without resuming. Without a dash, the whole text is the serial and only
                    // Verify decides.
                    if (deviceSerialNumber.Contains("-"))
                    {
                        string[] arrSerial= deviceSerialNumber.Split('-'); 
                        if (arrSerial != null && arrSerial.Count() > 0)
                        {
                            serialNumber = arrSerial[0];
                           
                            try
                            {
                                isRegister=Convert.ToBoolean(arrSerial[1]);
                            }
                            catch
                            {
                                 isRegister = false;
                            }
                            if (isRegister)
                            {
                                // A true flag from the message still has to pass
                                // RegisterManager.Verify locally.
                                isRegister = RegisterManager.CreateInstence().Verify();
                            }
                        }
                        else
                        {
                            serialNumber = deviceSerialNumber;
                            isRegister = RegisterManager.CreateInstence().Verify();
                        }
                    }
                    else
                    {
                        serialNumber = deviceSerialNumber;
                        isRegister = RegisterManager.CreateInstence().Verify();
                    }
                    // The message and log use the serial with the flag part stripped.
                    OpenMessgaeWindow("wifi enable.", serialNumber);
                    LogMessager.WriteInfo("wifi enable:" + serialNumber);
                    if (isRegister )
                    {
                        LogMessager.WriteInfo("Phoneclean Register:" + isRegister.ToString());
                        
                        // Only a true result is written to the shared SoftwareInfo, so IsRegister
                        // is never reset to false here.
                        constantsData.IsRegister = isRegister;
                        
                    }
                    else
                    {
                        LogMessager.WriteInfo("SilentClean not found register status, probably register failed.");
                        // Unregistered devices stop here, and no scan resumes.
                        return;
                    }
                    CommonContinueScanDevice(serialNumber);
                }
                else if (status == 10 && deviceSerialNumber == "Request")
                {
                    // Runs only while the cleaning process is running. USB devices are
                    // disconnected first, which removes their slient data, so the replay below
                    // covers only the entries that remain.
                    if (ToolsHelpeView.ProcessHasBeenlaunched())
                    {
                        DisconnectAllUsbDevice();
                        if (socketSlientData.DeviceVMs != null && socketSlientData.DeviceVMs.Count > 0)
                        {
                            // Each remaining entry is relabelled BeforeConnected with the Response
                            // command and sent, with a 1.5 s pause after each send; three entries
                            // block this handler for about 4.5 s. The loop runs only when
                            // DeviceVMs is non-empty, though it walks SlientDatas.
                            foreach(KeyValuePair<string,SlientDataModel> item in socketSlientData.SlientDatas)
                            {
                                SlientDataModel slientData = item.Value;
                                slientData.MessageName = "BeforeConnected";
                                slientData.CommandName = CommandEnum.Response.ToString();
                                string conectedMessage = JsonSerializer.Stringify(slientData);
                                if (!String.IsNullOrEmpty(conectedMessage))
                                {
                                    SocketCommnication.SendMessage(conectedMessage);
                                    Thread.Sleep(1500);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// USB-connected devices are gathered first and disconnected afterwards, because
        /// DisconnectDevice removes entries from _cachesDevice and changing a Dictionary while
        /// enumerating it throws.
        /// </summary>
        private void DisconnectAllUsbDevice()
        {
            if (_cachesDevice != null && _cachesDevice.Count > 0)
            { 
                List<IPhone> listDevice =new List<IPhone>();
                foreach(KeyValuePair<string ,IPhone> kvp in _cachesDevice)
                {
                    if (kvp.Value.ConnDeviceType == DeviceConnectPipelineType.USB)
                    {
                        listDevice.Add(kvp.Value);
                    }
                }
                if (listDevice.Count > 0)
                {
                    foreach(var item in listDevice)
                    {
                        DisconnectDevice(item);
                    }
                }
            }
        }

        /// <summary>
        ///  服务断开后,用usblockdown中的服务连接手机后继续扫描设备数据.
        /// </summary>
        private void CommonContinueScanDevice(string serialNumber)
        {
            // Resumes a scan for a serial. It finds or rebuilds the slient data, announces
            // Connected, then restarts scanning with ScanCleanData(true) on a new thread, reusing
            // the stored view model or creating one from _cachesDevice.
            SocketDevicesData socketSlientData = SocketDevicesData.CreateInstence();
            SlientDataModel slientData = socketSlientData.FindSilentData(serialNumber);
            // Falls back to building the data from the cached IPhone; when the serial is not
            // cached, CreateConnectSocketData receives null and returns null.
            if (slientData == null)
            {
                IPhone iPhone = null;
                if (_cachesDevice.ContainsKey(serialNumber))
                {
                    iPhone =_cachesDevice[serialNumber];
                }
                slientData = CreateConnectSocketData(iPhone);
            }
            if (slientData == null )
            {
               
                LogMessager.WriteInfo("Continue scan failed.the device is diconnected.");
                // The DisConnected notice carries the serial of the current _iPhone, not the
                // serialNumber argument, and is sent only when _iPhone is set.
                if (ToolsHelpeView.ProcessHasBeenlaunched())
                {
                    try
                    {
                        SlientDataModel disCon = new SlientDataModel();
                        disCon.CommandName = CommandEnum.DisConnected.ToString();
                        disCon.MessageName = "DisConnected";
                        if (_iPhone != null)
                            disCon.SerialNumber = _iPhone.SerialNumber;
                        string message = JsonSerializer.Stringify(disCon);
                        if (!string.IsNullOrEmpty(message) && _iPhone != null)
                        {
                            SocketCommnication.SendMessage(message);//向手机端发送断开连接的消息
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Continue scan error.Message:" + ex.ToString());
                    }
                }
                return;
            }
            LogMessager.WriteInfo("Continue connect device.");
            if (ToolsHelpeView.ProcessHasBeenlaunched())
            {
                LogMessager.WriteInfo("Continue send connected message to phoneclean.");
                slientData.MessageName = "Connected";
                slientData.CommandName = CommandEnum.Connected.ToString();
                string message = JsonSerializer.Stringify(slientData);
                if (!string.IsNullOrEmpty(message))
                {
                    SocketCommnication.SendMessage(message);//向手机端发送连接成功的消息
                    // There is a 1 s pause after the Connected message, before any scan thread
                    // starts.
                    Thread.Sleep(1000);
                }
            }
            DeviceWindowVM deviceVM = null;
            if (socketSlientData.DeviceVMs.ContainsKey(serialNumber))
            {
                LogMessager.WriteInfo("DeviceWindowVM contais the device.");
                deviceVM = socketSlientData.DeviceVMs[serialNumber];
                if (deviceVM != null)
                {
                    // An existing VM is switched back to scanning with IsEnable false and its junk
                    // scanner unskipped, reversing what statuses 0 and 3 set. It keeps whatever
                    // CleanCompleteEvent subscription it already had.
                    deviceVM.IsScan = true;
                    deviceVM.IsStop = false;
                    AbstractDeviceJunk junk = deviceVM.deviceJunk;
                    if (junk != null)
                        junk.IsSkip = false;
                    deviceVM.IsClean = true;
                     deviceVM.IsEnable = false;
                    Thread workThread = new Thread(() =>
                    {
                        LogMessager.WriteInfo("Begin continue scan.");
                        deviceVM.ScanCleanData(true);
                    }) { Name = "WIFIScanThread_No2" };
                    workThread.Start();
                }
            }
            else
            {
                LogMessager.WriteInfo("DeviceWindowVM caches not contains the device.");
                IPhone iPhone = null;
                if (_cachesDevice.ContainsKey(serialNumber))
                {
                    iPhone = _cachesDevice[serialNumber];
                }
                if (iPhone != null)
                {
                    // A new VM gets the completion handler and is stored in DeviceVMs before its
                    // thread starts.
                    deviceVM = new DeviceWindowVM(iPhone);//继续scan,clean任务.
                    deviceVM.CleanCompleteEvent += deviceVM_CleanCompleteEvent;
                    if (socketSlientData.DeviceVMs.ContainsKey(serialNumber))
                        socketSlientData.DeviceVMs[serialNumber] = deviceVM;
                    else
                        socketSlientData.DeviceVMs.Add(serialNumber, deviceVM);
                    Thread workThread = new Thread(()=> {//扫描清理完成所有任务.
                        deviceVM.ScanCleanData(true);
                    }) { Name = "WIFIScanThread_No1" };
                    workThread.Start();
                }
                else
                {
                    // With no cached device, a DisConnected message for the current _iPhone is
                    // sent when the cleaning process runs, and nothing is scanned.
                    if (ToolsHelpeView.ProcessHasBeenlaunched() && _iPhone != null)
                    {
                        SlientDataModel disCon = new SlientDataModel();
                        disCon.CommandName = CommandEnum.DisConnected.ToString();
                        disCon.MessageName = "DisConnected";
                        disCon.SerialNumber = _iPhone.SerialNumber;
                        string message = JsonSerializer.Stringify(disCon);
                        if (!string.IsNullOrEmpty(message))
                        {
                            SocketCommnication.SendMessage(message);//向手机端发送断开连接的消息
                        }
                    }
                    LogMessager.WriteInfo("caches not found device, data lost.");
                }
                
            }
        }

        /// <summary>
        /// 打开展示设备相关信息窗口,显示接收事件信息
        /// </summary>
        /// <param name="message"></param>
        private void OpenMessgaeWindow(string message, string serialNumber)
        {
            // Runs on the UI thread and passes the message to every owned window whose Tag text
            // equals the serial.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                WindowCollection ownedWindows = this.OwnedWindows;
                if (ownedWindows != null && ownedWindows.Count > 0)
                {
                    foreach (Window win in ownedWindows)
                    {
                        DeviceWindow devWin = win as DeviceWindow;
                        if (devWin.Tag != null && devWin.Tag.ToString() == serialNumber)
                        {
                            devWin.SetCommandMessage(message);
                        }
                    }
                }
            }));
        }

        #region  检查使用天数是否超时
        /// <summary>
        /// 检查使用天数是否超时
        /// </summary>
        /// <param name="serialNumber"></param>
        private void CheckExceedDays(string serialNumber)
        {
            DateTime dateNow = DateTime.Now;
            // The stored EDate is stretched to 23:59:59 of its day, so SilentComplete is reset to
            // "0" only once that whole day has passed. A missing date resets it at once.
            DateTime? exitDateTime = ToolsHelpeView.GetCDate(serialNumber, "EDate");
            if (exitDateTime.HasValue)
            {
                DateTime eDate = exitDateTime.Value;
                DateTime newEdate = new DateTime(eDate.Year, eDate.Month, eDate.Day, 23, 59, 59);
                if (DateTime.Compare(newEdate, dateNow) < 0)
                {
                    ToolsHelpeView.WritIniConfigValue(serialNumber, "SilentComplete", "0");
                }
            }
            else
            {
                ToolsHelpeView.WritIniConfigValue(serialNumber, "SilentComplete", "0");
            }
        }
        #endregion 
        /// <summary>
        /// 询问ios设备序列号
        /// </summary>
        private void PingDeviceSerialNumber(IPhone iphone)
        {
            // One DeviceSnThread per connected device polls every 200 ms while that device's
            // IsQuerySerialNumber is true.
            Thread deviceSnThead = new Thread(() =>
            {
                while (iphone.IsQuerySerialNumber)
                {
                    // _checkRunCount is a single field shared by every such thread. At 15 it
                    // resets and the check runs, so with one device the check runs every 15 × 200
                    // ms = 3 s.
                    _checkRunCount++;
                    if (_checkRunCount == 15)
                    {
                        _checkRunCount = 0;
                        CheckPhoneCleanRunStatus();
                    }
                    Thread.Sleep(200);
                }
              
            }) { Name = "DeviceSnThread" };
            deviceSnThead.Start();        
        }

        /// <summary>
        /// 检查phoneclean进程是否挂死或被杀死.
        /// </summary>
        private void CheckPhoneCleanRunStatus()
        {
            // When the cleaning process is not running, usbConnected is emptied through the
            // MainWindowManage singleton, so later Connected events are not skipped as already
            // USB-connected.
            if (!ToolsHelpeView.ProcessHasBeenlaunched())
            {
                MainWindowManage manage = MainWindowManage.getInstence();
                if (manage.MainWindow != null)
                {
                    if (manage.MainWindow.usbConnected !=null && manage.MainWindow.usbConnected.Count() > 0)
                    {
                        manage.MainWindow.usbConnected.Clear();
                    }
                }
            } 
        }
    }
}
