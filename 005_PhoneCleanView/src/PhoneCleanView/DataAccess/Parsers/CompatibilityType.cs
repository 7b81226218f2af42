namespace PhoneCleanView.DataAccess.Parsers
{
	/// <summary>
	/// The compatibility types.
	/// </summary>
	public enum CompatibilityType
	{
		/// <summary>
		/// Zero is the default, so an unset result reads as unknown.
		/// </summary>
		Unknown = 0,
		Compatible = 1,
		NotWritable = 2,
		SourceDoesntMatchOutput = 3,
		UnsupportedNewDeviceOrFirmware = 4,
	}
}
