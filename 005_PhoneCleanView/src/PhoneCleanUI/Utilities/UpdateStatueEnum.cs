namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// AutoUpdate maps helper reply texts onto these by member name; NoDownLoadDLL is set only when
    /// the helper file is absent.
    /// </summary>
    public enum UpdateStatueEnum
    {
        Success,//更新成功
        Failed,//更新失败
        NoNetwork,//无法连接到网络
        ServerRespondError,//服务器处理发生错误
        NetworkNotAllowAccess,//网络连接不被允许
        BadRequest,//请求被拒绝
        NoDownLoadDLL//没有AutoUpdate辅助组件
    }
}
