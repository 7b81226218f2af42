namespace PhoneCleanView.DataAccess.ManifestMBDB.ManifestEnum
{
    /// <summary>
    /// What the check before a restore found: a plain restore, one that fits after removing the
    /// photos, one that needs the photos restored in a second pass, or one that cannot fit.
    /// </summary>
    public enum VerifyResultEnum
    {
        Ordinary,
        OnceRestore,
        MultiRestore,
        Invalid
    }
}
