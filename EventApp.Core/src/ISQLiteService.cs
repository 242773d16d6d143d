/*
 * Asynchronous database access: QueryAsync maps rows onto class type T, ExecuteAsync runs
 * statements, and both take parameters after the query text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EventApp.Core
{
    public interface ISQLiteService
    {
        Task<List<T>> QueryAsync<T>(string query, params object[] parameters) where T : class;
        Task ExecuteAsync(string query, params object[] parameters);

        Task InsertAsync(object item);
        Task DeleteAsync(object item);
        Task InitializeDatabaseAsync();
    }
}
