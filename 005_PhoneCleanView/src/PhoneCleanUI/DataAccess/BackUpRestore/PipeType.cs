/*
 * Declares a two-value enum, BackUp or Restore, that tells the two kinds of pipe transfer apart.
 */
using CalrivioPodLib;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.BackUpRestore
{
    /// <summary>
    /// 用于管道通信的数据载体
    /// </summary>
    public enum PipeType
    {
        BackUp,
        Restore
    }
}
