/*
 * Header record for one purchase return: the account and date, the amount, gst_amount, cess_amount
 * and discount, the OriinvoiceID string, and the Invoice_type, Supply_Type and Reverse_charge
 * strings.
 */
using System;

namespace Velnerio.data
{
    public class PurchaseReturn
    {
        public int purchase_Rid { get; set; }
        public DateOnly Date { get; set; }
        public int account_id { get; set; }
        public decimal amount { get; set; }
        public string reason { get; set; }
        public decimal gst_amount {  get; set; }
        public decimal discount { get; set; }
        public string OriinvoiceID {  get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public int serialnumber { get; set; }
        public decimal cess_amount { get; set; }
        public string Invoice_type { get; set; }
        public string Supply_Type { get; set; }
        public string Reverse_charge { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// recon, banktranid and BillType are int codes that read 0 when not assigned.
        /// </summary>
        public int recon { get; set; }
        public int banktranid { get; set; }
        
    }
}
