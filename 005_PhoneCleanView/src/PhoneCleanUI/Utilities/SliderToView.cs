/*
 * Lists the view targets, from the not-connected view through the clean results to AllView.
 */
namespace PhoneCleanUI.Utilities {
    public enum SliderToView {
        NotConnection,
        DeviceOptions,
        ScanProgress,
        ScanFileDetailed,
        CleanResult,
        AllView
    }
}
