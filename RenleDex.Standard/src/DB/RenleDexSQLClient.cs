/*
 * Uses sqlite-net with SQLiteNetExtensions to give one SQLite connection per database file to
 * every instance that is built for that path. Each public method goes through Use, which locks the
 * connection and creates the tables of the record type and its related types on first use. Reads
 * load whole tables with their children and then filter them in memory. Deletes look up the given
 * rows and remove them recursively. DisposeClient closes the shared connection and takes it out of
 * both static maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Attributes;
using SQLiteNetExtensions.Extensions;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// The SQLite store behind IRenleDexDBRepo. Each store name is the table of its record type,
    /// so the storeName arguments are not needed. A record is read, written and deleted together
    /// with its [OneToOne]/[OneToMany] children, as one object is in the browser's store.
    /// Predicates run in memory, so any C# test may be used in them. Writes are done when they
    /// return. One connection is kept per database file and used by one caller at a time.
    /// </summary>
    public class RenleDexSQLClient : IRenleDexDBRepo
    {
        /// <summary>
        /// Shared by all instances and subclasses; locking this dictionary keeps two constructors
        /// from opening the same path twice.
        /// </summary>
        private static readonly Dictionary<string, SQLiteConnection> Connections = new Dictionary<string, SQLiteConnection>();
        /// <summary>
        /// Per connection, the types whose tables have already been created, so CreateTable runs
        /// once per type per connection.
        /// </summary>
        private static readonly Dictionary<SQLiteConnection, HashSet<Type>> Tables = new Dictionary<SQLiteConnection, HashSet<Type>>();

        private readonly string databasePath;
        protected readonly SQLiteConnection conn;

        public static RenleDexSQLClient GetInstance(DBManagerParams mParams)
        {
            return new RenleDexSQLClient(mParams);
        }

        /// <summary>
        /// Reuses an open connection when one exists, so new instances are cheap and all see the
        /// same data.
        /// </summary>
        protected RenleDexSQLClient(DBManagerParams mParams)
        {
            databasePath = mParams.DatabasePath;
            lock (Connections)
            {
                if (!Connections.TryGetValue(databasePath, out conn))
                {
                    conn = new SQLiteConnection(databasePath);
                    Connections[databasePath] = conn;
                    Tables[conn] = new HashSet<Type>();
                }
            }
        }

        /// <summary>
        /// Runs an action on the connection once the tables of the type and of its children exist.
        /// </summary>
        private TResult Use<T, TResult>(Func<TResult> action)
        {
            // The lock serialises every caller on this file, across all instances, and table
            // creation happens inside the same lock.
            lock (conn)
            {
                EnsureTable(typeof(T));
                return action();
            }
        }

        /// <summary>
        /// Wraps the action so both overloads share a single locked path.
        /// </summary>
        private void Use<T>(Action action)
        {
            Use<T, bool>(() => { action(); return true; });
        }

        private void EnsureTable(Type type)
        {
            // Add returns false when the type is already known, which also stops the recursion
            // when a child type points back to its parent.
            if (!Tables[conn].Add(type))
            {
                return;
            }
            conn.CreateTable(type);
            foreach (var property in type.GetProperties().Where(p => Attribute.IsDefined(p, typeof(RelationshipAttribute))))
            {
                // For a list property the element type is used. For AllEvents, for example, this
                // creates the CustomMenuItemTranslations and EventAdvertisements tables.
                EnsureTable(property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType);
            }
        }

        private List<T> ReadAll<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            // Every row is loaded with its children before filtering, so the cost grows with the
            // whole table, not with the number of matches.
            var records = conn.GetAllWithChildren<T>(null, true);
            // A null predicate returns all rows.
            return predicate == null ? records : records.Where(predicate.Compile()).ToList();
        }

        private void Delete<T>(IEnumerable<object> primaryKeys)
        {
            var map = conn.GetMapping(typeof(T));
            // Ids that have no row come back null from Find and are dropped, so unknown ids are
            // ignored. The rest are deleted together with their children.
            conn.DeleteAll(primaryKeys.Select(id => conn.Find(id, map)).Where(x => x != null).ToList(), true);
        }

        public void AddRecord<T>(T record, string storeName = "")
        {
            // A plain insert that, unlike the InsertOrReplace methods, never replaces an existing
            // row.
            Use<T>(() => conn.InsertWithChildren(record, true));
        }

        public Task<List<T>> GetRecords<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new()
        {
            // The query runs synchronously on the caller's thread; the Task only matches the
            // IRenleDexDBRepo signature.
            return Task.FromResult(Use<T, List<T>>(() => ReadAll(predicate)));
        }

        public Task<List<T>> GetRecords<T>(string storename = "") where T : new()
        {
            return GetRecords<T>(null, storename);
        }

        public Task<T> GetRecordById<T>(int id, string storename = "") where T : new()
        {
            return Task.FromResult(Use<T, T>(() => conn.GetWithChildren<T>(id, true)));
        }

        public List<T> GetRecordsWithChildren<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new()
        {
            return Use<T, List<T>>(() => ReadAll(predicate));
        }

        public Task<List<T>> GetRecordsByIndex<T>(string storename, string indexName, string queryValue) where T : new()
        {
            var property = typeof(T).GetProperty(indexName);
            // Compares string forms, so an int property holding 5 matches the query "5".
            return GetRecords<T>(x => Equals(Convert.ToString(property.GetValue(x)), queryValue), storename);
        }

        public async Task<T> GetRecordByIndex<TInput, T>(string storename, string indexName, TInput queryValue) where T : new()
        {
            var property = typeof(T).GetProperty(indexName);
            // Compares boxed values with object.Equals, so the types must match; an int 5 does not
            // equal a long 5. It returns the first match or default.
            return (await GetRecords<T>(x => Equals(property.GetValue(x), queryValue), storename)).FirstOrDefault();
        }

        public void InsertOrReplaceAllRecordsWithChildren<T>(List<T> records, string storeName = "")
        {
            // Rows with the same primary key are replaced, and their children are written as well.
            Use<T>(() => conn.InsertOrReplaceAllWithChildren(records, true));
        }

        public void InsertOrReplaceRecordWithChildren<T>(T record, string storeName = "")
        {
            Use<T>(() => conn.InsertOrReplaceWithChildren(record, true));
        }

        public void DeleteRecordsByIds<T>(List<int> id, string storename = "")
        {
            Use<T>(() => Delete<T>(id.Cast<object>()));
        }

        public void DeleteRecordById<T>(int id, string storename = "")
        {
            Use<T>(() => Delete<T>(new object[] { id }));
        }

        public void UpdateRecord<T>(T records, string storename = "")
        {
            // A plain sqlite-net update of this row alone; its related lists are not written.
            Use<T>(() => conn.Update(records));
        }

        public void DeleteRecords<T>(string storename = "")
        {
            // The mapping is fetched before Use, outside the lock; the raw SELECT then reads every
            // row of the mapped table for deletion.
            var map = conn.GetMapping(typeof(T));
            Use<T>(() => conn.DeleteAll(conn.Query(map, $"SELECT * FROM \"{map.TableName}\""), true));
        }

        /// <summary>
        /// Other instances built for this path keep the disposed connection, while the next
        /// GetInstance opens a fresh one.
        /// </summary>
        public void DisposeClient()
        {
            lock (Connections)
            {
                Connections.Remove(databasePath);
                Tables.Remove(conn);
                conn.Dispose();
            }
        }

        public void DeleteRecordsWithChildren<T>(IEnumerable<T> objectsList, string storename = "")
        {
            // The given objects are deleted by primary key, together with their children.
            Use<T>(() => conn.DeleteAll(objectsList.ToList(), true));
        }

        public void DeleteRecordsWithChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            // A null predicate deletes every row of the type, with children.
            Use<T>(() => conn.DeleteAll(ReadAll(predicate), true));
        }

        public void DeleteRecord<T>(T record)
        {
            DeleteRecordsWithChildren<T>(new List<T> { record });
        }

        public List<T> GetRecordsWithOutChildren<T>() where T : new()
        {
            // Reads the rows only, leaving their relationship properties unloaded.
            return Use<T, List<T>>(() => conn.Table<T>().ToList());
        }
    }
}
