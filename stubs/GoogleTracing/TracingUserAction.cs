// Stand-in for GoogleTracing.TracingUserAction of the maker's older usage-tracking library (not available):
// each call hands the event on to Core.Tracing.GA4.GA4Service.Tracing, as category, action and label.
using Core.Tracing.GA4;

namespace GoogleTracing
{
    public class TracingUserAction
    {
        private static readonly TracingUserAction _instence = new TracingUserAction();

        public static TracingUserAction getInstence()
        {
            return _instence;
        }

        public void CreateActionToAnayticsLibrary(CategoryEnum category, ActionEnum action, string label)
        {
            CreateActionToAnayticsLibrary(category, action.ToString(), label);
        }

        /// <summary>
        /// The key is already part of the label the callers build, so only the label is sent.
        /// </summary>
        public void CreateActionToAnayticsLibrary(CategoryEnum category, ActionEnum action, string label, string key)
        {
            CreateActionToAnayticsLibrary(category, action.ToString(), label);
        }

        public void CreateActionToAnayticsLibrary(CategoryEnum category, string action, string label)
        {
            GA4Service.Tracing(category.ToString(), action, label);
        }
    }
}
