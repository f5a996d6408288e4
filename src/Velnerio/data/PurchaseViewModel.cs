/*
 * List row for one purchase, with its account id and name, the amounts as decimals and the date as
 * a preformatted string.
 */
namespace Velnerio.data
{
    public class PurchaseViewModel
    {
        public int purchase_id { get; set; }
        public int account_id { get; set; }
        public string account_name { get; set; }
        /// <summary>
        /// invoice_no is the only string here marked nullable, so a purchase row may have no
        /// invoice number.
        /// </summary>
        public string? invoice_no { get; set; }
        public string purchase_date { get; set; }
        public decimal total_amount { get; set; }
        public decimal gst_amount { get; set; }
        public decimal discount { get; set; }
        public string mode { get; set; }
        public int serialnumber { get; set; }
    }
}
