/*
 * Holds one grouped sales row: id, GST number, serial and date, total and taxable value, quantity,
 * the Igst, Cgst, Sgst and Cess amounts, a Type and Descriptions.
 */
namespace Velnerio.data;

public class GroupedSalesDto
{
    public int ID { get; set; }
    public string GSTNO { get; set; }
    public int SerialNumber { get; set; }
    public DateOnly SaleDate { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal TaxValue { get; set; }
    public decimal Quantity { get; set; }//unit
    public decimal Igst { get; set; }
    public decimal Cgst { get; set; }
    public decimal Sgst { get; set; }
    public decimal Cess { get; set; }
    public string Type { get; set; }
    public string Descriptions { get; set; }
}
