// Stand-in for the SQLiteNetExtensions package (not served by NuGet): the relationship attributes
// that mark one-to-one and one-to-many children and the foreign key that ties a child to its parent.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>Which operations follow a relationship even when the call is not recursive.</summary>
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>A property that holds child rows; it is no column of its own table.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>A single child whose foreign key names this type.</summary>
    public class OneToOneAttribute : RelationshipAttribute
    {
    }

    /// <summary>A list of children whose foreign key names this type.</summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    /// <summary>The column of a child that holds its parent's primary key.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public Type ForeignType { get; }

        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }
    }
}
