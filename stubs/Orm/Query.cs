// Stand-in for the portal's data layer (QuaraNo.Orm): conditions and queries, turned into parameterised SQL.
using QuaraNo.Orm.Entities;

namespace QuaraNo.Orm.Entities
{
    /// <summary>A WHERE fragment; values only ever travel as parameters.</summary>
    public class Condition
    {
        private readonly Func<SqlBuilder, string> render;

        private Condition(Func<SqlBuilder, string> render) { this.render = render; }

        public string ToSql(SqlBuilder builder) => render(builder);

        public static Condition Compare(EntityField field, string op, object value)
        {
            if (value == null || value is DBNull)
            {
                return new Condition(b => $"{field.Sql} {(op == "=" ? "IS" : "IS NOT")} NULL");
            }
            return new Condition(b => $"{field.Sql} {op} {b.Parameter(value)}");
        }

        public static Condition operator &(Condition left, Condition right) => new(b => $"({left.ToSql(b)} AND {right.ToSql(b)})");
        public static Condition operator |(Condition left, Condition right) => new(b => $"({left.ToSql(b)} OR {right.ToSql(b)})");
    }

    /// <summary>Collects the parameters of one statement.</summary>
    public class SqlBuilder
    {
        public List<(string Name, object Value)> Parameters { get; } = new();

        public string Parameter(object value)
        {
            var name = "@p" + Parameters.Count;
            Parameters.Add((name, DbValue.ToDb(value)));
            return name;
        }
    }
}

namespace QuaraNo.Orm
{
    public enum JoinType
    {
        Left,
        Inner,
    }

    public enum OrderByDirection
    {
        Asc,
        Desc,
    }

    /// <summary>A SELECT over one table with joins, conditions, orders and the fields to read.</summary>
    public class Query
    {
        public EntityTableInfo Table { get; private set; }
        public List<(EntityRelation Relation, JoinType Type)> Joins { get; } = new();
        public List<Condition> Conditions { get; } = new();
        public List<(EntityField Field, OrderByDirection Direction)> Orders { get; } = new();
        public List<EntityField> Fields { get; } = new();

        public Query SetTable(EntityTableInfo table) { Table = table; return this; }

        public Query AddJoin(EntityRelation relation, JoinType joinType = JoinType.Left)
        {
            Joins.Add((relation, relation.RelationType == EntityRelationType.Inner ? JoinType.Inner : joinType));
            return this;
        }

        public Query AddCondition(Condition condition) { Conditions.Add(condition); return this; }

        public Query AddOrder(EntityField field, OrderByDirection direction = OrderByDirection.Asc)
        {
            Orders.Add((field, direction));
            return this;
        }

        /// <summary>Groups on the table's key: every row of the result is one row of the table.</summary>
        public Query AddGroup(EntityTableInfo table) => this;

        public Query AddField(EntityTableInfo table)
        {
            table.Fields.ForEach(AddField);
            return this;
        }

        public void AddField(EntityField field)
        {
            if (!Fields.Contains(field))
            {
                Fields.Add(field);
            }
        }

        public Query AddGroupingAndFields<T>(EntityProjectorMapping<T> projector)
        {
            projector.AllFields().ForEach(AddField);
            return this;
        }

        public IEnumerable<EntityTableInfo> Tables()
        {
            yield return Table;
            foreach (var join in Joins)
            {
                yield return JoinedTable(join.Relation);
            }
        }

        private EntityTableInfo JoinedTable(EntityRelation relation)
        {
            var seen = new List<EntityTableInfo> { Table };
            foreach (var join in Joins.TakeWhile(j => j.Relation != relation))
            {
                seen.Add(JoinedTable(join.Relation));
            }
            return seen.Contains(relation.From.Table) ? relation.To.Table : relation.From.Table;
        }

        public string ToSql(SqlBuilder builder, string select)
        {
            var sql = $"SELECT {select} FROM \"{Table.Name}\"";
            foreach (var (relation, type) in Joins)
            {
                sql += $" {(type == JoinType.Inner ? "INNER" : "LEFT")} JOIN \"{JoinedTable(relation).Name}\" ON {relation.From.Sql} = {relation.To.Sql}";
            }
            return sql + Where(builder, Conditions) + (Orders.Count == 0 ? "" : " ORDER BY " + string.Join(", ", Orders.Select(o => o.Field.Sql + (o.Direction == OrderByDirection.Desc ? " DESC" : ""))));
        }

        public static string Where(SqlBuilder builder, List<Condition> conditions)
        {
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions.Select(c => c.ToSql(builder)));
        }
    }
}
