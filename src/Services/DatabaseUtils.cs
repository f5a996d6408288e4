using System.Data.SQLite;
using System.IO;
using Velnerio.data;

namespace Velnerio
{
    // Copies the database file, with the date and time in its name, into a Backup folder beside it; returns the copy's path.
    public static class DatabaseUtils
    {
        public static string AutoBackupDatabase(string databasePath)
        {
            string folder = Path.Combine(Path.GetDirectoryName(databasePath), "Backup");
            Directory.CreateDirectory(folder);
            string backup = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(databasePath)}_{DateTime.Now:yyyyMMdd_HHmmss}{Path.GetExtension(databasePath)}");
            SQLiteConnection.ClearAllPools();
            File.Copy(databasePath, backup, true);
            return backup;
        }
    }
}

namespace Velnerio.Services
{
    // Opens the program's database.
    public static class DbHelper
    {
        public static SQLiteConnection GetConnection()
        {
            var conn = new SQLiteConnection("Data Source=" + models.GetDBpath());
            conn.Open();
            return conn;
        }

        // Runs one statement with its parameters and returns the new row's id.
        public static long Execute(SQLiteConnection conn, string sql, params (string Name, object Value)[] parameters)
        {
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
            return conn.LastInsertRowId;
        }
    }
}
