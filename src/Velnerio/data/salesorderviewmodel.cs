namespace Velnerio.data
{
    /// <summary>
    /// Dates and status are strings ready for display; amounts stay decimal.
    /// </summary>
    public class SalesOrderViewModel
    {
        // This is the unique identifier for the sales order.
        public int Id { get; set; }
        public string OrderNumber { get; set; }
        // The account ID of the customer or party.
        public int account_id { get; set; }
        // The name of the account.
        public string account_name { get; set; }
        public string OrderDate { get; set; }
        public string Status { get; set; }
        // Use the decimal type for money.
        public decimal Amount { get; set; }
        public decimal gst_amount { get; set; }
        public decimal discount { get; set; }
        /// <summary>
        /// Cess is kept apart from gst_amount, as it is in PurchaseReturn.
        /// </summary>
        public decimal cessamount { get; set; }
        /// <summary>
        /// BillType is an int code shared with PurchaseReturn.
        /// </summary>
        public int BillType { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
