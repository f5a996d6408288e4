namespace Velnerio.data;

/// <summary>
/// Just for Creditor Balance View
/// </summary>
public class CreditorDto
{
    public int AccountId { get; set; }
    public string AccountName { get; set; }
    public decimal OutstandingAmount { get; set; }
}
