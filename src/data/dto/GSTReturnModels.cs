/*
 * Nested lower-case DTOs for service returns. B2CLService holds a pos string and ServiceInvoiceL
 * entries, each listing ServiceItem2 rows whose itm_det has txval, rt, iamt and csamt. The inv and
 * itms lists have no initializer and stay null until assigned. SacSummary is a flat per-sac total.
 */
namespace Velnerio.data;

// B2CL

public class ServiceInvoiceL
{
    public string? inum { get; set; }
    public string? idt { get; set; }
    public decimal val { get; set; }
    public List<ServiceItem2> itms { get; set; }
}

public class ServiceItem
{
    public int num { get; set; }
    public ServiceItemDetails? itm_det { get; set; }
}
public class ServiceItem2
{
    public int num { get; set; }
    public ServiceItemDetails2? itm_det { get; set; }
}

public class ServiceItemDetails2
{
    public decimal txval { get; set; }
    public decimal rt { get; set; }
    public decimal iamt { get; set; }
    public decimal csamt { get; set; }
}

public class B2CLService
{
    public string? pos { get; set; }
    public List<ServiceInvoiceL> inv { get; set; }
}

public class SacSummary
{
    public string? sac { get; set; }
    public decimal txval { get; set; }
    public decimal igst { get; set; }
    public decimal cess { get; set; }
}
