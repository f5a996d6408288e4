/*
 * One GST row for a bill, tied to its source by type and related_id, with bill_amount, gst_amount
 * and cess_amount as decimals and the date as text.
 */
namespace Velnerio.data
{
    public class gstratesviewmodel
    {
        public int gst_rate_id { get; set; }
        public string type { get; set; }
        public int related_id { get; set; }
        public string account_id { get; set; }
        public decimal bill_amount { get; set; }
        public decimal gst_amount { get; set; }
        public string date { get; set; }
        public int serialnumber { get; set; }
        public decimal cess_amount { get; set; }
    }
}
