// Stand-in for the portal's data layer (QuaraNo.Orm): maps query rows onto models through their field attributes.
using System.Reflection;
using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities;

/// <summary>[EntityProjector(true)] marks the key that merges joined rows into one item; [EntityProjector] on a list fills it from the same rows.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class EntityProjectorAttribute : Attribute
{
    public EntityProjectorAttribute() { }
    public EntityProjectorAttribute(bool key) { Key = key; }
    public bool Key { get; }
}

public class EntityProjectorMapping<T>
{
    internal readonly List<(PropertyInfo Property, EntityField Field)> fields = new();
    internal readonly List<(PropertyInfo Property, EntityProjectorMapping<object> Mapping)> lists = new();
    internal PropertyInfo keyProperty;
    internal Type modelType = typeof(T);

    internal void Map(Type type)
    {
        modelType = type;
        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var projector = property.GetCustomAttribute<EntityProjectorAttribute>();
            var reference = property.GetCustomAttributes<EntityFieldReferenceAttribute>().FirstOrDefault();
            if (reference?.Field?.Field is EntityField field)
            {
                fields.Add((property, field));
                if (projector?.Key == true)
                {
                    keyProperty = property;
                }
            }
            else if (projector != null && property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var mapping = new EntityProjectorMapping<object>();
                mapping.Map(property.PropertyType.GetGenericArguments()[0]);
                lists.Add((property, mapping));
            }
        }
    }

    public List<EntityField> AllFields() => fields.Select(f => f.Field).Concat(lists.SelectMany(l => l.Mapping.AllFields())).Distinct().ToList();

    /// <summary>Runs the query and merges its rows into one item per key, skipping rows whose key is null.</summary>
    public List<T> Merge(EntityHelper helper, Query query)
    {
        query.AddGroupingAndFields(this);
        return Merge(helper.Read(query, query.Fields)).Cast<T>().ToList();
    }

    internal List<object> Merge(List<Dictionary<EntityField, object>> rows)
    {
        var items = new List<object>();
        var byKey = new Dictionary<object, object>();
        foreach (var row in rows)
        {
            object item;
            var key = keyProperty == null ? null : row[fields.First(f => f.Property == keyProperty).Field];
            if (keyProperty != null && key == null)
            {
                continue;
            }
            if (key == null || !byKey.TryGetValue(key, out item))
            {
                item = Activator.CreateInstance(modelType);
                foreach (var (property, field) in fields)
                {
                    property.SetValue(item, DbValue.FromDb(row[field], property.PropertyType));
                }
                foreach (var (property, mapping) in lists)
                {
                    property.SetValue(item, Activator.CreateInstance(property.PropertyType));
                }
                items.Add(item);
                if (key != null)
                {
                    byKey[key] = item;
                }
            }
            foreach (var (property, mapping) in lists)
            {
                var list = (System.Collections.IList)property.GetValue(item);
                foreach (var child in mapping.Merge(new List<Dictionary<EntityField, object>> { row }))
                {
                    if (!list.Cast<object>().Any(c => Equals(mapping.keyProperty?.GetValue(c), mapping.keyProperty?.GetValue(child))))
                    {
                        list.Add(child);
                    }
                }
            }
        }
        return items;
    }
}

public class EntityProjector<T> : EntityProjectorMapping<T>
{
    public static EntityProjector<T> CreateFromModel()
    {
        var projector = new EntityProjector<T>();
        projector.Map(typeof(T));
        return projector;
    }
}
