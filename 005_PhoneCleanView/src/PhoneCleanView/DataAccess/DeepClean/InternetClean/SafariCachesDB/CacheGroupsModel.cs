/*
 * Holds one cache group's identifiers, size and count, its manifest and origin details and the
 * database path it came from, along with the list of resources in the group. It is a plain data
 * holder: each property only reads or writes its backing field, with no checks or side effects.
 */
using System;
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB
{
    public class CacheGroupsModel
    {
        /// <summary>
        /// Starts as true, so a new group counts as selected until changed. Because it is nullable
        /// it can also hold null, which nothing in this class interprets.
        /// </summary>
        private Nullable<bool> _isChecked = true;

        public Nullable<bool> IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private int _cacheId;

        public int CacheId
        {
            get { return _cacheId; }
            set { _cacheId = value; }
        }

        private long _cacheSize;

        public long CacheSize
        {
            get { return _cacheSize; }
            set { _cacheSize = value; }
        }

        private int _cacheCount;

        public int CacheCount
        {
            get { return _cacheCount; }
            set { _cacheCount = value; }
        }

        private int _groupsId;

        public int GroupsId
        {
            get { return _groupsId; }
            set { _groupsId = value; }
        }

        private long _manifestHostHash;

        public long ManifestHostHash
        {
            get { return _manifestHostHash; }
            set { _manifestHostHash = value; }
        }

        /// <summary>
        /// These strings start empty rather than null, so they can be read without a null check
        /// unless a caller assigns null.
        /// </summary>
        private string _manifestURL="";

        public string ManifestURL
        {
            get { return _manifestURL; }
            set { _manifestURL = value; }
        }

        private int _newestCache;

        public int NewestCache
        {
            get { return _newestCache; }
            set { _newestCache = value; }
        }

        private string _origin="";

        public string Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        private string _dbPath="";

        public string DbPath
        {
            get { return _dbPath; }
            set { _dbPath = value; }
        }

        /// <summary>
        /// Starts as an empty list, so resources can be added to a new group directly. The setter
        /// replaces the list instance outright.
        /// </summary>
        private List<ResourceDataModel> _resourceDataList = new List<ResourceDataModel>();

        public List<ResourceDataModel> ResourceDataList
        {
            get { return _resourceDataList; }
            set { _resourceDataList = value; }
        }
        
    }
}
