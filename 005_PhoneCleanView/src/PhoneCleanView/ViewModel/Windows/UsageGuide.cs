namespace PhoneCleanView.ViewModel.Windows
{
	/// <summary>
	/// The backup file enum.
	/// </summary>
	public enum BackUpFileEnum
	{
		/// <summary>
		/// Zero is All, so a default value selects every backup file kind.
		/// </summary>
		All,
		iTunesCDB,
		SqliteDB,
		IOS5SqliteDB,
		ArtworkDB,
		iTunesDB,
		Ringtone,
		iBooks,
		iTunesSD,
		PhotoDB,
		BackupFileLog
	}

	/// <summary>
	/// The show window commands.
	/// </summary>
	public enum ShowWindowCommands
	{
		/// <summary>
		/// Values must match the Win32 ShowWindow codes; aliases share numbers, for example
		/// SW_NORMAL equals SW_SHOWNORMAL at 1 and SW_MAX equals SW_SHOWDEFAULT at 10.
		/// </summary>
		SW_HIDE,
		SW_SHOWNORMAL = 1,
		SW_NORMAL = 1,
		/// <summary>
		/// Continues from 1, so this is 2 and SW_SHOWMAXIMIZED is 3, which agrees with SW_MAXIMIZE.
		/// </summary>
		SW_SHOWMINIMIZED,
		SW_SHOWMAXIMIZED,
		SW_MAXIMIZE = 3,
		/// <summary>
		/// Continues from 3, so this is 4, running up to SW_RESTORE at 9.
		/// </summary>
		SW_SHOWNOACTIVATE,
		SW_SHOW,
		SW_MINIMIZE,
		SW_SHOWMINNOACTIVE,
		SW_SHOWNA,
		SW_RESTORE,
		SW_SHOWDEFAULT = 10,
		SW_MAX = 10
	}
}
