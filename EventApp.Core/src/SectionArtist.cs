/*
 * Artists section data: an array of artists, each with ID, title, description, image, links and a
 * program item whose Artist property uses this type again.
 */
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class SectionArtists
    {
        public EventArtist[] Items { get; set; }
    }

    public class EventArtist
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public Link[] Links { get; set; }
        public EventProgramItem ProgramItem { get; set; }
    }
}
