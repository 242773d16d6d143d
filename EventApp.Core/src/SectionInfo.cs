/*
 * Info section data as two levels: titled categories, each holding a list of items with a title
 * and content.
 */
using System.Collections.Generic;

namespace EventApp.Core
{
    public class SectionInfo
    {
        public List<EventInfoCategory> Items { get; set; }
    }

    public class EventInfoCategory
    {
        public string Title { get; set; }
        public List<EventInfoItem> Items { get; set; }
    }

    public class EventInfoItem
    {
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
