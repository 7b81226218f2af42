namespace PhoneCleanView.ViewModel.Control.Setting
{
	/// <summary>
	/// The backup save type.
	/// </summary>
	public enum BackupSaveType
	{
		/// <summary>
		/// Zero is BackupPath, so a default value selects the path setting.
		/// </summary>
		BackupPath,
		BackupCount
	}
}
