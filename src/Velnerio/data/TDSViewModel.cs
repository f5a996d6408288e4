/*
 * One row of the TDS report: account, amount, type and detail, with the date held as text.
 */
namespace Velnerio.data
{
    // A line of the TDS report.
    public class TDSViewModel
    {
        public int ID { get; set; }
        public string account_name { get; set; }
        public decimal Amount { get; set; }
        public string Detail { get; set; }
        public string Type { get; set; }
        public string Date { get; set; }
    }
}
