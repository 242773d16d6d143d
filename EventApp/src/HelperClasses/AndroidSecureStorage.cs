using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// The app's key-value store for session values (auth token, current app and event), kept in
    /// the app's data folder. Keys of an app or an event carry its ids.
    /// </summary>
    public class AndroidSecureStorage
    {
        private static readonly AndroidSecureStorage instance = new AndroidSecureStorage();

        public static AndroidSecureStorage GetInstance()
        {
            return instance;
        }

        private ISharedPreferences Store => Application.Context.GetSharedPreferences("AndroidSecureStorage", FileCreationMode.Private);

        /// <summary>
        /// The app the user is in (key CurrentAppId); 0 when none is set.
        /// </summary>
        public async Task<int> GetCurrentAppId()
        {
            int.TryParse(await GetString("CurrentAppId"), out int appId);
            return appId;
        }

        /// <summary>
        /// The value, or null when the key was never set.
        /// </summary>
        public Task<string> GetString(string key)
        {
            return Task.FromResult(Store.GetString(key, null));
        }

        public Task SetString(string key, string value)
        {
            Store.Edit().PutString(key, value).Commit();
            return Task.CompletedTask;
        }

        public static string GetFormattedAppString(int appId, string name)
        {
            return appId + "_" + name;
        }

        public static string GetFormattedEventString(int appId, string eventId, string name)
        {
            return appId + "_" + eventId + "_" + name;
        }
    }
}
