namespace PhoneCleanView.Model
{
	/// <summary>
	/// The large video type.
	/// </summary>
	public enum LargeVideoType
	{
		/// <summary>
		/// Zero is the default, so an unset value means a media video.
		/// </summary>
		MediaVideo = 0,
		PhotoVideo = 1
	}
}
