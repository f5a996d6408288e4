/*
 * Raw service row with lower-case property names kept as they stand: four decimal amounts and
 * three strings.
 */
namespace Velnerio.data;

public class B2CServiceRaw
{
    public string sply_ty { set; get; }
    public string full_pos { set; get; }
    public decimal gstper { get; set; }
    public decimal subtotal { get; set; }
    public decimal gst_amount { get; set; }
    public decimal cess_amount { get; set; }
    public string gst_no { get; set; }
}
