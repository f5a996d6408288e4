using System.Data.SQLite;
using Velnerio.data;

namespace Velnerio.reports
{
    public partial class TrialBalanceControl
    {
        // What stands on an account's ledger at the end of the period (debit positive).
        private static decimal OutstandingAt(SQLiteConnection conn, int companyId, int accountId, DateOnly end)
        {
            var ledger = models.AccountLedger(conn, companyId, accountId, end.AddDays(1), end);
            return ledger.OpeningDebit - ledger.OpeningCredit;
        }
    }
}
