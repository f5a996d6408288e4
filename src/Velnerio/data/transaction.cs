/*
 * One account entry on a DateOnly date, with a type, a voucher number, separate debit and credit
 * amounts, an originalID and a MatchStatus string. transactionfile and refno may be null.
 */
using System;

namespace Velnerio.data
{
    public class Transaction
    {
        public int Accountid { get; set; }
        public DateOnly TransactionDate { get; set; }
        public string Transaction_type { get; set; }
        public int Voucherno { get; set; }
        public decimal debitAmount { get; set; }
        public decimal creditAmount { get; set; }
        public string? transactionfile { get; set; }
        public int originalID { get; set; }
        public string Description { get; set; }
        public string? refno { get; set; }
        public string MatchStatus { get; set; }
    }
}
