namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// A row of the SMS detail list: a message or one of its attachments.
    /// </summary>
    public enum ListItemType
    {
        Message,
        Attachment
    }
}
