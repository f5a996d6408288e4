/*
 * Builds a read-only grid report of per-account amounts for one of six profit-and-loss categories
 * over a date range. The constructor stores the dd/MM/yyyy start and end strings and a category
 * key, builds the layout, then calls LoadAccount. LoadAccount picks the category, calls one to
 * three list builders, and binds a DataTable of name and amount rows ending in a total row. Each
 * builder opens its own SQLite connection, inner-joins one transaction list to the account list
 * from models.FinancialList on account id, keeps rows inside the inclusive date range and company
 * (and, for most builders, one account type), then sums per account into CreditorDto rows. The
 * company id comes from SessionData and falls back to 1 when unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.reports
{
    /// <summary>
    /// User control that shows the report for one category chosen at construction; it loads once
    /// and has no refresh path, so a new range or category needs a new instance.
    /// </summary>
    public class PLViewControl : UserControl
    {
        /// <summary>
        /// Grid that receives the DataTable built in LoadAccount; it is created in InitializeUI, so
        /// it is null until that method has run.
        /// </summary>
        private DataGridView dgvdetails;
        /// <summary>
        /// Start of the range as text in dd/MM/yyyy form; LoadAccount parses it with ParseExact, so
        /// any other layout throws.
        /// </summary>
        private string startdate { get; set; }
        /// <summary>
        /// End of the range, same dd/MM/yyyy form as startdate; the filters treat it as inclusive.
        /// </summary>
        private string enddate { get; set; }
        /// <summary>
        /// Category key compared exactly (case-sensitive) in LoadAccount: DirectIncome,
        /// DirectExpense, IndirectExpense, IndirectIncome, purchase or sales.
        /// </summary>
        private string type { get; set; }

        /// <summary>
        /// Session values copied in InitializeUI; CompanyID is read with a fallback of 1 wherever
        /// it is used, so a null here means company 1.
        /// </summary>
        int? CompanyID = null;
        int? LoginID = null;
        int? YearID = null;
        /// <summary>
        /// Heading label; it starts as "Balance Sheet" and LoadAccount replaces the text once a
        /// known category matches.
        /// </summary>
        private Label lblTitle;
        private IContainer components;
        /// <summary>
        /// The order matters: the fields must be set before InitializeUI, and InitializeUI must run
        /// before LoadAccount, which writes to lblTitle and dgvdetails and reads CompanyID. A bad
        /// date string throws here, so construction fails.
        /// </summary>
        public PLViewControl(string StartDate, string EndDate, string type2)
        {
            InitializeComponent();
            startdate = StartDate;
            enddate = EndDate;
            type = type2;
            InitializeUI();
            LoadAccount();
        }

        private void InitializeUI()
        {
            // Read the session ids before any query runs; the list builders read CompanyID from
            // here rather than from SessionData.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;
            // Heading text is a placeholder that LoadAccount overwrites for every recognised
            // category.
            lblTitle = new Label
            {
                Text = "Balance Sheet",
                Font = new Font("Segoe UI", 12, FontStyle.Bold),
               
                AutoSize = true,
                Padding = new Padding(10)
            };

            // PNL Panel on Top
            Panel pnlPnl = new Panel
            {
                Dock = DockStyle.Top,
                Height = 40
            };
            // The label sits inside a fixed 40-pixel top panel so the heading stays visible while
            // the grid area scrolls.
            pnlPnl.Controls.Add(lblTitle);

            // Grid is read-only with no add or delete rows, so the only rows are the ones
            // LoadAccount puts in the DataTable, total row included.
            dgvdetails = new DataGridView
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true ,
                Dock = DockStyle.Fill
            };

            // Single-column table layout that grows and shrinks with the grid, giving the outer
            // panel something to scroll when the grid is taller than the control.
            TableLayoutPanel tlpMain = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(10)
            };

            tlpMain.Controls.Add(dgvdetails);

            Panel scrollPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            // The layout panel is wrapped in an auto-scroll panel so a long list scrolls inside
            // the control instead of being cut off.
            scrollPanel.Controls.Add(tlpMain);
            // Fill panel is added before the top panel on purpose: WinForms docks controls in
            // reverse order of addition, so pnlPnl claims the top strip first and scrollPanel
            // fills what is left.
            this.Controls.Add(scrollPanel);
            this.Controls.Add(pnlPnl);
        }
       
        

        /// <summary>
        /// Turns the date strings into DateOnly bounds, then runs the branch whose key equals type.
        /// The keys differ from one another, so at most one branch runs; an unknown key leaves the
        /// title as "Balance Sheet" and binds nothing to the grid.
        /// </summary>
        private void LoadAccount()
        {
           
            // ParseExact with the invariant culture accepts only two-digit day, two-digit month
            // and four-digit year separated by slashes, day first; anything else throws a
            // FormatException from here up through the constructor.
            DateTime parsedStart = DateTime.ParseExact(startdate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            DateTime parsedEnd = DateTime.ParseExact(enddate, "dd/MM/yyyy", CultureInfo.InvariantCulture);


            // Only the date part is kept, because every builder compares DateOnly transaction
            // dates against these bounds.
            DateOnly StartDate1 = DateOnly.FromDateTime(parsedStart);
            DateOnly EndDate2 = DateOnly.FromDateTime(parsedEnd);
            // Company id passed to every builder for the account list and the company filters;
            // null falls back to 1.
            int Companyid = CompanyID ?? 1;
            // Income branch merges three sources into one list: receipts against Direct Income
            // accounts, service invoices, and TDS from Income on Direct Income accounts. One
            // account can therefore show up to three rows, told apart by the suffixes the builders
            // add.
            if (type == "DirectIncome")
            {
                lblTitle.Text = "Direct Income and Service Income List and Balance Amount";
                var receipts = GetDirectIncomeList(StartDate1,EndDate2, Companyid);
                var services = GetServiceIncomeList(StartDate1, EndDate2, Companyid);
                var tdsreceipts = GetTDSDirectIncomeList(StartDate1, EndDate2, Companyid);
                // AddRange appends to the receipts list, so the total below covers all three
                // sources together.
                receipts.AddRange(services);
                receipts.AddRange(tdsreceipts);
                // Plain sum of every row, for example 5000 + 1200 + 300 gives 6500; an empty list
                // gives 0.
                decimal total = receipts.Sum(p => p.OutstandingAmount);
                // Two-column table: a text name column and a typed decimal amount column that the
                // grid shows as numbers.
                DataTable dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount",typeof(decimal));
                foreach (var item in receipts)
                {
                    dt.Rows.Add(item.AccountName, item.OutstandingAmount);
                }
                // The total goes in as the last data row, so sorting the grid moves it along with
                // the other rows.
                dt.Rows.Add("TOTAL OUTSTANDING", total);
                dgvdetails.DataSource = dt;

            }
            // Expense branch: payments against Direct Expenses accounts plus TDS from Expense on
            // those accounts, summed the same way as the income branch.
            if (type == "DirectExpense")
            {
                lblTitle.Text = "Direct Expense List and Balance Amount";
                var receipts = GetDirectExpenseList(StartDate1, EndDate2, Companyid);
                var tdsreceipts = GetTDSDirectExpenseList(StartDate1, EndDate2, Companyid);
                receipts.AddRange(tdsreceipts);
                decimal total = receipts.Sum(p => p.OutstandingAmount);
                DataTable dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal));
                foreach (var item in receipts)
                {
                    dt.Rows.Add(item.AccountName, item.OutstandingAmount);
                }
                dt.Rows.Add("TOTAL OUTSTANDING", total);
                dgvdetails.DataSource = dt;
            }
            // Same pattern for Expenses Indirect accounts: payments plus TDS from Expense.
            if (type == "IndirectExpense")
            {
                lblTitle.Text = "Indirect Expense List and Balance Amount";
                var receipts = GetInDirectExpenseList(StartDate1, EndDate2, Companyid);
                var tdsreceipts = GetTDSIndirectExpenseList(StartDate1, EndDate2, Companyid);
                receipts.AddRange(tdsreceipts);
                decimal total = receipts.Sum(p => p.OutstandingAmount);
                DataTable dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal));
                foreach (var item in receipts)
                {
                    dt.Rows.Add(item.AccountName, item.OutstandingAmount);
                }
                dt.Rows.Add("TOTAL OUTSTANDING", total);
                dgvdetails.DataSource = dt;
            }
            // Same pattern for Income Indirect accounts: receipts plus TDS from Income.
            if (type == "IndirectIncome")
            {
                lblTitle.Text = "Indirect Income List and Balance Amount";
                var receipts = GetInDirectIncomeList(StartDate1, EndDate2, Companyid);

                var tdsreceipts = GetTDSIndirectIncomeList(StartDate1, EndDate2, Companyid);
                receipts.AddRange(tdsreceipts);
                decimal total = receipts.Sum(p => p.OutstandingAmount);
                DataTable dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal));
                foreach (var item in receipts)
                {
                    dt.Rows.Add(item.AccountName, item.OutstandingAmount);
                }
                dt.Rows.Add("TOTAL OUTSTANDING", total);
                dgvdetails.DataSource = dt;
            }
            // Purchases minus purchase returns. Returns are kept in a separate list and shown as
            // negative rows, and the total is their difference: purchases of 1000 and 500 with
            // returns of 200 give 1500 - 200 = 1300.
            if (type == "purchase")
            {
                lblTitle.Text = "Purchase and PurchaseReturn List and Balance Amount";
                var purchases = GetpurchaseList(StartDate1, EndDate2, Companyid);
                var pruchasereturn = GetpurchasereturnList(StartDate1, EndDate2, Companyid);
                decimal purchaseamt = purchases.Sum(p => p.OutstandingAmount);
                decimal returnamt = pruchasereturn.Sum(p => p.OutstandingAmount);
                // Purchases and returns are not merged, so the total subtracts the return sum
                // rather than adding it.
                decimal totalamt = purchaseamt - returnamt;
                DataTable dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal));
                foreach (var item in purchases)
                {
                    dt.Rows.Add(item.AccountName, item.OutstandingAmount);
                }
                foreach (var item in pruchasereturn)
                {
                    // The minus sign is put on the amount's text, and the table converts the text
                    // into the decimal column, so the row shows a negative value that matches how
                    // the total treats it.
                    dt.Rows.Add(item.AccountName+" Purchase Return", "-"+item.OutstandingAmount.ToString());
                }
                dt.Rows.Add("TOTAL OUTSTANDING", totalamt);
                dgvdetails.DataSource = dt;
            }
            // Sales minus sales returns, built the same way as the purchase branch: sales of 2000
            // with returns of 250 give a total of 1750, and each return row is shown negative.
            if (type == "sales")
            {
                lblTitle.Text = "Sales and SalesReturn List and Balance Amount";
                var sales = GetsalesList(StartDate1, EndDate2, Companyid);
                var salesreturn = GetsalesreturnList(StartDate1, EndDate2, Companyid);

                // The variable names are reused from the purchase branch but hold the sales
                // figures here.
                decimal purchaseamt = sales.Sum(p => p.OutstandingAmount);
                decimal returnamt = salesreturn.Sum(p => p.OutstandingAmount);
                decimal totalamt = purchaseamt - returnamt;
                DataTable dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal));
                foreach (var item in sales)
                {
                    dt.Rows.Add(item.AccountName, item.OutstandingAmount);
                }
                foreach (var item in salesreturn)
                {
                    dt.Rows.Add(item.AccountName + " Sales Return", "-"+item.OutstandingAmount.ToString());
                }
                dt.Rows.Add("TOTAL OUTSTANDING", totalamt);
                dgvdetails.DataSource = dt;
            }
        }

        /// <summary>
        /// Sums TDS transactions of type TDS from Income posted to Direct Income accounts, one
        /// CreditorDto per account tagged "(TDS Receipt)". The same join, filter and group shape is
        /// used by the three TDS builders below, which differ only in account type, transaction
        /// type and suffix.
        /// </summary>
        public List<CreditorDto> GetTDSDirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            // Each builder opens and disposes its own connection through the using declaration, so
            // the Direct Income branch opens three connections in turn.
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            // The transaction list is loaded with the session company, or 1 if unset, while the
            // account list and the filters use the Companyid parameter; LoadAccount passes the
            // same fallback value, so the two agree for the calls made here.
            int CompanyID = this.CompanyID ?? 1;
            // Join is an inner join: transactions whose account_id has no match in the account
            // list are dropped, and an account id listed twice would count each of its
            // transactions twice. ToList runs the whole chain before the connection is disposed at
            // method exit.
            return mm.TdsTransactionListById(conn, CompanyID)
             .Join(mm.FinancialList(conn, Companyid),
                sale => sale.account_id,                       // TDSTransaction.account_id
                account => account.account_id,                 // financial.account_id
                (sale, account) => new { sale, account })      // Combine the result
            .Where(a => a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Direct Income" && a.sale.companyid == Companyid && a.account.companyid == Companyid &&
                        a.sale.TransactionType == "TDS from Income")
            .GroupBy(a => new { a.account.account_id, a.account.account_name })
            .Select(grouped => new CreditorDto
            {
                AccountId = grouped.Key.account_id,
                AccountName = grouped.Key.account_name+"(TDS Receipt)",
                OutstandingAmount = grouped.Sum(s => s.sale.Amount)
            })
            .ToList();
        }
        /// <summary>
        /// TDS from Expense transactions on Direct Expenses accounts, summed per account and tagged
        /// "(TDS Paid)".
        /// </summary>
        public List<CreditorDto> GetTDSDirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.TdsTransactionListById(conn, CompanyID)
             .Join(mm.FinancialList(conn, Companyid),
                sale => sale.account_id,                       // TDSTransaction.account_id
                account => account.account_id,                 // financial.account_id
                (sale, account) => new { sale, account })      // Combine the result
            .Where(a => a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Direct Expenses" && a.sale.companyid == Companyid && a.account.companyid == Companyid &&
                        a.sale.TransactionType == "TDS from Expense")
            .GroupBy(a => new { a.account.account_id, a.account.account_name })
            .Select(grouped => new CreditorDto
            {
                AccountId = grouped.Key.account_id,
                AccountName = grouped.Key.account_name+"(TDS Paid)",
                OutstandingAmount = grouped.Sum(s => s.sale.Amount)
            })
            .ToList();
        }
        /// <summary>
        /// TDS from Expense transactions on Expenses Indirect accounts, summed per account and
        /// tagged "(TDS Paid)".
        /// </summary>
        public List<CreditorDto> GetTDSIndirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.TdsTransactionListById(conn, CompanyID)
             .Join(mm.FinancialList(conn, Companyid),
                sale => sale.account_id,                       // TDSTransaction.account_id
                account => account.account_id,                 // financial.account_id
                (sale, account) => new { sale, account })      // Combine the result
            .Where(a => a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Expenses Indirect" && a.sale.companyid == Companyid && a.account.companyid == Companyid &&
                        a.sale.TransactionType == "TDS from Expense")
            .GroupBy(a => new { a.account.account_id, a.account.account_name })
            .Select(grouped => new CreditorDto
            {
                AccountId = grouped.Key.account_id,
                AccountName = grouped.Key.account_name + "(TDS Paid)",
                OutstandingAmount = grouped.Sum(s => s.sale.Amount)
            })
            .ToList();
        }
        /// <summary>
        /// TDS from Income transactions on Income Indirect accounts, summed per account and tagged
        /// "(TDS Receipt)".
        /// </summary>
        public List<CreditorDto> GetTDSIndirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.TdsTransactionListById(conn, CompanyID)
             .Join(mm.FinancialList(conn, Companyid),
                sale => sale.account_id,                       // TDSTransaction.account_id
                account => account.account_id,                 // financial.account_id
                (sale, account) => new { sale, account })      // Combine the result
            .Where(a => a.sale.TransactionDate >= StartDate1 &&
                        a.sale.TransactionDate <= EndDate2 &&
                        a.account.account_type == "Income Indirect" && a.sale.companyid == Companyid && a.account.companyid == Companyid &&
                        a.sale.TransactionType == "TDS from Income")
            .GroupBy(a => new { a.account.account_id, a.account.account_name })
            .Select(grouped => new CreditorDto
            {
                AccountId = grouped.Key.account_id,
                AccountName = grouped.Key.account_name + "(TDS Receipt)",
                OutstandingAmount = grouped.Sum(s => s.sale.Amount)
            })
            .ToList();
        }
        /// <summary>
        /// Sums amount_paid of receipts per Direct Income account over the inclusive date range;
        /// the account names are left untagged, unlike the TDS and service rows.
        /// </summary>
        public List<CreditorDto> GetDirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            // Receipts hold the account id in the accountname field, so it goes through
            // Convert.ToInt32 to match the integer account_id key of the account list.
            return mm.ReceiptsListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => Convert.ToInt32(sale.accountname),
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.date >= StartDate1 &&
                            a.sale.date <= EndDate2 &&
                            a.account.account_type == "Direct Income" && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name })             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.sale.amount_paid)
                })
                .ToList();
        }

        /// <summary>
        /// Sums service invoice amounts net of tax per account, tagged " ServiceIncome". It filters
        /// by service_date and company only, with no account-type condition, so invoices on any
        /// account in the list are counted.
        /// </summary>
        public List<CreditorDto> GetServiceIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            // Net amount per invoice is total_amount - gst_amount - cess_amount: an invoice of
            // 1180 with gst 180 and cess 0 adds 1000 to its account. The total_amount and
            // gst_amount fields are carried in the projection but only the net value is summed.
            return mm.InvoiceListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => sale.account_id,
                    account => account.account_id,
                    (sale, account) => new { sale, account })
                .Where(a => a.sale.service_date >= StartDate1 &&
                            a.sale.service_date <= EndDate2 && a.sale.companyid == Companyid && a.account.companyid == Companyid)
                .Select(a => new
                {
                    a.account.account_id,
                    a.account.account_name,
                    a.sale.total_amount,
                    a.sale.gst_amount,
                    SalesWithoutGST = a.sale.total_amount - a.sale.gst_amount - a.sale.cess_amount
                })
                .GroupBy(x => new { x.account_id, x.account_name })
                .Select(group => new CreditorDto
                {
                    AccountId = group.Key.account_id,
                    AccountName = group.Key.account_name+ " ServiceIncome",
                    OutstandingAmount = group.Sum(g => g.SalesWithoutGST)
                })
                .ToList();
        }


        /// <summary>
        /// Sums amount_paid of payments per Direct Expenses account, filtered on payment_date
        /// inside the inclusive range.
        /// </summary>
        public List<CreditorDto> GetDirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            // account_id goes through Convert.ToInt32 so the join key has the same integer type as
            // the account list's account_id.
            return mm.PaymentListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => Convert.ToInt32(sale.account_id),
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.payment_date >= StartDate1 &&
                            a.sale.payment_date <= EndDate2 &&
                            a.account.account_type == "Direct Expenses" && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name })             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.sale.amount_paid)
                })
                .ToList();
        }
        /// <summary>
        /// Same as GetDirectExpenseList but restricted to Expenses Indirect accounts.
        /// </summary>
        public List<CreditorDto> GetInDirectExpenseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            // Payments carry the account link in account_id, converted to int for the join.
            return mm.PaymentListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => Convert.ToInt32(sale.account_id),
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.payment_date >= StartDate1 &&
                            a.sale.payment_date <= EndDate2 &&
                            a.account.account_type == "Expenses Indirect" && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name })             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.sale.amount_paid)
                })
                .ToList();
        }
        /// <summary>
        /// Same as GetDirectIncomeList but restricted to Income Indirect accounts.
        /// </summary>
        public List<CreditorDto> GetInDirectIncomeList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            // As with direct income, the receipt's accountname field holds the account id and is
            // converted to int to match.
            return mm.ReceiptsListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => Convert.ToInt32(sale.accountname),
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.date >= StartDate1 &&
                            a.sale.date <= EndDate2 &&
                            a.account.account_type == "Income Indirect" && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name })             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.sale.amount_paid)
                })
                .ToList();
        }
        /// <summary>
        /// Per account, the sum of purchase total_amount minus the sum of gst_amount, filtered on
        /// purchase_date and company with no account-type condition. Two purchases of 1180 and 590
        /// with gst 180 and 90 give 1770 - 270 = 1500. Cess is not subtracted here, unlike the
        /// service income builder.
        /// </summary>
        public List<CreditorDto> GetpurchaseList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.PurchasesListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => sale.account_id,
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.purchase_date >= StartDate1 &&
                            a.sale.purchase_date <= EndDate2 && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name }, a => a.sale)             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.total_amount)-grouped.Sum(s => s.gst_amount)
                })
                .ToList();
        }
        /// <summary>
        /// Purchase returns per account: sum of amount minus sum of gst_amount, filtered on the
        /// return's Date. LoadAccount subtracts these results from the purchase total.
        /// </summary>
        public List<CreditorDto> GetpurchasereturnList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.PurchaseReturnListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => sale.account_id,
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.Date >= StartDate1 &&
                            a.sale.Date <= EndDate2 && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name }, a => a.sale)             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.amount) - grouped.Sum(s => s.gst_amount)
                })
                .ToList();
        }
        /// <summary>
        /// Sales per account: sum of total_amount minus sum of gst_amount, filtered on sale_date
        /// and company. The sales list is fetched with the connection first, unlike the other list
        /// calls here, which take the company id first.
        /// </summary>
        public List<CreditorDto> GetsalesList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.SalesListById(conn, CompanyID)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => sale.account_id,
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.sale_date >= StartDate1 &&
                            a.sale.sale_date <= EndDate2 && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name }, a => a.sale)             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.total_amount) - grouped.Sum(s => s.gst_amount)
                })
                .ToList();
        }
        /// <summary>
        /// Sales returns per account: sum of amount minus sum of gst_amount, filtered on Date.
        /// LoadAccount shows these as negative rows and subtracts them from the sales total.
        /// </summary>
        public List<CreditorDto> GetsalesreturnList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            models mm = new models();
            string dbPath = models.GetDBpath();
            using var conn = new SQLiteConnection("Data Source=" + dbPath);
            conn.Open();
            int CompanyID = this.CompanyID ?? 1;
            return mm.SalesReturnListById(CompanyID, conn)
                .Join(mm.FinancialList(conn, Companyid),
                    sale => sale.account_id,
                    account => account.account_id,     // Account.account_id
                    (sale, account) => new { sale, account }) // Combine them
                .Where(a => a.sale.Date >= StartDate1 &&
                            a.sale.Date <= EndDate2 && a.sale.companyid == Companyid && a.account.companyid == Companyid) // Filter on combined data
                .GroupBy(a => new { a.account.account_id, a.account.account_name }, a => a.sale)             // Group
                .Select(grouped => new CreditorDto                                                  // Select into DTO
                {
                    AccountId = grouped.Key.account_id,
                    AccountName = grouped.Key.account_name,
                    OutstandingAmount = grouped.Sum(s => s.amount) - grouped.Sum(s => s.gst_amount)
                })
                .ToList();
        }

        /// <summary>
        /// Releases the components container when disposing; the child controls added in
        /// InitializeUI are released by the base UserControl disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases and sets font-based scaling, and must run
        /// before InitializeUI adds the controls.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
