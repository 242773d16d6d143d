using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The app's look: its start background (image or colours) and its colour profile.
    /// </summary>
    public class ApplicationInformation
    {
        [PrimaryKey]
        public int appid { get; set; }
        public string startBackgroundImageUri { get; set; }
        public string startBackgroundColor { get; set; }
        public string startForegroundColor { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public ColorProfile colorProfile { get; set; }
    }
}
