/*
 * Has the same fields as PurchaseReturnViewModel but is keyed by sales_Rid, with the account shown
 * by name, the date as a string, and the amounts and discount as decimals.
 */
namespace Velnerio.data
{
    public class SalesReturnViewModel
    {
        public int sales_Rid { get; set; }
        public string Date { get; set; }
        public string AccountName { get; set; }
        public decimal Amount { get; set; }
        public string Reason { get; set; }
        public decimal gst_amount { get; set; }
        public decimal discount { get; set; }
        public string OriginalInvoiceID { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public int serialnumber { get; set; }
    }
}
