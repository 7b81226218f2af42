/*
 * Holds eight strings about the operating system, the current user, free drive space and the
 * product, exposed as get/set properties with no validation, defaults or change notification.
 */
namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// Every field stays null until it is assigned, so a reader must allow for missing values.
    /// </summary>
    public class SendEmailInfo
    {
        private string _systemName;

        private string _systemVersion;

        private string _systemPath;

        private string _systemUser;

        /// <summary>
        /// Stored as text, so the number and unit of the free space come in whatever form the
        /// caller formats them.
        /// </summary>
        private string _driveLetterFreeSpace;

        private string _productName;

        private string _productVersion;

        private string _productPath;

        public string SystemName
        {
            get
            {
                return _systemName;
            }
            set
            {
                _systemName = value;
            }
        }

        public string SystemVersion
        {
            get
            {
                return _systemVersion;
            }
            set
            {
                _systemVersion = value;
            }
        }

        public string SystemPath
        {
            get
            {
                return _systemPath;
            }
            set
            {
                _systemPath = value;
            }
        }

        public string SystemUser
        {
            get
            {
                return _systemUser;
            }
            set
            {
                _systemUser = value;
            }
        }

        public string DriveLetterFreeSpace
        {
            get
            {
                return _driveLetterFreeSpace;
            }
            set
            {
                _driveLetterFreeSpace = value;
            }
        }

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                _productName = value;
            }
        }

        public string ProductVersion
        {
            get
            {
                return _productVersion;
            }
            set
            {
                _productVersion = value;
            }
        }

        public string ProductPath
        {
            get
            {
                return _productPath;
            }
            set
            {
                _productPath = value;
            }
        }
    }
}
