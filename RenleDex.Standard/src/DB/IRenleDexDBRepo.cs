/*
 * Generic record-store contract in which T selects the record type and an optional store name,
 * empty by default, selects the store. Most reads return Tasks, while every write and delete
 * returns void, so callers cannot await them.
 */
using RenleDex.Standard.Api;
using RenleDex.Standard.DB.IndexedDB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using RenleDex.Standard.Analytics;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.DBInterface;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// Interface for exposing all DB related client methods to be used by all clients - web and xamarin
    /// </summary>
    public interface IRenleDexDBRepo
    {
        void AddRecord<T>(T record, string storeName = "");

        Task<List<T>> GetRecords<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new();
        Task<List<T>> GetRecords<T>(string storename = "") where T : new();
        Task<T> GetRecordById<T>(int id, string storename = "") where T : new();

        /// <summary>
        /// Synchronous, unlike GetRecords, and returns the list directly.
        /// </summary>
        List<T> GetRecordsWithChildren<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new();

        /// <summary>
        /// Looks up by a string index and returns a list; the overload below takes a typed value
        /// and returns a single record.
        /// </summary>
        Task<List<T>> GetRecordsByIndex<T>(string storename, string indexName, string queryValue) where T : new();
        Task<T> GetRecordByIndex<TInput, T>(string storename, string indexName, TInput queryValue) where T : new();

        void InsertOrReplaceAllRecordsWithChildren<T>(List<T> records, string storeName = "");

        void InsertOrReplaceRecordWithChildren<T>(T record, string storeName = "");



        /// <summary>
        /// Despite its name, the parameter is a list of ids.
        /// </summary>
        void DeleteRecordsByIds<T>(List<int> id, string storename = "");

        void DeleteRecordById<T>(int id, string storename = "");

        void UpdateRecord<T>(T records, string storename = "");

        void DeleteRecords<T>(string storename = "");

        void DisposeClient();

        void DeleteRecordsWithChildren<T>(IEnumerable<T> objectsList, string storename = "");
        /// <summary>
        /// The predicate is optional and defaults to null.
        /// </summary>
        void DeleteRecordsWithChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new();

        /// <summary>
        /// Takes no store name, unlike the other deletes.
        /// </summary>
        void DeleteRecord<T>(T record);

        /// <summary>
        /// Takes neither a filter nor a store name.
        /// </summary>
        List<T> GetRecordsWithOutChildren<T>() where T : new();






    }
}
