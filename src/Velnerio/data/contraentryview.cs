/*
 * Display row for one contra entry, where from_account_id and to_account_id are strings and
 * entry_date is a preformatted date string.
 */
namespace Velnerio.data
{
    public class ContraentryViewModel
    {
        public int contra_id { get; set; }
        public string entry_date { get; set; }
        public string from_account_id { get; set; }
        public string to_account_id { get; set; }
        public decimal amount { get; set; }
        public string description { get; set; }
        public int serialnumber { get; set; }
    }
}
