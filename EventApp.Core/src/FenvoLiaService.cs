/*
 * Fetches each content section of the current event from the network cache or from the API, and
 * records user choices in the local SQLite store. Every Get method builds the section's URL from
 * an event code through the network service. With fromCache set, it reads the cache at that URL
 * and pairs the result with true; otherwise it returns the data service's own tuple for that event
 * code. Favorite and team choices are logged to the analytics service and then written or deleted
 * through the SQLite service, which never passes its errors to the caller. Every section getter
 * except GetEventAsync reads the code of the event already held by the event service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.Core.Lib.Service.Api;
using MvvmCross.Platform;

namespace EventApp.Core
{
    public class FenvoLiaService : IFenvoLiaService
    {
        IDataService _dataService;
        INetworkService _networkService;
        IEventService _eventService;
        ISQLiteService _sqliteService;

        /// <summary>
        /// All four services are resolved once from the MvvmCross container here, so they must be
        /// registered before this service is constructed.
        /// </summary>
        public FenvoLiaService()
        {
            _dataService = Mvx.Resolve<IDataService>();
            _networkService = Mvx.Resolve<INetworkService>();
            _eventService = Mvx.Resolve<IEventService>();
            _sqliteService = Mvx.Resolve<ISQLiteService>();
        }

        /// <summary>
        /// The event code comes from the caller here, unlike the other getters. Example: with
        /// fromCache true it reads the cached entry for GetUrl&lt;Event&gt;(eventCode) and returns
        /// (that Event, true). With fromCache false it passes eventCode to GetDataFromApiAsync and
        /// returns that tuple unchanged.
        /// </summary>
        public async Task<Tuple<Event, bool>> GetEventAsync(string eventCode, bool fromCache)
        {
            var url = _networkService.GetUrl<Event>(eventCode);
            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<Event>(url);
                // The as cast gives a null Event when the cached object is missing or of another
                // type, and the flag is still true.
                return new Tuple<Event, bool>(data as Event, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<Event>(eventCode);
            }
        }

        public async Task<Tuple<SectionHome, bool>> GetSectionHomeAsync(bool fromCache)
        {
            // Event must already be set on the event service; if it is null, this line throws a
            // NullReferenceException, and the same holds for every later section getter.
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<SectionHome>(eventCode);
            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<SectionHome>(url);
                return new Tuple<SectionHome, bool>(data as SectionHome, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<SectionHome>(eventCode);
            }
        }

        public async Task<Tuple<List<Tweet>, bool>> GetTweetsAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<List<Tweet>>(eventCode);
            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<List<Tweet>>(url);
                return new Tuple<List<Tweet>, bool>(data as List<Tweet>, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<List<Tweet>>(eventCode);
            }
        }

        public async Task<Tuple<SectionInfo, bool>> GetSectionInfoAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<SectionInfo>(eventCode);
            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<SectionInfo>(url);
                return new Tuple<SectionInfo, bool>(data as SectionInfo, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<SectionInfo>(eventCode);
            }
        }

        public async Task<Tuple<SectionArtists, bool>> GetSectionArtistsAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<SectionArtists>(eventCode);

            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<SectionArtists>(url);
                return new Tuple<SectionArtists, bool>(data as SectionArtists, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<SectionArtists>(eventCode);
            }

        }

        public async Task<Tuple<SectionProgram, bool>> GetSectionProgramAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<SectionProgram>(eventCode);

            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<SectionProgram>(url);
                return new Tuple<SectionProgram, bool>(data as SectionProgram, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<SectionProgram>(eventCode);
            }
        }

        /// <summary>
        /// Logs a Favorite or UnFavorite analytics event labelled with the item's title, then adds
        /// or removes a FavoriteProgramItem row that carries only the item's Id. The SQLite service
        /// swallows errors, so a failed insert or delete leaves the stored favorites unchanged
        /// without telling the caller.
        /// </summary>
        public async Task MarkFavoriteProgramItem(bool isFavorite, EventProgramItem programItem)
        {
            if (isFavorite)
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("Favorite", programItem.Title, "", 0);
                await _sqliteService.InsertAsync(new FavoriteProgramItem { Id = programItem.Id });
            }
            else
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("UnFavorite", programItem.Title, "", 0);
                // ExecuteAsync replaces {0} with a ? placeholder and binds the Id. For Id 42 this
                // runs "Delete from FavoriteProgramItem where id = ?" with 42 bound.
                await _sqliteService.ExecuteAsync("Delete from FavoriteProgramItem where id = {0}", programItem.Id);
            }
        }

        /// <summary>
        /// The event code here comes from AppConfig, not from the Event object that the section
        /// getters read.
        /// </summary>
        public async Task RegisterForNotifications(int platform, string token)
        {
            var eventCode = Mvx.Resolve<IEventService>().AppConfig.EventCode;
            var result = await _networkService.PostDataFromApiAsync<NotificationDummy>(platform, eventCode, token);
        }

        /// <summary>
        /// Same flow as MarkFavoriteProgramItem, using the artist's Id in the FavoriteArtist table
        /// and the artist's title as the analytics label.
        /// </summary>
        public async Task MarkFavoriteArtist(bool isFavorite, EventArtist eventArtist)
        {
            if (isFavorite)
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("Favorite", eventArtist.Title, "", 0);
                await _sqliteService.InsertAsync(new FavoriteArtist { Id = eventArtist.Id });
            }
            else
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("UnFavorite", eventArtist.Title, "", 0);
                await _sqliteService.ExecuteAsync("Delete from FavoriteArtist where id = {0}", eventArtist.Id);
            }
        }

        public async Task<Tuple<List<EventNotification>, bool>> GetNotificationsAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<List<EventNotification>>(eventCode);

            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<List<EventNotification>>(url);
                return new Tuple<List<EventNotification>, bool>(data as List<EventNotification>, true);

            }
            else
            {
                return await _dataService.GetDataFromApiAsync<List<EventNotification>>(eventCode);
            }
        }

        public async Task<Tuple<SectionTeams, bool>> GetSectionTeamsAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<SectionTeams>(eventCode);

            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<SectionTeams>(url);
                return new Tuple<SectionTeams, bool>(data as SectionTeams, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<SectionTeams>(eventCode);
            }
        }

        /// <summary>
        /// Logs the selection, then stores the new code. If a non-empty code is already stored, the
        /// delete has no where clause and so clears every SelectedTeam row before the insert.
        /// </summary>
        public async Task MarkSelectedTeam(string code)
        {
            Mvx.Resolve<IAnalyticsService>().TrackEvent("SelectTeam", code, "", 0);
            var result = await GetSelectedTeam();
            if (!string.IsNullOrEmpty(result))
            {
                await _sqliteService.ExecuteAsync("Delete from SelectedTeam");
            }
            await _sqliteService.InsertAsync(new SelectedTeam { Code = code });
        }

        /// <summary>
        /// Returns the Code of the first SelectedTeam row, or an empty string when there are no
        /// rows.
        /// </summary>
        public async Task<string> GetSelectedTeam()
        {
            var programItems = await _sqliteService.QueryAsync<SelectedTeam>("Select * from SelectedTeam");
            // A failed query gives an empty list, read as no stored team.
            if (programItems.Any())
                return programItems.First().Code;
            else return "";
        }

        public async Task<Tuple<WeatherForecast, bool>> GetWeatherAsync(bool fromCache)
        {
            var eventCode = _eventService.Event.EventCode;
            var url = _networkService.GetUrl<WeatherForecast>(eventCode);

            if (fromCache)
            {
                var data = await _dataService.GetDataFromNetworkCacheAsync<WeatherForecast>(url);
                return new Tuple<WeatherForecast, bool>(data as WeatherForecast, true);
            }
            else
            {
                return await _dataService.GetDataFromApiAsync<WeatherForecast>(eventCode);
            }
        }
    }
}
