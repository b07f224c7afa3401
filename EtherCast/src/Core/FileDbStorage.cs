using Community.CsharpSqlite.SQLiteClient;

namespace EtherCast.Core
{
    /// <summary>
    /// The SQLite file that Storage keeps the modules' values in.
    /// </summary>
    public static class FileDbStorage
    {
        public static SqliteConnection connection;

        public static readonly object mutex = new object();

        public static void Open(string fileName)
        {
            connection = new SqliteConnection("Data Source=" + fileName);
            connection.Open();
        }
    }
}
