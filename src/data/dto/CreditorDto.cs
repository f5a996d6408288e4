/*
 * Wide, flat record for party balance rows. It starts with three core members and follows them
 * with many settable ids, names and decimal amounts. Members whose names differ only in case or
 * underscores, such as AccountId, accountId and account_id, or Balance and balance, are separate
 * properties with separate storage. Assigning one leaves the others at their defaults. No member
 * is computed, so any balance must be worked out by the code that fills the object.
 */
namespace Velnerio.data;

/// <summary>
/// Just for Creditor Balance View
/// </summary>
public class CreditorDto
{
    public int AccountId { get; set; }
    public string AccountName { get; set; }
    /// <summary>
    /// OutstandingAmount is stored as given; no member here derives it from the other amounts.
    /// </summary>
    public decimal OutstandingAmount { get; set; }

    // What the ledger, trial balance, profit and loss and balance sheet reports read and write on a party's line
    public int CreditorID { get; set; }
    /// <summary>
    /// CreditorId and CreditorID are two distinct properties because C# names are case-sensitive.
    /// Code that reads one sees zero if only the other was set.
    /// </summary>
    public int CreditorId { get; set; }
    public int accountId { get; set; }
    public int account_id { get; set; }
    public int id { get; set; }
    public string AccountNumber { get; set; }
    public string AccountType { get; set; }
    public string CategoryName { get; set; }
    public string CreditorCustomer { get; set; }
    public string CreditorName { get; set; }
    public string Description { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public string account_name { get; set; }
    public string name { get; set; }
    public string Sign { get; set; }
    /// <summary>
    /// Unset decimals read as 0, so a missing amount looks the same as a zero amount.
    /// </summary>
    public decimal Amount { get; set; }
    public decimal AmountDue { get; set; }
    public decimal AmountPaid { get; set; }
    public decimal Balance { get; set; }
    public decimal CurrentBalance { get; set; }
    public decimal Debits { get; set; }
    public decimal FirstAmt { get; set; }
    public decimal Opening { get; set; }
    public decimal OpeningBalance { get; set; }
    public decimal P_return { get; set; }
    public decimal Paid { get; set; }
    public decimal PaymentAmount { get; set; }
    public decimal PaymentSum { get; set; }
    public decimal PaymentsTotal { get; set; }
    public decimal PrevBalance { get; set; }
    public decimal PrevPaymentsMade { get; set; }
    public decimal PrevPurchaseAmounts { get; set; }
    public decimal PrevPurchaseReturn { get; set; }
    public decimal PrevReceiptAmounts { get; set; }
    public decimal PrevSalesAmounts { get; set; }
    public decimal PrevSalesReturn { get; set; }
    public decimal PrevServices { get; set; }
    public decimal PurchaseAmount { get; set; }
    public decimal PurchaseReturn { get; set; }
    public decimal PurchaseReturnAmount { get; set; }
    public decimal PurchasesTotal { get; set; }
    public decimal ReceiptAmount { get; set; }
    public decimal ReceiptSum { get; set; }
    public decimal Receipts { get; set; }
    public decimal ReceiptsTotal { get; set; }
    public decimal S_return { get; set; }
    public decimal SalesAmount { get; set; }
    public decimal SalesReturnAmount { get; set; }
    public decimal SalesReturnTotal { get; set; }
    public decimal SalesTotal { get; set; }
    public decimal ServiceAmount { get; set; }
    public decimal ServicesTotal { get; set; }
    public decimal TDSAmount { get; set; }
    public decimal TotalCredit { get; set; }
    public decimal TotalDebit { get; set; }
    public decimal TotalPayments { get; set; }
    public decimal TotalReceipts { get; set; }
    public decimal TotalTDS { get; set; }
    public decimal Totals { get; set; }
    public decimal Value { get; set; }
    /// <summary>
    /// balance and net_balance sit beside Balance and CurrentBalance, and all four are stored
    /// independently. A report must read the same one its source writes.
    /// </summary>
    public decimal balance { get; set; }
    public decimal net_balance { get; set; }
    public decimal ser { get; set; }
    public decimal total_amount { get; set; }
    public decimal total_purchase { get; set; }
}
