// Stand-in for the phone library's base of the app operations (remove, reinstall): runs the
// operation over the chosen apps, reporting each app and the end through its events.
using System.Collections.Generic;
using System.Linq;

namespace IPhoneConnector.Applications
{
    public abstract class AppAbstractProgress
    {
        public delegate void BegainOneAppHandler(string appKey);
        public delegate void AppProgressMessageHandle(int percentComplete, string status, double totalPercent);
        public delegate void AppCompleteHandle(string messageId, ApplicationMode appMode, string appKey, bool isLastData, params object[] parms);
        public delegate void AppAllCompleteHandle(string messageId, params object[] parms);

        public event BegainOneAppHandler BegainOneAppEvent;
        public event AppProgressMessageHandle AppProgressMessageEvent;
        public event AppCompleteHandle AppCompleteEvent;
        public event AppAllCompleteHandle AppAllCompleteEvent;

        private readonly ApplicationMode _mode;
        private readonly List<ApplicationEntry> _apps;
        private bool _cancel;

        protected AppAbstractProgress(IPhone phone, IEnumerable<ApplicationEntry> apps, ApplicationMode mode)
        {
            this.Phone = phone;
            _apps = apps == null ? new List<ApplicationEntry>() : apps.ToList();
            _mode = mode;
        }

        protected IPhone Phone { get; set; }

        public void startProgress()
        {
            _cancel = false;
            for (int i = 0; i < _apps.Count && !_cancel; i++)
            {
                string appKey = _apps[i].AppKey;
                if (BegainOneAppEvent != null)
                    BegainOneAppEvent(appKey);
                bool done = this.Phone != null;
                if (done)
                {
                    if (_mode == ApplicationMode.Remove)
                        this.Phone.ApplicationManager.RemoveApplication(appKey, _apps[i].AppName, false);
                    else
                        this.Phone.ApplicationManager.ResetApplication(appKey);
                }
                if (AppProgressMessageEvent != null)
                    AppProgressMessageEvent(100, appKey, (i + 1) * 100.0 / _apps.Count);
                if (AppCompleteEvent != null)
                    AppCompleteEvent(done ? "Complete" : "Failed", _mode, appKey, i == _apps.Count - 1);
            }
            if (AppAllCompleteEvent != null)
                AppAllCompleteEvent(_cancel ? "Cancel" : "Complete");
        }

        public void SyncCancel()
        {
            _cancel = true;
        }
    }
}
