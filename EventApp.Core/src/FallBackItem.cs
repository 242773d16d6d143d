/*
 * Holds only display text, as a placeholder entry for an empty list group.
 */
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class FallBackItem
    {
        public string Text { get; set; }
    }
}
