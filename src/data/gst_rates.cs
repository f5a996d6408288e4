/*
 * Holds bill, GST and cess amounts for an account on a date, alongside a type string, a related_id
 * and a serial number; it has no behaviour.
 */
namespace Velnerio.data
{
    public class gst_rates
    {
        public int gst_rate_id { get; set; }
        public string type { get; set; }
        public int related_id { get; set; }
        public int account_id { get; set; }
        public decimal bill_amount { get; set; }
        public decimal gst_amount { get; set; }
        public decimal cess_amount { get; set; }
        public DateOnly date { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public int serialnumber { get; set; }
    }
}
