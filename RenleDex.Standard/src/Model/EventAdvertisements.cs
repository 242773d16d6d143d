using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A banner advert of an event: its image and the page it opens.
    /// </summary>
    public class EventAdvertisements
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string AdvertisementsId { get; set; }
        public string PageUrl { get; set; }
        public string BannerUrl { get; set; }
        [ForeignKey(typeof(AllEvents))]
        public int EventId { get; set; }
    }
}
