// Stand-in replacement of LINQ to SQL's System.Data.Linq written for this project, handing on to Microsoft.Data.Sqlite.
// One SQLite file stands in for the database server: its path is the setting DB_FILE (default wsonline.db in the
// working directory); the connection string given to the constructor is ignored.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.Linq
{
    public class DataContext
    {
        private readonly Dictionary<Type, ITable> tables = new Dictionary<Type, ITable>();

        public DataContext(string connection)
        {
        }

        internal static SqliteConnection Open()
        {
            string path = Environment.GetEnvironmentVariable("DB_FILE");
            var builder = new SqliteConnectionStringBuilder { DataSource = string.IsNullOrEmpty(path) ? "wsonline.db" : path, Mode = SqliteOpenMode.ReadWrite };
            var cnn = new SqliteConnection(builder.ToString());
            cnn.Open();
            return cnn;
        }

        public Table<T> GetTable<T>() where T : class, new()
        {
            ITable table;
            if (!tables.TryGetValue(typeof(T), out table))
                tables[typeof(T)] = table = new Table<T>();
            return (Table<T>)table;
        }

        public void SubmitChanges()
        {
            foreach (ITable table in tables.Values)
                table.SubmitChanges();
        }
    }

    internal interface ITable
    {
        void SubmitChanges();
    }
}
