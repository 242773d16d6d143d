using SQLite;

namespace RenleDex.Standard.Model
{
    public class ProgramItems
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
