/*
 * Builds the artist detail screen from an artist passed as JSON under the "Artist" key, which
 * ArtistsViewModel writes when an artist is tapped. InitFromBundle turns it into a flat Items list
 * of mixed types: the image first, then the artist view model, then one entry per link.
 */
using System.Collections.Generic;
using System.Linq;
using EventApp.Core.Lib;
using EventApp.Core.Lib.ViewModels;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace EventApp.Core
{
	public class ArtistDetailViewModel : BaseViewModel
	{
		public ArtistDetailViewModel ()
			: base("ArtistDetail")
		{

		}

		public EventArtist Artist { get; private set; }
		public List<object> Items { get; private set; }

		/// <summary>
		/// Leaves Artist and Items null when the bundle is missing, lacks the "Artist" key, or
		/// deserializes to null, so the view has to cope with an unset list.
		/// </summary>
		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
			if (parameters != null && parameters.Data != null && parameters.Data.ContainsKey("Artist")) 
			{
				Artist = JsonConvert.DeserializeObject<EventArtist>(parameters.Data ["Artist"]);
				if (Artist == null)
					return;

                var items = new List<object>() {
                    new ImageItem() { Url = Artist.Image }
                };

                string loc = TextSource.GetText("Location");

                items.Add(new ArtistViewModel(Artist, loc));

                if (Artist.Links != null && Artist.Links.Any())
                {
                    foreach (Link link in Artist.Links)
                    {
                        var linkViewModel = new LinkViewModel(link);
                        // Only these four kinds get a localized title; links of any other type
                        // keep the title they arrived with.
                        switch (link.LinkType)
                        {
                            case LinkType.Facebook:
                                link.Title = TextSource.GetText("Facebook");
                                break;
                            case LinkType.Twitter:
                                link.Title = TextSource.GetText("Twitter");
                                break;
                            case LinkType.Website:
                                link.Title = TextSource.GetText("Website");
                                break;
                            case LinkType.Video:
                                link.Title = TextSource.GetText("Video");
                                break;
                        }
                        items.Add(linkViewModel);
                    }
                }

                Items = items;
			}
		}
	}
}
