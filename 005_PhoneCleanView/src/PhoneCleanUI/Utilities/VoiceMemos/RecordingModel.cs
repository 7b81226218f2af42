namespace PhoneCleanUI.Utilities.VoiceMemos
{
    /// <summary>
    /// A voice memo of the device recordings database.
    /// </summary>
    public class RecordingModel
    {
        public bool IsChecked { get; set; }
        public int Zpk { get; set; }
        public long Pid { get; set; }
        public decimal Zdate { get; set; }
        public double Duration { get; set; }
        public string CustomLabel { get; set; }
        public string Path { get; set; }
        public long FileSize { get; set; }
        public bool IsPaused { get; set; }
        public bool IsRecording { get; set; }
        public bool IsDamage { get; set; }
    }
}
