namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB
{
	/// <summary>
	/// The contact content types.
	/// </summary>
	public enum ContactContentType
	{
		/// <summary>
		/// Explicit numbers keep persisted values stable; zero means a phone entry.
		/// </summary>
		Phone = 0,
		Url = 1,
		Email = 2,
		Address = 3,
		IM = 4,
		Relation = 5,
		Anniversary = 6
	}
}
