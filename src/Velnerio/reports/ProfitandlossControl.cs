/*
 * Builds a trading and profit-and-loss statement for the session's company over a date range,
 * shows it as a two-sided grid, and exports it to PDF or Excel. LoadProfitandloss (run from the
 * constructor with the session's financial year) and the Search, Print and Excel button handlers
 * each follow the same steps. They query purchases, sales, their returns, payments, receipts, TDS
 * transactions and invoices through the models class, sum them net of GST and cess, and store the
 * results in the class's decimal properties. The grid-filling code, the PDF writer and the Excel
 * writer only read those properties, so each export starts with a fresh computation over
 * StartDate1 and EndDate1, the range last set by loading or searching. Clicking a linked category
 * label opens a detail view for that category in a modal window.
 */
using Velnerio.data;
using ClosedXML.Excel;
using iText.IO.Font.Constants;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using HorizontalAlignment = iText.Layout.Properties.HorizontalAlignment;

namespace Velnerio.reports
{
    /// <summary>
    /// Builds all of its controls in code: a date bar, a title label and a read-only four-column
    /// grid. The grid has debit particulars and amount on the left and credit particulars and
    /// amount on the right, with the figures held in the properties below.
    /// </summary>
    public class ProfitandlossControl : UserControl
    {
        /// <summary>
        /// Only the search handler reads the pickers. Loading, printing, Excel export and the
        /// detail view use StartDate1 and EndDate1 instead, so the pickers and the shown report can
        /// differ until Search is clicked.
        /// </summary>
        private DateTimePicker dtpStartDate;
        private DateTimePicker dtpEndDate;
        private Button btnSearch;
        private Button btnPrint;
        private Button btnExcel;
        private Label lblTitle;
        private DataGridView dgv;
        private Panel _parentpanel;
        /// <summary>
        /// Copied from SessionData in InitializeLayout. Every query uses CompanyID ?? 1, so a
        /// missing session company falls back to company 1.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        /// <summary>
        /// Picks the financial year whose start and end dates become the first report range in
        /// LoadProfitandloss; when it is null, no year lookup happens.
        /// </summary>
        private int? YearID;
        /// <summary>
        /// The range of the figures currently held in the properties. LoadProfitandloss and
        /// BtnSearch_Click set it; the print, Excel and detail handlers read it. An export
        /// therefore covers the last loaded or searched range, not the pickers' current values.
        /// </summary>
        private DateOnly StartDate1;
        private DateOnly EndDate1;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Figures written by each computation pass and read by the grid, PDF and Excel code.
        /// Transaction amounts are net of GST and cess where the source row carries them; the stock
        /// values come from ProfitAndLossCalculator.
        /// </summary>
        decimal OpeningStock { get; set; }
        decimal PurchaseAccounts { get; set; }
        decimal DirectExpenses { get; set; }
        decimal DirectIncome { get; set; }
        /// <summary>
        /// GrossProfitC and GrossProfitB always receive the same value, as do GrossLossC and
        /// GrossLossB. The side that does not apply is set to -1, and the grid tests &gt;= 0 to
        /// choose which row to show. A real amount is never negative here, because losses pass
        /// through Math.Abs.
        /// </summary>
        decimal GrossProfitC { get; set; }
        decimal GrossLossC { get; set; }
        decimal SalesAccounts { get; set; }
        decimal ClosingStock { get; set; }
        decimal IndirectExpenses { get; set; }
        decimal IndirectIncome { get; set; }
        decimal GrossProfitB { get; set; }
        decimal GrossLossB { get; set; }
        /// <summary>
        /// Same -1 convention as the gross fields: whichever of NetProfit and NetLoss does not
        /// apply is set to -1.
        /// </summary>
        decimal NetProfit { get; set; }
        decimal NetLoss { get; set; }
        /// <summary>
        /// Trading total, shown on both sides. In the profit case it is the credit side sum; in the
        /// loss case it is the debit side sum.
        /// </summary>
        decimal Grosstotal { get; set; }
        decimal NetTotal { get; set; }
        /// <summary>
        /// PurchaseReturn and SalesReturn hold the return totals, net of GST and cess, that are
        /// subtracted from PurchaseAccounts and SalesAccounts. No grid, PDF or Excel row shows them
        /// on their own.
        /// </summary>
        decimal PurchaseReturn { get; set; }
        decimal SalesReturn { get; set; }
        /// <summary>
        /// Sum of payments made to 'Duties &amp; Taxes' accounts in the range. It is charged
        /// against the net result in both the profit branch and the loss branch.
        /// </summary>
        public decimal DutyTaxes { get; set; }
        /// <summary>
        /// The order matters. InitializeLayout creates the label and grid and copies the session
        /// IDs into the fields, and LoadProfitandloss needs both to compute and show the first
        /// report.
        /// </summary>
        public ProfitandlossControl(Panel parentpanel)
        {
            InitializeComponent();
            InitializeLayout();
            _parentpanel = parentpanel;
            // The argument is compared only with the financial year's companyid; the queries
            // themselves use the CompanyID field.
            LoadProfitandloss(CompanyID ?? 1);
        }
        /// <summary>
        /// Creates every control, reads the session IDs and wires the events. It must run before
        /// any method that touches lblTitle or dgv.
        /// </summary>
        private void InitializeLayout()
        {
            // The custom format affects only how the date is shown. The search handler reads Value
            // and keeps its Date part, so the time of day never reaches the filters.
            dtpStartDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200
            };

            dtpEndDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200
            };

