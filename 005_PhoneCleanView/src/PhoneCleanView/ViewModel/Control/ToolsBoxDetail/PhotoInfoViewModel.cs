/*
 * Holds one camera-roll photo row for the photo clean list. Only IsChecked and PhotoName raise
 * change notifications. Size, key, time and path are filled once when the row is created, then
 * used to sum sizes, sort, delete the database row and delete the device file.
 */
namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
	public class PhotoInfoViewModel : ViewModelBase
	{
		private bool _isChecked;

		private string _photoName = "";

		private long _photoSize;

		private string _photoPath = "";

		private int _photoKey;

		private long _photoTime;

		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				_isChecked = value;
				OnPropertyChanged("IsChecked");
			}
		}

		public string PhotoName
		{
			get
			{
				return _photoName;
			}
			set
			{
				_photoName = value;
				OnPropertyChanged("PhotoName");
			}
		}

		public long PhotoSize
		{
			get
			{
				return _photoSize;
			}
			set
			{
				_photoSize = value;
			}
		}

		public int PhotoKey
		{
			get
			{
				return _photoKey;
			}
			set
			{
				_photoKey = value;
			}
		}

		public long PhotoTime
		{
			get
			{
				return _photoTime;
			}
			set
			{
				_photoTime = value;
			}
		}

		public string PhotoPath
		{
			get
			{
				return _photoPath;
			}
			set
			{
				_photoPath = value;
			}
		}
	}
}
