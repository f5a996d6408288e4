/*
 * Flat note row like CreditDebitRawItem, but with no GST number, reverse-charge, invoice-type or
 * supply-type fields, and with an extra Typ string.
 */
namespace Velnerio.data;
public class CreditDebitUnregister
{
    public int serialnumber { get; set; }
    public DateOnly date { get; set; }
    public decimal amount { get; set; }
    public string stateCode { get; set; }
    public int item_id { get; set; }
    public decimal subtotal { get; set; }
    public decimal gstPer { get; set; }
    public decimal gstAmount { get; set; }
    public decimal cessAmount { get; set; }
    //NOTE.ntty
    public string ntty { get; set; }
    public string Typ { get; set; }
}
