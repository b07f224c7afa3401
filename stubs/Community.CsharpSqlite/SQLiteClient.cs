// Stand-in for the CsharpSqlite client (Community.CsharpSqlite.SQLiteClient), which no package registry serves.
// It holds only the members that EtherCast calls and hands the work on to Mono.Data.Sqlite (Debian's Mono).
using System;

namespace Community.CsharpSqlite.SQLiteClient
{
    public class SqliteException : Exception
    {
        public SqliteException(Exception inner) : base(inner.Message, inner) { }

        internal static T Run<T>(Func<T> fn)
        {
            try { return fn(); }
            catch (Mono.Data.Sqlite.SqliteException e) { throw new SqliteException(e); }
        }
    }

    public class SqliteConnection
    {
        internal readonly Mono.Data.Sqlite.SqliteConnection inner;

        public SqliteConnection(string connectionString)
        {
            inner = new Mono.Data.Sqlite.SqliteConnection(connectionString);
        }

        public void Open()
        {
            SqliteException.Run(() => { inner.Open(); return 0; });
        }
    }

    public class SqliteParameterCollection
    {
        private readonly Mono.Data.Sqlite.SqliteParameterCollection inner;

        internal SqliteParameterCollection(Mono.Data.Sqlite.SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        // A parameter written :name in the SQL is added here under "name".
        public void Add(string name, object value)
        {
            inner.AddWithValue(name, value);
        }
    }

    public class SqliteCommand : IDisposable
    {
        private readonly Mono.Data.Sqlite.SqliteCommand inner;

        public SqliteCommand(string commandText, SqliteConnection connection)
        {
            inner = new Mono.Data.Sqlite.SqliteCommand(commandText, connection.inner);
            Parameters = new SqliteParameterCollection(inner.Parameters);
        }

        public string CommandText
        {
            get { return inner.CommandText; }
            set { inner.CommandText = value; }
        }

        public SqliteParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return SqliteException.Run(inner.ExecuteNonQuery);
        }

        public SqliteDataReader ExecuteReader()
        {
            return new SqliteDataReader(SqliteException.Run(inner.ExecuteReader));
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public class SqliteDataReader : IDisposable
    {
        private readonly Mono.Data.Sqlite.SqliteDataReader inner;

        internal SqliteDataReader(Mono.Data.Sqlite.SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public bool HasRows
        {
            get { return inner.HasRows; }
        }

        public bool Read()
        {
            return SqliteException.Run(inner.Read);
        }

        public object GetValue(int i)
        {
            return inner.GetValue(i);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
