/*
 * Plain data holder for one app in the recent-apps list: its key, display name, icon bytes and a
 * selection flag.
 */
namespace PhoneCleanUI.DataAccess.DeepClean.RunningApps
{
    public class AppInfoModel
    {
		/// <summary>
		/// Defaults to true; DeleteBackgroundRunningApss removes checked apps and keeps unchecked
		/// ones.
		/// </summary>
		private bool _isChecked=true;
        private string _appKey="";
        private string _appName="";
        private byte[] _appIcons;

		public bool IsChecked
		{
			get
			{
				return this._isChecked;
			}
			set
			{
				this._isChecked = value;
			}
		}

		public string AppKey
		{
			get
			{
				return this._appKey;
			}
			set
			{
				this._appKey = value;
			}
		}

		public string AppName
		{
			get
			{
				return this._appName;
			}
			set
			{
				this._appName = value;
			}
		}

		public byte[] AppIcons
		{
			get
			{
				return this._appIcons;
			}
			set
			{
				this._appIcons = value;
			}
		}
    }
}
