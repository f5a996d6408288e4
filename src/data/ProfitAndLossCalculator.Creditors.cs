using System.Data.SQLite;
using System.Linq;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {
        // The suppliers with what stands on their ledgers at the end of the period (debit positive, credit negative).
        public List<CreditorDto> CalculateSundryCreditors()
        {
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                return models.FinancialList(conn, companyid).Where(a => a.account_type == "Sundry Creditors(Suppliers)")
                    .Select(a => new CreditorDto { AccountId = a.account_id, AccountName = a.account_name, OutstandingAmount = Outstanding(conn, a.account_id) })
                    .ToList();
            }
        }

        // What stands on the account's ledger at the end of the period: the amount that the trial balance reads.
        private decimal Outstanding(SQLiteConnection conn, int accountId)
        {
            var ledger = models.AccountLedger(conn, companyid, accountId, EndDate.AddDays(1), EndDate);
            return ledger.OpeningDebit - ledger.OpeningCredit;
        }

        private List<CreditorDto> WithOutstanding(List<CreditorDto> parties)
        {
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                foreach (var p in parties) p.OutstandingAmount = Outstanding(conn, p.AccountId);
            }
            return parties;
        }
    }
}
