namespace EventApp.Android.Lib.Adapters
{
    /// <summary>
    /// The header row of a group in a grouped list; shows the group's key as its title.
    /// </summary>
    public class AndroidListHeader
    {
        public string Title { get; set; }
    }
}
