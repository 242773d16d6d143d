/*
 * Holds one feed post as a SQLite table row: type, comment, photo bytes and a compression flag.
 */
namespace RenleDex.Forms.Models
{
    public class FeedPost
    {
        /// <summary>
        /// SQLite assigns Id on insert.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { 
            set; 
            get; 
        }
        public string PostType { set; get; }
        public string Comment { set; get; }
        public byte[] Photo { set; get; }
        public bool DoMoreCompress { set; get; }
    }
}
