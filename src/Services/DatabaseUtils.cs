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
    }
}
