/*
 * Makes an image URL its own entry in mixed item lists.
 */
namespace EventApp.Core
{
	public class ImageItem
	{
		public string Url { get; set; }
	}
}
