/*
 * Defines link kinds and a link record holding its type, title, URL and payload.
 */
namespace EventApp.Core
{
	public enum LinkKind
	{
		Internal,
		Web,
		Phone,
		Email,
		Location,
		Facebook,
		Twitter,
		Website, 
		Video
	}

	public class Link
	{
		public LinkType LinkType { get; set; }
		public string Title { get; set; }
		public string Url { get; set; }
		public string PayLoad { get; set; }
	}
}
