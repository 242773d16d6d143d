namespace RenleDex.Standard.DB
{
    /// <summary>
    /// Hands out the local store for the params. On the device this is the SQLite store.
    /// </summary>
    public class DatabaseFactory
    {
        public IRenleDexDBRepo RenleDexDbClient { get; }

        public DatabaseFactory(DBManagerParams mParams)
        {
            RenleDexDbClient = RenleDexSQLClient.GetInstance(mParams);
        }
    }
}
