/*
 * Carries the IRN, acknowledgement number and date, and the signed invoice and signed QR code
 * strings.
 */
namespace Velnerio.data;

public class IrpResponse
{
    public string Irn { get; set; }
    public string AckNo { get; set; }
    public DateTime AckDt { get; set; }
    public string SignedInvoice { get; set; }
    public string SignedQRCode { get; set; }
}
