using System;

namespace PhoneCleanUI.Model
{
    /// <summary>
    /// 归档日志实体类
    /// </summary>
    public class ReleaseLog
    {
        /// <summary>
        /// 获取或设置，日志类型
        /// </summary>
        public String LogType { get; set; }

        /// <summary>
        /// 获取或设置，是否显示
        /// </summary>
        public bool Display { get; set; }

         /// <summary>
        /// 获取或设置，日志详细信息
        /// </summary>
        public  String Detail { get; set; }
    }
}
