/*
 * Keeps one shared, lazily created store of per-device silent-processing state, keyed by device
 * serial number. Callers get the store through CreateInstence and push changes through
 * UpdateSlientDataDict, which either adds a new entry or copies fields into the entry already
 * stored.
 */
using System;
using System.Collections.Generic;
using ToolsHelper.SysLog;
namespace PhoneCleanView.Model
{
    /// <summary>
    /// 所有连接设备静默处理状态的集合
    /// </summary>
    public class SocketDevicesData
    {
        private static SocketDevicesData _instence;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call,
        /// so all callers share one dictionary.
        /// </summary>
        public static SocketDevicesData CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new SocketDevicesData();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// 静默处理
        /// </summary>
        private Dictionary<string, SlientDataModel> _slientDatas = new Dictionary<string, SlientDataModel>();

        /// <summary>
        /// 静默数据
        /// </summary>
        public Dictionary<string, SlientDataModel> SlientDatas
        {
            get { return _slientDatas; }
            // Assigning a new dictionary replaces the store for every holder of the shared
            // instance.
            set { _slientDatas = value; }
        }

        /// <summary>
        /// 修改静默的信息
        /// </summary>
        public void UpdateSlientDataDict(SlientDataModel slientData)
        {
            try
            {
                // The serial number is the dictionary key, so an entry without one is dropped
                // without notice.
                if (string.IsNullOrEmpty(slientData.SerialNumber))
                {
                    return;
                }
                if (!SlientDatas.ContainsKey(slientData.SerialNumber))
                {
                    SlientDatas.Add(slientData.SerialNumber, slientData);
                }
                else
                {
                    // Updates the stored object in place instead of replacing it, so anyone
                    // holding it sees the new values. Fields not copied here, including
                    // SerialNumber, keep their first values.
                    var tempData = SlientDatas[slientData.SerialNumber];
                    tempData.FileCount = slientData.FileCount;
                    tempData.FileSize = slientData.FileSize;
                    tempData.CommandName = slientData.CommandName;
                    tempData.SlientState = slientData.SlientState;
                    tempData.MessageName = slientData.MessageName;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, together with the serial number, and the caller
                // receives no error.
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}",ex.Message,ex.StackTrace));
                LogMessager.WriteInfo("SlientDataModel data number:" + slientData.SerialNumber);
            }
            
        }


    }
}
