/*
 * Has the same fields as paymentsviewmodel, with receipts_id as the key. Dates are strings and the
 * cheque fields stay null when they are not filled.
 */
namespace Velnerio.data
{
    public class receiptviewmodel
    {
        public int receipts_id { get; set; }
        public string accountname { get; set; }
        public decimal balance { get; set; }
        public string date { get; set; }
        public decimal amount_paid { get; set; }
        public string payment_mode { get; set; }
        public int loginid { get; set; }
        public int serialnumber { get; set; }
        public string Bankname { get; set; }
        public string Chequeno { get; set; }
        public string chqdate { get; set; }
        public string checker { get; set; }
        public string detail { get; set; }
    }
}
