namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
	/// <summary>
	/// The email database types.
	/// </summary>
	public enum EmailDB
	{
		/// <summary>
		/// Explicit values keep the stored number stable if members are reordered.
		/// </summary>
		Unknown = 0,
		Yahoo = 1,
		Google = 2
	}
}
