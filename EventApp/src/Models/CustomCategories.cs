using SQLite;

namespace EventApp.Models
{
    /// <summary>
    /// The old table of information items, which the information meeting details belong to.
    /// </summary>
    public class CustomCategories
    {
        [PrimaryKey]
        public int customCategoryItemId { get; set; }
    }
}
