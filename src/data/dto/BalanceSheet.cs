/*
 * Holds balance sheet figures as settable decimals plus a group of string fields. Only
 * TotalLiabilitiesAndEquity is computed, as TotalLiabilities plus TotalEquity. TotalAssets and the
 * other totals are stored as given, so nothing here checks that assets equal liabilities plus
 * equity.
 */
namespace Velnerio.data
{
    public class BalanceSheetModel
    {
        // Assets
        public decimal CashEquivalents { get; set; }
        public decimal AccountsReceivable { get; set; }
        public decimal Inventory { get; set; }
        public decimal FixedAssets { get; set; }
        public decimal TotalAssets { get; set; }


        //Equity
        public decimal Capital { get; set; }
        public decimal Profitandloss { get; set; }
        /// <summary>
        /// Equity, OwnersEquity and TotalEquity are separate stored values that nothing keeps in
        /// step, and the computed total reads only TotalEquity.
        /// </summary>
        public decimal Equity { get; set; }

        // Liabilities
        public decimal AccountsPayable { get; set; }
        public decimal LoansPayable { get; set; }
        public decimal Balance { get; set; }
        public decimal TotalLiabilities { get; set; }

        // Equity
        public decimal OwnersEquity { get; set; }
        public decimal TotalEquity { get; set; }

        // Total
        public decimal TotalLiabilitiesAndEquity => TotalLiabilities + TotalEquity;

        /// <summary>
        /// These strings are plain text and take no part in the computed total.
        /// </summary>
        public string Previousprofit { get; set; }
        public string currentyear { get; set; }
        public string Cash { get; set; }
        public string bank { get; set; }
        public string deposit { get; set; }
        public string debtor { get; set; }
        public string loanadvance { get; set; }
        public string Creditor { get; set; }
        public string servicedebtor { get; set; }
        public string currentlaibilty { get; set; }
        public string currentasset { get; set; }
    }
}
