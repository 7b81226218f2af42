namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    /// <summary>
    /// Values of chat.style in the message database: a group chat or a chat with one person.
    /// </summary>
    public enum ChatModelStyle
    {
        Crowd = 43,
        Single = 45
    }
}
