/*
 * Plain holder for activation form selections: nine integer indexes, four of them for version
 * parts, and one DateTime. Nothing here validates ranges or raises change notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.Utilities.AESManager
{
    public class ActivateModel
    {
        /// <summary>
        /// Every index starts at zero, so an untouched form reads as the first entry of each list.
        /// </summary>
        private int _activiateIndex;

        public int ActiviateIndex
        {
            get { return _activiateIndex; }
            set { _activiateIndex = value; }
        }

        private int _licenseIndex;

        public int LicenseIndex
        {
            get { return _licenseIndex; }
            set { _licenseIndex = value; }
        }

        private int _quotaIndex;

        public int QuotaIndex
        {
            get { return _quotaIndex; }
            set { _quotaIndex = value; }
        }

        private int _durationIndex;

        public int DurationIndex
        {
            get { return _durationIndex; }
            set { _durationIndex = value; }
        }

        private int _limitationIndex;

        public int LimitationIndex
        {
            get { return _limitationIndex; }
            set { _limitationIndex = value; }
        }

        private int _versionIndex;

        public int VersionIndex
        {
            get { return _versionIndex; }
            set { _versionIndex = value; }
        }

        private int _versionIndex1;

        public int VersionIndex1
        {
            get { return _versionIndex1; }
            set { _versionIndex1 = value; }
        }

        private int _versionIndex2;

        public int VersionIndex2
        {
            get { return _versionIndex2; }
            set { _versionIndex2 = value; }
        }

        private int _versionIndex3;

        public int VersionIndex3
        {
            get { return _versionIndex3; }
            set { _versionIndex3 = value; }
        }

        /// <summary>
        /// Starts as DateTime.MinValue until a value is assigned.
        /// </summary>
        private DateTime _dateTimePicker;

        public DateTime DateTimePicker
        {
            get { return _dateTimePicker; }
            set { _dateTimePicker = value; }
        }

    }
}
