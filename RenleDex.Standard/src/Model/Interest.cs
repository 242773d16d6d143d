using SQLite;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// An interest of the event. The server sends titles only, so the key is given by the store.
    /// </summary>
    public class Interest
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
    }
}
