using System.Data.SQLite;
using System.IO;
using Velnerio.Services;

namespace Velnerio.Tests
{
    // Points the program at a fresh database file for one test.
    public sealed class TestDatabase : IDisposable
    {
        public string Path { get; }

        public TestDatabase()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "velnerio-test-" + Guid.NewGuid().ToString("N") + ".db");
            Environment.SetEnvironmentVariable("VELNERIO_DB", Path);
            // As Program sets it for every thread: the screens write and read dates as dd/MM/yyyy.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-GB");
        }

        public SQLiteConnection Open() => DbHelper.GetConnection();

        public void Execute(string sql, params (string, object)[] args)
        {
            using var conn = Open();
            using var cmd = new SQLiteCommand(sql, conn);
            foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
            cmd.ExecuteNonQuery();
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            Environment.SetEnvironmentVariable("VELNERIO_DB", null);
            try { File.Delete(Path); } catch (IOException) { }
        }
    }
}
