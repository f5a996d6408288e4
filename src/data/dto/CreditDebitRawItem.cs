namespace Velnerio.data;
//Model just for CMD and CND
/// <summary>
/// Used only for CreditNote Debit Note use DebitReport or Creditreport in sales page to view the data
/// Static Value Types are NOTE.ntty nt,
/// </summary>
public class CreditDebitRawItem
{
    public string gst_no { get; set; }
    /// <summary>
    /// An int here, unlike the string SerialNumber in B2BRawItem, so it cannot hold letters or
    /// leading zeros.
    /// </summary>
    public int serialnumber { get; set; }
    /// <summary>
    /// DateOnly, so there is no time part.
    /// </summary>
    public DateOnly date { get; set; }
    public decimal amount { get; set; }
    public string stateCode { get; set; }
    public string reverseCharge { get; set; }
    public string invoiceType { get; set; }
    public string supplyType { get; set; }
    public int item_id { get; set; }
    /// <summary>
    /// Kept apart from gstAmount and cessAmount; nothing here ties the three together.
    /// </summary>
    public decimal subtotal { get; set; }
    public decimal gstPer { get; set; }
    public decimal gstAmount { get; set; }
    public decimal cessAmount { get; set; }
    //NOTE.ntty
    public string ntty { get; set; }
}
