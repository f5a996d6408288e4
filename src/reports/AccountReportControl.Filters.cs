namespace Velnerio.reports
{
    public partial class AccountReportControl
    {
        // The account and period that the ledger filters compare with.
        private sealed partial class PeriodFilter
        {
            public int accountId;
            public DateOnly startDate;
            public DateOnly endDate;
            public int Companyid;
        }

        // Ledger lines as the filters read them: the party's account (id and, for receipts, the name column).
        private sealed class LedgerRow<TId, TName, TAccount, TSerial, TDate, TAmount, TType>
        {
            public TAccount account_id;
            public TName accountname;
        }

        private sealed class TaxLedgerRow<TId, TAccount, TDate, TAmount, TSerial, TGst, TCess, TType>
        {
            public TAccount AccID;
        }

        private sealed class DetailLedgerRow<TId, TAccount, TDate, TSerial, TTaxable, TGst, TCess, TTotal, TType>
        {
            public TAccount AccID;
        }

        private sealed class ExtendedLedgerRow<TId, TAccount, TDate, TSerial, TTaxable, TGst, TCess, TTotal, TType>
        {
            public TAccount AccID;
        }
    }
}
