/*
 * Sale header holding account, date, amount, GST, discount and cess totals, mode, invoice, supply
 * and bill types; SalesItem and sales_item carry a matching sale_id.
 */
using System;

namespace Velnerio.data
{
    public class sales
    {
        public int sale_id { get; set; }
        public int account_id { get; set; }
        public DateOnly sale_date { get; set; }
        public decimal total_amount { get; set; }
        public decimal gst_amount { get; set; }
        public decimal discount { get; set; }
        public string mode { get; set; }
        public int companyid { get; set;}
        public int loginid { get; set;}
        public int serialnumber { get; set; }
        public decimal cess_amount { get; set; }
        public string Invoice_type { get; set; }
        public string ?Supply_Type { get;set;}
        /// <summary>
        /// Held as text, so this class does not restrict its values.
        /// </summary>
        public string Reverse_charge { get; set; }
        public int BillType { get; set; }
        public string? detail {  get;set;}
        public int recon { get; set; }
        public int banktranid { get; set; }
    }
}
