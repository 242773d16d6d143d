/*
 * Detail screen for one news entry. The entry arrives as JSON under the "News" bundle key and
 * becomes a two-item list, the image first and then the entry itself.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class EventNews
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }
    }

    public class Spacer
    {
    }

    public class NewsDetailViewModel : BaseViewModel
    {
        private List<object> _items;

        public EventNews News { get; set; }

        public NewsDetailViewModel() : base("NewsDetail")
        {
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);

            // Without this key, News and Items both stay null.
            if (parameters.Data.ContainsKey("News"))
            {
                News = JsonConvert.DeserializeObject<EventNews>(parameters.Data["News"]);

                LoadData();
            }
        }

        /// <summary>
        /// Builds a new list on each call, with an ImageItem for News.Image ahead of the EventNews
        /// object. It then raises PropertyChanged so that bound views reread Items.
        /// </summary>
        private void LoadData()
        {
            _items = new List<object>();
            _items.Add(new ImageItem { Url = News.Image });
            _items.Add(News);

            RaisePropertyChanged(() => Items);
        }

        public List<object> Items { get { return _items; } }
    }
}
