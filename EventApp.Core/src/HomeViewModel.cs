/*
 * Builds the home screen's mixed list: a header, an optional countdown, weather, news and tweets,
 * separated by spacers. Data comes first from the cache and then from the API through the same
 * service. Each step stores its results in shared fields, which LoadItemsAsync turns into a new
 * Items list. Refresh repeats only the API step, and item taps are routed by runtime type to
 * analytics and detail screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EventApp.Core.Lib.Service.Api;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using Newtonsoft.Json;
using EventApp.Core.Views;

namespace EventApp.Core
{
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Each service call returns a tuple in which Item1 is the data and Item2 is read as
        /// whether that data changed.
        /// </summary>
        private IFenvoLiaService _fenvoLiaService;
        private SectionHome _sectionHome;
        private List<Tweet> _tweets;
        private WeatherForecast _weatherforcast;
        private List<object> _items;

        public HomeViewModel() : base ("HomeView")
        {
            _fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();
            _items = new List<object>();
            // Until data arrives, the list holds only a loader item, so the view has something to
            // show.
            _items.Add(new LoaderItem());
            SupportsRefresh = true;
        }

        private bool _needsToLoad = true;
        public async Task LoadDataIfNeededAsync()
        {
            if (!_needsToLoad)
            {
                return;
            }
            // The flag is cleared before the first await, so a second call made while loading is
            // still running returns at once. It is never set back, so only a refresh reloads data
            // after this.
            _needsToLoad = false;

            // Load from local first, so the user always gets something
            await LoadDataFromCacheAsync();

            // Then try to update from api
            await LoadDataFromApiAsync();
        }

        private async Task LoadDataFromCacheAsync()
        {
            // Tweets and weather are fetched only when the cached home section asks for them;
            // without a cached section, the loader item stays.
            var sectionHomeResult = await _fenvoLiaService.GetSectionHomeAsync(fromCacheOnly: true);
            _sectionHome = sectionHomeResult.Item1;

            // Load Tweets from local only when hometag is set
            if (_sectionHome != null && !string.IsNullOrEmpty(_sectionHome.TwitterTag))
            {
                var tweetsResult = await _fenvoLiaService.GetTweetsAsync(fromCacheOnly: true);
                _tweets = tweetsResult.Item1;
            }

            // Load weatherforecast from local only when apiweather is true
            if (_sectionHome != null && _sectionHome.IsWeatherEnabled)
            {
                var weatherResult = await _fenvoLiaService.GetWeatherAsync(fromCacheOnly: true);
                _weatherforcast = weatherResult.Item1;
            }

            // If sectionhome is available
            if (_sectionHome != null)
            {
                // Start creating items
                await LoadItemsAsync();
            }
        }

        private async Task<RefreshResult> LoadDataFromApiAsync()
        {
            var sectionHomeResult = await _fenvoLiaService.GetSectionHomeAsync();
            // On failure, the earlier cached data and items stay as they were.
            if (sectionHomeResult.Item1 == null)
            {
                return RefreshResult.UpdateFailed;
            }

            _sectionHome = sectionHomeResult.Item1;

            Tuple<List<Tweet>, bool> tweetsResult = null;
            if (_sectionHome != null && !string.IsNullOrEmpty(_sectionHome.TwitterTag))
            {
                tweetsResult = await _fenvoLiaService.GetTweetsAsync();
                _tweets = tweetsResult.Item1;
            }

            var sectionHomeChanged = sectionHomeResult.Item2;
            // Without a Twitter tag, tweets aren't fetched and count as unchanged.
            var tweetsChanged = tweetsResult != null && tweetsResult.Item2;
            var weatherChanged = false;
            if (_sectionHome != null && _sectionHome.IsWeatherEnabled)
            {
                var weatherResult = await _fenvoLiaService.GetWeatherAsync();
                _weatherforcast = weatherResult.Item1;
                // Weather always counts as changed when it is enabled, so with weather on, each
                // refresh rebuilds the items and reports UpdatedWithChanges. Example: with weather
                // off and the section and tweets unchanged, the result is UpdatedNoChanges and the
                // items are left untouched.
                weatherChanged = true;
            }

            if (sectionHomeChanged || tweetsChanged || weatherChanged)
            {
                await LoadItemsAsync();

                return RefreshResult.UpdatedWithChanges;
            }

            return RefreshResult.UpdatedNoChanges;
        }

        private async Task LoadItemsAsync()
        {
            // The list is built on a pool thread and assigned to _items inside the lambda; the
            // property change is raised only after that work finishes.
            await Task.Run(() =>
            {
                _items = new List<object>();

                // The header always comes first, at index 0.
                _items.Add(new HomeHeader
                {
                    LogoUri = _sectionHome.LogoUri,
                    BannerUri = _sectionHome.BannerUri,
                    ShowBannerLogo = _sectionHome.ShowBannerLogo
                });

                // A countdown is shown only when it is enabled and its target time is still ahead.
                // Its index is stored for the view and is always 1, right after the header.
                if (_sectionHome.HasCountDown && _sectionHome.CountDownTo > DateTime.Now)
                {
                    homeCountDownPositionInItems = _items.Count;
                    CountDown = new HomeCountDown
                    {
                        CountDownTo = _sectionHome.CountDownTo,
                        BackgroundColor = Event.Theme.CountDownBackgroundColor,
                        Title = string.Format(TextSource.GetText("CountDownTitle"), Event.Title),
                        CountDownFormat = TextSource.GetText("CountDownFormat")
                    };
                    _items.Add(CountDown);
                }

                // Weather actual
                if (_weatherforcast != null)
                {
                    // Current conditions take priority over the forecast; otherwise only the first
                    // forecast day is shown. The current item has its localized labels set on it
                    // directly.
                    if (_weatherforcast.Current != null)
                    {
                        _items.Add(new Spacer());

                        var weatherCurrently = _weatherforcast.Current.Currently;
                        weatherCurrently.SummaryText = TextSource.GetText("WeatherSummary");
                        weatherCurrently.ActualText = TextSource.GetText("Actual");
                        _items.Add(weatherCurrently);
                    }
                    else if (_weatherforcast.Forecast != null && _weatherforcast.Forecast.Any())
                    {
                        _items.Add(new Spacer());

                        _items.Add(_weatherforcast.Forecast.First());
                    }
                }

                // Add news first
                if (_sectionHome.News != null && _sectionHome.News.Any())
                {
                    // Each news item gets its own spacer before it, while the tweets below share a
                    // single spacer.
                    foreach (var newsItem in _sectionHome.News)
                    {
                        _items.Add(new Spacer());
                        _items.Add(newsItem);
                    }
                }

                // Then add twitter feed
                if (_tweets != null)
                {
                    _items.Add(new Spacer());
                    if (_tweets != null)
                    {
                        _items.AddRange(_tweets);
                    }               
                }
            });

            // Set items property
            Items = _items;
            RaisePropertyChanged(() => Items);
        }

        #region Commands
        public override async Task<RefreshResult> RefreshAsync()
        {
            return await LoadDataFromApiAsync();
        }

        public MvxCommand<object> ItemClickCommand
        {
            get
            {
                // A new command is created on every read.
                return new MvxCommand<object>(HandleItemClickCOmmand);
            }
        }

        private void HandleItemClickCOmmand(object item)
        {
            // Use a check because the content type objects var be mixed
            if (item is Tweet)
            {
                // Taps are dispatched on the item's runtime type; headers, spacers and the
                // countdown do nothing.
                Mvx.Resolve<IAnalyticsService>().TrackEvent("SocialFeed", "Tweet", ((Tweet)item).Url);
                Mvx.Resolve<INativeService>().HandleTweet(item as Tweet);
            }
            else if (item is EventNews)
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "News", ((EventNews)item).Title);

                var parameterSet = new MvxBundle();
                // The news item is passed to the detail screen as a JSON string under the key
                // News.
                parameterSet.Data.Add("News", JsonConvert.SerializeObject(item));
                base.ShowViewModel<NewsDetailViewModel>(parameterSet);
            }
            else if (item is WeatherCurrentItem || item is WeatherDaily || item is WeatherDailyItem)
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("Item", "Weather", "");

                var parameterSet = new MvxBundle();
                // Any weather item opens the same screen with the whole forecast rather than the
                // tapped item.
                parameterSet.Data.Add("WeatherForecast", JsonConvert.SerializeObject(_weatherforcast));
                base.ShowViewModel<WeatherViewModel>(parameterSet);
            }
        }

        #endregion Commands

        #region Properties

        public HomeCountDown CountDown { get; private set; }

        public bool IsCountDownAcive
        {
            get
            {
                if (CountDown == null)
                {
                    return false;
                }

                // This is checked against the clock on every read, so it turns false once the
                // target time passes, even though the countdown item stays in the list.
                return CountDown.CountDownTo > DateTime.Now;
            }
        }

        public int homeCountDownPositionInItems { get; private set; }

        public List<object> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        #endregion

    }
}
