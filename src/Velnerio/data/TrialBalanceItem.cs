namespace Velnerio.data
{
    // A line of the trial balance: an account under its group, with its debit or credit balance.
    public class TrialBalanceItem
    {
        /// <summary>
        /// Group the account is listed under in the trial balance.
        /// </summary>
        public string AccountType { get; set; }
        public string AccountName { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}
