/*
 * Holds one backup's path and a tick value as plain read-write properties that validate nothing.
 */
namespace PhoneCleanUI.View.Window
{
    public class BackupFileModel
    {

        public string BackupPath
        {
            get { return _backupPath; }
            set { _backupPath = value; }
        }
        /// <summary>
        /// Starts as an empty string, so reading BackupPath before it is set gives "" rather than
        /// null.
        /// </summary>
        private string _backupPath = "";

        private long _timeTick;
        public long TimeTick
        {
            get { return _timeTick; }
            set { _timeTick = value; }
        }
    }
}
