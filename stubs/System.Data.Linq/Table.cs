// Stand-in replacement of LINQ to SQL's System.Data.Linq written for this project, handing on to Microsoft.Data.Sqlite.
// A table reads all rows of the table its TableAttribute names when first queried; LINQ to Objects filters them.
// SubmitChanges writes back, by primary key, the columns that differ from the values read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace System.Data.Linq
{
    public sealed class Table<T> : IQueryable<T>, ITable where T : class, new()
    {
        private class Column
        {
            public string Name;
            public Type Type;
            public bool IsPrimaryKey;
            public Func<T, object> Get;
            public Action<T, object> Set;
        }

        private static readonly string tableName;
        private static readonly List<Column> columns = new List<Column>();
        private List<KeyValuePair<T, object[]>> rows;
        private IQueryable<T> query;

        static Table()
        {
            string name = typeof(T).GetCustomAttribute<TableAttribute>().Name;
            tableName = name.StartsWith("dbo.") ? name.Substring(4) : name;
            // Only public properties marked Column are mapped here, while LINQ to SQL also maps
            // fields marked Column.
            foreach (PropertyInfo p in typeof(T).GetProperties())
            {
                ColumnAttribute attr = p.GetCustomAttribute<ColumnAttribute>();
                if (attr == null)
                    continue;
                var column = new Column { Name = p.Name, Type = p.PropertyType, IsPrimaryKey = attr.IsPrimaryKey };
                FieldInfo field = attr.Storage == null ? null : typeof(T).GetField(attr.Storage, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    column.Get = e => field.GetValue(e);
                    column.Set = (e, v) => field.SetValue(e, v);
                }
                else
                {
                    column.Get = e => p.GetValue(e);
                    column.Set = (e, v) => p.SetValue(e, v);
                }
                columns.Add(column);
            }
        }

        private IQueryable<T> Query
        {
            get
            {
                // Rows are read once and then kept for this Table, so later queries miss changes
                // made in the database since. LINQ to SQL queries the database again each time.
                if (query == null)
                {
                    Load();
                    query = rows.Select(r => r.Key).ToList().AsQueryable();
                }
                return query;
            }
        }

        private void Load()
        {
            rows = new List<KeyValuePair<T, object[]>>();
            using (SqliteConnection cnn = DataContext.Open())
            using (SqliteCommand cmd = cnn.CreateCommand())
            {
                cmd.CommandText = "SELECT " + string.Join(", ", columns.Select(c => "\"" + c.Name + "\"")) + " FROM \"" + tableName + "\"";
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T entity = new T();
                        object[] values = new object[columns.Count];
                        for (int i = 0; i < columns.Count; i++)
                        {
                            values[i] = Convert(reader.GetValue(i), columns[i].Type);
                            columns[i].Set(entity, values[i]);
                        }
                        rows.Add(new KeyValuePair<T, object[]>(entity, values));
                    }
                }
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        void ITable.SubmitChanges()
        {
            if (rows == null)
                return;
            using (SqliteConnection cnn = DataContext.Open())
            {
                foreach (KeyValuePair<T, object[]> row in rows)
                {
                    using (SqliteCommand cmd = cnn.CreateCommand())
                    {
                        var sets = new List<string>();
                        var keys = new List<string>();
                        for (int i = 0; i < columns.Count; i++)
                        {
                            if (columns[i].IsPrimaryKey)
                            {
                                keys.Add("\"" + columns[i].Name + "\" = $k" + i);
                                cmd.Parameters.AddWithValue("$k" + i, row.Value[i] ?? DBNull.Value);
                            }
                            object current = columns[i].Get(row.Key);
                            if (!Equals(current, row.Value[i]))
                            {
                                sets.Add("\"" + columns[i].Name + "\" = $p" + i);
                                cmd.Parameters.AddWithValue("$p" + i, current ?? DBNull.Value);
                            }
                        }
                        if (sets.Count == 0)
                            continue;
                        // Only the key is matched, with no check on original values or on rows
                        // affected. An update that hits no row passes silently, where LINQ to SQL
                        // throws ChangeConflictException.
                        cmd.CommandText = "UPDATE \"" + tableName + "\" SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", keys);
                        cmd.ExecuteNonQuery();
                        for (int i = 0; i < columns.Count; i++)
                            row.Value[i] = columns[i].Get(row.Key);
                    }
                }
            }
        }

        public Type ElementType { get { return typeof(T); } }

        public Expression Expression { get { return Query.Expression; } }

        public IQueryProvider Provider { get { return Query.Provider; } }

        public IEnumerator<T> GetEnumerator()
        {
            return Query.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
