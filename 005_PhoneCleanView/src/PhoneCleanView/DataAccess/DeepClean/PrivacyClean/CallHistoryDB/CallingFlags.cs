/*
 * Numeric codes that mark the kind of a call history entry.
 */
namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB
{
	/// <summary>
	/// The calling flags.
	/// </summary>
	public enum CallingFlags
	{
		Unkonw = 0,
		/// <summary>
		/// Codes 1 to 4 are phone calls, and 5 to 8 are the matching FaceTime kinds.
		/// </summary>
		MissedCall = 1,
		IncomingCall = 2,
		OutgoingCall = 3,
		CanceledCall = 4,
		MissedFaceTime = 5,
		IncomingFaceTime = 6,
		OutgoingFaceTime = 7,
		CanceledFacetime = 8
	}
}
