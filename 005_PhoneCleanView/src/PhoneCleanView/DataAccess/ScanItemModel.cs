/*
 * Holds one scan item's settings: a class name, an assembly path, its ScanFatherEnum group and
 * three flags, with no logic beyond storing them.
 */
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess
{
   public class ScanItemModel
    {
        public string ClassName { get; set; } = "";
        public string AssemblyPath { get; set; } = "";
        /// <summary>
        /// Defaults to ActiveApps; the three flags below all default to false.
        /// </summary>
        public ScanFatherEnum ScanFatherClass { get; set; } = ScanFatherEnum.ActiveApps;

        bool _isProItem = false;
        public bool IsProItem
        {
            get { return _isProItem; }
            set { _isProItem = value; }
        }
        bool _isQueryDeleteData = false;
        public bool IsQueryDeleteData
        {
            get { return _isQueryDeleteData; }
            set { _isQueryDeleteData = value; }
        }
        bool _isQueryAttData = false;
        public bool IsQueryAttData
        {
            get { return _isQueryAttData; }
            set { _isQueryAttData = value; }
        }
    }
}
