namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// Column header of the sortable lists: PhoneCleanView's ListHeaderButton (SortDirectionVal,
    /// "Ascending" or "Descending"), under this app's namespace so its XAML prefix controls: finds it.
    /// </summary>
    public class ListHeaderButton : PhoneCleanView.Controls.ListHeaderButton
    {
    }
}
