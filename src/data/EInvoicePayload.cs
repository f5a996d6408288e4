/*
 * Models an electronic invoice payload as mutable classes meant for System.Text.Json. The root
 * class creates every nested section and an empty item list on construction, so callers can fill
 * fields directly without null checks. Irn has no initializer and stays null until set. TranDtls
 * and DocDtls carry string defaults that apply unless overwritten.
 */
using System.Text.Json.Serialization;

namespace Velnerio.data;

public class EInvoicePayload
{
    public string Irn { get; set; }
    public string TaxSch { get; set; } = "GST";
    public string Version { get; set; } = "1.0";

    public TranDtls TranDtls { get; set; } = new TranDtls();
    public DocDtls DocDtls { get; set; } = new DocDtls();
    public ExpDtls ExpDtls { get; set; } = new ExpDtls();

    public PartyDtls SellerDtls { get; set; } = new PartyDtls();
    public PartyDtls BuyerDtls { get; set; } = new PartyDtls();

    public PartyDtls DispDtls { get; set; } = new PartyDtls();
    public PartyDtls ShipDtls { get; set; } = new PartyDtls();

    public ValDtls ValDtls { get; set; } = new ValDtls();
    public RefDtls RefDtls { get; set; } = new RefDtls();
    public PayDtls PayDtls { get; set; } = new PayDtls();
    public EwbDtls EwbDtls { get; set; } = new EwbDtls();

    /// <summary>
    /// Pins the JSON key to ItemsList even when the serializer uses a naming policy such as camel
    /// case.
    /// </summary>
    [JsonPropertyName("ItemsList")]
    public List<ItemE> ItemsList { get; set; } = new List<ItemE>();
}

public class TranDtls
{
    public string Catg { get; set; } = "B2B";
    public bool EcmTrnSel { get; set; } = false;
    public string RegRev { get; set; } = "RG";
    public string Typ { get; set; } = "REG";
    public string? EcmGstin { get; set; } = null;
    public string EcmTrn { get; set; } = "N";
}

public class DocDtls
{
    public string No { get; set; }
    public string Dt { get; set; }
    public string OrgInvNo { get; set; }
    public string Typ { get; set; } = "INV";
}
