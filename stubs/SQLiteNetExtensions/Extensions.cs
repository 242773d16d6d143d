// Stand-in for the SQLiteNetExtensions package (not served by NuGet): extension methods on
// sqlite-net's SQLiteConnection that read, write and delete objects together with the children
// marked [OneToOne] / [OneToMany]. A child is found by its [ForeignKey(typeof(Parent))] column.
// Children are followed when the call is recursive or the relationship cascades that operation;
// the first level is always read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var items = filter == null ? conn.Table<T>().ToList() : conn.Table<T>().Where(filter).ToList();
            foreach (var item in items)
                Relations.Read(conn, item, recursive, true);
            return items;
        }

        public static T GetWithChildren<T>(this SQLiteConnection conn, object primaryKey, bool recursive = false) where T : new()
        {
            var item = (T)conn.Find(primaryKey, conn.GetMapping(typeof(T)));
            if (item != null)
                Relations.Read(conn, item, recursive, true);
            return item;
        }
    }

    public static class WriteOperations
    {
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.Insert(element);
            Relations.Write(conn, element, recursive);
        }

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Relations.Save(conn, element);
            Relations.Write(conn, element, recursive);
        }

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                    conn.InsertWithChildren(element, recursive);
            });
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                    conn.InsertOrReplaceWithChildren(element, recursive);
            });
        }

        /// <summary>Deletes each object by its primary key, and its children first where they cascade.</summary>
        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects, bool recursive = false)
        {
            conn.RunInTransaction(() =>
            {
                foreach (var element in objects)
                    Relations.Delete(conn, element, recursive);
            });
        }
    }

    static class Relations
    {
        class Relation
        {
            public PropertyInfo Property;
            public Type ChildType;
            public bool IsList;
            public PropertyInfo ForeignKey;
            public CascadeOperation Cascade;
        }

        static readonly Dictionary<Type, List<Relation>> Cache = new Dictionary<Type, List<Relation>>();

        static List<Relation> Of(Type type)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue(type, out var found))
                    return found;
                var list = new List<Relation>();
                foreach (var p in type.GetProperties())
                {
                    var attr = p.GetCustomAttribute<RelationshipAttribute>(true);
                    if (attr == null)
                        continue;
                    bool isList = attr is OneToManyAttribute;
                    var childType = isList ? p.PropertyType.GetGenericArguments()[0] : p.PropertyType;
                    var fk = childType.GetProperties().FirstOrDefault(c => c.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == type)
                        ?? throw new InvalidOperationException($"{childType.Name} has no [ForeignKey(typeof({type.Name}))] for {type.Name}.{p.Name}");
                    list.Add(new Relation { Property = p, ChildType = childType, IsList = isList, ForeignKey = fk, Cascade = attr.CascadeOperations });
                }
                Cache[type] = list;
                return list;
            }
        }

        static object Key(SQLiteConnection conn, object element) => conn.GetMapping(element.GetType()).PK.GetValue(element);

        static List<object> Children(SQLiteConnection conn, Relation r, object parentKey)
        {
            var map = conn.GetMapping(r.ChildType);
            var column = map.FindColumnWithPropertyName(r.ForeignKey.Name).Name;
            return conn.Query(map, $"SELECT * FROM \"{map.TableName}\" WHERE \"{column}\" = ?", parentKey);
        }

        static IEnumerable<object> Held(Relation r, object element)
        {
            var value = r.Property.GetValue(element);
            if (value == null)
                return Enumerable.Empty<object>();
            return r.IsList ? ((IEnumerable)value).Cast<object>() : new[] { value };
        }

        public static void Read(SQLiteConnection conn, object element, bool recursive, bool firstLevel)
        {
            foreach (var r in Of(element.GetType()))
            {
                // Below the first level, this stub reads along every relationship when recursive
                // is set, and along CascadeRead relationships even when it is not;
                // SQLiteNetExtensions reads deeper levels only when recursive is set, and then
                // only along CascadeRead relationships.
                if (!firstLevel && !recursive && !r.Cascade.HasFlag(CascadeOperation.CascadeRead))
                    continue;
                var children = Children(conn, r, Key(conn, element));
                foreach (var child in children)
                    Read(conn, child, recursive, false);
                if (r.IsList)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(r.ChildType));
                    children.ForEach(c => list.Add(c));
                    r.Property.SetValue(element, list);
                }
                else
                {
                    r.Property.SetValue(element, children.FirstOrDefault());
                }
            }
        }

        /// <summary>An object whose auto-increment key is unset is new; any other is written over its stored row.</summary>
        public static void Save(SQLiteConnection conn, object element)
        {
            var pk = conn.GetMapping(element.GetType()).PK;
            if (pk != null && pk.IsAutoInc && Equals(pk.GetValue(element), Activator.CreateInstance(pk.ColumnType)))
                conn.Insert(element);
            else
                conn.InsertOrReplace(element);
        }

        public static void Write(SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var r in Of(element.GetType()))
            {
                // Writing differs in the same way: SQLiteNetExtensions inserts children only when
                // recursive is set and the relationship has CascadeInsert, while here either one
                // is enough.
                if (!recursive && !r.Cascade.HasFlag(CascadeOperation.CascadeInsert))
                    continue;
                var key = Key(conn, element);
                foreach (var child in Held(r, element))
                {
                    r.ForeignKey.SetValue(child, Convert.ChangeType(key, r.ForeignKey.PropertyType));
                    Save(conn, child);
                    Write(conn, child, recursive);
                }
            }
        }

        public static void Delete(SQLiteConnection conn, object element, bool recursive)
        {
            foreach (var r in Of(element.GetType()))
            {
                // Likewise, children are deleted here when either recursive is set or the
                // relationship cascades deletes, whereas SQLiteNetExtensions needs both.
                if (!recursive && !r.Cascade.HasFlag(CascadeOperation.CascadeDelete))
                    continue;
                foreach (var child in Children(conn, r, Key(conn, element)))
                    Delete(conn, child, recursive);
            }
            conn.Delete(element);
        }
    }
}
