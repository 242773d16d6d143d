using SQLite;

namespace RenleDex.Standard.Model
{
    public class CustomCategoryItem
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
