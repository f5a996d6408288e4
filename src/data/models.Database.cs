/*
 * Locates the SQLite database and creates it from the assembly's embedded schema script the first
 * time it is missing. GetDBpath is the entry point, and the per-company report path is built
 * beside the file it returns, so asking for a report path also ensures the database exists. The
 * file also inserts financial-year rows, builds the logo, signature and QR image paths, and reads
 * a company's unit conversions. DateTimeConverter turns dates into and out of the Unix
 * milliseconds the tables store.
 */
using System.Data.SQLite;
using System.IO;

namespace Velnerio.data
{
    // Where the program keeps its database and the files it writes, and the first start's database creation.
    public partial class models
    {
        /// <summary>
        /// Serialises the existence check and the creation, so two callers cannot both run the
        /// schema script on a missing file.
        /// </summary>
        private static readonly object SchemaLock = new object();

        // The database file; VELNERIO_DB points the program at another one.
        public static string GetDBpath()
        {
            string path = Environment.GetEnvironmentVariable("VELNERIO_DB");
            // An unset or blank variable falls back to velnerio.db in a Velnerio folder under the
            // user's local application data.
            if (string.IsNullOrWhiteSpace(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velnerio", "velnerio.db");
            // Resolves a relative VELNERIO_DB value against the current directory, so the returned
            // path is always absolute.
            path = Path.GetFullPath(path);
            lock (SchemaLock)
            {
                if (!File.Exists(path))
                    CreateDatabase(path);
            }
            return path;
        }

        /// <summary>
        /// Creates the database's folder first, since SQLite makes the file but not missing
        /// folders. It then runs the whole embedded script as one command on a fresh connection.
        /// </summary>
        private static void CreateDatabase(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string schema;
            using (var stream = typeof(models).Assembly.GetManifestResourceStream("Velnerio.schema.sql"))
            using (var text = new StreamReader(stream))
                schema = text.ReadToEnd();
            using (var conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(schema, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        // The Indian financial year (1 April to 31 March) that holds the day.
        public static void AddFinancialYear(SQLiteConnection conn, int companyId, int loginId, DateTime day)
        {
            // Before April the year began in the previous calendar year: 15 Feb 2024 gives 2023,
            // and 1 Apr 2024 gives 2024.
            int startYear = day.Month >= 4 ? day.Year : day.Year - 1;
            using (var cmd = new SQLiteCommand("INSERT INTO financial_year (start_date, end_time, Label, type, companyid, loginid) VALUES (@start, @end, @label, '', @comp, @login)", conn))
            {
                cmd.Parameters.AddWithValue("@start", DateTimeConverter.ToUnixMilliseconds(new DateTime(startYear, 4, 1)));
                cmd.Parameters.AddWithValue("@end", DateTimeConverter.ToUnixMilliseconds(new DateTime(startYear + 1, 3, 31, 23, 59, 59)));
                // A label such as 2023-24; the second part is the end year modulo 100,
                // zero-padded, so a start of 2099 gives 2099-00.
                cmd.Parameters.AddWithValue("@label", $"{startYear}-{(startYear + 1) % 100:00}");
                cmd.Parameters.AddWithValue("@comp", companyId);
                cmd.Parameters.AddWithValue("@login", loginId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Company 3's files go to a company3 folder beside the database file, created on demand.
        /// </summary>
        private static string CompanyFile(int companyId, string name)
        {
            string folder = Path.Combine(Path.GetDirectoryName(GetDBpath()), "company" + companyId);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public static string GetPDFPath(int companyId) => CompanyFile(companyId, "report.pdf");
        // The images that AddSignatureControl saves: beside the program, or in the common application data folder when
        // the program's folder can't be written.
        private static string ImageFile(string folder, string name)
        {
            string primary = Path.Combine(Application.StartupPath, folder, name);
            string fallback = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velnerio", folder, name);
            // The program folder wins unless its file is missing and the fallback file exists, so
            // the returned path may name a file that does not exist yet.
            return !File.Exists(primary) && File.Exists(fallback) ? fallback : primary;
        }

        /// <summary>
        /// Logo and QR code share the logos folder, told apart by a file name prefixed with the
        /// company id, e.g. 3custom_logo.png.
        /// </summary>
        public static string GetLogoPath(int companyId) => ImageFile("logos", companyId + "custom_logo.png");
        public static string GetSignaturePath(int companyId) => ImageFile("signatures", companyId + "signature.png");
        public static string GetQRcodePath(int companyId) => ImageFile("logos", companyId + "qrcode.png");

        /// <summary>
        /// Reads every unit conversion row of the company through the caller's already open
        /// connection; the list is empty when there are none.
        /// </summary>
        public List<unitconversions> UnitConversionList(SQLiteConnection conn, int companyid)
        {
            var list = new List<unitconversions>();
            using (var cmd = new SQLiteCommand("SELECT * FROM unitconversions WHERE companyid = @comp", conn))
            {
                cmd.Parameters.AddWithValue("@comp", companyid);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(new unitconversions
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            Productid = Convert.ToInt32(reader["Productid"]),
                            BaseUnit = reader["BaseUnit"].ToString(),
                            ConvertedUnit = reader["ConvertedUnit"].ToString(),
                            ConversionFactor = Convert.ToDecimal(reader["ConversionFactor"]),
                            type = reader["type"].ToString(),
                            companyid = Convert.ToInt32(reader["companyid"]),
                            loginid = Convert.ToInt32(reader["loginid"])
                        });
                    }
                }
            }
            return list;
        }
    }

}

namespace Velnerio
{
    // Dates are stored as Unix milliseconds.
    public static class DateTimeConverter
    {
        /// <summary>
        /// A Local or Unspecified DateTime is taken as local time, and FromUnixMilliseconds returns
        /// local time, so values round-trip on the same machine.
        /// </summary>
        public static long ToUnixMilliseconds(DateTime dateTime) => new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
        public static DateTime FromUnixMilliseconds(long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
    }
}
