// Stand-in for the portal's data layer (QuaraNo.Orm): entities hold their column values and know what changed.
using System.Globalization;

namespace QuaraNo.Orm.Entities;

/// <summary>Conversions between CLR values and SQLite values.</summary>
public static class DbValue
{
    public static object ToDb(object value) => value switch
    {
        null => DBNull.Value,
        Enum e => Convert.ToInt64(e),
        uint u => (long)u,
        _ => value,
    };

    public static object FromDb(object value, Type type)
    {
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (value == null || value is DBNull)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }
        if (target.IsEnum)
        {
            return value is string s ? Enum.Parse(target, s) : Enum.ToObject(target, Convert.ToInt64(value));
        }
        if (target == typeof(bool))
        {
            return Convert.ToInt64(value) != 0;
        }
        if (target == typeof(DateTime))
        {
            return value is DateTime d ? d : DateTime.Parse((string)value, CultureInfo.InvariantCulture);
        }
        if (target == typeof(object))
        {
            return value;
        }
        return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }
}

public class SaveResult
{
    public bool OK { get; set; }
}

/// <summary>One row of a table.</summary>
public abstract class EntityBase
{
    private readonly Dictionary<iMetaDataField, object> values = new();
    private readonly HashSet<iMetaDataField> dirty = new();

    protected EntityBase(EntityTableInfo table) { Table = table; }

    public EntityTableInfo Table { get; }
    public bool IsNew { get; private set; } = true;
    public bool IsDirty => dirty.Count > 0;
    public IEnumerable<iMetaDataField> DirtyFields => dirty;

    public object this[iMetaDataField field]
    {
        get => values.TryGetValue(field, out var value) ? value : null;
        set => SetValue(field, value);
    }

    public T GetValue<T>(iMetaDataField field) => (T)DbValue.FromDb(this[field], typeof(T));

    public void SetValue(iMetaDataField field, object value)
    {
        if (values.TryGetValue(field, out var current) && Equals(current, value))
        {
            return;
        }
        values[field] = value;
        dirty.Add(field);
    }

    public SaveResult Save(EntityHelper helper) => helper.Save(this);

    /// <summary>Fills the entity from a stored row.</summary>
    public void Load(Dictionary<EntityField, object> row)
    {
        foreach (var field in Table.Fields)
        {
            values[field] = row.TryGetValue(field, out var value) ? DbValue.FromDb(value, field.FieldType) : null;
        }
        MarkSaved();
    }

    public void MarkSaved()
    {
        dirty.Clear();
        IsNew = false;
    }
}

public static class EntityBaseExtensions
{
    /// <summary>True for an entity that is stored.</summary>
    public static bool Exists(this EntityBase entity) => entity != null && !entity.IsNew;
}
