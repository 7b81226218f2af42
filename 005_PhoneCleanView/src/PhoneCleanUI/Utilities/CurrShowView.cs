namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The step the restore window shows.
    /// </summary>
    public enum CurrShowView
    {
        RestoreMain,
        RestoreProgress,
        WaitConnection,
        RestoreResult,
        RestoreError
    }
}
