/*
 * Supplies the boolean predicates that pick ledger records (sales, purchases, sales and purchase
 * returns, invoices, payments, receipts, contra entries, TDS transactions) and financial_accounts
 * rows for AccountReportControl. PeriodFilter and LedgerFilter each test a record against an
 * account id, a company id and an inclusive start/end date range. BankFilter and BankLedgerFilter
 * instead test against a list of bank account ids and borrow the range and company from a
 * PeriodFilter. The many small lookup classes each pair one held record with a parent filter and
 * match the account row whose id equals that record's account and whose company equals the
 * filter's. All state is plain public fields read at call time, so every object needs its fields
 * assigned before a predicate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using ZXing;

namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        private sealed partial class PeriodFilter
        {
            /// <summary>
            /// Reads the filter's accountId, Companyid, startDate and endDate fields. Both range
            /// tests use &gt;= and &lt;=, so a return dated exactly on startDate or endDate is
            /// kept. A startDate later than endDate lets no record through. All four conditions
            /// must hold: the return's account_id, its Date within the range, and its company.
            /// </summary>
            internal bool MatchesSalesReturn1(SalesReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Receipts hold their account in accountname, so it goes through Convert.ToInt32
            /// before the comparison. A null value converts to 0. Text that is not a whole number
            /// throws FormatException out of the running query. Because the conversion is the first
            /// operand of &amp;&amp;, it runs for every receipt tested, even those of another
            /// company or outside the period.
            /// </summary>
            internal bool MatchesReceipt1(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Invoices are dated by service_date. An invoice passes only when that date is inside
            /// the inclusive range and both account_id and companyid match the filter.
            /// </summary>
            internal bool MatchesInvoice1(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// Matches TDS transactions by TransactionDate, account and company. Unlike
            /// IsTdsReceipt and IsTdsDeduction, it ignores TransactionType and requires the
            /// filter's account.
            /// </summary>
            internal bool MatchesTds1(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// Purchases are dated by purchase_date. Because &amp;&amp; short-circuits, the account
            /// and company comparisons run only for purchases already inside the range.
            /// </summary>
            internal bool MatchesPurchase1(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.account_id == accountId && p.companyid == Companyid;
            }

            /// <summary>
            /// Selects by account_type, not by accountId, so several accounts of the company can
            /// pass. The string == is ordinal and case-sensitive: a type stored as "cash-in-hand"
            /// or with trailing spaces does not match.
            /// </summary>
            internal bool IsCashAccount(financial_accounts a)
            {
                return a.account_type == "Cash-in-Hand" && a.companyid == Companyid;
            }

            /// <summary>
            /// Sales are dated by sale_date. A sale in range but booked to another account or
            /// company returns false.
            /// </summary>
            internal bool MatchesSale1(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// Passes contra entries where the filter's account is the from side. MatchesContraTo1
            /// tests the to side, so an entry whose from and to both equal accountId satisfies both
            /// predicates.
            /// </summary>
            internal bool MatchesContraFrom1(Contraentries p)
            {
                return p.from_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Mirror of MatchesContraFrom1 on to_account_id. Together the two split one account's
            /// contra entries by direction over the same entry_date range.
            /// </summary>
            internal bool MatchesContraTo1(Contraentries p)
            {
                return p.to_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Purchase returns are dated by Date. The account test comes first here, unlike the
            /// purchase predicates, but with no side effects the result is the same.
            /// </summary>
            internal bool MatchesPurchaseReturn1(PurchaseReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Same four-way test as MatchesSalesReturn1. Changing the condition in one but not the
            /// other makes the two selections disagree.
            /// </summary>
            internal bool MatchesSalesReturn2(SalesReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Same test as MatchesInvoice1: service_date in range, account and company equal.
            /// </summary>
            internal bool MatchesInvoice2(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// Same test as MatchesPurchase1 and reads the same fields.
            /// </summary>
            internal bool MatchesPurchase2(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.account_id == accountId && p.companyid == Companyid;
            }

            /// <summary>
            /// Counterpart of IsCashAccount for the exact type text "Bank Accounts". It matches
            /// every bank-type account of the company regardless of accountId.
            /// </summary>
            internal bool IsBankAccount(financial_accounts a)
            {
                return a.account_type == "Bank Accounts" && a.companyid == Companyid;
            }

            internal bool MatchesSale2(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// Same from-side contra test as MatchesContraFrom1.
            /// </summary>
            internal bool MatchesContraFrom2(Contraentries p)
            {
                return p.from_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesContraTo2(Contraentries p)
            {
                return p.to_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Same test as MatchesPurchaseReturn1.
            /// </summary>
            internal bool MatchesPurchaseReturn2(PurchaseReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesSalesReturn3(SalesReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesInvoice3(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// payments.account_id goes through Convert.ToInt32 before the comparison. A null
            /// converts to 0, so with accountId 0 a payment with no account would pass. Non-numeric
            /// text throws FormatException before the date or company is checked.
            /// </summary>
            internal bool MatchesPayment1(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt2(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// No accountId test: every TDS transaction of the company in the range passes if its
            /// TransactionType is exactly "TDS Receipt" or "TDS from Income". The parentheses keep
            /// the || from escaping the date and company conditions. Without them, any "TDS from
            /// Income" row from any company or date would pass.
            /// </summary>
            internal bool IsTdsReceipt(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && (s.TransactionType == "TDS Receipt" || s.TransactionType == "TDS from Income");
            }

            internal bool MatchesPayment2(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt3(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Company-wide like IsTdsReceipt, but for the types "TDS Deduction" and "TDS from
            /// Expense". A row with any other type, or a case variant of these, passes neither
            /// predicate.
            /// </summary>
            internal bool IsTdsDeduction(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && (s.TransactionType == "TDS Deduction" || s.TransactionType == "TDS from Expense");
            }

            internal bool MatchesPayment3(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt4(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment4(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt5(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Same result as MatchesTds1 with the operands reordered. The company and date tests
            /// run before the account test, which changes nothing since none has side effects.
            /// </summary>
            internal bool MatchesTds2(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesPayment5(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesTds3(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            /// <summary>
            /// Same receipt test as MatchesReceipt1, including the Convert.ToInt32 on accountname
            /// for every receipt examined.
            /// </summary>
            internal bool MatchesReceipt6(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment6(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesTds4(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesPayment7(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Same account-bound TDS test as MatchesTds2.
            /// </summary>
            internal bool MatchesTds5(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesReceipt7(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment8(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment9(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt8(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt9(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment10(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Company and period only, no account. Every purchase of the company in the range
            /// passes, whichever account it was booked to.
            /// </summary>
            internal bool IsPurchaseInPeriod(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Period-and-company counterpart of IsPurchaseInPeriod for sales.
            /// </summary>
            internal bool IsSaleInPeriod(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == Companyid;
            }

            /// <summary>
            /// Period-and-company counterpart for invoices, dated by service_date.
            /// </summary>
            internal bool IsInvoiceInPeriod(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.companyid == Companyid;
            }

            /// <summary>
            /// The strict &gt; decimal.Zero drops sales with zero or negative GST. For example, two
            /// in-range sales with gst_amount 0 and 18.00: only the second passes. No account is
            /// checked, so this spans the whole company for the period.
            /// </summary>
            internal bool IsTaxedSale(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == Companyid && s.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Purchase version of IsTaxedSale: purchase_date in range, same company, gst_amount
            /// strictly above zero.
            /// </summary>
            internal bool IsTaxedPurchase(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == Companyid && p.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Invoice version of IsTaxedSale, dated by service_date.
            /// </summary>
            internal bool IsTaxedInvoice(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.companyid == Companyid && s.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Purchase returns with positive GST in the period, for any account of the company.
            /// </summary>
            internal bool IsTaxedPurchaseReturn(PurchaseReturn p)
            {
                return p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid && p.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Sales returns with positive GST in the period, for any account of the company.
            /// </summary>
            internal bool IsTaxedSalesReturn(SalesReturn p)
            {
                return p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid && p.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Finds the account by exact, case-sensitive name within the company. If the company
            /// has no account named "GST Payable Account", nothing matches. If it has two, both
            /// match.
            /// </summary>
            internal bool IsGstPayableAccount(financial_accounts p)
            {
                return p.account_name == "GST Payable Account" && p.companyid == Companyid;
            }
        }

        /// <summary>
        /// Tests payments and receipts against a set of bank account ids rather than one account.
        /// It borrows the date range and company from a PeriodFilter. Both fields must be set
        /// before either predicate runs, or a NullReferenceException is raised.
        /// </summary>
        private sealed class BankFilter
        {
            /// <summary>
            /// Ids that payment_method and payment_mode are compared with. An empty list makes both
            /// predicates return false for every record.
            /// </summary>
            public List<int> bankAccountIds;
            /// <summary>
            /// Source of startDate, endDate and Companyid for both bank predicates. Its accountId
            /// is not read here.
            /// </summary>
            public PeriodFilter period;

            /// <summary>
            /// Treats payment_method as a bank account id: it is converted with Convert.ToInt32,
            /// then looked up with List.Contains, a linear scan per payment. With ids [4, 9] and
            /// payment_method "9", the value becomes 9 and is found, and only then are date and
            /// company checked. A non-numeric payment_method throws before any other test.
            /// </summary>
            internal bool MatchesBankPayment(payments p)
            {
                return bankAccountIds.Contains(Convert.ToInt32(p.payment_method)) && p.payment_date >= period.startDate && p.payment_date <= period.endDate && p.companyid == period.Companyid;
            }

            /// <summary>
            /// Receipt counterpart of MatchesBankPayment, reading the bank id from payment_mode and
            /// dating by date.
            /// </summary>
            internal bool MatchesBankReceipt(receipts p)
            {
                return bankAccountIds.Contains(Convert.ToInt32(p.payment_mode)) && p.date >= period.startDate && p.date <= period.endDate && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Holds one contra entry in tt and matches the account row on its from side. The company
        /// comes from bankLedger.period, so tt, bankLedger and that period must all be set before
        /// IsFromAccount is used as a predicate.
        /// </summary>
        private sealed class ContraFromAccountLookup
        {
            public Contraentries tt;
            public BankLedgerFilter bankLedger;

            internal bool IsFromAccount(financial_accounts p)
            {
                return p.account_id == tt.from_account_id && p.companyid == bankLedger.period.Companyid;
            }
        }

        /// <summary>
        /// Matches the financial_accounts row for the account_id of the held LedgerRow within the
        /// period's company. The row is read at each call, so reassigning purch between queries
        /// redirects the lookup.
        /// </summary>
        private sealed class RowAccountLookup1
        {
            /// <summary>
            /// The row whose account_id is searched for. It must be assigned before IsRowAccount
            /// runs.
            /// </summary>
            public LedgerRow<int, string, int, int, DateOnly, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Same account-row match as RowAccountLookup1, on its own purch and period fields.
        /// </summary>
        private sealed class RowAccountLookup2
        {
            public LedgerRow<int, string, int, int, DateOnly, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Same account-row match as RowAccountLookup1, on separate fields.
        /// </summary>
        private sealed class RowAccountLookup3
        {
            public LedgerRow<int, string, int, int, DateOnly, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Same account-row match as RowAccountLookup1, on separate fields.
        /// </summary>
        private sealed class RowAccountLookup4
        {
            public LedgerRow<int, string, int, int, DateOnly, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Same account-row match as RowAccountLookup1, on separate fields.
        /// </summary>
        private sealed class RowAccountLookup5
        {
            public LedgerRow<int, string, int, int, DateOnly, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Same account-row match as RowAccountLookup1, on separate fields.
        /// </summary>
        private sealed class RowAccountLookup6
        {
            public LedgerRow<int, string, int, int, DateOnly, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Matches the account row whose id equals the tax row's AccID, limited to the period's
        /// company.
        /// </summary>
        private sealed class TaxRowAccountLookup
        {
            public TaxLedgerRow<int, int, DateOnly, decimal, int, decimal, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.AccID && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Account-row lookup for a DetailLedgerRow keyed by its AccID, company from period.
        /// </summary>
        private sealed class DetailRowAccountLookup
        {
            public DetailLedgerRow<int, int, DateOnly, int, decimal, decimal, decimal, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.AccID && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Account-row lookup for an ExtendedLedgerRow keyed by its AccID, company from period.
        /// </summary>
        private sealed class ExtendedRowAccountLookup
        {
            public ExtendedLedgerRow<int, int, DateOnly, int, decimal, decimal, decimal, decimal, string> purch;
            public PeriodFilter period;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.AccID && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Finds the account named by a payment's account_id, not its payment_method, which
        /// BankFilter treats as the bank. The id is converted with Convert.ToInt32 on every call,
        /// so a non-numeric value throws.
        /// </summary>
        private sealed class BankPaymentAccountLookup
        {
            public payments purch;
            public BankFilter bankFilter;

            /// <summary>
            /// Company is taken through bankFilter.period. Both bankFilter and its period must be
            /// non-null.
            /// </summary>
            internal bool IsPaymentAccount(financial_accounts p)
            {
                return p.account_id == Convert.ToInt32(purch.account_id) && p.companyid == bankFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Tests payments and receipts against the id of a held financial_accounts row instead of
        /// PeriodFilter.accountId. The range and company still come from period. accID must be set,
        /// since accID.account_id is read on every call.
        /// </summary>
        private sealed class AccountPeriodFilter
        {
            public financial_accounts accID;
            public PeriodFilter period;

            /// <summary>
            /// Payment test with accID.account_id in place of the filter account. The same
            /// Convert.ToInt32 rules apply to p.account_id.
            /// </summary>
            internal bool MatchesPayment(payments p)
            {
                return Convert.ToInt32(p.account_id) == accID.account_id && p.payment_date >= period.startDate && p.payment_date <= period.endDate && p.companyid == period.Companyid;
            }

            /// <summary>
            /// Receipt test with accID.account_id in place of the filter account, converting
            /// accountname first.
            /// </summary>
            internal bool MatchesReceipt(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accID.account_id && p.date >= period.startDate && p.date <= period.endDate && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Detail-row account lookup whose company is reached through accountFilter.period.
        /// </summary>
        private sealed class AccountDetailRowLookup
        {
            public DetailLedgerRow<int, int, DateOnly, int, decimal, decimal, decimal, decimal, string> purch;
            public AccountPeriodFilter accountFilter;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.AccID && p.companyid == accountFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Tax-row account lookup whose company is reached through accountFilter.period.
        /// </summary>
        private sealed class AccountTaxRowLookup
        {
            public TaxLedgerRow<int, int, DateOnly, decimal, int, decimal, decimal, string> purch;
            public AccountPeriodFilter accountFilter;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.AccID && p.companyid == accountFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Extended-row account lookup whose company is reached through accountFilter.period.
        /// </summary>
        private sealed class AccountExtendedRowLookup
        {
            public ExtendedLedgerRow<int, int, DateOnly, int, decimal, decimal, decimal, decimal, string> purch;
            public AccountPeriodFilter accountFilter;

            internal bool IsRowAccount(financial_accounts p)
            {
                return p.account_id == purch.AccID && p.companyid == accountFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Matches the account of the held purchase return within the company of
        /// accountFilter.period.
        /// </summary>
        private sealed class PurchaseReturnAccountLookup
        {
            public PurchaseReturn purch;
            public AccountPeriodFilter accountFilter;

            internal bool IsReturnAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == accountFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Matches the account of the held sales return within the company of accountFilter.period.
        /// </summary>
        private sealed class SalesReturnAccountLookup
        {
            public SalesReturn purch;
            public AccountPeriodFilter accountFilter;

            internal bool IsReturnAccount(financial_accounts p)
            {
                return p.account_id == purch.account_id && p.companyid == accountFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Finds the account named in a receipt's accountname, which is converted with
        /// Convert.ToInt32; payment_mode is not used here. Company comes from bankFilter.period.
        /// </summary>
        private sealed class BankReceiptAccountLookup
        {
            public receipts purch;
            public BankFilter bankFilter;

            internal bool IsReceiptAccount(financial_accounts p)
            {
                return p.account_id == Convert.ToInt32(purch.accountname) && p.companyid == bankFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Matches the to-side account of the held contra entry, using bankFilter's period for the
        /// company.
        /// </summary>
        private sealed class BankContraToLookup
        {
            public Contraentries tt;
            public BankFilter bankFilter;

            internal bool IsToAccount(financial_accounts p)
            {
                return p.account_id == tt.to_account_id && p.companyid == bankFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Matches the from-side account of the held contra entry, using bankFilter's period for
        /// the company.
        /// </summary>
        private sealed class BankContraFromLookup
        {
            public Contraentries tt;
            public BankFilter bankFilter;

            internal bool IsFromAccount(financial_accounts p)
            {
                return p.account_id == tt.from_account_id && p.companyid == bankFilter.period.Companyid;
            }
        }

        /// <summary>
        /// Same two predicates as BankFilter over the same kind of fields. Being a separate type,
        /// it is the parent the BankLedger* lookups and ContraFromAccountLookup read their company
        /// from.
        /// </summary>
        private sealed class BankLedgerFilter
        {
            public List<int> bankAccountIds;
            public PeriodFilter period;

            /// <summary>
            /// Identical test to BankFilter.MatchesBankPayment: converted payment_method in
            /// bankAccountIds, then date range, then company.
            /// </summary>
            internal bool MatchesBankPayment(payments p)
            {
                return bankAccountIds.Contains(Convert.ToInt32(p.payment_method)) && p.payment_date >= period.startDate && p.payment_date <= period.endDate && p.companyid == period.Companyid;
            }

            /// <summary>
            /// Identical test to BankFilter.MatchesBankReceipt, using payment_mode as the bank id.
            /// </summary>
            internal bool MatchesBankReceipt(receipts p)
            {
                return bankAccountIds.Contains(Convert.ToInt32(p.payment_mode)) && p.date >= period.startDate && p.date <= period.endDate && p.companyid == period.Companyid;
            }
        }

        /// <summary>
        /// Payment account lookup whose company comes from bankLedger.period.
        /// </summary>
        private sealed class BankLedgerPaymentLookup
        {
            public payments purch;
            public BankLedgerFilter bankLedger;

            internal bool IsPaymentAccount(financial_accounts p)
            {
                return p.account_id == Convert.ToInt32(purch.account_id) && p.companyid == bankLedger.period.Companyid;
            }
        }

        /// <summary>
        /// Receipt account lookup whose company comes from bankLedger.period. accountname is
        /// converted on each call.
        /// </summary>
        private sealed class BankLedgerReceiptLookup
        {
            public receipts purch;
            public BankLedgerFilter bankLedger;

            internal bool IsReceiptAccount(financial_accounts p)
            {
                return p.account_id == Convert.ToInt32(purch.accountname) && p.companyid == bankLedger.period.Companyid;
            }
        }

        /// <summary>
        /// To-side contra account lookup paired with a BankLedgerFilter.
        /// </summary>
        private sealed class BankLedgerContraToLookup
        {
            public Contraentries tt;
            public BankLedgerFilter bankLedger;

            internal bool IsToAccount(financial_accounts p)
            {
                return p.account_id == tt.to_account_id && p.companyid == bankLedger.period.Companyid;
            }
        }

        /// <summary>
        /// Carries its own account, company and inclusive range rather than reading them from
        /// another filter. Its predicates repeat PeriodFilter's tests one for one, plus IsAccount
        /// and an eleventh payment test. Unassigned fields stay at their defaults: accountId and
        /// Companyid 0, dates DateOnly.MinValue. With both dates unset, only records dated
        /// DateOnly.MinValue fall in range.
        /// </summary>
        private sealed class LedgerFilter
        {
            /// <summary>
            /// Account compared with account_id, converted accountname or converted payment
            /// account.
            /// </summary>
            public int accountId;
            /// <summary>
            /// Company every predicate requires, including the account-type and account-name tests.
            /// </summary>
            public int Companyid;
            /// <summary>
            /// Inclusive lower bound of every date test.
            /// </summary>
            public DateOnly startDate;
            /// <summary>
            /// Inclusive upper bound. A record on this day is still included.
            /// </summary>
            public DateOnly endDate;

            /// <summary>
            /// Finds the financial_accounts row for the filter's own account in its company. Zero
            /// matches are possible if the id is absent.
            /// </summary>
            internal bool IsAccount(financial_accounts p)
            {
                return p.account_id == accountId && p.companyid == Companyid;
            }

            /// <summary>
            /// purchase_date in range, account and company equal, as in
            /// PeriodFilter.MatchesPurchase1.
            /// </summary>
            internal bool MatchesPurchase1(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.account_id == accountId && p.companyid == Companyid;
            }

            internal bool MatchesPurchaseReturn1(PurchaseReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Converts payments.account_id with Convert.ToInt32 first, so non-numeric text throws
            /// before the date is looked at. A null becomes 0.
            /// </summary>
            internal bool MatchesPayment1(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesSale1(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            internal bool MatchesSalesReturn1(SalesReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Converts accountname first, with the same null-to-0 and FormatException behaviour as
            /// the payment tests.
            /// </summary>
            internal bool MatchesReceipt1(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesInvoice1(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            internal bool MatchesTds1(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            internal bool MatchesPurchase2(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.account_id == accountId && p.companyid == Companyid;
            }

            /// <summary>
            /// Type-based, case-sensitive match on "Cash-in-Hand". It ignores accountId and may
            /// return several accounts.
            /// </summary>
            internal bool IsCashAccount(financial_accounts a)
            {
                return a.account_type == "Cash-in-Hand" && a.companyid == Companyid;
            }

            internal bool MatchesSale2(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            /// <summary>
            /// From-side contra test. Pairs with MatchesContraTo1 to split one account's entries by
            /// direction.
            /// </summary>
            internal bool MatchesContraFrom1(Contraentries p)
            {
                return p.from_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesContraTo1(Contraentries p)
            {
                return p.to_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPurchaseReturn2(PurchaseReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesSalesReturn2(SalesReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesInvoice2(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            internal bool MatchesPurchase3(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.account_id == accountId && p.companyid == Companyid;
            }

            /// <summary>
            /// Type-based match on "Bank Accounts" within the company, independent of accountId.
            /// </summary>
            internal bool IsBankAccount(financial_accounts a)
            {
                return a.account_type == "Bank Accounts" && a.companyid == Companyid;
            }

            internal bool MatchesSale3(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            internal bool MatchesContraFrom2(Contraentries p)
            {
                return p.from_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesContraTo2(Contraentries p)
            {
                return p.to_account_id == accountId && p.entry_date >= startDate && p.entry_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPurchaseReturn3(PurchaseReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesSalesReturn3(SalesReturn p)
            {
                return p.account_id == accountId && p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesInvoice3(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.account_id == accountId && s.companyid == Companyid;
            }

            internal bool MatchesPayment2(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt2(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Company-wide over the period: any account's TDS rows of type "TDS Receipt" or "TDS
            /// from Income" pass.
            /// </summary>
            internal bool IsTdsReceipt(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && (s.TransactionType == "TDS Receipt" || s.TransactionType == "TDS from Income");
            }

            internal bool MatchesPayment3(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt3(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Company-wide over the period for "TDS Deduction" and "TDS from Expense". The grouped
            /// || keeps these type tests inside the company and date conditions.
            /// </summary>
            internal bool IsTdsDeduction(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && (s.TransactionType == "TDS Deduction" || s.TransactionType == "TDS from Expense");
            }

            internal bool MatchesPayment4(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt4(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment5(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt5(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Account-bound TDS test, the same result as MatchesTds1 with the operands reordered.
            /// </summary>
            internal bool MatchesTds2(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesPayment6(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesTds3(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesReceipt6(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment7(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesTds4(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesPayment8(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesTds5(TDSTransaction s)
            {
                return s.TransactionDate >= startDate && s.TransactionDate <= endDate && s.companyid == Companyid && s.account_id == accountId;
            }

            internal bool MatchesReceipt7(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment9(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesPayment10(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt8(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            internal bool MatchesReceipt9(receipts p)
            {
                return Convert.ToInt32(p.accountname) == accountId && p.date >= startDate && p.date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// Same payment test as the other MatchesPayment methods here: converted account_id,
            /// inclusive payment_date range, company.
            /// </summary>
            internal bool MatchesPayment11(payments p)
            {
                return Convert.ToInt32(p.account_id) == accountId && p.payment_date >= startDate && p.payment_date <= endDate && p.companyid == Companyid;
            }

            /// <summary>
            /// No account condition: every purchase of the company in the range passes.
            /// </summary>
            internal bool IsPurchaseInPeriod(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == Companyid;
            }

            internal bool IsSaleInPeriod(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == Companyid;
            }

            internal bool IsInvoiceInPeriod(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.companyid == Companyid;
            }

            /// <summary>
            /// Strictly positive gst_amount only. A sale with GST exactly 0 in the range is
            /// excluded.
            /// </summary>
            internal bool IsTaxedSale(sales s)
            {
                return s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == Companyid && s.gst_amount > decimal.Zero;
            }

            internal bool IsTaxedPurchase(data.purchases p)
            {
                return p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == Companyid && p.gst_amount > decimal.Zero;
            }

            internal bool IsTaxedInvoice(invoice s)
            {
                return s.service_date >= startDate && s.service_date <= endDate && s.companyid == Companyid && s.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Purchase returns in the range for the company with gst_amount above zero, any
            /// account.
            /// </summary>
            internal bool IsTaxedPurchaseReturn(PurchaseReturn p)
            {
                return p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid && p.gst_amount > decimal.Zero;
            }

            internal bool IsTaxedSalesReturn(SalesReturn p)
            {
                return p.Date >= startDate && p.Date <= endDate && p.companyid == Companyid && p.gst_amount > decimal.Zero;
            }

            /// <summary>
            /// Exact, case-sensitive name match within Companyid. It matches however many accounts
            /// carry that name.
            /// </summary>
            internal bool IsGstPayableAccount(financial_accounts p)
            {
                return p.account_name == "GST Payable Account" && p.companyid == Companyid;
            }
        }

        private sealed partial class LedgerBankFilter
        {
            /// <summary>
            /// Bank account ids held alongside a LedgerFilter. An empty list matches no bank id.
            /// </summary>
            public List<int> bankAccountIds;
            /// <summary>
            /// LedgerFilter supplying the company and date range to pair with bankAccountIds.
            /// </summary>
            public LedgerFilter ledger;
        }
    }
}
