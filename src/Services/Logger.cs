/*
 * Appends a timestamped ERROR line with the message, followed by the exception's full text, to a
 * log file in the database's folder.
 */
using System.IO;
using Velnerio.data;

namespace Velnerio
{
    // Writes errors to velnerio.log beside the database.
    public static class Logger
    {
        public static void Error(string message, Exception ex)
        {
            string path = Path.Combine(Path.GetDirectoryName(models.GetDBpath()), "velnerio.log");
            File.AppendAllText(path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {message}{Environment.NewLine}{ex}{Environment.NewLine}");
        }
    }
}
