// DTOs for GST Service and EXCEL+Service
namespace Velnerio.data;

/// <summary>
/// One flat spreadsheet row per B2B invoice line. invoice_date is a nullable preformatted string,
/// so the code that fills it sets the date format.
/// </summary>
public class B2BExcel
{
    public string gst_no { get; set; }
    public string receiver_name { get; set; }
    public string invoice_no { get; set; }
    public string? invoice_date { get; set; }
    public decimal invoice_value { get; set; }
    public string state_code { get; set; }
    public string reverse_charge { get; set; }
    public string invoice_type { get; set; }
    public decimal rate { get; set; }
    public decimal tax_value { get; set; }
    public decimal cess_amount { get; set; }
}
/// <summary>
/// B2CL row: like B2BExcel without gst_no, receiver_name, reverse_charge or invoice_type, and using
/// taxable_value where B2BExcel says tax_value.
/// </summary>
public class B2CLExcel
{
    public string invoice_no { get; set; }
    public string? invoice_date { get; set; }
  
    public decimal invoice_value { get; set; }
    public string? state_code { get; set; }
    public decimal rate { get; set; }
    public decimal taxable_value { get; set; }
    public decimal cess_amount { get; set; }
}
/// <summary>
/// B2CS row with no invoice number or date, only type, state code, rate and amounts.
/// </summary>
public class B2CSExcel
{
    public string type { get; set; }
    public string state_code { get; set; }
    public decimal rate { get; set; }
    public decimal taxable_value { get; set; }
    public decimal cess_amount { get; set; }
}
/// <summary>
/// CDNR row adds note_type and note_supply_type to the party, number, date and amount columns.
/// note_date is a nullable string like the invoice dates.
/// </summary>
public class CDNRExcel
{
    public string gst_no { get; set; }
    public string receiver_name { get; set; }
    public string note_number { get; set; }
    public string? note_date { get; set; }
    public string note_type { get; set; }
    public string state_code { get; set; }
    public string reverse_charge { get; set; }
    public string note_supply_type { get; set; }
    public decimal note_value { get; set; }
    public decimal rate { get; set; }
    public decimal taxable_value { get; set; }
    public decimal cess_amount { get; set; }
}

/// <summary>
/// Drops gst_no, receiver_name and reverse_charge from CDNRExcel's columns.
/// </summary>
public class CDNURExcel
{
    public string note_supply_type { get; set; }
    public string note_number { get; set; }
    public string? note_date { get; set; }
    public string note_type { get; set; }
    public string state_code { get; set; }
    public decimal note_value { get; set; }
    public decimal rate { get; set; }
    public decimal taxable_value { get; set; }
    public decimal cess_amount { get; set; }

}
