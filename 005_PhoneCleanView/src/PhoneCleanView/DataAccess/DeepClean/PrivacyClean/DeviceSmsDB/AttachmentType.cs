namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
	/// <summary>
	/// The sms attachment types.
	/// </summary>
	public enum AttachmentType
	{
		/// <summary>
		/// Unknown sits last at four, so zero means video rather than an unset type.
		/// </summary>
		Video = 0,
		Recording = 1,
		Image = 2,
		File = 3,
		Unkown = 4
	}
}
