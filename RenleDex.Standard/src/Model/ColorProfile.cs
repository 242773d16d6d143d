using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// The colours of the app's top bar (#RRGGBB), one profile per app.
    /// </summary>
    public class ColorProfile
    {
        [PrimaryKey, ForeignKey(typeof(ApplicationInformation))]
        public int Id { get; set; }
        public string TopNavBackgroundColor { get; set; }
        public string TopNavForegroundColor { get; set; }
    }
}
