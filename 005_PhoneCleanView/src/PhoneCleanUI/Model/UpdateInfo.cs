using System;
using System.Collections.Generic;

namespace PhoneCleanUI.Model
{
    /// <summary>
    /// One update record, including the target version, its patch location and dates, and whether
    /// the upgrade is required.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// app文件名
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// app新版本
        /// </summary>
        public Version AppVersion { get; set; }
        /// <summary>
        /// app补丁地址
        /// </summary>
        public string UpdateURI { get; set; }
        /// <summary>
        /// 补丁更新日期
        /// </summary>
        public DateTime UpdateDateTime { get; set; }
        /// <summary>
        /// 软件新版本发布日期
        /// </summary>
        public DateTime ReleaseDateTime { get; set; }
        /// <summary>
        /// 是否强制升级
        /// </summary>
        public bool MustUpdate { get; set; }
        /// <summary>
        /// The release notes for this update, with a free-text remark.
        /// </summary>
        public List<ReleaseLog> ReleaseLogList { get; set; }
        public string Remark { get; set; }
    }
}
