/*
 * Lists the two animation kinds as enum values: scanning and cleaning.
 */
namespace PhoneCleanUI.Animation {
    public enum AnimationType {
        Scan,
        Clean
    }
}
