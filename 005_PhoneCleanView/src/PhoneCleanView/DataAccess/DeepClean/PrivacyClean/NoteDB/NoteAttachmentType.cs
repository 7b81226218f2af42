namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB
{
	/// <summary>
	/// The note attachment types.
	/// </summary>
	public enum NoteAttachmentType
	{
		/// <summary>
		/// Unknown sits last at two, so zero means an image rather than an unset type.
		/// </summary>
		Image = 0,
		Draw = 1,
		Unkown = 2
	}
}
