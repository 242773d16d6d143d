// Stand-in for the old SQLite.Net-PCL API (SQLite.Net, SQLite.Net.Async, SQLite.Net.Interop and the
// Xamarin.Android platform), handed on to the sqlite-net-pcl package, which does the database work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite.Net.Interop;

namespace SQLite.Net.Interop
{
    /// <summary>The native SQLite platform; sqlite-net-pcl brings its own, so this only marks the choice.</summary>
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroidN : ISQLitePlatform
    {
    }
}

namespace SQLite.Net
{
    public class SQLiteConnectionString
    {
        public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks)
        {
            DatabasePath = databasePath;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
        }

        public string DatabasePath { get; }
        public bool StoreDateTimeAsTicks { get; }
    }

    /// <summary>A connection to the database file; callers lock it while they use it.</summary>
    public class SQLiteConnectionWithLock : global::SQLite.SQLiteConnection
    {
        public SQLiteConnectionWithLock(ISQLitePlatform platform, SQLiteConnectionString connectionString)
            : base(new global::SQLite.SQLiteConnectionString(connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks))
        {
            Platform = platform;
        }

        public ISQLitePlatform Platform { get; }
    }
}

namespace SQLite.Net.Async
{
    /// <summary>
    /// Runs each call off the caller's thread on the connection that the factory gives for that call (as
    /// SQLite.Net-PCL asks its factory on every call), one call at a time and in the order the calls were made.
    /// </summary>
    public class SQLiteAsyncConnection
    {
        readonly Func<SQLiteConnectionWithLock> _connectionFactory;
        readonly object _queueLock = new object();
        Task _last = Task.CompletedTask;

        public SQLiteAsyncConnection(Func<SQLiteConnectionWithLock> connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        public Task CreateTableAsync<T>() where T : class
        {
            return Run(c => c.CreateTable(typeof(T)));
        }

        public Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class
        {
            return Run(c => c.Query(c.GetMapping(typeof(T)), sql, args).Cast<T>().ToList());
        }

        public Task<int> InsertAsync(object item)
        {
            return Run(c => c.Insert(item));
        }

        public Task<int> DeleteAsync(object item)
        {
            return Run(c => c.Delete(item));
        }

        public Task<int> ExecuteAsync(string sql, params object[] args)
        {
            return Run(c => c.Execute(sql, args));
        }

        Task<TResult> Run<TResult>(Func<SQLiteConnectionWithLock, TResult> work)
        {
            lock (_queueLock)
            {
                var task = _last.ContinueWith(_ =>
                {
                    var connection = _connectionFactory();
                    lock (connection)
                        return work(connection);
                }, TaskScheduler.Default);
                _last = task;
                return task;
            }
        }
    }
}
