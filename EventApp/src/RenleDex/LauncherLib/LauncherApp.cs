using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using SQLite;

namespace RenleDex.LauncherLib
{
    /// <summary>
    /// An app added to the launcher, with the session the user holds in it.
    /// </summary>
    public class LauncherMyApp
    {
        [PrimaryKey]
        public string AppId { get; set; }
        public string AuthToken { get; set; }
    }

    /// <summary>
    /// The launcher's list of the user's apps.
    /// </summary>
    public class LauncherApp
    {
        private static readonly LauncherApp instance = new LauncherApp();

        public static LauncherApp getInstance()
        {
            return instance;
        }

        public void UpdateMyAppAuthTokenInDB(string appId, string authToken)
        {
            RenleDexSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(new LauncherMyApp { AppId = appId, AuthToken = authToken });
        }
    }
}
