/*
 * Holds one wipe item for the clean view: its WipeEnum type, a display name that defaults to
 * empty, and a list of domain names.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace PhoneCleanView.ViewModel.Control
{
    public class WipeCleanModel
    {
        WipeEnum _wipeType;
        public WipeEnum WipeType
        {
            get { return _wipeType; }
            set { _wipeType = value; }
        }

        string _wipeItemName = "";
        public string WipeItemName
        {
            get { return _wipeItemName; }
            set { _wipeItemName = value; }
        }

        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        List<string> _domainName = new List<string>();
        public List<string> DomainName
        {
            get { return _domainName; }
            set { _domainName = value; }
        }
    }
}
