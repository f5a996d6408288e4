/*
 * Flat row per sold item for B2B reporting. Invoice-level fields such as GST number, serial
 * number, date and total repeat on each item row beside its own amounts.
 */
namespace Velnerio.data;

public class B2BRawItem
{
    public string GstNo { get; set; }

    public string SerialNumber { get; set; }

    public DateOnly SaleDate { get; set; }

    public decimal TotalAmount { get; set; }
    public string StateCode { get; set; }
    public string ReverseCharge { get; set; }
    public string InvoiceType { get; set; }
    public string SupplyType { get; set; }
    public int SalesItemId { get; set; }
    public decimal Subtotal { get; set; }    // rate + (rate * gstPer%)
    public decimal GstPer { get; set; }
    public decimal GstAmount { get; set; }
    public decimal CessAmount { get; set; }
}
