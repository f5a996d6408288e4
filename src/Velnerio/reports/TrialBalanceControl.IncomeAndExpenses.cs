/*
 * Builds per-account income and expense totals for a trial balance, for one company over an
 * inclusive date range. Each method opens its own SQLite connection at models.GetDBpath() and
 * loads one transaction list plus the account list (FinancialList) through a models instance. It
 * inner-joins them in memory on account id, filters by date, company and usually account_type, and
 * sums one amount per account into a CreditorDto. The transaction list is fetched for the
 * control's CompanyID (1 when null), while the accounts and the filter use the Companyid argument,
 * so rows survive only where both ids agree. The methods share no state beyond CompanyID and can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using System.Data.SQLite;
using FontAwesome.Sharp;
using Guna.UI2.WinForms;


namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        /// <summary>
        /// Totals TDS transactions of type "TDS from Income" on "Income Indirect" accounts, summing
        /// Amount per account. The name suffix "(TDS Receipt)" keeps these rows apart from the same
        /// account's row in GetInDirectIncomeList. For example, TDS rows of 100 and 50 on account 7
        /// named "Interest" give one DTO: AccountId 7, "Interest(TDS Receipt)", 150.
        /// </summary>
        public List<CreditorDto> GetTDSIndirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // The models instance supplies the list queries, while the database path comes from
            // its static GetDBpath.
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                // The connection stays open for the list calls and the join, and is disposed when
                // the using block ends.
                conn.Open();
                // This id only selects which transactions are loaded; the accounts and every Where
                // test use the Companyid parameter instead.
                var companyid = CompanyID ?? 1;
                // Join is an inner join, so transactions whose account_id has no account in
                // FinancialList are dropped. GroupBy on id plus name yields one DTO per account.
                var indirectIncome = md.TdsTransactionListById(conn, companyid).Join(
                        md.FinancialList(conn, Companyid),
                        sale => sale.account_id,
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Income Indirect" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid && a.sale.TransactionType == "TDS from Income")
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name + "(TDS Receipt)",
                        OutstandingAmount = grouped.Sum(s => s.Amount)
                    })
                    .ToList();

                // ToList has already run the whole query inside the using block, so the returned
                // list does not depend on conn after it is disposed.
                return indirectIncome;

            }
        }
        /// <summary>
        /// Sums amount_paid of receipts dated in the range whose account has type "Direct Income",
        /// with one entry per account.
        /// </summary>
        public List<CreditorDto> GetDirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var companyid = CompanyID ?? 1;
                // The receipt's accountname field is passed through Convert.ToInt32 to match
                // account_id. If it holds text that is not an integer, the conversion throws and
                // the whole list fails.
                var directIncome = md.ReceiptsListById(companyid, conn).Join(
                        md.FinancialList(conn, Companyid),
                        sale => Convert.ToInt32(sale.accountname),
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.date >= StartDate1 &&
                        a.sale.date <= EndDate2 &&
                        a.account.account_type == "Direct Income" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name,
                        OutstandingAmount = grouped.Sum(s => s.amount_paid)
                    })
                    .ToList();

                // The list is empty when no receipt matches, never null.
                return directIncome;

            }
        }

        /// <summary>
        /// Totals invoices by service_date for every joined account, since there is no account_type
        /// test, and reports each account's sales net of tax. The name gets a " ServiceIncome"
        /// suffix.
        /// </summary>
        public List<CreditorDto> GetServiceIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();

                var companyid = CompanyID ?? 1;
                // Each invoice contributes total_amount - gst_amount - cess_amount. For example,
                // total 1180 with GST 180 and cess 0 adds 1000 to its account. The GST and raw
                // total are projected but only the net figure is summed.
                var result = md.InvoiceListById(companyid, conn)
                    .Join(
                        md.FinancialList(conn, Companyid),
                        sale => sale.account_id,
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.service_date >= StartDate1 &&
                        a.sale.service_date <= EndDate2 &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .Select(a => new { a.account.account_id, a.account.account_name, a.sale.total_amount, GST = a.sale.gst_amount, SalesWithoutGST = a.sale.total_amount - a.sale.gst_amount - a.sale.cess_amount })
                    .GroupBy(x => new { x.account_id, x.account_name })
                    .Select(group => new CreditorDto
                    {
                        AccountId = group.Key.account_id,
                        AccountName = $"{group.Key.account_name} ServiceIncome",
                        OutstandingAmount = group.Sum(g => g.SalesWithoutGST)
                    })
                    .ToList();

                // The result has one entry per account that had at least one invoice in range.
                return result;
            }
        }
        /// <summary>
        /// Sums amount_paid of payments dated in the range whose account type is exactly "Direct
        /// Expenses".
        /// </summary>
        public List<CreditorDto> GetDirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var companyid = CompanyID ?? 1;
                // The payment's account_id goes through Convert.ToInt32 before matching the
                // account's integer id.
                var directExp = md.PaymentListById(companyid, conn).Join(
                        md.FinancialList(conn, Companyid),
                        sale => Convert.ToInt32(sale.account_id),
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.payment_date >= StartDate1 &&
                        a.sale.payment_date <= EndDate2 &&
                        a.account.account_type == "Direct Expenses" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name,
                        OutstandingAmount = grouped.Sum(s => s.amount_paid)
                    })
                    .ToList();

                // The list is empty when no payment matches the type and dates.
                return directExp;

            }
        }

        /// <summary>
        /// Reads the same payment list as GetDirectExpenseList but keeps "Expenses Indirect"
        /// accounts. A payment therefore lands in at most one of the two lists, decided by its
        /// account's type.
        /// </summary>
        public List<CreditorDto> GetInDirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)      
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();

                var companyid = CompanyID ?? 1;
                // The type string must match exactly; an account typed with different wording or
                // casing appears in neither expense list.
                var inDirectExp = md.PaymentListById(companyid, conn).Join(
                        md.FinancialList(conn, Companyid),
                        sale => Convert.ToInt32(sale.account_id),
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.payment_date >= StartDate1 &&
                        a.sale.payment_date <= EndDate2 &&
                        a.account.account_type == "Expenses Indirect" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name,
                        OutstandingAmount = grouped.Sum(s => s.amount_paid)
                    })
                    .ToList();

                // The list holds one entry per indirect-expense account with payments in range.
                return inDirectExp;

            }
        }
        /// <summary>
        /// Sums amount_paid of receipts on "Income Indirect" accounts by receipt date. The same
        /// account can also appear, with a suffix, in GetTDSIndirectIncomeList, which reads TDS
        /// transactions instead.
        /// </summary>
        public List<CreditorDto> GetInDirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var companyid = CompanyID ?? 1;
                // The join key conversion is the same as in GetDirectIncomeList: receipts'
                // accountname is converted to an int.
                var Indexpenses = md.ReceiptsListById(companyid, conn).Join(
                        md.FinancialList(conn, Companyid),
                        sale => Convert.ToInt32(sale.accountname),
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.date >= StartDate1 &&
                        a.sale.date <= EndDate2 &&
                        a.account.account_type == "Income Indirect" &&
                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name,
                        OutstandingAmount = grouped.Sum(s => s.amount_paid)
                    })
                    .ToList();

                // The variable name aside, the list contains receipt income totals.
                return Indexpenses;

            }
        }

        /// <summary>
        /// Totals purchases by purchase_date for every joined account, with no account_type test,
        /// reporting total minus GST. For example, purchases of 1180 (GST 180) and 590 (GST 90) on
        /// one account give 1770 - 270 = 1500.
        /// </summary>
        public List<CreditorDto> GetpurchaseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var companyid = CompanyID ?? 1;
                // The purchase's account_id is converted with Convert.ToInt32 to match the
                // account's id.
                var Indexpenses = md.PurchasesListById(companyid, conn).Join(
                        md.FinancialList(conn, Companyid),
                        sale => Convert.ToInt32(sale.account_id),
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.purchase_date >= StartDate1 &&
                        a.sale.purchase_date <= EndDate2 &&

                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name,
                        OutstandingAmount = grouped.Sum(s => s.total_amount) - grouped.Sum(p => p.gst_amount)

                    })
                    .ToList();

                // The list holds one entry per account with purchases in range.
                return Indexpenses;

            }
        }
        /// <summary>
        /// Totals purchase returns by their Date field for every joined account, as amount minus
        /// GST per account. For example, returns of 590 (GST 90) and 118 (GST 18) give 708 - 108 =
        /// 600.
        /// </summary>
        public List<CreditorDto> GetpurchasereturnList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models md = new models();
            string dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                var companyid = CompanyID ?? 1;
                // The return's account_id is converted to an int for the join, the same as in the
                // purchase list.
                var Indexpenses = md.PurchaseReturnListById(companyid, conn).Join(
                        md.FinancialList(conn, Companyid),
                        sale => Convert.ToInt32(sale.account_id),
                        account => account.account_id,
                        (sale, account) => new { sale, account })
                    .Where(a =>
                        a.sale.Date >= StartDate1 &&
                        a.sale.Date <= EndDate2 &&

                        a.sale.companyid == Companyid &&
                        a.account.companyid == Companyid)
                    .GroupBy(
                        a => new { a.account.account_id, a.account.account_name },
                        a => a.sale)
                    .Select(grouped => new CreditorDto
                    {
                        AccountId = grouped.Key.account_id,
                        AccountName = grouped.Key.account_name,
                        OutstandingAmount = grouped.Sum(s => s.amount) - grouped.Sum(p => p.gst_amount)

                    })
                    .ToList();

                // Amounts are reported as positive totals. Any sign handling against purchases
                // happens where this list is used.
                return Indexpenses;

            }
        }


    }
}
