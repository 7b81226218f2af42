using System;
using System.Data.SQLite;
using CalrivioPodLib;
using PhoneCleanUI.Utilities;
using ToolsHelper;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean.CallingHistory
{
    /// <summary>
    /// 通话类型
    //FAQ：
    //通过数据库观察，当主叫方挂断时，其它被呼叫方（比如线路上有多人），检测到的类型是6，而主叫方检测到的类型为4. 当 Type 等于 5，6，7 或者 8 时，是通过 facetime（视频通话） 拨打或者接听的，在界面上没有明显的体现出来。 LInk（http://www.iphonedev.net/forum/index.php?page=ResourceView&ResourceId=254106392)
    /// </summary>
    public enum CallingFlags
    {
        /// <summary>
        /// Each FaceTime value is its voice value plus 4. For example, MissedCall is 1 and
        /// MissedFaceTime is 5.
        /// </summary>
        Unkonw = 0,
        MissedCall = 1, //未接通 
        IncomingCall = 2,//来电
        OutgoingCall = 3,//外拨
        CanceledCall = 4,//拒绝
        MissedFaceTime = 5, //FaceTime 未接通 
        IncomingFaceTime = 6, //Facetime 来电
        OutgoingFaceTime = 7, //FaceTime外拨
        CanceledFacetime = 8, //FaceTime拒绝
    }
}