            // Search recomputes and refills the grid. Print and Excel recompute over the stored
            // range and then write a file.
            btnSearch = new Button { Text = "Search By Date", Width = 120 };
            btnPrint = new Button { Text = "Print", Width = 120 };
            btnExcel = new Button { Text = "Excel", Width = 120 };
            lblTitle = new Label { AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold) };

            // Button styling
            void StyleButton(Button btn)
            {
                // Local helper that gives the three buttons one look; it sets only appearance
                // properties.
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }
            StyleButton(btnSearch);
            StyleButton(btnPrint);
            StyleButton(btnExcel);
            // Read once, when the control is built, so a later change of session company or year
            // does not reach an existing instance.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;
            // DataGridView
            dgv = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnCount = 4,
                BackgroundColor = Color.White
            };

            // ColumnCount created four plain text columns. The two Particulars names and the two
            // Amount names repeat, so the code addresses columns by index, not by name.
            dgv.Columns[0].Name = "Particulars";
            dgv.Columns[1].Name = "Amount";
            dgv.Columns[2].Name = "Particulars";
            dgv.Columns[3].Name = "Amount";

            // While visual styles are on, headers ignore the colours in
            // ColumnHeadersDefaultCellStyle, so this must stay false for the blue header to show.
            dgv.EnableHeadersVisualStyles = false;
            dgv.ColumnHeadersDefaultCellStyle.BackColor = Color.Blue;
            dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgv.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold);
            dgv.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Top Panel layout
            FlowLayoutPanel topPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 40,
                Controls =
        {
            new Label { Text = "Start Date:", AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) },
            dtpStartDate,
            new Label { Text = "End Date:", AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) },
            dtpEndDate,
            btnSearch,
            btnPrint,
            btnExcel
        }
            };

            // Holds the title label that LoadProfitandloss and the search handler fill with the
            // report range.
            Panel titlePanel = new Panel { Dock = DockStyle.Top, Height = 30, Controls = { lblTitle } };

            // Docked controls are laid out from the last added to the first. topPanel therefore
            // sits on top, titlePanel under it, and the Fill grid takes the rest of the space. If
            // the grid were added last, it would fill the whole control and lie under the panels.
            this.Controls.Add(dgv);
            this.Controls.Add(titlePanel);
            this.Controls.Add(topPanel);
            this.BackColor = Color.FromArgb(245, 248, 251);

            // Event bindings
            btnSearch.Click += BtnSearch_Click;
            // Print and Excel recompute before writing, so they do not depend on the grid being
            // current. They do depend on StartDate1 and EndDate1.
            btnPrint.Click += BtnPrint_Click;
            btnExcel.Click += BtnExcel_Click;
            // Only link cells react to clicks; SetLinkCell turns the category labels into link
            // cells so that this handler can open their details.
            dgv.CellContentClick += dgv_CellContentClick;
        }
        /// <summary>
        /// Recomputes every figure over the stored range with the same steps as BtnSearch_Click,
        /// then passes the results to GenerateProfitLossExcel. It leaves the grid untouched, so the
        /// grid can show older numbers than the exported file.
        /// </summary>
        private void BtnExcel_Click(object? sender, EventArgs e)
        {
            Velnerio.data.models obj = new Velnerio.data.models();
            string strpath = models.GetDBpath();
            // One connection serves the whole computation and is closed when the using block ends.
            // GenerateProfitLossExcel is called inside this block and opens a second connection of
            // its own.
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + strpath))
            {
                con.Open();
                // This local hides the nullable field, so the lambdas below compare with a plain
                // int that falls back to 1.
                var CompanyID = this.CompanyID ?? 1;

                // Trigger an action
                MessageBox.Show("Print PDF function triggered.");
                // The stored range from the last load or search. If LoadProfitandloss found no
                // financial year and no search has run, both ends are default(DateOnly).
                var startDate = StartDate1;
                var endDate = EndDate1;

                // 🟠 Purchases excluding GST
                var PurchaseList = obj.PurchasesListById(CompanyID, con)
                    .Where(p => p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == CompanyID)
                    .Select(p => new
                    {
                        PurchaseWithoutGST = p.total_amount - p.gst_amount - p.cess_amount
                    })
                    .ToList();
                // Each purchase counts its total minus GST and cess; for example, total 1180 with
                // GST 180 and cess 0 counts as 1000. An empty list sums to 0.
                PurchaseAccounts = PurchaseList.Sum(p => p.PurchaseWithoutGST);

                // 🟠 Purchase Returns verified by companyid 
                var purchasereturn = obj.PurchaseReturnListById(CompanyID, con)
                .Where(p => p.Date >= startDate && p.Date <= endDate && p.companyid == CompanyID)
                .Select(p => new
                {
                    PurchaseReturnWithoutGST = p.amount - p.gst_amount - p.cess_amount
                }).ToList();

                // Returns use their own amount field and are filtered on Date. Like every range
                // filter here, the test includes both ends.
                PurchaseReturn = purchasereturn.Sum(p => p.PurchaseReturnWithoutGST);
                // Purchase returns reduce the purchase figure, so the PurchaseAccounts that is
                // shown is net of returns: 1000 of purchases and 200 of returns give 800.
                PurchaseAccounts -= PurchaseReturn;
                // 🟢 Sales excluding GST
                var SalesList = obj.SalesListById(con, CompanyID)
                    .Where(s => s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == CompanyID)
                    .Select(s => new
                    {
                        SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount
                    })
                    .ToList();
                // Sales are netted of GST and cess in the same way as purchases.
                SalesAccounts = SalesList.Sum(p => p.SalesWithoutGST);

                // 🟢 Sales Returns verified by companyid
                var salereturn = obj.SalesReturnListById(CompanyID, con)
               .Where(s => s.Date >= startDate && s.Date <= endDate && s.companyid == CompanyID)
               .Select(s => new
               {
                   SalesReturnWithoutGST = s.amount - s.gst_amount - s.cess_amount
               }).ToList();
                SalesReturn = salereturn.Sum(p => p.SalesReturnWithoutGST);
                // Sales returns reduce SalesAccounts; the figure goes negative if the returns in
                // the range exceed the sales.
                SalesAccounts -= SalesReturn;
                // 🔵 Duties & Taxes verified by companyid
                var Dutyandtaxes = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Duties & Taxes" &&
                                a.sale.companyid == CompanyID  && a.account.companyid == CompanyID )
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();

                // Only payments whose joined account has the exact type 'Duties & Taxes' count.
                // Join is an inner join: a payment whose account_id has no match in FinancialList
                // is left out, and an account_id listed twice counts its payments twice.
                DutyTaxes = Dutyandtaxes.Sum(x => x.Amount);

                // 🔵 Direct Expenses verified by companyid
                var DirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.account_id),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Direct Expenses" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // TDS rows add to Direct Expenses only when the transaction type is 'TDS from
                // Expense' and the joined account is a Direct Expenses account.
                var TDSDirectExpenses = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Expenses" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Direct Expenses is the payments to Direct Expenses accounts, whose account_id is
                // converted with Convert.ToInt32 before matching, plus the matching TDS. For
                // example, payments of 150 and TDS of 15 give 165.
                DirectExpenses = DirectExpenses1.Sum(x => x.Amount) + TDSDirectExpenses.Sum(x => x.Amount);


                // 🔵 Direct Income verified by companyid
                var DirectIncome1 = obj.ReceiptsListById( CompanyID,con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Direct Income" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // TDS from Income rows on Direct Income accounts; they are added to the receipts
                // total below.
                var TDSDirectIncome = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Income" &&
                                a.s.TransactionType == "TDS from Income")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Every invoice with a service_date in the range is joined to its account and
                // counted net of GST and cess, whatever the account type. The sum goes into Direct
                // Income.
                var obj1 = obj.InvoiceListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.service_date >= startDate && a.sale.service_date <= endDate && a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        PurchaseWithoutGST = a.sale.total_amount - a.sale.gst_amount - a.sale.cess_amount
                    })
                    .ToList();
                var invoiceamount = obj1.Sum(x => x.PurchaseWithoutGST);
                // The receipts part matched accounts by converting each receipt's accountname with
                // Convert.ToInt32, so accountname must hold a numeric account id. A non-numeric
                // value throws FormatException and ends the handler. Direct Income is receipts
                // plus TDS plus invoices, for example 50 + 5 + 200 = 255.
                DirectIncome = DirectIncome1.Sum(x => x.Amount)+TDSDirectIncome.Sum(x => x.Amount);
                DirectIncome = DirectIncome + invoiceamount;


                // 🔴 Indirect Expenses verified by companyid
                var IndirectExpenses1 = obj.PaymentListById( CompanyID,con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Expenses Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // Indirect expenses take 'TDS from Expense' rows on 'Expenses Indirect' accounts.
                // The rule is the same as on the direct side, with a different account type.
                var TDSDirIncome = obj.TdsTransactionListById( con,CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Expenses Indirect" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Payments to 'Expenses Indirect' accounts plus their TDS. Account type strings
                // must match the stored values exactly; a type spelled differently in the data
                // falls into no category.
                IndirectExpenses = IndirectExpenses1.Sum(p => p.Amount) + TDSDirIncome.Sum(x => x.Amount);

                // 🔴 Indirect Income verified by companyid
                var IndirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Income Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Income' rows on 'Income Indirect' accounts.
                var TDSforIncome = obj.TdsTransactionListById(con, CompanyID)
                     .Join(obj.FinancialList(con, CompanyID),
                           sale => sale.account_id,
                           account => account.account_id,
                           (s, account) => new { s, account })
                     .Where(a => a.s.TransactionDate >= startDate &&
                                 a.s.TransactionDate <= endDate &&
                                 a.s.companyid == CompanyID &&
                                 a.account.account_type == "Income Indirect" &&
                                 a.s.TransactionType == "TDS from Income")
                     .Select(a => new
                     {
                         Amount = a.s.Amount,
                         a.s.account_id,
                         a.s.TransactionType,
                         a.s.ID,
                         a.s.companyid,
                         a.s.TransactionDate
                     })
                     .ToList();

                // Receipts to 'Income Indirect' accounts, matched through accountname as for
                // Direct Income, plus their TDS.
                IndirectIncome = IndirectIncome1.Sum(x => x.Amount)+TDSforIncome.Sum(x => x.Amount);

                // Function 1
                var plCalculator = new ProfitAndLossCalculator(startDate, endDate, obj, CompanyID);
                // The call returns a closingstockmodel directly, so the handler waits for it. It
                // supplies both the opening and the closing stock for the range.
                closingstockmodel closing = plCalculator.GetNewClosingStockAsync();
                decimal openingvalue = closing.openingstock;
                decimal closingvalue = closing.closingstock;
                ClosingStock = closingvalue;
                OpeningStock = openingvalue;
                // Function 2
                if (endDate >= DateOnly.FromDateTime(DateTime.Now))
                {
                    // When the range ends today or later, this second value replaces the closing
                    // stock; the opening stock keeps the first value. DateTime.Now is local time,
                    // so 'today' follows the machine's clock.
                    closingstockmodel closinStockmodels = plCalculator.GetTotalClosingStockValueAsync();
                    ClosingStock = closinStockmodels.closingstock;
                }

                // Gross result is the credit side (sales, closing stock, direct income) minus the
                // debit side (purchases, opening stock, direct expenses). Example: 1000 + 200 + 50
                // = 1250 against 700 + 100 + 150 = 950 gives 300.
                decimal profit = (SalesAccounts + ClosingStock + DirectIncome) - (PurchaseAccounts + OpeningStock + DirectExpenses);

                // A gross result of exactly 0 enters neither branch; only the search handler
                // clears the result fields before this point.
                if (profit > 0)
                {
                    // In the 300 example, both profit fields get 300 and both loss fields get -1,
                    // which tells the writers to put the gross profit row on the debit side.
                    GrossProfitB = profit;
                    GrossProfitC = profit;
                    GrossLossB = -1;
                    GrossLossC = -1;

                    // The trading total is the credit side, 1250 in the example. The debit side of
                    // 950 plus the 300 profit reaches the same figure.
                    Grosstotal = SalesAccounts + ClosingStock + DirectIncome;

                    // Subtract duty/taxes only from profit
                    decimal netProfitBeforeExpenses = (GrossProfitB + IndirectIncome) - IndirectExpenses - DutyTaxes;

                    // Example: gross profit 300, indirect income 40, indirect expenses 60 and
                    // duties 20 give 300 + 40 - 60 - 20 = 260. NetProfit is then 260 and NetTotal
                    // is 60 + 20 + 260 = 340. A result of exactly 0 sets neither net field.
                    if (netProfitBeforeExpenses > 0)
                    {
                        NetProfit = netProfitBeforeExpenses;
                        NetLoss = -1;

                        NetTotal = IndirectExpenses + DutyTaxes + NetProfit;
                    }
                    else if (netProfitBeforeExpenses < 0)
                    {
                        // A negative result is stored as a positive loss: -60 becomes NetLoss 60,
                        // with NetProfit set to -1.
                        NetLoss = Math.Abs(netProfitBeforeExpenses);
                        NetProfit = -1;

                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                }
                else if (profit < 0)
                {
                    // Example: a credit side of 600 against a debit side of 950 gives -350, so
                    // both loss fields hold 350 and both profit fields hold -1.
                    GrossLossB = Math.Abs(profit);
                    GrossLossC = GrossLossB;
                    GrossProfitB = -1;
                    GrossProfitC = -1;

                    // In the loss case the trading total is the debit side, 950 in the example;
                    // the 600 credit side plus the 350 loss matches it.
                    Grosstotal = PurchaseAccounts + OpeningStock + DirectExpenses;

                    // Add Duty/Tax to loss
                    decimal netLossBeforeRecovery = GrossLossB + IndirectExpenses + DutyTaxes - IndirectIncome;

                    // With a loss of 350, indirect expenses 60, duties 20 and indirect income 40,
                    // this is 390, a net loss. NetTotal becomes 60 + 20 + 390 = 470.
                    if (netLossBeforeRecovery > 0)
                    {
                        NetLoss = netLossBeforeRecovery;
                        NetProfit = -1;

                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                    else if (netLossBeforeRecovery < 0)
                    {
                        // Here indirect income outweighs the gross loss and charges: 50 + 10 + 5 -
                        // 100 = -35 gives NetProfit 35, and NetTotal becomes 100 + 35 = 135.
                        NetProfit = Math.Abs(netLossBeforeRecovery);
                        NetLoss = -1;

                        NetTotal = IndirectIncome + NetProfit;
                    }
                }


                // Called after every property has been set, because the Excel writer only reads
                // the properties.
                GenerateProfitLossExcel(startDate, endDate);
            }
        }

        /// <summary>
        /// Takes the picker dates as the new report range and stores them in StartDate1 and
        /// EndDate1 for the export and detail handlers. It then recomputes every figure and
        /// rebuilds the grid.
        /// </summary>
        private void BtnSearch_Click(object? sender, EventArgs e)
        {
            // Get selected start and end dates as strings
            string startDateStr = dtpStartDate.Value.ToString("dd/MM/yyyy");
            // These strings feed only the title. Without a culture argument, '/' becomes the
            // current culture's date separator.
            string endDateStr = dtpEndDate.Value.ToString("dd/MM/yyyy");
            models obj = new models();
            string strpath = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + strpath))
            {
                con.Open();
                var CompanyID = this.CompanyID ?? 1;
                // Only the date part is kept, so a one-day range covers every record dated that
                // day. A start date after the end date matches no transactions, and every
                // transaction sum is then 0.
                var startDate = DateOnly.FromDateTime(dtpStartDate.Value.Date);
                var endDate = DateOnly.FromDateTime(dtpEndDate.Value.Date);
                // Stored before the queries so that a later Print, Excel or detail click uses this
                // same range.
                StartDate1 = startDate;
                EndDate1 = endDate;
                lblTitle.Text = "Profit & Loss A/c as of " + startDateStr + " to " + endDateStr;
                // 🟠 Purchases excluding GST
                var PurchaseList = obj.PurchasesListById( CompanyID,con)
                    .Where(p => p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == CompanyID)
                    .Select(p => new
                    {
                        PurchaseWithoutGST = p.total_amount - p.gst_amount - p.cess_amount
                    })
                    .ToList();
                // Purchases net of GST and cess, as in the other handlers.
                PurchaseAccounts = PurchaseList.Sum(p => p.PurchaseWithoutGST);

                // 🟠 Purchase Returns verified by companyid
                var purchasereturn = obj.PurchaseReturnListById(CompanyID, con)
                .Where(p => p.Date >= startDate && p.Date <= endDate && p.companyid == CompanyID)
                .Select(p => new
                {
                    PurchaseReturnWithoutGST = p.amount - p.gst_amount - p.cess_amount
                }).ToList();

                PurchaseReturn = purchasereturn.Sum(p => p.PurchaseReturnWithoutGST);
                // Returns come off purchases before the gross result is computed, so the grid
                // shows net purchases.
                PurchaseAccounts -= PurchaseReturn;
                // 🟢 Sales excluding GST
                var SalesList = obj.SalesListById(con, CompanyID)
                    .Where(s => s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == CompanyID)
                    .Select(s => new
                    {
                        SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount
                    })
                    .ToList();
                // Sales net of GST and cess; an empty result sums to 0.
                SalesAccounts = SalesList.Sum(p => p.SalesWithoutGST);

                // 🟢 Sales Returns verified by companyid
                var salereturn = obj.SalesReturnListById(CompanyID, con)
               .Where(s => s.Date >= startDate && s.Date <= endDate && s.companyid == CompanyID)
               .Select(s => new
               {
                   SalesReturnWithoutGST = s.amount - s.gst_amount - s.cess_amount
               }).ToList();
                SalesReturn = salereturn.Sum(p => p.SalesReturnWithoutGST);
                // Sales returns reduce SalesAccounts before it is shown.
                SalesAccounts -= SalesReturn;
                // 🟢 Duties and Taxes verified by companyid
                var DutyandTaxes = obj.PaymentListById( CompanyID,con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Duties & Taxes" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // Duties and taxes: only payments whose account type is exactly 'Duties & Taxes'
                // and where both the payment and the account belong to the company.
                DutyTaxes = DutyandTaxes.Sum(x => x.Amount);
                // 🟢 Direct Expenses verified by companyid
                var DirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.account_id),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Direct Expenses" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // Adds 'TDS from Expense' amounts on Direct Expenses accounts to the payment total
                // below.
                var TDSDirectExpenses = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Expenses" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Direct Expenses is payments plus TDS; both queries apply the same inclusive date
                // range.
                DirectExpenses = DirectExpenses1.Sum(x => x.Amount) + TDSDirectExpenses.Sum(x => x.Amount);

                // 🟢 Direct Income verified by companyid 
                var DirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Direct Income" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                var TDSDirectIncome = obj.TdsTransactionListById( con,CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Income" &&
                                a.s.TransactionType == "TDS from Income")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Invoices joined to any account of the company; their net amounts are added to
                // Direct Income after the receipts and TDS.
                var obj1 = obj.InvoiceListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.service_date >= startDate && a.sale.service_date <= endDate && a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        PurchaseWithoutGST = a.sale.total_amount - a.sale.gst_amount - a.sale.cess_amount
                    })
                    .ToList();
                var invoiceamount = obj1.Sum(x => x.PurchaseWithoutGST);
                // Receipts joined through Convert.ToInt32(accountname) plus TDS from Income; the
                // invoice sum is added on the next line.
                DirectIncome = DirectIncome1.Sum(x => x.Amount) + TDSDirectIncome.Sum(x => x.Amount);
                DirectIncome = DirectIncome + invoiceamount;

                // 🔵 Indirect Expenses verified by companyid
                var IndirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Expenses Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Expense' on 'Expenses Indirect' accounts, added to the indirect
                // payments.
                var TDSDirIncome = obj.TdsTransactionListById( con,CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Expenses Indirect" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Indirect Expenses is payments to 'Expenses Indirect' accounts plus the TDS rows
                // above.
                IndirectExpenses = IndirectExpenses1.Sum(p => p.Amount)+TDSDirIncome.Sum(x => x.Amount);

                // 🔵 Indirect Income verified by companyid
                var IndirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Income Indirect" &&
                                a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Income' on 'Income Indirect' accounts.
                var TDSforIncome = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Income Indirect" &&
                                a.s.TransactionType == "TDS from Income")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();

                // Indirect Income is receipts plus TDS; it offsets charges in both the profit and
                // the loss branch.
                IndirectIncome = IndirectIncome1.Sum(x => x.Amount) + TDSforIncome.Sum(x => x.Amount);

                // Function 1
                var plCalculator = new ProfitAndLossCalculator(startDate, endDate, obj, CompanyID);
                // Opening and closing stock for the searched range come from the calculator and
                // are not read from the grid.
                closingstockmodel closing = plCalculator.GetNewClosingStockAsync();
                decimal openingvalue = closing.openingstock;
                decimal closingvalue = closing.closingstock;
                ClosingStock = closingvalue;
                OpeningStock = openingvalue;
                // Function 2
                if (endDate >= DateOnly.FromDateTime(DateTime.Now))
                {
                    // For a range ending today or later, closing stock is replaced by this value.
                    closingstockmodel closinStockmodels = plCalculator.GetTotalClosingStockValueAsync();
                    ClosingStock = closinStockmodels.closingstock;
                }

                // Clearing the results first means that a gross result of exactly 0 runs neither
                // branch and leaves every field at 0, so no value from an earlier search survives.
                // The grid then shows a Gross Profit c/o row of 0.00.
                GrossLossB = 0;
                GrossProfitB = 0;
                GrossProfitC = 0;
                GrossLossC = 0;
                Grosstotal = 0;
                NetTotal = 0;
                NetProfit = 0;
                NetLoss = 0;

                // Same gross formula as in the other handlers; changing it means changing all four
                // copies.
                decimal profit = (SalesAccounts + ClosingStock + DirectIncome) - (PurchaseAccounts + OpeningStock + DirectExpenses);

                if (profit > 0)
                {
                    // Profit case: both profit fields hold the amount and the loss fields hold -1,
                    // which selects the debit-side c/o row and the credit-side b/f row.
                    GrossProfitB = profit;
                    GrossProfitC = profit;
                    GrossLossB = -1;
                    GrossLossC = -1;

                    // The total is the credit side; the debit side plus the gross profit equals
                    // it.
                    Grosstotal = SalesAccounts + ClosingStock + DirectIncome;

                    // Subtract duty/taxes only from profit
                    decimal netProfitBeforeExpenses = (GrossProfitB + IndirectIncome) - IndirectExpenses - DutyTaxes;

                    // A net result of exactly 0 sets neither net field; after the clearing above
                    // both stay 0.
                    if (netProfitBeforeExpenses > 0)
                    {
                        NetProfit = netProfitBeforeExpenses;
                        NetLoss = -1;

                        NetTotal = IndirectExpenses + DutyTaxes + NetProfit;
                    }
                    else if (netProfitBeforeExpenses < 0)
                    {
                        // The net loss becomes positive, and NetProfit -1 hides the profit row.
                        NetLoss = Math.Abs(netProfitBeforeExpenses);
                        NetProfit = -1;

                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                }
                else if (profit < 0)
                {
                    // Loss case: the loss is stored as a positive amount on both loss fields.
                    GrossLossB = Math.Abs(profit);
                    GrossLossC = GrossLossB;
                    GrossProfitB = -1;
                    GrossProfitC = -1;

                    // The total is the debit side; the credit side plus the gross loss equals it.
                    Grosstotal = PurchaseAccounts + OpeningStock + DirectExpenses;

                    // Add Duty/Tax to loss
                    decimal netLossBeforeRecovery = GrossLossB + IndirectExpenses + DutyTaxes - IndirectIncome;

                    // Duties add to the loss in the same way that indirect expenses do.
                    if (netLossBeforeRecovery > 0)
                    {
                        NetLoss = netLossBeforeRecovery;
                        NetProfit = -1;

                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                    else if (netLossBeforeRecovery < 0)
                    {
                        // A negative value means indirect income outweighed the gross loss and
                        // charges.
                        NetProfit = Math.Abs(netLossBeforeRecovery);
                        NetLoss = -1;

                        // In this case the total is indirect income plus net profit, e.g. 100 + 35
                        // = 135.
                        NetTotal = IndirectIncome + NetProfit;
                    }
                }


                // The grid is rebuilt from scratch on each search, and rows appear in the order of
                // the statements below.
                dgv.Rows.Clear();

                // First row
                int row1Index = dgv.Rows.Add("Opening Stock", OpeningStock.ToString("F2"), "Sales Accounts", SalesAccounts.ToString("F2"));
                // Only category labels become link cells. The click handler dispatches on these
                // exact texts, so changing a label here needs the same change in
                // dgv_CellContentClick.
                SetLinkCell(dgv, row1Index, 2, "Sales Accounts");

                // Second row
                int row2Index = dgv.Rows.Add("Purchase Accounts", PurchaseAccounts.ToString("F2"), "Closing Stock", ClosingStock.ToString("F2"));
                // Purchase Accounts in the debit column is linked; Closing Stock on the same row
                // is not.
                SetLinkCell(dgv, row2Index, 0, "Purchase Accounts");

                // Third row
                int row3Index = dgv.Rows.Add("Direct Expenses", DirectExpenses.ToString("F2"), "Direct Income", DirectIncome.ToString("F2"));
                // Both direct categories on this row are linked, one in each particulars column.
                SetLinkCell(dgv, row3Index, 0, "Direct Expenses");
                SetLinkCell(dgv, row3Index, 2, "Direct Income");

                // The -1 sentinel decides the side. After a profit GrossProfitC is at least 0 and
                // the row goes on the debit side; after a loss it is -1 and the loss goes on the
                // credit side.
                if (GrossProfitC >= 0)
                {
                    dgv.Rows.Add("Gross Profit c/o", GrossProfitC.ToString("F2"), "", "");
                }
                else if (GrossLossC >= 0)
                {
                    // Empty strings in the first two cells keep the loss under the credit columns.
                    dgv.Rows.Add("", "", "Gross Loss c/o", GrossLossC.ToString("F2"));
                }
                // Total row
                var totalRowIndex = dgv.Rows.Add("Total", Grosstotal.ToString("F2"), "Total", Grosstotal.ToString("F2"));
                // The styling is set on the row itself, so the trading total stays blue whatever
                // the grid's default style is.
                var totalRow = dgv.Rows[totalRowIndex];
                totalRow.DefaultCellStyle.BackColor = Color.Blue;  // blue background
                totalRow.DefaultCellStyle.ForeColor = Color.White;    // white bold text
                totalRow.DefaultCellStyle.Font = new Font(dgv.Font, FontStyle.Bold);

                // The b/f row checks the loss field first. After a profit GrossLossB is -1, so the
                // profit is brought forward on the credit side, opposite its c/o row.
                if (GrossLossB >= 0)
                {
                    dgv.Rows.Add("Gross Loss b/f", GrossLossB.ToString("F2"), "", "");
                }else if (GrossProfitB >= 0)
                {
                    // After the clearing, a zero gross result already showed a loss b/f row of
                    // 0.00, so this branch is reached only with a real profit.
                    dgv.Rows.Add("", "", "Gross Profit b/f", GrossProfitB.ToString("F2"));
                }
                // Sixth row
                int row4Index =   dgv.Rows.Add("Indirect Expenses", IndirectExpenses.ToString("F2"), "Indirect Incomes", IndirectIncome.ToString("F2"));
                SetLinkCell(dgv, row4Index, 0, "Indirect Expenses");
                SetLinkCell(dgv, row4Index, 2, "Indirect Incomes");
                // Seventh row
                dgv.Rows.Add("Duties and Taxes", DutyTaxes.ToString("F2"), "", "");

                // NetProfit is checked first; when no net branch ran, its cleared value of 0 shows
                // a Net Profit c/o row of 0.00.
                if (NetProfit >= 0)
                {
                    dgv.Rows.Add("Net Profit c/o", NetProfit.ToString("F2"), "", "");
                }
                else if (NetLoss >= 0)
                {
                    // Empty strings in the first two cells keep the net loss under the credit
                    // columns.
                    dgv.Rows.Add("", "", "Net Loss c/o", NetLoss.ToString("F2"));
                }


                // Total row
                var NetTotalIndex = dgv.Rows.Add("NetTotal", NetTotal.ToString("F2"), "NetTotal", NetTotal.ToString("F2"));
                // Same bold blue styling as the trading total, so the two closing rows stand out.
                var NetTotalindex = dgv.Rows[NetTotalIndex];
                NetTotalindex.DefaultCellStyle.BackColor = Color.Blue;  // blue background
                NetTotalindex.DefaultCellStyle.ForeColor = Color.White;    // white bold text
                NetTotalindex.DefaultCellStyle.Font = new Font(dgv.Font, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Recomputes every figure for StartDate1 and EndDate1 with the same steps as the search
        /// handler, without touching the grid. It then writes the PDF and offers it through
        /// GenerateProfitLossReport.
        /// </summary>
        private void BtnPrint_Click(object? sender, EventArgs e)
        {
            Velnerio.data.models obj = new Velnerio.data.models();
            string strpath = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + strpath))
            {
                con.Open();
                // The message box is modal and appears before any data is read, so it must be
                // dismissed before the computation starts.
                var CompanyID = this.CompanyID ?? 1;

                // Trigger an action
                MessageBox.Show("Print PDF function triggered.");
                // The PDF always covers the stored range, even if the pickers were changed without
                // clicking Search.
                var startDate = StartDate1;
                var endDate = EndDate1;

                // 🟠 Purchases excluding GST
                var PurchaseList = obj.PurchasesListById(CompanyID, con)
                    .Where(p => p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == CompanyID)
                    .Select(p => new
                    {
                        PurchaseWithoutGST = p.total_amount - p.gst_amount - p.cess_amount
                    })
                    .ToList();
                // Purchases net of GST and cess.
                PurchaseAccounts = PurchaseList.Sum(p => p.PurchaseWithoutGST);

                // 🟠 Purchase Returns verified by companyid
                var purchasereturn = obj.PurchaseReturnListById(CompanyID, con)
                .Where(p => p.Date >= startDate && p.Date <= endDate && p.companyid == CompanyID)
                .Select(p => new
                {
                    PurchaseReturnWithoutGST = p.amount - p.gst_amount - p.cess_amount
                }).ToList();

                PurchaseReturn = purchasereturn.Sum(p => p.PurchaseReturnWithoutGST);
                // Returns reduce purchases before the gross result.
                PurchaseAccounts -= PurchaseReturn;
                // 🟢 Sales excluding GST
                var SalesList = obj.SalesListById(con, CompanyID)
                    .Where(s => s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == CompanyID)
                    .Select(s => new
                    {
                        SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount
                    })
                    .ToList();
                // Sales net of GST and cess.
                SalesAccounts = SalesList.Sum(p => p.SalesWithoutGST);

                // 🟢 Sales Returns verified by companyid
                var salereturn = obj.SalesReturnListById(CompanyID, con)
               .Where(s => s.Date >= startDate && s.Date <= endDate && s.companyid == CompanyID)
               .Select(s => new
               {
                   SalesReturnWithoutGST = s.amount - s.gst_amount - s.cess_amount
               }).ToList();
                SalesReturn = salereturn.Sum(p => p.SalesReturnWithoutGST);
                // Sales returns reduce sales.
                SalesAccounts -= SalesReturn;
                // 🔵 Duties & Taxes verified by companyid
                var Dutyandtaxes = obj.PaymentListById( CompanyID,con)
                    .Join(obj.FinancialList(con,CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Duties & Taxes" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();

                // Same duties rule as in the other handlers: the type must be exactly 'Duties &
                // Taxes' and both sides must belong to the company.
                DutyTaxes = Dutyandtaxes.Sum(x => x.Amount);

                // 🔵 Direct Expenses verified by companyid
                var DirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.account_id),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Direct Expenses" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Expense' rows on Direct Expenses accounts, added to the payments on
                // the next total.
                var TDSDirectExpenses = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Expenses" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Direct expenses are payments, matched after converting account_id with
                // Convert.ToInt32, plus TDS from Expense.
                DirectExpenses = DirectExpenses1.Sum(x => x.Amount) + TDSDirectExpenses.Sum(x => x.Amount);
                // 🔵 Direct Income verified by companyid
                var DirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Direct Income" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // Invoice amounts are computed here but added to Direct Income only after the TDS
                // query below.
                var obj1 = obj.InvoiceListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.service_date >= startDate && a.sale.service_date <= endDate && a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        PurchaseWithoutGST = a.sale.total_amount - a.sale.gst_amount - a.sale.cess_amount
                    })
                    .ToList();
                var TDSDirectIncome = obj.TdsTransactionListById( con, CompanyID)
                    .Join(obj.FinancialList(con,CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid ==  CompanyID &&
                                a.account.account_type == "Direct Income" &&
                                a.s.TransactionType == "TDS from Income")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                var invoiceamount = obj1.Sum(x => x.PurchaseWithoutGST);
                // Receipts plus TDS from Income first; the invoices are added on the next line.
                DirectIncome = DirectIncome1.Sum(x => x.Amount)+ TDSDirectIncome.Sum(x => x.Amount);
                DirectIncome = DirectIncome + invoiceamount;
                // 🔴 Indirect Expenses verified by companyid
                var IndirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con,CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Expenses Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Expense' rows on 'Expenses Indirect' accounts.
                var TDSDirIncome = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Expenses Indirect" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Indirect Expenses is payments plus TDS.
                IndirectExpenses = IndirectExpenses1.Sum(p => p.Amount)+TDSDirIncome.Sum(x => x.Amount);
                // 🔴 Indirect Income verified by companyid
                var IndirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Income Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Income' rows on 'Income Indirect' accounts.
                var TDSforIncome = obj.TdsTransactionListById(con, CompanyID)
                 .Join(obj.FinancialList(con, CompanyID),
                       sale => sale.account_id,
                       account => account.account_id,
                       (s, account) => new { s, account })
                 .Where(a => a.s.TransactionDate >= startDate &&
                             a.s.TransactionDate <= endDate &&
                             a.s.companyid == CompanyID &&
                             a.account.account_type == "Income Indirect" &&
                             a.s.TransactionType == "TDS from Income")
                 .Select(a => new
                 {
                     Amount = a.s.Amount,
                     a.s.account_id,
                     a.s.TransactionType,
                     a.s.ID,
                     a.s.companyid,
                     a.s.TransactionDate
                 })
                 .ToList();
                // Indirect Income is receipts plus TDS.
                IndirectIncome = IndirectIncome1.Sum(x => x.Amount) + TDSforIncome.Sum(x => x.Amount);

                // Function 1
                var plCalculator = new ProfitAndLossCalculator(startDate, endDate, obj, CompanyID);
                // Opening and closing stock for the stored range.
                closingstockmodel closing = plCalculator.GetNewClosingStockAsync();
                decimal openingvalue = closing.openingstock;
                decimal closingvalue = closing.closingstock;
                ClosingStock = closingvalue;
                OpeningStock = openingvalue;
                // Function 2
                if (endDate >= DateOnly.FromDateTime(DateTime.Now))
                {
                    // Replaces closing stock when the stored range ends today or later.
                    closingstockmodel closinStockmodels = plCalculator.GetTotalClosingStockValueAsync();
                    ClosingStock = closinStockmodels.closingstock;
                }

                // Gross result with the same formula and worked example as in the other handlers.
                decimal profit = (SalesAccounts + ClosingStock + DirectIncome) - (PurchaseAccounts + OpeningStock + DirectExpenses);

                // Profit branch: this is what decides the PDF's c/o and b/f sides.
                if (profit > 0)
                {
                    GrossProfitB = profit;
                    GrossProfitC = profit;
                    GrossLossB = -1;
                    GrossLossC = -1;

                    // The credit side becomes the printed trading total.
                    Grosstotal = SalesAccounts + ClosingStock + DirectIncome;

                    // Subtract duty/taxes only from profit
                    decimal netProfitBeforeExpenses = (GrossProfitB + IndirectIncome) - IndirectExpenses - DutyTaxes;

                    if (netProfitBeforeExpenses > 0)
                    {
                        NetProfit = netProfitBeforeExpenses;
                        NetLoss = -1;

                        // Debit-side total of the profit-and-loss section when a net profit
                        // results.
                        NetTotal = IndirectExpenses + DutyTaxes + NetProfit;
                    }
                    else if (netProfitBeforeExpenses < 0)
                    {
                        NetLoss = Math.Abs(netProfitBeforeExpenses);
                        NetProfit = -1;

                        // A net loss after a gross profit; the total adds charges and the loss.
                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                }
                else if (profit < 0)
                {
                    GrossLossB = Math.Abs(profit);
                    GrossLossC = GrossLossB;
                    GrossProfitB = -1;
                    GrossProfitC = -1;

                    // The debit side becomes the printed trading total.
                    Grosstotal = PurchaseAccounts + OpeningStock + DirectExpenses;

                    // Add Duty/Tax to loss
                    decimal netLossBeforeRecovery = GrossLossB + IndirectExpenses + DutyTaxes - IndirectIncome;

                    if (netLossBeforeRecovery > 0)
                    {
                        NetLoss = netLossBeforeRecovery;
                        NetProfit = -1;

                        // Charges plus the net loss.
                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                    else if (netLossBeforeRecovery < 0)
                    {
                        NetProfit = Math.Abs(netLossBeforeRecovery);
                        NetLoss = -1;

                        // Indirect income plus the net profit recovered from a gross loss.
                        NetTotal = IndirectIncome + NetProfit;
                    }
                }
                // Runs once the properties are final. The PDF writer reads them and opens its own
                // connection for the owner details.
                GenerateProfitLossReport(startDate, endDate);
            }
        }
        /// <summary>
        /// Sets the first report range from the session's financial year, computes every figure and
        /// fills the grid. It is called once from the constructor, so it decides what the user sees
        /// first.
        /// </summary>
        private void LoadProfitandloss(int companyid)
        {
            // When YearID is null the range stays as it was, which on first use is
            // default(DateOnly) at both ends.
            var sessionFinancialYear = this.YearID;
            Velnerio.data.models obj = new Velnerio.data.models();
            string strpath = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + strpath))
            {
                con.Open();
                // Queries use the field, or 1; the companyid argument is used only in the
                // financial-year match below.
                var CompanyID = this.CompanyID ?? 1;

                string startDatedate;
                string endDateDate;
                if (sessionFinancialYear != null)
                {
                    // The year must match both the session year id and the argument's company.
                    // FirstOrDefault returns null when none matches, and the range is then left
                    // unchanged.
                    financial_year? fin = obj.FinancialYearsList(con, CompanyID).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == companyid);

                    // If found, get its start and end dates
                    if (fin != null)
                    {
                        // Formatting with InvariantCulture and parsing back with the same pattern
                        // keeps only the day, month and year of the stored values.
                        startDatedate = fin.start_date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        endDateDate = fin.end_time.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                        // ParseExact cannot fail here, because the text was produced with the same
                        // pattern and culture.
                        DateTime parsedStartDate = DateTime.ParseExact(startDatedate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        DateTime parsedEndDate = DateTime.ParseExact(endDateDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        // These become the range that every later Print, Excel and detail click
                        // uses until a search replaces it.
                        StartDate1 = DateOnly.FromDateTime(parsedStartDate);
                        EndDate1 = DateOnly.FromDateTime(parsedEndDate);
                    }
                }
                var endDate = EndDate1;
                var startDate = StartDate1;
                // Interpolation applies dd/MM/yyyy with the current culture, so the separator
                // follows that culture rather than always being '/'.
                lblTitle.Text =$"Profit & Loss A/c as of {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";
                // 🟠 Purchases excluding GST
                var PurchaseList = obj.PurchasesListById(CompanyID, con)
                    .Where(p => p.purchase_date >= startDate && p.purchase_date <= endDate && p.companyid == CompanyID)
                    .Select(p => new
                    {
                        PurchaseWithoutGST = p.total_amount - p.gst_amount - p.cess_amount
                    })
                    .ToList();
                // Purchases net of GST and cess for the financial-year range.
                PurchaseAccounts = PurchaseList.Sum(p => p.PurchaseWithoutGST);

                // 🟠 Purchase Returns verified by companyid
                var purchasereturn = obj.PurchaseReturnListById(CompanyID, con)
                .Where(p => p.Date >= startDate && p.Date <= endDate && p.companyid == CompanyID)
                .Select(p => new
                {
                    PurchaseReturnWithoutGST = p.amount - p.gst_amount - p.cess_amount
                }).ToList();

                PurchaseReturn = purchasereturn.Sum(p => p.PurchaseReturnWithoutGST);
                // Returns come off purchases before the gross result.
                PurchaseAccounts -= PurchaseReturn;
                // 🟢 Sales excluding GST
                var SalesList = obj.SalesListById(con, CompanyID)
                    .Where(s => s.sale_date >= startDate && s.sale_date <= endDate && s.companyid == CompanyID)
                    .Select(s => new
                    {
                        SalesWithoutGST = s.total_amount - s.gst_amount - s.cess_amount
                    })
                    .ToList();
                // Sales net of GST and cess.
                SalesAccounts = SalesList.Sum(p => p.SalesWithoutGST);

                // 🟢 Sales Returns verified by companyid
                var salereturn = obj.SalesReturnListById(CompanyID, con)
               .Where(s => s.Date >= startDate && s.Date <= endDate && s.companyid == CompanyID)
               .Select(s => new
               {
                   SalesReturnWithoutGST = s.amount - s.gst_amount - s.cess_amount
               }).ToList();
                SalesReturn = salereturn.Sum(p => p.SalesReturnWithoutGST);
                // Sales returns come off sales.
                SalesAccounts -= SalesReturn;
                // 🔵 Duties & Taxes verified by companyid
                var Dutyandtaxes = obj.PaymentListById( CompanyID,con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Duties & Taxes" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // Payments to 'Duties & Taxes' accounts.
                DutyTaxes = Dutyandtaxes.Sum(x => x.Amount);

                // 🔵 Direct Expenses verified by companyid
                var DirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.account_id),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Direct Expenses" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Expense' rows on Direct Expenses accounts.
                var TDSDirectExpenses = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Expenses" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Direct Expenses is payments plus TDS.
                DirectExpenses = DirectExpenses1.Sum(x => x.Amount) + TDSDirectExpenses.Sum(x => x.Amount);
                // 🔵 Direct Income verified by companyid
                var DirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Direct Income" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // Invoices of the company, netted of GST and cess, destined for Direct Income.
                var obj1 = obj.InvoiceListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.service_date >= startDate && a.sale.service_date <= endDate && a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        PurchaseWithoutGST = a.sale.total_amount - a.sale.gst_amount - a.sale.cess_amount
                    })
                    .ToList();
                // 'TDS from Income' rows on Direct Income accounts.
                var TDSDirectIncome = obj.TdsTransactionListById(con, CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Direct Income" &&
                                a.s.TransactionType == "TDS from Income")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                var invoiceamount = obj1.Sum(x => x.PurchaseWithoutGST);
                // Receipts plus TDS; the invoice sum is added next.
                DirectIncome = DirectIncome1.Sum(x => x.Amount)+ TDSDirectIncome.Sum(x => x.Amount);
                DirectIncome = DirectIncome + invoiceamount;
                // 🔴 Indirect Expenses verified by companyid
                var IndirectExpenses1 = obj.PaymentListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.payment_date >= startDate && a.sale.payment_date <= endDate &&
                                a.account.account_type == "Expenses Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Expense' rows on 'Expenses Indirect' accounts.
                var TDSDirIncome = obj.TdsTransactionListById( con,CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Expenses Indirect" &&
                                a.s.TransactionType == "TDS from Expense")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();
                // Indirect Expenses is payments plus TDS.
                IndirectExpenses = IndirectExpenses1.Sum(p => p.Amount)+TDSDirIncome.Sum(x => x.Amount);
                // 🔴 Indirect Income verified by companyid
                var IndirectIncome1 = obj.ReceiptsListById(CompanyID, con)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => Convert.ToInt32(sale.accountname),
                          account => account.account_id,
                          (sale, account) => new { sale, account })
                    .Where(a => a.sale.date >= startDate && a.sale.date <= endDate &&
                                a.account.account_type == "Income Indirect" &&
                                 a.sale.companyid == CompanyID && a.account.companyid == CompanyID)
                    .Select(a => new
                    {
                        Amount = a.sale.amount_paid
                    })
                    .ToList();
                // 'TDS from Income' rows on 'Income Indirect' accounts.
                var TDSforIncome = obj.TdsTransactionListById( con,CompanyID)
                    .Join(obj.FinancialList(con, CompanyID),
                          sale => sale.account_id,
                          account => account.account_id,
                          (s, account) => new { s, account })
                    .Where(a => a.s.TransactionDate >= startDate &&
                                a.s.TransactionDate <= endDate &&
                                a.s.companyid == CompanyID &&
                                a.account.account_type == "Income Indirect" &&
                                a.s.TransactionType == "TDS from Income")
                    .Select(a => new
                    {
                        Amount = a.s.Amount,
                        a.s.account_id,
                        a.s.TransactionType,
                        a.s.ID,
                        a.s.companyid,
                        a.s.TransactionDate
                    })
                    .ToList();

                // Indirect Income is receipts plus TDS.
                IndirectIncome = IndirectIncome1.Sum(x => x.Amount) + TDSforIncome.Sum(x=>x.Amount);

                // Function 1
                var plCalculator = new ProfitAndLossCalculator(startDate, endDate, obj, CompanyID);
                // Stock values for the financial-year range.
                closingstockmodel closing = plCalculator.GetNewClosingStockAsync();
                decimal openingvalue = closing.openingstock;
                decimal closingvalue = closing.closingstock;
                ClosingStock = closingvalue;
                OpeningStock = openingvalue;
                // Function 2
                if (endDate >= DateOnly.FromDateTime(DateTime.Now))
                {
                    // Applies only when the financial year has not yet ended by today's date.
                    closingstockmodel closinStockmodels = plCalculator.GetTotalClosingStockValueAsync();
                    ClosingStock = closinStockmodels.closingstock;
                }

                // Gross result, credit side minus debit side.
                decimal profit = (SalesAccounts + ClosingStock + DirectIncome) - (PurchaseAccounts + OpeningStock + DirectExpenses);

                if (profit > 0)
                {
                    GrossProfitB = profit;
                    GrossProfitC = profit;
                    GrossLossB = -1;
                    GrossLossC = -1;

                    // Profit case: the trading total is the credit side.
                    Grosstotal = SalesAccounts + ClosingStock + DirectIncome;

                    // Subtract duty/taxes only from profit
                    decimal netProfitBeforeExpenses = (GrossProfitB + IndirectIncome) - IndirectExpenses - DutyTaxes;

                    if (netProfitBeforeExpenses > 0)
                    {
                        NetProfit = netProfitBeforeExpenses;
                        NetLoss = -1;

                        // Net profit case: the total is charges plus the profit.
                        NetTotal = IndirectExpenses + DutyTaxes + NetProfit;
                    }
                    else if (netProfitBeforeExpenses < 0)
                    {
                        NetLoss = Math.Abs(netProfitBeforeExpenses);
                        NetProfit = -1;

                        // A gross profit turned into a net loss by charges.
                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                }
                else if (profit < 0)
                {
                    GrossLossB = Math.Abs(profit);
                    GrossLossC = GrossLossB;
                    GrossProfitB = -1;
                    GrossProfitC = -1;

                    // Loss case: the trading total is the debit side.
                    Grosstotal = PurchaseAccounts + OpeningStock + DirectExpenses;

                    // Add Duty/Tax to loss
                    decimal netLossBeforeRecovery = GrossLossB + IndirectExpenses + DutyTaxes - IndirectIncome;

                    if (netLossBeforeRecovery > 0)
                    {
                        NetLoss = netLossBeforeRecovery;
                        NetProfit = -1;

                        // Net loss case: the total is charges plus the loss.
                        NetTotal = IndirectExpenses + DutyTaxes + NetLoss;
                    }
                    else if (netLossBeforeRecovery < 0)
                    {
                        NetProfit = Math.Abs(netLossBeforeRecovery);
                        NetLoss = -1;

                        // Net profit recovered from a gross loss; the total is indirect income
                        // plus profit.
                        NetTotal = IndirectIncome + NetProfit;
                    }
                }

                // Rebuilds the grid so the constructor shows the year's statement right away.
                dgv.Rows.Clear();

                // First row
                int row1Index = dgv.Rows.Add("Opening Stock", OpeningStock.ToString("F2"), "Sales Accounts", SalesAccounts.ToString("F2"));
                // Linked label, so a click opens the sales details for the stored range.
                SetLinkCell(dgv, row1Index, 2, "Sales Accounts");

                // Second row
                int row2Index = dgv.Rows.Add("Purchase Accounts", PurchaseAccounts.ToString("F2"), "Closing Stock", ClosingStock.ToString("F2"));
                // Purchase Accounts link.
                SetLinkCell(dgv, row2Index, 0, "Purchase Accounts");

                // Third row
                int row3Index = dgv.Rows.Add("Direct Expenses", DirectExpenses.ToString("F2"), "Direct Income", DirectIncome.ToString("F2"));
                SetLinkCell(dgv, row3Index, 0, "Direct Expenses");
                SetLinkCell(dgv, row3Index, 2, "Direct Income");

                // The -1 sentinel picks the debit-side profit row or the credit-side loss row.
                if (GrossProfitC >= 0)
                {
                    dgv.Rows.Add("Gross Profit c/o", GrossProfitC.ToString("F2"), "", "");
                }
                else if (GrossLossC >= 0)
                {
                    // Blank debit cells keep the loss under the credit columns.
                    dgv.Rows.Add("", "", "Gross Loss c/o", GrossLossC.ToString("F2"));
                }
                // Total row
                var totalRowIndex = dgv.Rows.Add("Total", Grosstotal.ToString("F2"), "Total", Grosstotal.ToString("F2"));
                // Bold blue styling on the trading total row.
                var totalRow = dgv.Rows[totalRowIndex];
                totalRow.DefaultCellStyle.BackColor = Color.Blue;  // blue background
                totalRow.DefaultCellStyle.ForeColor = Color.White;    // white bold text
                totalRow.DefaultCellStyle.Font = new Font(dgv.Font, FontStyle.Bold);

                if (GrossLossB >= 0)
                {
                    // After a profit GrossLossB is -1, so this row appears only after a loss.
                    dgv.Rows.Add("Gross Loss b/f", GrossLossB.ToString("F2"), "", "");
                }
                else if(GrossProfitB >= 0)
                {
                    dgv.Rows.Add("", "", "Gross Profit b/f", GrossProfitB.ToString("F2"));
                }
                // Sixth row
              int  row4Index=   dgv.Rows.Add("Indirect Expenses", IndirectExpenses.ToString("F2"), "Indirect Incomes", IndirectIncome.ToString("F2"));
                // Both indirect labels are linked; the plural 'Indirect Incomes' is the text the
                // click handler expects.
                SetLinkCell(dgv, row4Index, 0, "Indirect Expenses");
                SetLinkCell(dgv, row4Index, 2, "Indirect Incomes");
                // Seventh row
                dgv.Rows.Add("Duties and Taxes", DutyTaxes.ToString("F2"), "", "");

                // The net profit row takes precedence when both fields are at least 0.
                if (NetProfit >= 0)
                {
                    dgv.Rows.Add("Net Profit c/o", NetProfit.ToString("F2"), "", "");
                }
                else if (NetLoss >= 0)
                {
                    dgv.Rows.Add("", "", "Net Loss c/o", NetLoss.ToString("F2"));
                }


                // Total row
                var NetTotalIndex = dgv.Rows.Add("NetTotal", NetTotal.ToString("F2"), "NetTotal", NetTotal.ToString("F2"));
                // Bold blue styling on the closing net total row.
                var NetTotalindex = dgv.Rows[NetTotalIndex];
                NetTotalindex.DefaultCellStyle.BackColor = Color.Blue;  // blue background
                NetTotalindex.DefaultCellStyle.ForeColor = Color.White;    // white bold text
                NetTotalindex.DefaultCellStyle.Font = new Font(dgv.Font, FontStyle.Bold);

            }
        }
        /// <summary>
        /// Writes the statement from the stored properties to the company's PDF path, then asks the
        /// user where to save a copy. The properties must be computed first, as BtnPrint_Click
        /// does.
        /// </summary>
        private void GenerateProfitLossReport(DateOnly startDate, DateOnly endDate)
        {
            Velnerio.data.models obj = new Velnerio.data.models();
            string strpath = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + strpath))
            {
                con.Open();
                // Owner details for the header; a null result switches to placeholder lines.
                var ownerinfo = obj.GetOwnerInformation(CompanyID ?? 1, con);
                // PDF path
                string pdfPath = models.GetPDFPath(CompanyID ?? 1);
                // The three usings close the layout document, the PDF and the writer in reverse
                // order when the block ends.
                using (PdfWriter writer = new PdfWriter(pdfPath))
                using (PdfDocument pdf = new PdfDocument(writer))
                using (iText.Layout.Document doc = new iText.Layout.Document(pdf))
                {
                    // These standard fonts are built into iText, so nothing is loaded from disk.
                    var font = PdfFontFactory.CreateFont(StandardFonts.TIMES_ROMAN);
                    var courierFont = PdfFontFactory.CreateFont(StandardFonts.COURIER);
                    var boldhelvetica = PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD);
                    var regularhelvetica = PdfFontFactory.CreateFont(StandardFonts.HELVETICA);
                    if (ownerinfo != null)
                    {
                        // Two-column header: 20% of the width for the logo, 80% for the company
                        // block.
                        Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 20, 80 }))
                            .UseAllAvailableWidth();

                        string logoPath = models.GetLogoPath(CompanyID ?? 1);

                        // File.Exists returns false for a null or missing path; a 'No Logo' cell
                        // then keeps the two-cell layout.
                        if (File.Exists(logoPath))
                        {
                            var logo = new iText.Layout.Element.Image(ImageDataFactory.Create(logoPath));

                            float originalWidth = logo.GetImageWidth();
                            float originalHeight = logo.GetImageHeight();

                            float maxSize = 100; // target size for square logo
                            // Scales the logo to fit a 100-point square while keeping its aspect
                            // ratio: a 400 x 200 image gets min(0.25, 0.5) = 0.25 and is drawn at
                            // 100 x 50.
                            float scale = Math.Min(maxSize / originalWidth, maxSize / originalHeight);

                            logo.Scale(scale, scale);
                            logo.SetHorizontalAlignment(HorizontalAlignment.LEFT);

                            headerTable.AddCell(new Cell()
                                .Add(logo)
                                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                                .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                        }
                        else
                        {
                            headerTable.AddCell(new Cell()
                                .Add(new Paragraph("No Logo").SetFontSize(12).SetFont(boldhelvetica))
                                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                                .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                        }

                        // Texts that set their own font and size keep them. The City/State text
                        // sets only a size, so it takes the paragraph's regular Helvetica, and the
                        // Work text takes both the paragraph's font and its size of 14.
                        Paragraph infoParagraph = new Paragraph()
                            .Add(new Text("Account Report\n")
                                .SetFont(boldhelvetica)
                                .SetFontSize(14))
                            .Add(new Text("M/s " + ownerinfo.CompanyName + "\n")
                                .SetFont(boldhelvetica)
                                .SetFontSize(12))
                            .Add(new Text(ownerinfo.Address + "\n")
                                .SetFont(regularhelvetica)
                                .SetFontSize(10))
                            .Add(new Text(ownerinfo.City + "," + ownerinfo.State + "\n")
                                .SetFontSize(10))
                            .Add(new Text($"GSTIN: {ownerinfo.GSTno} | Mobile: {ownerinfo.Phoneno}\n")
                                .SetFont(regularhelvetica)
                                .SetFontSize(10))
                            .Add(new Text("Email: " + ownerinfo.email + "\n")
                                .SetFont(regularhelvetica)
                                .SetFontSize(10))
                            .Add(new Text(ownerinfo.Work))
                            .SetFont(regularhelvetica)
                            .SetFontSize(14)
                            .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT);


                        headerTable.AddCell(new Cell()
                            .Add(infoParagraph)
                            .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                            .SetVerticalAlignment(VerticalAlignment.MIDDLE));

                        doc.Add(headerTable);
                    }
                    else
                    {
                        // Placeholder header, centred in Courier, used when no owner record
                        // exists.
                        var companyName = new Paragraph("Company Name")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(courierFont)
                            .SetFontSize(16)
                            .SetFontColor(new DeviceRgb(0, 102, 204))
                            .SetBold()
                            .SetMarginBottom(4);
                        doc.Add(companyName);

                        var address = new Paragraph("Address not available")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(courierFont)
                            .SetFontSize(10)
                            .SetFontColor(new DeviceRgb(105, 105, 105))
                            .SetMarginBottom(2);
                        doc.Add(address);

                        var contact = new Paragraph("Contact information not available")
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetFont(courierFont)
                            .SetFontSize(10)
                            .SetFontColor(new DeviceRgb(105, 105, 105))
                            .SetMarginBottom(10);
                        doc.Add(contact);
                    }




                    // Title and date range sit above the table.
                    var title = new Paragraph("Trading => Profit & Loss A/c")
                    .SetFontSize(20)
                    .SetBold()
                    .SetTextAlignment(TextAlignment.CENTER);
                    doc.Add(title);

                    var dateInfo = new Paragraph($"Date Range: {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}")
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetFontSize(12);
                    doc.Add(dateInfo);

                    // Four columns in the ratio 3:1:3:1, that is 37.5%, 12.5%, 37.5% and 12.5% of
                    // the width. Cells fill row by row, so every row below must add exactly four
                    // cells or all later rows shift.
                    Table table = new Table(UnitValue.CreatePercentArray(new float[] { 3, 1, 3, 1 })).UseAllAvailableWidth();
                    table.SetMarginTop(20);

                    // Headers
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Particulars")).SetBackgroundColor(ColorConstants.LIGHT_GRAY));
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Amount")).SetBackgroundColor(ColorConstants.LIGHT_GRAY));
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Particulars")).SetBackgroundColor(ColorConstants.LIGHT_GRAY));
                    table.AddHeaderCell(new Cell().Add(new Paragraph("Amount")).SetBackgroundColor(ColorConstants.LIGHT_GRAY));



                    // Row 1
                    table.AddCell("Opening Stock");
                    // Amounts use F2, two decimals, formatted with the current culture.
                    table.AddCell(OpeningStock.ToString("F2"));
                    table.AddCell("Sales Accounts");
                    table.AddCell(SalesAccounts.ToString("F2"));

                    // Row 2
                    table.AddCell("Purchase Accounts");
                    table.AddCell(PurchaseAccounts.ToString("F2"));
                    table.AddCell("Closing Stock");
                    table.AddCell(ClosingStock.ToString("F2"));

                    // Row 3
                    table.AddCell("Direct Expenses");
                    table.AddCell(DirectExpenses.ToString("F2"));
                    table.AddCell("Direct Income");
                    table.AddCell(DirectIncome.ToString("F2"));

                    // Row 4
                    if (GrossProfitC >= 0)
                    {
                        table.AddCell("Gross Profit c/o");
                        table.AddCell(GrossProfitC.ToString("F2"));
                        table.AddCell(""); // Empty Cell for alignment
                        table.AddCell("");
                    }
                    else
                    {
                        // GrossProfitC is -1 after a loss, so the loss goes on the credit side.
                        table.AddCell(""); // Empty cell for alignment
                        table.AddCell("");
                        table.AddCell("Gross Loss c/o");
                        table.AddCell(GrossLossC.ToString("F2"));
                    }

                    // Row 5
                    table.AddCell("Total");
                    table.AddCell(Grosstotal.ToString("F2"));
                    table.AddCell("Total");
                    table.AddCell(Grosstotal.ToString("F2"));

                    // Four empty cells form a spacer row between the trading section and the
                    // profit-and-loss section.
                    table.AddCell("");
                    table.AddCell("");
                    table.AddCell("");
                    table.AddCell("");


                    // This tests > 0 where the grid tests >= 0. With the -1 sentinel, both pick
                    // the same side whenever the gross result was non-zero.
                    if (GrossLossB > 0)
                    {
                        table.AddCell("Gross Loss b/f");
                        table.AddCell(GrossLossB.ToString("F2"));
                        table.AddCell(""); // Empty cell for alignment
                        table.AddCell("");
                    }
                    else
                    {
                        table.AddCell(""); // Empty cell for alignment
                        table.AddCell("");
                        table.AddCell("Gross Profit b/f");
                        table.AddCell(GrossProfitB.ToString("F2"));
                    }


                    // Row 6
                    table.AddCell("Indirect Expenses");
                    table.AddCell(IndirectExpenses.ToString("F2"));
                    table.AddCell("Indirect Incomes");
                    table.AddCell(IndirectIncome.ToString("F2"));

                    // Row 7
                    table.AddCell("Duties and Taxes");
                    table.AddCell(DutyTaxes.ToString("F2"));
                    table.AddCell("");
                    table.AddCell("");

                    // Row 8
                    if (NetProfit > 0)
                    {
                        // With > 0, a NetProfit of -1 or 0 sends the row to the credit side as Net
                        // Loss c/o.
                        table.AddCell("Net Profit c/o");
                        table.AddCell(NetProfit.ToString("F2"));
                        table.AddCell(""); // Empty cell for alignment
                        table.AddCell("");
                    }
                    else
                    {
                        table.AddCell(""); // Empty cell for alignment
                        table.AddCell("");
                        table.AddCell("Net Loss c/o");
                        table.AddCell(NetLoss.ToString("F2"));
                    }

                    // Row 9
                    table.AddCell("Total");
                    table.AddCell(NetTotal.ToString("F2"));
                    table.AddCell("Total");
                    table.AddCell(NetTotal.ToString("F2"));


                    // The table is added after all of its cells exist, so it is laid out in one
                    // pass.
                    doc.Add(table);
                    // Closing here completes the PDF at pdfPath before the copy below reads it.
                    doc.Close();

                    // Copy or offer download to user
                    string source = pdfPath;
                    // Default name offered in the save dialog.
                    string fileName = "profitandloss.pdf";

                    // The user picks a destination; cancelling leaves only the file at pdfPath.
                    using (var saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
                        saveFileDialog.FileName = fileName;

                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // Overwrites any existing file at the chosen path; a failed copy
                                // is reported in a message box and not rethrown.
                                System.IO.File.Copy(source, saveFileDialog.FileName, true); // overwrite if exists
                                MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error saving PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces a plain text cell with a link cell that holds the label, so a click on the text
        /// raises CellContentClick on a link cell. The row and column must already exist.
        /// </summary>
        private void SetLinkCell(DataGridView dgv, int rowIndex, int columnIndex, string text)
        {
            var cell = new DataGridViewLinkCell();
            cell.Value = text;
            // Assigning through the Cells collection puts the new cell object in place, and the
            // old cell's value is not carried over, which is why the label is set on the new cell
            // first.
            dgv.Rows[rowIndex].Cells[columnIndex] = cell;
            // Mono's grid inserts the cell instead of replacing it: drop the old one that it pushed right.
            if (dgv.Rows[rowIndex].Cells.Count > dgv.Columns.Count) dgv.Rows[rowIndex].Cells.RemoveAt(columnIndex + 1);
        }
        /// <summary>
        /// Opens the detail view for a clicked category label.
        /// </summary>
        private void dgv_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1 and are ignored. The columns are plain text columns,
            // so in practice the cell-type test is the one that passes.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 &&
                (dgv.Columns[e.ColumnIndex] is DataGridViewLinkColumn || dgv[e.ColumnIndex, e.RowIndex] is DataGridViewLinkCell))
            {
                // The cell's text is the key, so the labels set by SetLinkCell and the case
                // strings here must match exactly.
                var value = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString();

                // Labels without a case do nothing. Opening Stock, Closing Stock and the totals
                // are not linked, so they never reach here.
                switch (value)
                {
                    case "Sales Accounts":
                        ShowDetails("sales");
                        break;

                    case "Purchase Accounts":
                        ShowDetails("purchase");
                        break;
                    case "Direct Expenses":
                        ShowDetails("DirectExpense");
                        break;
                    case "Direct Income":
                        ShowDetails("DirectIncome");
                        break;
                    case "Indirect Expenses":
                        ShowDetails("IndirectExpense");
                        break;
                    // The plural grid label maps to the singular 'IndirectIncome' key that is
                    // passed on.
                    case "Indirect Incomes":
                        ShowDetails("IndirectIncome");
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the category details for the stored range in a maximized modal window; the call
        /// returns when the user closes it.
        /// </summary>
        private void ShowDetails(string type)
        {
            // Dates are passed as dd/MM/yyyy text in the current culture, together with the
            // category key chosen in dgv_CellContentClick.
            PLViewControl ledger = new PLViewControl(StartDate1.ToString("dd/MM/yyyy"), EndDate1.ToString("dd/MM/yyyy"), type);
            var host = new Form
            {
                Text =  "ProfitandLossDetails",
                StartPosition = FormStartPosition.CenterScreen,
                WindowState = FormWindowState.Maximized,
                FormBorderStyle = FormBorderStyle.Sizable,
            
            };
            ledger.Dock = DockStyle.Fill;
            host.Controls.Add(ledger);
            // ShowDialog blocks this control until the window is closed.
            host.ShowDialog();

        }
        /// <summary>
        /// Lays out the statement in a new workbook from the stored properties and saves it where
        /// the user chooses; nothing is written if the dialog is cancelled. Unlike the grid and the
        /// PDF, each label sits on its own row.
        /// </summary>
        public void GenerateProfitLossExcel(DateOnly startDate, DateOnly endDate)
        {
            Velnerio.data.models obj = new Velnerio.data.models();
            string strpath = models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + strpath))
            {
                con.Open();
                var ownerinfo = obj.GetOwnerInformation(CompanyID ?? 1, con);
                using (XLWorkbook workbook = new XLWorkbook())
                {
                    var ws = workbook.Worksheets.Add("Profit & Loss");
                    // Tracks the next free row. With owner details, rows 1-4 hold the company
                    // block and row 5 is blank; the title is on 6, the date on 8, the headers on
                    // 10 and data starts at 11. Without them, everything starts one row earlier.
                    int currentRow = 1;

                    // ==== Company Info ====
                    if (ownerinfo != null)
                    {
                        ws.Cell(currentRow++, 1).Value = "M/s " + ownerinfo.CompanyName;
                        // The post-increment has already advanced currentRow, so currentRow - 1
                        // points back at the name cell.
                        ws.Cell(currentRow - 1, 1).Style.Font.SetBold().Font.SetFontSize(14);

                        ws.Cell(currentRow++, 1).Value = $"{ownerinfo.Address}, {ownerinfo.City}, {ownerinfo.State}";
                        ws.Cell(currentRow++, 1).Value = $"GSTIN: {ownerinfo.GSTno} | Mobile: {ownerinfo.Phoneno}";
                        ws.Cell(currentRow++, 1).Value = $"Email: {ownerinfo.email}";
                        // Leaves one blank row below the company block.
                        currentRow++;
                    }
                    else
                    {
                        ws.Cell(currentRow++, 1).Value = "Company Name";
                        ws.Cell(currentRow++, 1).Value = "Address not available";
                        ws.Cell(currentRow++, 1).Value = "Contact information not available";
                        currentRow++;
                    }

                    // ==== Title ====
                    ws.Cell(currentRow, 1).Value = "Profit & Loss A/c";
                    // The title and the date are merged across six columns, while the table uses
                    // four.
                    ws.Range(currentRow, 1, currentRow, 6)
                      .Merge()
                      .Style.Font.SetBold()
                      .Font.SetFontSize(16)
                      .Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    currentRow += 2;

                    // ==== Date Info ====
                    ws.Cell(currentRow, 1).Value = $"Date Range: {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";
                    ws.Range(currentRow, 1, currentRow, 6)
                      .Merge()
                      .Style.Font.SetBold()
                      .Font.SetFontSize(12)
                      .Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    currentRow += 2;

                    // ==== Table Headers ====
                    ws.Cell(currentRow, 1).Value = "Particulars (Debit)";
                    ws.Cell(currentRow, 2).Value = "Amount";
                    ws.Cell(currentRow, 3).Value = "Particulars (Credit)";
                    ws.Cell(currentRow, 4).Value = "Amount";

                    // Grey bold header over the four table columns.
                    ws.Range(currentRow, 1, currentRow, 4).Style.Fill.BackgroundColor = XLColor.LightGray;
                    ws.Range(currentRow, 1, currentRow, 4).Style.Font.Bold = true;
                    currentRow++;

                    // ==== Table Rows ====
                    AddRow(ws, ref currentRow, "Opening Stock", OpeningStock, null, null);
                    // Opening Stock and Sales Accounts land on separate rows, so the debit and
                    // credit sides do not line up in pairs as they do in the grid.
                    AddRow(ws, ref currentRow, null, null, "Sales Accounts", SalesAccounts);

                    AddRow(ws, ref currentRow, "Purchase Accounts", PurchaseAccounts, null, null);
                    AddRow(ws, ref currentRow, null, null, "Closing Stock", ClosingStock);

                    AddRow(ws, ref currentRow, "Direct Expenses", DirectExpenses, null, null);
                    AddRow(ws, ref currentRow, null, null, "Direct Income", DirectIncome);

                    // GrossProfitC is -1 after a loss, so the else branch writes the loss on the
                    // credit side.
                    if (GrossProfitC >= 0)
                        AddRow(ws, ref currentRow, "Gross Profit c/o", GrossProfitC, null, null);
                    else
                        AddRow(ws, ref currentRow, null, null, "Gross Loss c/o", GrossLossC);

                    // Both trading totals go on one row.
                    AddRow(ws, ref currentRow, "Total", Grosstotal, "Total", Grosstotal);

                    // Skips one row to separate the trading section from the profit-and-loss
                    // section.
                    currentRow++; // Blank row

                    // After a profit GrossLossB is -1, so the profit is brought forward on the
                    // credit side.
                    if (GrossLossB > 0)
                        AddRow(ws, ref currentRow, "Gross Loss b/f", GrossLossB, null, null);
                    else
                        AddRow(ws, ref currentRow, null, null, "Gross Profit b/f", GrossProfitB);

                    AddRow(ws, ref currentRow, "Indirect Expenses", IndirectExpenses, "Indirect Incomes", IndirectIncome);
                    AddRow(ws, ref currentRow, "Duties and Taxes", DutyTaxes, null, null);

                    // A NetProfit of -1 or 0 writes the Net Loss c/o row on the credit side.
                    if (NetProfit > 0)
                        AddRow(ws, ref currentRow, "Net Profit c/o", NetProfit, null, null);
                    else
                        AddRow(ws, ref currentRow, null, null, "Net Loss c/o", NetLoss);

                    AddRow(ws, ref currentRow, "Total", NetTotal, "Total", NetTotal);

                    // ==== Format Table ====
                    ws.Columns().AdjustToContents();
                    // This applies left alignment to the whole used range after AddRow set the
                    // amount cells to right alignment, so the amounts end up left-aligned as well.
                    ws.Range(1, 1, currentRow, 4).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;

                    // ==== Save File ====
                    using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx";
                        // Default file name offered in the dialog.
                        saveFileDialog.FileName = "ProfitandlossAcc.xlsx";

                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // SaveAs writes the whole workbook in one step; an error, such as
                                // the file being open elsewhere, is shown in a message box.
                                workbook.SaveAs(saveFileDialog.FileName);
                                MessageBox.Show("Excel downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error saving Excel: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row of up to four cells and then advances row by one. Null or empty texts and
        /// null values leave their cells blank, and values go through ToDecimal so that the cells
        /// hold numbers.
        /// </summary>
        private void AddRow(IXLWorksheet ws, ref int row, string debitText, object debitValue, string creditText, object creditValue)
        {
            if (!string.IsNullOrEmpty(debitText))
                ws.Cell(row, 1).Value = debitText;

            var dec = ToDecimal(debitValue);
            if (dec.HasValue)
            {
                ws.Cell(row, 2).Value = dec.Value; // Store as decimal value, not string
                // #,##0 shows whole numbers with thousands separators: 1234.56 displays as 1,235
                // while the cell keeps the full value.
                ws.Cell(row, 2).Style.NumberFormat.SetFormat("#,##0");
                ws.Cell(row, 2).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            }

            if (!string.IsNullOrEmpty(creditText))
                ws.Cell(row, 3).Value = creditText;

            var dec2 = ToDecimal(creditValue);
            if (dec2.HasValue)
            {
                ws.Cell(row, 4).Value = dec2.Value; // Store as decimal value, not string
                ws.Cell(row, 4).Style.NumberFormat.SetFormat("#,##0");
                ws.Cell(row, 4).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            }

            // Incremented even when every argument is empty, so each call uses up exactly one row.
            row++;
        }
        /// <summary>
        /// Converts a boxed number or numeric text to decimal and returns null for null or for
        /// anything that cannot be converted. AddRow treats null as 'leave the cell empty'.
        /// </summary>
        decimal? ToDecimal(object val)
        {
            if (val == null) return null;

            if (val is decimal d) return d;
            // double and float convert directly. These lines are outside the try, so NaN,
            // infinities or values beyond decimal's range throw OverflowException to the caller.
            if (val is double db) return Convert.ToDecimal(db);
            if (val is float f) return Convert.ToDecimal(f);
            if (val is int i) return i;
            if (val is long l) return l;
            if (val is short s) return s;

            // Text is parsed with NumberStyles.Any and the invariant culture: '1,234.50' gives
            // 1234.50 and '(5)' gives -5.
            if (val is string str && decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out var res))
                return res;

            // Any other type goes through Convert.ToDecimal; a failure is caught and returned as
            // null.
            try
            {
                return Convert.ToDecimal(val);
            }
            catch { return null; }
        }
        /// <summary>
        /// Disposes the designer container when one exists. base.Dispose disposes the controls
        /// added in InitializeLayout, because they are children of this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Minimal designer setup: it creates the container that Dispose releases and sets
        /// font-based scaling, while all visible controls come from InitializeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
