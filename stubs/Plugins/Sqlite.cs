// Stand-in for Mono.Data.Sqlite: the same classes over Microsoft.Data.Sqlite.
using System.IO;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Ms.SqliteConnection
    {
        // No pooling: a closed connection lets go of its file, as Mono's does.
        public SqliteConnection(string connectionString) : base(connectionString + ";Pooling=False") { }
        public static void CreateFile(string path) => File.WriteAllBytes(path, new byte[0]);
    }

    public class SqliteCommand : Ms.SqliteCommand
    {
        public SqliteCommand(string sql, SqliteConnection connection) : base(sql, connection) { }
        public new SqliteDataReader ExecuteReader() => new SqliteDataReader(base.ExecuteReader());
    }

    public class SqliteDataReader
    {
        readonly Ms.SqliteDataReader reader;
        internal SqliteDataReader(Ms.SqliteDataReader reader) => this.reader = reader;
        public int FieldCount => reader.FieldCount;
        public string GetName(int i) => reader.GetName(i);
        public object GetValue(int i) => reader.GetValue(i);
        public bool Read() => reader.Read();
        public void Close() => reader.Close();
    }

    public class SqliteConnectionStringBuilder : Ms.SqliteConnectionStringBuilder { }
}
