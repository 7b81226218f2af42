/*
 * Lists the connection stages: none, connecting, loading data, preparing view and error.
 */
namespace PhoneCleanUI.Utilities
{
    public enum ConnectionState
    {
        Not,
        Connecting,
        LoadData,
        PreparingView,
        ConnectedError
    }
}
