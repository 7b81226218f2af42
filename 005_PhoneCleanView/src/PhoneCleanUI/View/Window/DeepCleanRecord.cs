/*
 * Plain data holder for one deep-clean item: its name, its total size as a 64-bit value and its
 * item count, with nothing beyond get and set.
 */
using System;

namespace PhoneCleanUI.View.Window
{
    public class DeepCleanRecord
    {
        /// <summary>
        /// Starts as an empty string, so the name reads as null only if null is assigned.
        /// </summary>
        private string _cleanItemName = "";
        /// <summary>
        /// 清理项的名字(这个名字是程序里对应的名字)
        /// </summary>
        public string CleanItemName
        {
            get { return _cleanItemName; }
            set { _cleanItemName = value; }
        }
        private Int64 _cleanSize;
        public Int64 CleanSize
        {
            get { return _cleanSize; }
            set { _cleanSize = value; }
        }

        private Int32 _cleanCount;
        public Int32 CleanCount
        {
            get { return _cleanCount; }
            set { _cleanCount = value; }
        }

    }
}
