// Stand-in for the raw printer spooler helper: a printer is a device that can't be had here,
// so the ESC/POS print job is written to a file beside the database and the user is told where.
using System.IO;
using Velnerio.data;

namespace Velnerio.Sales
{
    public static class RawPrinterHelper
    {
        public static bool SendBytesToPrinter(string printerName, byte[] bytes)
        {
            string folder = Path.Combine(Path.GetDirectoryName(models.GetDBpath()), "printjobs");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}.prn");
            File.WriteAllBytes(file, bytes);
            MessageBox.Show($"No printer here: the print job for '{printerName}' was written to {file}", "Print");
            return true;
        }
    }
}
