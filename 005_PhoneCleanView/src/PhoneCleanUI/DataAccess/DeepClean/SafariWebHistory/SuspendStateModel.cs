using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebHistory
{
    /// <summary>
    /// The pages of one Safari tab kept for its back and forward history.
    /// </summary>
    public class SuspendStateModel
    {
        public bool? IsChecked { get; set; } = true;
        public List<PageEntriesList> PageEntriesList { get; set; } = new List<PageEntriesList>();
    }

    public class PageEntriesList
    {
        public bool IsChecked { get; set; } = true;
        public string Title { get; set; }
        public string ForwardURL { get; set; }
    }
}
