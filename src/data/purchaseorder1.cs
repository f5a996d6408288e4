/*
 * Purchase order header with OrderNumber, account, date, free-text Status, amount, GST, discount
 * and cess totals, bill type, invoice number and notes; its members match SalesOrder one for one.
 */
using System;

namespace Velnerio.data
{
    public class PurchaseOrder
    {
        public int Id { get; set; }
        public string? OrderNumber { get; set; }
        public int account_id {  get; set; }
        public DateOnly OrderDate { get; set; }
        public string? Status { get; set; }
        public decimal Amount { get; set; }
        public decimal gst_amount { get; set; }
        public decimal discount { get; set; }
        public decimal cessamount { get; set; }
       
        public int BillType { get; set; }
        public string? Invoiceno { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string? Notes { get; set; }
    }
}
