namespace PhoneCleanView.ViewModel.Control.Restore
{
	/// <summary>
	/// The wait state.
	/// </summary>
	public enum WaitState
	{
		/// <summary>
		/// Zero is Preparing, so the default state is preparing.
		/// </summary>
		Preparing,
		Restarting
	}

	/// <summary>
	/// The enum of restore step.
	/// </summary>
	public enum RestoreStepEnum
	{
		/// <summary>
		/// Steps are declared in the order they run: restore, restart, then detect.
		/// </summary>
		Restore,
		Restart,
		Detect
	}
}
