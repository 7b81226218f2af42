namespace PhoneCleanView.DataAccess
{
    /// <summary>
    /// One column of a table as PRAGMA table_info gives it: its index (cid) and its name.
    /// </summary>
    public class SqlitePragma
    {
        public int ColumnId { get; set; }

        public string SearchName { get; set; }
    }
}
