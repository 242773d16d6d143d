/*
 * A tweet's display data. Each string defaults to empty and CreatedDate to the UTC time of
 * construction, so a field left unset reads as empty instead of null.
 */
using System;

namespace EventApp.Core
{
    public class Tweet
    {
        public string TweetedImage { get; set; } = string.Empty;
		public string Text { get; set; } = string.Empty;
		public string Image { get; set; } = string.Empty;
		public string Url { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
		public string ScreenName { get; set; } = string.Empty;
		public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
    }
}
