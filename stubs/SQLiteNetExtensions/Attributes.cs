// Stand-in for SQLiteNetExtensions (SQLiteNetExtensions.Attributes): the relationship attributes.
// A relationship property is no column, so sqlite-net must skip it: the relationship attributes
// derive from sqlite-net's IgnoreAttribute.
using System;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>Marks the property that holds the primary key of a row of <see cref="ForeignType"/>.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : SQLite.IgnoreAttribute
    {
    }

    /// <summary>
    /// The one row this entity points at through its own foreign key to the property's type.
    /// </summary>
    public class ManyToOneAttribute : RelationshipAttribute
    {
    }

    /// <summary>
    /// The rows of the element type whose foreign key to this entity's type holds this entity's
    /// primary key.
    /// </summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
    }
}
