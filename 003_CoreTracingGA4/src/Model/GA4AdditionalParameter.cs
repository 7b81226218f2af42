using System;

namespace Core.Tracing.GA4.Model
{
    /// <summary>
    /// Result type that AdditionalParameterCallBack handlers return.
    /// </summary>
    public class GA4AdditionalParameter
    {
        /// <summary>
        /// 当前模块
        /// </summary>
        public String CurrentModule { get; set; }
        /// <summary>
        /// 安卓机型
        /// </summary>
        public String AndroidModel { get; set; }
        /// <summary>
        /// 机器生产品牌
        /// </summary>
        public String DeviceBrand {get;set;}

        /// <summary>
        /// 安卓版本
        /// </summary>
        public String AndroidVersion { get; set; }

        /// <summary>
        /// 设备语言
        /// </summary>
        public String Language {get;set;}
    }
}
