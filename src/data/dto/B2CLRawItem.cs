/*
 * Flat per-item row for B2CL reporting. Unlike B2BRawItem it carries a SaleId and has no GST
 * number, reverse-charge, invoice-type or supply-type fields.
 */
namespace Velnerio.data;

public class B2CLRawItem
{
    public string StateCode { get; set; }
    public int SaleId { get; set; }
    public string SerialNumber { get; set; }
    public DateOnly SaleDate { get; set; }
    public decimal TotalAmount { get; set; }
    public int SalesItemId { get; set; }
    public decimal Subtotal { get; set; }    // rate + (rate * gstPer%)
    public decimal GstPer { get; set; }
    public decimal GstAmount { get; set; }
    public decimal CessAmount { get; set; }
}
