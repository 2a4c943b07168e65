// Stand-in for SQLiteNetExtensionsAsync (SQLiteNetExtensionsAsync.Extensions): loading, updating
// and deleting entities together with their [OneToMany]/[ManyToOne] relations on sqlite-net, by
// reflection over the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        /// <summary>Gets the row with the primary key (throws when there is none) and loads its relations.</summary>
        public static async Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection connection, object pk) where T : new()
        {
            var element = await connection.GetAsync<T>(pk).ConfigureAwait(false);
            await connection.GetChildrenAsync(element).ConfigureAwait(false);
            return element;
        }

        /// <summary>
        /// Fills the relation properties of the element: a [OneToMany] list with the rows pointing at
        /// it, a [ManyToOne] property with the row its foreign key names (null when the key is null).
        /// </summary>
        public static async Task GetChildrenAsync<T>(this SQLiteAsyncConnection connection, T element)
        {
            foreach (var relation in Relation.Of(element.GetType()))
            {
                var otherMap = await connection.GetMappingAsync(relation.OtherType).ConfigureAwait(false);
                if (relation.IsOneToMany)
                {
                    var map = await connection.GetMappingAsync(element.GetType()).ConfigureAwait(false);
                    var fkColumn = otherMap.FindColumnWithPropertyName(relation.ForeignKey.Name).Name;
                    var rows = await connection.QueryAsync(otherMap,
                        $"select * from \"{otherMap.TableName}\" where \"{fkColumn}\" = ?",
                        map.PK.GetValue(element)).ConfigureAwait(false);
                    relation.Property.SetValue(element, relation.MakeCollection(rows));
                }
                else
                {
                    var key = relation.ForeignKey.GetValue(element);
                    var related = key == null ? null : await connection.FindAsync(key, otherMap).ConfigureAwait(false);
                    relation.Property.SetValue(element, related);
                }
            }
        }
    }

    public static class WriteOperations
    {
        /// <summary>
        /// Updates the element's row and its relations: a [ManyToOne] object that is set gives its
        /// key to the foreign key; the rows of a [OneToMany] list get the element's key, and every
        /// other row pointing at the element loses it, so the stored children are exactly the list
        /// (none when the list is null).
        /// </summary>
        public static async Task UpdateWithChildrenAsync(this SQLiteAsyncConnection connection, object element)
        {
            var relations = Relation.Of(element.GetType()).ToList();

            foreach (var relation in relations.Where(r => !r.IsOneToMany))
            {
                var related = relation.Property.GetValue(element);
                if (related != null)
                {
                    var otherMap = await connection.GetMappingAsync(relation.OtherType).ConfigureAwait(false);
                    relation.ForeignKey.SetValue(element, otherMap.PK.GetValue(related));
                }
            }

            await connection.UpdateAsync(element).ConfigureAwait(false);

            var map = await connection.GetMappingAsync(element.GetType()).ConfigureAwait(false);
            var key = map.PK.GetValue(element);
            foreach (var relation in relations.Where(r => r.IsOneToMany))
            {
                var childMap = await connection.GetMappingAsync(relation.OtherType).ConfigureAwait(false);
                var fkColumn = childMap.FindColumnWithPropertyName(relation.ForeignKey.Name).Name;
                var children = ((IEnumerable)relation.Property.GetValue(element))?.Cast<object>().ToList() ?? new List<object>();
                var childKeys = new List<object>();

                foreach (var child in children)
                {
                    relation.ForeignKey.SetValue(child, key);
                    var childKey = childMap.PK.GetValue(child);
                    childKeys.Add(childKey);
                    await connection.ExecuteAsync(
                        $"update \"{childMap.TableName}\" set \"{fkColumn}\" = ? where \"{childMap.PK.Name}\" = ?",
                        key, childKey).ConfigureAwait(false);
                }

                var release = $"update \"{childMap.TableName}\" set \"{fkColumn}\" = null where \"{fkColumn}\" = ?";
                if (childKeys.Count > 0)
                    release += $" and \"{childMap.PK.Name}\" not in ({string.Join(", ", childKeys.Select(k => "?"))})";
                await connection.ExecuteAsync(release, new[] { key }.Concat(childKeys).ToArray()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes the element's row. Recursive, it first releases the rows of its [OneToMany]
        /// relations (their foreign key becomes null); a [ManyToOne] row is never deleted.
        /// </summary>
        public static async Task DeleteAsync(this SQLiteAsyncConnection connection, object objectToDelete, bool recursive)
        {
            if (recursive)
            {
                var map = await connection.GetMappingAsync(objectToDelete.GetType()).ConfigureAwait(false);
                var key = map.PK.GetValue(objectToDelete);
                foreach (var relation in Relation.Of(objectToDelete.GetType()).Where(r => r.IsOneToMany))
                {
                    var childMap = await connection.GetMappingAsync(relation.OtherType).ConfigureAwait(false);
                    var fkColumn = childMap.FindColumnWithPropertyName(relation.ForeignKey.Name).Name;
                    await connection.ExecuteAsync(
                        $"update \"{childMap.TableName}\" set \"{fkColumn}\" = null where \"{fkColumn}\" = ?",
                        key).ConfigureAwait(false);

                    var children = (IEnumerable)relation.Property.GetValue(objectToDelete);
                    if (children != null)
                        foreach (var child in children)
                            relation.ForeignKey.SetValue(child, null);
                }
            }

            await connection.DeleteAsync(objectToDelete).ConfigureAwait(false);
        }
    }

    /// <summary>One [OneToMany] or [ManyToOne] property and the foreign key that carries it.</summary>
    internal class Relation
    {
        public PropertyInfo Property { get; private set; }
        public bool IsOneToMany { get; private set; }
        /// <summary>The related entity type (the element type of a one-to-many list).</summary>
        public Type OtherType { get; private set; }
        /// <summary>On the related type for one-to-many, on the entity itself for many-to-one.</summary>
        public PropertyInfo ForeignKey { get; private set; }

        public static IEnumerable<Relation> Of(Type type)
        {
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetCustomAttribute<OneToManyAttribute>(true) != null)
                {
                    var childType = property.PropertyType.IsArray
                        ? property.PropertyType.GetElementType()
                        : property.PropertyType.GetGenericArguments().Single();
                    yield return new Relation
                    {
                        Property = property,
                        IsOneToMany = true,
                        OtherType = childType,
                        ForeignKey = FindForeignKey(childType, type)
                    };
                }
                else if (property.GetCustomAttribute<ManyToOneAttribute>(true) != null)
                {
                    yield return new Relation
                    {
                        Property = property,
                        IsOneToMany = false,
                        OtherType = property.PropertyType,
                        ForeignKey = FindForeignKey(type, property.PropertyType)
                    };
                }
            }
        }

        private static PropertyInfo FindForeignKey(Type owner, Type target)
        {
            return owner.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType.IsAssignableFrom(target) == true)
                   ?? throw new InvalidOperationException($"{owner.Name} has no [ForeignKey(typeof({target.Name}))] property.");
        }

        /// <summary>The loaded rows as the property's collection type (array or list).</summary>
        public object MakeCollection(List<object> rows)
        {
            if (Property.PropertyType.IsArray)
            {
                var array = Array.CreateInstance(OtherType, rows.Count);
                for (var i = 0; i < rows.Count; i++) array.SetValue(rows[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(OtherType));
            foreach (var row in rows) list.Add(row);
            return list;
        }
    }
}
