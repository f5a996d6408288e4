/*
 * List row for one sale, laid out like PurchaseViewModel but without invoice_no; here mode is the
 * string marked nullable.
 */
namespace Velnerio.data
{
    public class SalesViewModel
    {
        public int sale_id { get; set; }
        public int account_id { get; set; }
        public string account_name { get; set; }
        public string sale_date { get; set; }
        public decimal total_amount { get; set; }
        public decimal gst_amount { get; set; }
        public decimal discount { get; set; }
        public string? mode { get; set; }
        public int serialnumber { get; set; }
    }
}
