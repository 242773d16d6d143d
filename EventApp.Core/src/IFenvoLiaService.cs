/*
 * Asynchronous access to event data and the user's choices. Each getter returns a Tuple whose
 * Item1 is the requested data and whose Item2 is a bool flag. The bool parameters named fromCache,
 * fromCacheOnly or onlyFromCache steer cache use, and four of the getters default them to false.
 */
using System;
using System.Threading.Tasks;

namespace EventApp.Core
{
    public interface IFenvoLiaService
    {
        Task<Tuple<Event, bool>> GetEventAsync(string eventCode, bool fromCache);

        Task<Tuple<SectionHome, bool>> GetSectionHomeAsync(bool fromCacheOnly = false);

        Task<Tuple<System.Collections.Generic.List<Tweet>, bool>> GetTweetsAsync(bool fromCacheOnly = false);

        Task<Tuple<SectionInfo, bool>> GetSectionInfoAsync(bool fromCache);

        Task<Tuple<SectionArtists, bool>> GetSectionArtistsAsync(bool fromCache);

        Task<Tuple<SectionProgram, bool>> GetSectionProgramAsync(bool onlyFromCache = false);

		Task<Tuple<SectionTeams, bool>> GetSectionTeamsAsync(bool fromCache);

        Task<Tuple<System.Collections.Generic.List<EventNotification>, bool>> GetNotificationsAsync(bool fromCache);

        Task<Tuple<WeatherForecast, bool>> GetWeatherAsync(bool fromCacheOnly = false);

        /// <summary>
        /// ArtistViewModel and ProgramItemViewModel call the two favorite methods right after
        /// flipping IsFavorite, passing the new state, and do not await the returned task.
        /// </summary>
        Task MarkFavoriteProgramItem(bool isFavorite, EventProgramItem eventProgramItem);

        Task MarkFavoriteArtist(bool isFavorite, EventArtist eventArtist);

        Task RegisterForNotifications(int platform, string token);

		Task MarkSelectedTeam(string code);
        Task<string> GetSelectedTeam();
    }
}
