/*
 * Lists four trigger moments: startup, connection, finish and exit.
 */
namespace PhoneCleanUI.Utilities
{
    public enum TriggerOccasion
    {
        OnStartup,
        OnConnected,
        OnFinished,
        OnExit
    }
}
