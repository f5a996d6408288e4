/*
 * Holds nullable BillFilePath, EWayBillFilePath and InvoiceFilePath values linked by purchase_id,
 * which is a string here rather than an int.
 */
namespace Velnerio.data
{
    public class payment_method
    {
       
            public int payment_method_id { get; set; }
            public string? BillFilePath { get; set; }
            public string? EWayBillFilePath { get; set; }
            public string? InvoiceFilePath { get; set; }
            public string? purchase_id { get; set; }
            public int companyid { get; set; }
            public int loginid { get; set; }
       
    }
}
