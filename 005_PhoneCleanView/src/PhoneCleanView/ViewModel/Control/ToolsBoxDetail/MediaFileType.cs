namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
	/// <summary>
	/// The media file type.
	/// </summary>
	public enum MediaFileType
	{
		/// <summary>
		/// This is a separate type from the Utilities MediaFileType with the same members and
		/// values.
		/// </summary>
		Damaged,
		Duplicate
	}
}
