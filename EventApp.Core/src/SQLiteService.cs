/*
 * Wraps one SQLite database file in the app's data folder behind async calls.
 * InitializeDatabaseAsync creates the four tables once per instance. Query, insert, delete and
 * execute each catch every exception: queries return an empty list and the others do nothing, so
 * callers see a failure only as missing data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using SQLite.Net;
using SQLite.Net.Async;
using SQLite.Net.Interop;

namespace EventApp.Core
{
    public class SQLiteService : ISQLiteService
    {
        private readonly SQLiteAsyncConnection _connection;
        private bool _initialized = false;

        public SQLiteService()
        {
            var nativeService = Mvx.Resolve<INativeService>();
            var sqlitePlatform = Mvx.Resolve<ISQLitePlatform>();
            var dbPath = System.IO.Path.Combine(
                nativeService.DataFolderPath, "fenvolia.db");

            // One locked connection is built here and the factory hands it out each time it runs, so
            // every access is serialised through SQLiteConnectionWithLock.
            var connection = new SQLiteConnectionWithLock(sqlitePlatform,
                                                          new SQLiteConnectionString(dbPath, storeDateTimeAsTicks: true));
            _connection = new SQLiteAsyncConnection(() => connection);
        }

        /// <summary>
        /// The flag is set before the awaits, so only the first call tries to create the tables,
        /// even if that attempt throws or is still running when a later call arrives.
        /// </summary>
        public async Task InitializeDatabaseAsync()
        {
            if (!_initialized)
            {
                _initialized = true;
                await CreateTablesIfNeededAsync();
            }
        }

        private async Task CreateTablesIfNeededAsync()
        {
            await _connection.CreateTableAsync<ApiResponse>();
            await _connection.CreateTableAsync<FavoriteProgramItem>();
            await _connection.CreateTableAsync<FavoriteArtist>();
            await _connection.CreateTableAsync<SelectedTeam>();
        }

        /// <summary>
        /// Each argument turns one {n} placeholder into ?, and SQLite binds the values. Example:
        /// ("... where id = {0}", 7) runs "... where id = ?" with 7 bound. With no arguments,
        /// params gives an empty array, so a query without braces passes through string.Format
        /// unchanged.
        /// </summary>
        public async Task<List<T>> QueryAsync<T>(string query, params object[] parameters) where T : class
        {
            try
            {
                if (parameters != null)
                    return await _connection.QueryAsync<T>(string.Format(query, parameters.Select(p => (object)"?").ToArray()), parameters);
                else
                    return await _connection.QueryAsync<T>(query);
            }
            catch (Exception)
            {
                // Any failure yields an empty list, as when nothing matches.
                return new List<T>();
            }
        }

        /// <summary>
        /// Insert failures are discarded, so callers cannot tell whether the row was written.
        /// </summary>
        public async Task InsertAsync(object item)
        {
            try
            {
                await _connection.InsertAsync(item);
            }
            catch (Exception)
            {
            }
        }

        public async Task DeleteAsync(object item)
        {
            try
            {
                await _connection.DeleteAsync(item);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewrites placeholders the same way as QueryAsync, and discards failures as inserts do.
        /// </summary>
        public async Task ExecuteAsync(string query, params object[] parameters)
        {
            try
            {
                if (parameters != null)
                    await _connection.ExecuteAsync(string.Format(query, parameters.Select(p => (object)"?").ToArray()), parameters);
                else
                    await _connection.ExecuteAsync(query);
            }
            catch (Exception)
            {
            }
        }
    }
}
