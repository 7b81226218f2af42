using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariCookie
{
    /// <summary>
    /// Safari's binary cookie file, read and written back by PhoneCleanView's SafariCookieManage;
    /// its notices of each cookie (name, size and count) under the names the scan item here listens to.
    /// </summary>
    public class SafaricookieManage : SafariCookieManage
    {
        public delegate void CookieMessageHandler(string messageTips);
        public event CookieMessageHandler CookieMessageEvent;
        public delegate void CoookieCountSizeHandler(long fileSize, int fileCount);
        public event CoookieCountSizeHandler CookieCountSizeEvent;

        public SafaricookieManage(string cookiePath)
            : base(cookiePath)
        {
            CallMessageEvent += message =>
            {
                if (CookieMessageEvent != null)
                {
                    CookieMessageEvent(message);
                }
            };
            DeepCleanSizeAndCountEvent += (size, count) =>
            {
                if (CookieCountSizeEvent != null)
                {
                    CookieCountSizeEvent(size, count);
                }
            };
        }
    }
}
