/*
 * One ledger account of a company; balance is the running balance that models.PostToAccount moves.
 */
namespace Velnerio.data
{
    public class financial_accounts
    {
        public int account_id { get; set; }
        public string account_name { get; set; }
        public string account_type { get; set; }
        /// <summary>
        /// Debit is positive, except for Capital Accounts, Loan(Liability) and Investment, which
        /// store a credit as positive.
        /// </summary>
        public decimal balance { get; set; }
        public DateTime last_updated { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }

        // What the account lists show
        public string DisplayName => account_name;
    }
}
