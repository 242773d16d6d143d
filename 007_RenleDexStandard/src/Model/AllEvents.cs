using SQLite;

namespace RenleDex.Standard.Model
{
    public class AllEvents
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
