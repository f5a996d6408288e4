/*
 * Builds, shows and exports a balance sheet for the session's company and financial year. The
 * constructor lays out the controls, then LoadBalanceSheet works out figures for the session
 * year's date range and the Load* methods fill four read-only grids; Search does the same for the
 * dates in the pickers. The initial load, Search and both export handlers repeat one calculation.
 * It nets party outstanding amounts into debtors and creditors, asks ProfitAndLossCalculator for
 * account-group totals and stock, and adds this year's and earlier years' profit into Reserve and
 * Surplus. StartDate1 and EndDate1 carry the range between calls, so Print, Excel and the
 * drill-down windows use the range last loaded, not the pickers; exports go to PDF through iText
 * and to Excel through ClosedXML.
 */
using Velnerio.data;
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Kernel = iText.Kernel;
using System.IO;
using iText.Layout;
using iText.Layout.Element;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Layout.Properties;
using iText.Kernel.Pdf;
using ClosedXML.Excel;
namespace Velnerio.reports
{
    /// <summary>
    /// Builds all of its controls in code in InitializeLayout, not in the designer stub. The
    /// company and year ids are copied from SessionData only once, in InitializeLayout, so an
    /// instance made before the session changes keeps the old ids for its whole life.
    /// </summary>
    public class BalanceSheetControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnExcel;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.DataGridView dgvAssets;
        private System.Windows.Forms.DataGridView dgvLiabilities;
        private System.Windows.Forms.DataGridView dgvEquity;
        private System.Windows.Forms.DataGridView dgvSummary;
        private System.Windows.Forms.Panel _parentpanel;
        /// <summary>
        /// Session company id, copied in InitializeLayout. Every database call and calculator in
        /// this class uses 1 when it is null.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        /// <summary>
        /// Session financial year id. Search and the initial load use it as it is, so a null skips
        /// the current-year profit and matches no earlier years. Print and Excel use 2 in its
        /// place.
        /// </summary>
        private int? YearID;
        /// <summary>
        /// Report range shared by every handler. LoadBalanceSheet sets it from the session
        /// financial year and Search sets it from the pickers; the calculators, both exports and
        /// ShowDetails read it. It keeps DateOnly's default of 01/01/0001 until one of those two
        /// methods assigns it.
        /// </summary>
        private DateOnly StartDate1;
        private DateOnly EndDate1;
        /// <summary>
        /// Designer container created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order matters. InitializeLayout creates the grids and copies the session ids that
        /// LoadBalanceSheet2 reads, so loading first would reach grid fields that are still null.
        /// </summary>
        public BalanceSheetControl(Panel parentpanel)
        {
            InitializeComponent();
            _parentpanel = parentpanel;
            InitializeLayout();
            LoadBalanceSheet2();
        }

        /// <summary>
        /// Copies the session ids, then builds the UI top to bottom: a wrapping bar of pickers and
        /// buttons, a title strip, and a scrolling one-column table with a heading label and a grid
        /// for each section. Event handlers are attached last, after every control exists.
        /// </summary>
        private void InitializeLayout()
        {
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;
            // Local helper so the three buttons share one look: flat blue with white bold text, a
            // hover colour, and a 5-pixel margin left and right that spaces them inside the flow
            // panel.
            void StyleButton(System.Windows.Forms.Button btn)
            {
                btn.Height = 28;
                btn.BackColor = System.Drawing.Color.FromArgb(0, 123, 255);
                btn.ForeColor = System.Drawing.Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkCyan;
                btn.Font = new System.Drawing.Font("Segoe UI", 9, FontStyle.Bold);
                btn.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            }

            // Both pickers show dd/MM/yyyy and start at the picker default of the current date.
            // Nothing moves them to the loaded financial year, so they change the report only when
            // Search is pressed.
            dtpStartDate = new System.Windows.Forms.DateTimePicker
            {
                Format = System.Windows.Forms.DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 120
            };

            dtpEndDate = new System.Windows.Forms.DateTimePicker
            {
                Format = System.Windows.Forms.DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 120
            };

            // Width is set here and height by StyleButton, so every button ends up 100 by 28
            // pixels.
            btnSearch = new System.Windows.Forms.Button { Text = "Search", Width = 100 };
            btnPrint = new System.Windows.Forms.Button { Text = "Print", Width = 100 };
            btnExcel = new System.Windows.Forms.Button { Text = "Excel", Width = 100 };

            StyleButton(btnSearch);
            StyleButton(btnPrint);
            StyleButton(btnExcel);

            lblTitle = new System.Windows.Forms.Label
            {
                Text = "Balance Sheet",
                Font = new System.Drawing.Font("Segoe UI", 12, FontStyle.Bold),
                AutoSize = true,
                Padding = new System.Windows.Forms.Padding(10)
            };

            // AutoSize lets the bar grow taller when the labels, pickers and buttons wrap onto a
            // second line in a narrow parent; otherwise it keeps the given height.
            var topPanel = new System.Windows.Forms.FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 50,
                Padding = new System.Windows.Forms.Padding(10),
                AutoSize = true
            };

            topPanel.Controls.Add(new System.Windows.Forms.Label
            {
                Text = "Start Date:",
                AutoSize = true,
                Font = new System.Drawing.Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(33, 37, 41)
            });
            topPanel.Controls.Add(dtpStartDate);

            topPanel.Controls.Add(new System.Windows.Forms.Label
            {
                Text = "End Date:",
                AutoSize = true,
                Font = new System.Drawing.Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(33, 37, 41)
            });
            topPanel.Controls.Add(dtpEndDate);

            topPanel.Controls.Add(btnSearch);
            topPanel.Controls.Add(btnPrint);
            topPanel.Controls.Add(btnExcel);

            var titlePanel = new System.Windows.Forms.Panel
            {
                Dock = DockStyle.Top,
                Height = 40
            };
            titlePanel.Controls.Add(lblTitle);

            // The four grids share the same settings. AllowUserToAddRows is false, so no
            // placeholder row follows the data and the last row is the total row that StyleLastRow
            // colours. Fill mode splits the width between the two columns.
            dgvAssets = new System.Windows.Forms.DataGridView
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true,
                Dock = DockStyle.Top,
            };

            dgvLiabilities = new System.Windows.Forms.DataGridView
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true,
                Dock = DockStyle.Top,
            };

            dgvEquity = new System.Windows.Forms.DataGridView
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true,
                Dock = DockStyle.Top,
            };

            dgvSummary = new System.Windows.Forms.DataGridView
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true,
                Dock = DockStyle.Top,
            };

            // With a single column, each Controls.Add puts the next label or grid in a new row,
            // giving Assets, Liabilities, Equity, Summary. GrowAndShrink makes the table's height
            // follow its contents, so the docked-fill panel around it can scroll when the grids
            // grow.
            var tableLayout = new System.Windows.Forms.TableLayoutPanel
            {
                Dock = DockStyle.Top,
                ColumnCount = 1,
                AutoSize = true,
                AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
                Padding = new System.Windows.Forms.Padding(10)
            };

            tableLayout.Controls.Add(new System.Windows.Forms.Label
            {
                Text = "Assets",
                Font = new System.Drawing.Font("Segoe UI", 10, FontStyle.Bold),
                Padding = new System.Windows.Forms.Padding(5),
                AutoSize = true
            });
            tableLayout.Controls.Add(dgvAssets);

            tableLayout.Controls.Add(new System.Windows.Forms.Label
            {
                Text = "Liabilities",
                Font = new System.Drawing.Font("Segoe UI", 10, FontStyle.Bold),
                Padding = new System.Windows.Forms.Padding(5),
                AutoSize = true
            });
            tableLayout.Controls.Add(dgvLiabilities);

            tableLayout.Controls.Add(new System.Windows.Forms.Label
            {
                Text = "Equity",
                Font = new System.Drawing.Font("Segoe UI", 10, FontStyle.Bold),
                Padding = new System.Windows.Forms.Padding(5),
                AutoSize = true
            });
            tableLayout.Controls.Add(dgvEquity);

            tableLayout.Controls.Add(new System.Windows.Forms.Label
            {
                Text = "Summary",
                Font = new System.Drawing.Font("Segoe UI", 10, FontStyle.Bold),
                Padding = new System.Windows.Forms.Padding(5),
                AutoSize = true
            });
            tableLayout.Controls.Add(dgvSummary);

            // AutoScroll lets the four grids, stacked taller than the window, scroll inside the
            // area left under the two top bars.
            var scrollPanel = new System.Windows.Forms.Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true
            };

            scrollPanel.Controls.Add(tableLayout);

            // Docking is laid out from the last-added control to the first. topPanel goes at the
            // very top, titlePanel under it, and the Fill panel takes the rest. Adding them in
            // another order would overlap the bars or hide the grids.
            this.Controls.Add(scrollPanel);
            this.Controls.Add(titlePanel);
            this.Controls.Add(topPanel);

            this.BackColor = System.Drawing.Color.FromArgb(245, 248, 251);

            // At this point the grids have no columns or rows, so each one is sized to its header
            // height plus 5 pixels. The grids also have AutoSize set, which lets them grow once
            // rows are added.
            AdjustGridHeight(dgvAssets);
            AdjustGridHeight(dgvLiabilities);
            AdjustGridHeight(dgvEquity);
            AdjustGridHeight(dgvSummary);
            // Only the assets and liabilities grids react to clicks, because only they hold the
            // "Click to view" detail rows. CellContentClick fires when the text of a cell is
            // clicked, not anywhere in the row.
            dgvAssets.CellContentClick += dgvAssets_CellClick;
            dgvLiabilities.CellContentClick += dgvLiabilities_CellClick;
            btnSearch.Click += BtnSearch_Click;
            btnPrint.Click += BtnPrint_Click;
            btnExcel.Click += BtnExcel_Click;
        }
        /// <summary>
        /// Works out the balance sheet again from the database instead of reading the grids, then
        /// passes the filled model to GenerateBalanceSheetExcel. The steps match BtnSearch_Click,
        /// so a change to the figures there must be made here too, or the sheet and the screen will
        /// disagree.
        /// </summary>
        private void BtnExcel_Click(object? sender, EventArgs e)
        {
            models Models = new models();
            string dbPath = models.GetDBpath();

            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();

                // Company falls back to 1 and the year to 2. Because of that fallback,
                // sessionFinancialYear always has a value in this handler, so the current-year
                // profit block below always runs.
                int Companyid = CompanyID ?? 1;
                int? sessionFinancialYear = YearID ?? 2; // Financial year for session

                MessageBox.Show("Print PDF function triggered.");
                DateTime startdate = dtpStartDate.Value;
                DateOnly start = DateOnly.FromDateTime(startdate.Date);
                DateTime enddate = dtpEndDate.Value;
                DateOnly end = DateOnly.FromDateTime(enddate.Date);
                // Fetch Balance Sheet components
                var bal = new BalanceSheetModel();
                // The calculator takes the stored StartDate1/EndDate1 from the last Search or the
                // initial load. An export therefore matches the grids on screen even if the
                // pickers were changed afterwards without pressing Search.
                var calculator = new ProfitAndLossCalculator(StartDate1, EndDate1, Models, Companyid);
                // Three party lists come from the calculator. All three are netted by sign below:
                // a positive outstanding amount counts as owed to the company, and a negative one
                // as owed by it.
                var creditors = calculator.CalculateSundryCreditors();
                decimal creditsum = 0;
                var debtorsService = calculator.CalculateSundryDebtors();
                decimal debitsum = 0;
                var debtorsServiceList = calculator.CalculateSundryDebtorsService();
                decimal debitsumservice = 0;

                // Combine all outstanding amounts
                foreach (var p in debtorsService)
                {
                    // A party with a positive balance adds to debtors; anything else adds its
                    // absolute value to creditors. For amounts 500, -200 and 0, debitsum becomes
                    // 500 and creditsum 200, and the zero adds nothing to either.
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                foreach (var p in creditors)
                {
                    // Creditors are split by sign too. A supplier with a positive balance is
                    // counted in debitsum with the debtors, and a negative one is counted in
                    // creditsum, so one party is never counted on both sides.
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }
                //-------------------------------------------------------
                foreach (var p in debtorsServiceList)
                {
                    // Positive service balances go to their own total so they can be shown as a
                    // separate Service Debtors line. Negative ones join the same creditsum as the
                    // other two lists.
                    if (p.OutstandingAmount > 0)
                    {
                        debitsumservice += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                var cashinhandbal = Models.FinancialList(conn, Companyid).FirstOrDefault(p => p.account_type == "Cash-in-Hand" && p.companyid == Companyid);
                decimal cashinhand = cashinhandbal?.balance ?? 0;
                decimal bankaccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Bank Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal loansandadvances = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loans & Advances(Asset)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal deposits = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Deposits(Assets)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal Currentassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal fixedassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Fixed Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);

                // Cash equivalents are cash plus bank, for example 1200 + 3800 = 5000. Cash and
                // bank are also kept as two-decimal strings for the detail rows that sit under the
                // total.
                bal.CashEquivalents = calculator.CalculateCashamounts() + calculator.CalculateBankamounts();
                decimal cash = calculator.CalculateCashamounts();
                bal.Cash = cash.ToString("F2");
                decimal bank = calculator.CalculateBankamounts();
                bal.bank = bank.ToString("F2");

                // Receivables are loans and advances plus deposits plus current assets plus both
                // netted debtor totals. For example, 300 + 200 + 250 + 500 + 150 = 1400.
                bal.AccountsReceivable = calculator.CalculateLoanandAdvances() + calculator.CalculateDepositsAssets() + calculator.CalculateCurrentAssets();
                bal.AccountsReceivable += debitsum;
                bal.AccountsReceivable += debitsumservice;
                bal.debtor = debitsum.ToString("F2");
                decimal loanadvances = calculator.CalculateLoanandAdvances();
                bal.loanadvance = loanadvances.ToString("F2");
                decimal deposites = calculator.CalculateDepositsAssets();
                bal.deposit = deposites.ToString("F2");
                bal.servicedebtor = debitsumservice.ToString("F2");
                // Unlike the other detail strings, this one uses plain ToString. The decimal keeps
                // its own scale, so 250.5 shows as 250.5, not 250.50.
                bal.currentasset = calculator.CalculateCurrentAssets().ToString();

                // Fixed assets are their own total in the asset sum. They are not part of
                // receivables.
                bal.FixedAssets = calculator.CalculateFixedAssets();
                var closingstockdata = calculator.GetNewClosingStockAsync();
                decimal openingstock = closingstockdata.openingstock;
                decimal closingstock = closingstockdata.closingstock;
                // Inventory first takes the closing stock for the period.
                bal.Inventory = closingstock;
                // When the end date is today or later, the stock value is replaced by the result
                // of GetTotalClosingStockValueAsync. An end date of yesterday keeps the period
                // closing stock taken just above.
                if (EndDate1 >= DateOnly.FromDateTime(DateTime.Now))
                {
                    var closingstockdata1 = calculator.GetTotalClosingStockValueAsync();
                    bal.Inventory = closingstockdata1.closingstock;
                }
                // Total assets add four group totals. For example, cash 5000 + receivables 1400 +
                // fixed 4000 + inventory 700 = 11100.
                bal.TotalAssets = bal.CashEquivalents + bal.AccountsReceivable + bal.FixedAssets + bal.Inventory;

                decimal loansandliability = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loan(Liability)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal investment = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Investment" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal currentliabilities = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Liabilities" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal CapitalAccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Capital Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);

                // Amount payable is current liabilities plus the netted creditor total, for
                // example 900 + 200 = 1100. Loans Payable is kept separate and added only into
                // TotalLiabilities.
                decimal currentliab = calculator.CalculateCurrentLiabilites();
                bal.AccountsPayable = currentliab;
                bal.AccountsPayable += creditsum;
                bal.Creditor = creditsum.ToString("F2");

                // Loan liabilities, investments (stored in the Equity field) and capital are taken
                // as whole totals. Capital may still be moved into Reserve and Surplus below if it
                // is negative.
                bal.LoansPayable = calculator.CalculateLoanLiability();
                bal.Equity = calculator.CalculateInvestments();
                bal.Capital = calculator.CalculateCapital();
                bal.currentlaibilty = currentliab.ToString();

                decimal profitandloss = 0;
                // In every branch the profit runs from the session financial year's start_date to
                // EndDate1, not from StartDate1. The current-year figure is therefore cumulative
                // from the start of the year, even when a shorter range is shown.
                if (sessionFinancialYear.HasValue)
                {
                    var fy1 = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                    var fy = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) && fy.end_time >= DateOnly.FromDateTime(DateTime.Today) && fy.companyid == Companyid);
                    if (EndDate1 < DateOnly.FromDateTime(DateTime.Today) && fy1.start_date < StartDate1)
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else if (EndDate1 == DateOnly.FromDateTime(DateTime.Today))
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                }
                // Earlier years are those whose financial_year_id is lower than the session id for
                // the same company. Their stored profitandloss figures are summed by type below.
                var previousFinancialYears = Models.FinancialYearsList(conn, Companyid)
                    .Where(fy => fy.financial_year_id < sessionFinancialYear && fy.companyid == Companyid)
                    .OrderByDescending(fy => fy.financial_year_id)
                    .ToList();
                // Profit years add and loss years subtract. For example, profits of 2000 and 1000
                // and a loss of 1200 net to 1800, shown as "Previous Years Profit  : 1800.00".
                decimal previousyearprofit = previousFinancialYears.Where(p => p.type == "Profit").Sum(p => p.profitandloss);
                decimal previousyearloss = previousFinancialYears.Where(p => p.type == "Loss").Sum(p => p.profitandloss);
                decimal previousprofitandloss = previousyearprofit - previousyearloss;
                // The label carries the sign in its wording and shows the absolute value. A net of
                // -300 becomes "Previous Years Loss    : 300.00".
                if (previousyearprofit - previousyearloss < 0)
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Loss    : {Math.Abs(c):F2}";
                }
                else
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Profit  : {c:F2}";
                }
                // Labelled the same way: a current figure of -400 becomes "Current Year Loss
                // : 400.00". Exactly zero counts as a profit.
                if (profitandloss < 0)
                {
                    bal.currentyear = $"Current Year Loss         : {Math.Abs(profitandloss):F2}";
                }
                else
                {
                    bal.currentyear = $"Current Year Profit       : {profitandloss:F2}";
                }
                // Reserve and Surplus is this year's figure plus the earlier-year net. With -400
                // and 1800, it is 1400.
                bal.Profitandloss = profitandloss + previousprofitandloss;
                // Negative capital is not shown as a liability. It is folded into Reserve and
                // Surplus and then reset to zero. For example, with Capital -500 and Profitandloss
                // 1400, Profitandloss becomes 900 and TotalLiabilities is 900 + Equity +
                // LoansPayable + AccountsPayable.
                if (bal.Capital >= 0)
                {
                    bal.TotalLiabilities = bal.Profitandloss + bal.Capital + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                }
                else
                {
                    bal.Profitandloss += bal.Capital;
                    bal.TotalLiabilities = bal.Profitandloss + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                    bal.Capital = 0;
                }

                // Generate Excel
                GenerateBalanceSheetExcel(StartDate1, EndDate1, bal);
            }
        }
        /// <summary>
        /// Does the same recomputation as BtnExcel_Click but ends in GenerateBalanceSheet, which
        /// writes the PDF. The figures must be kept in step with BtnSearch_Click and
        /// LoadBalanceSheet, or the PDF will disagree with the screen.
        /// </summary>
        private void BtnPrint_Click(object? sender, EventArgs e)
        {
            models Models = new models();
            string dbPath = models.GetDBpath();

            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();

                // Same fallbacks as the Excel handler: company 1 and year 2. Because of them, the
                // current-year profit block is always entered here.
                int Companyid = CompanyID ?? 1;
                int? sessionFinancialYear = YearID ?? 2; // Financial year for session

                MessageBox.Show("Print PDF function triggered.");
                DateTime startdate = dtpStartDate.Value;
                DateOnly start = DateOnly.FromDateTime(startdate.Date);
                DateTime enddate = dtpEndDate.Value;
                DateOnly end = DateOnly.FromDateTime(enddate.Date);
                var bal = new BalanceSheetModel();
                // Uses the stored range, not the picker values read just above, so the PDF
                // describes what the grids last showed.
                var calculator = new ProfitAndLossCalculator(StartDate1, EndDate1, Models, Companyid);
                var creditors = calculator.CalculateSundryCreditors();
                decimal creditsum = 0;
                var debtorsService = calculator.CalculateSundryDebtors();
                decimal debitsum = 0;
                var debtorsServiceList = calculator.CalculateSundryDebtorsService();
                decimal debitsumservice = 0;

                // Combine all outstanding amounts
                foreach (var p in debtorsService)
                {
                    // Same sign split as in the other handlers: positive balances go to debitsum,
                    // everything else goes to creditsum as an absolute value.
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                foreach (var p in creditors)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }
                //-------------------------------------------------------
                foreach (var p in debtorsServiceList)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsumservice += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                var cashinhandbal = Models.FinancialList(conn, Companyid).FirstOrDefault(p => p.account_type == "Cash-in-Hand" && p.companyid == Companyid);
                decimal cashinhand = cashinhandbal?.balance ?? 0;
                decimal bankaccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Bank Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal loansandadvances = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loans & Advances(Asset)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal deposits = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Deposits(Assets)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal Currentassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal fixedassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Fixed Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);

                bal.CashEquivalents = calculator.CalculateCashamounts() + calculator.CalculateBankamounts();
                decimal cash = calculator.CalculateCashamounts();
                bal.Cash = cash.ToString("F2");
                decimal bank = calculator.CalculateBankamounts();
                bal.bank = bank.ToString("F2");

                // Receivables again combine loans and advances, deposits, current assets and both
                // netted debtor totals, matching the grid's Accounts Receivable line.
                bal.AccountsReceivable = calculator.CalculateLoanandAdvances() + calculator.CalculateDepositsAssets() + calculator.CalculateCurrentAssets();
                bal.AccountsReceivable += debitsum;
                bal.AccountsReceivable += debitsumservice;
                bal.debtor = debitsum.ToString("F2");
                decimal loanadvances = calculator.CalculateLoanandAdvances();
                bal.loanadvance = loanadvances.ToString("F2");
                decimal deposites = calculator.CalculateDepositsAssets();
                bal.deposit = deposites.ToString("F2");
                bal.servicedebtor = debitsumservice.ToString("F2");
                bal.currentasset = calculator.CalculateCurrentAssets().ToString();

                bal.FixedAssets = calculator.CalculateFixedAssets();
                var closingstockdata = calculator.GetNewClosingStockAsync();
                decimal openingstock = closingstockdata.openingstock;
                decimal closingstock = closingstockdata.closingstock;
                bal.Inventory = closingstock;
                // The live stock value replaces the period closing stock only when EndDate1 is
                // today or later.
                if (EndDate1 >= DateOnly.FromDateTime(DateTime.Now))
                {
                    var closingstockdata1 = calculator.GetTotalClosingStockValueAsync();
                    bal.Inventory = closingstockdata1.closingstock;
                }
                bal.TotalAssets = bal.CashEquivalents + bal.AccountsReceivable + bal.FixedAssets + bal.Inventory;

                decimal loansandliability = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loan(Liability)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal investment = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Investment" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal currentliabilities = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Liabilities" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal CapitalAccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Capital Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);

                decimal currentliab = calculator.CalculateCurrentLiabilites();
                bal.AccountsPayable = currentliab;
                bal.AccountsPayable += creditsum;
                bal.Creditor = creditsum.ToString("F2");

                bal.LoansPayable = calculator.CalculateLoanLiability();
                bal.Equity = calculator.CalculateInvestments();
                bal.Capital = calculator.CalculateCapital();
                bal.currentlaibilty = currentliab.ToString();

                decimal profitandloss = 0;
                if (sessionFinancialYear.HasValue)
                {
                    var fy1 = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                    var fy = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) && fy.end_time >= DateOnly.FromDateTime(DateTime.Today) && fy.companyid == Companyid);
                    // The profit calculator starts from the session year's start_date in every
                    // branch, as in the other handlers.
                    if (EndDate1 < DateOnly.FromDateTime(DateTime.Today) && fy1.start_date < StartDate1)
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else if (EndDate1 == DateOnly.FromDateTime(DateTime.Today))
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                }
                var previousFinancialYears = Models.FinancialYearsList(conn, Companyid)
                    .Where(fy => fy.financial_year_id < sessionFinancialYear && fy.companyid == Companyid)
                    .OrderByDescending(fy => fy.financial_year_id)
                    .ToList();
                decimal previousyearprofit = previousFinancialYears.Where(p => p.type == "Profit").Sum(p => p.profitandloss);
                decimal previousyearloss = previousFinancialYears.Where(p => p.type == "Loss").Sum(p => p.profitandloss);
                decimal previousprofitandloss = previousyearprofit - previousyearloss;
                if (previousyearprofit - previousyearloss < 0)
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Loss    : {Math.Abs(c):F2}";
                }
                else
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Profit  : {c:F2}";
                }
                if (profitandloss < 0)
                {
                    bal.currentyear = $"Current Year Loss         : {Math.Abs(profitandloss):F2}";
                }
                else
                {
                    bal.currentyear = $"Current Year Profit       : {profitandloss:F2}";
                }
                // Reserve and Surplus combines this year's profit with the earlier-year net before
                // any negative capital is folded in.
                bal.Profitandloss = profitandloss + previousprofitandloss;
                // Same capital rule: a negative capital is moved into Reserve and Surplus and
                // shown as zero, keeping TotalLiabilities unchanged by the move.
                if (bal.Capital >= 0)
                {
                    bal.TotalLiabilities = bal.Profitandloss + bal.Capital + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                }
                else
                {
                    bal.Profitandloss += bal.Capital;
                    bal.TotalLiabilities = bal.Profitandloss + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                    bal.Capital = 0;
                }

                // Generate PDF
                GenerateBalanceSheet( StartDate1, EndDate1, bal);
            }
        }

        /// <summary>
        /// The only path that takes dates from the pickers. It stores them in StartDate1/EndDate1
        /// for later exports and drill-downs, recomputes every figure, and rebuilds all four grids.
        /// The database connection stays open for the whole calculation and closes when the using
        /// block ends.
        /// </summary>
        private void BtnSearch_Click(object? sender, EventArgs e)
        {



            int Companyid;
            var bal = new BalanceSheetModel();

            // No fallback here, unlike the export handlers. A null year skips the current-year
            // profit, leaving 0, and matches no earlier years.
            int? sessionFinancialYear = YearID ;
            models Models = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new
        SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();

                Companyid = CompanyID ?? 1;
                DateTime startdate = dtpStartDate.Value;
                DateOnly start = DateOnly.FromDateTime(startdate.Date);
                DateTime enddate = dtpEndDate.Value;
                DateOnly end = DateOnly.FromDateTime(enddate.Date);
                // The fields must be set before the calculator is built two lines down, because it
                // and every later check read StartDate1/EndDate1, not the local copies.
                this.StartDate1 = start;
                this.EndDate1 = end;
                // The title shows the picked range, so the screen can be told apart from the
                // session-year view shown after construction.
                lblTitle.Text = $"BalanceSheet  as of {start:dd/MM/yyyy} to {end:dd/MM/yyyy}";

                // One calculator covers the whole picked range for balances and stock. Only the
                // profit step below builds a second calculator with a different start date.
                var calculator = new ProfitAndLossCalculator(StartDate1, EndDate1, Models, Companyid);
                var creditors = calculator.CalculateSundryCreditors();
                decimal creditsum = 0;
                var debtorsService = calculator.CalculateSundryDebtors();
                decimal debitsum = 0;
                var debtorsServiceList = calculator.CalculateSundryDebtorsService();
                decimal debitsumservice = 0;

                // Combine all outstanding amounts
                foreach (var p in debtorsService)
                {
                    // Positive outstanding amounts count as debtors; zero and negative amounts go
                    // to creditors as absolute values.
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                foreach (var p in creditors)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }
                //-------------------------------------------------------
                foreach (var p in debtorsServiceList)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsumservice += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                var cashinhandbal = Models.FinancialList(conn, Companyid).FirstOrDefault(p => p.account_type == "Cash-in-Hand" && p.companyid == Companyid);
                decimal cashinhand = cashinhandbal?.balance ?? 0;
                decimal bankaccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Bank Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal loansandadvances = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loans & Advances(Asset)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal deposits = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Deposits(Assets)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal Currentassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal fixedassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Fixed Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);


                bal.CashEquivalents = calculator.CalculateCashamounts() + calculator.CalculateBankamounts();
                decimal cash = calculator.CalculateCashamounts();
                bal.Cash = cash.ToString("F2");
                decimal bank = calculator.CalculateBankamounts();
                bal.bank = bank.ToString("F2");

                bal.AccountsReceivable = calculator.CalculateLoanandAdvances() + calculator.CalculateDepositsAssets() + calculator.CalculateCurrentAssets();
                bal.AccountsReceivable += debitsum;
                bal.AccountsReceivable += debitsumservice;
                bal.debtor = debitsum.ToString("F2");
                decimal loanadvances = calculator.CalculateLoanandAdvances();
                bal.loanadvance = loanadvances.ToString("F2");
                decimal deposites = calculator.CalculateDepositsAssets();
                bal.deposit = deposites.ToString("F2");
                bal.servicedebtor = debitsumservice.ToString("F2");
                bal.currentasset = calculator.CalculateCurrentAssets().ToString();

                bal.FixedAssets = calculator.CalculateFixedAssets();
                var closingstockdata = calculator.GetNewClosingStockAsync();
                decimal openingstock = closingstockdata.openingstock;
                decimal closingstock = closingstockdata.closingstock;
                bal.Inventory = closingstock;
                // DateOnly.FromDateTime(DateTime.Now) drops the time, so an end date equal to
                // today counts as "today or later" and uses the live stock value.
                if (EndDate1 >= DateOnly.FromDateTime(DateTime.Now))
                {
                    var closingstockdata1 = calculator.GetTotalClosingStockValueAsync();
                    bal.Inventory = closingstockdata1.closingstock;
                }
                bal.TotalAssets = bal.CashEquivalents + bal.AccountsReceivable + bal.FixedAssets + bal.Inventory;

                decimal loansandliability = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loan(Liability)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal investment = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Investment" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal currentliabilities = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Liabilities" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal CapitalAccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Capital Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);

                decimal currentliab = calculator.CalculateCurrentLiabilites();
                bal.AccountsPayable = currentliab;
                bal.AccountsPayable += creditsum;
                bal.Creditor = creditsum.ToString("F2");

                bal.LoansPayable = calculator.CalculateLoanLiability();
                bal.Equity = calculator.CalculateInvestments();
                bal.Capital = calculator.CalculateCapital();
                bal.currentlaibilty = currentliab.ToString();

                decimal profitandloss = 0;
                // With a null YearID this block is skipped, so the Current Year row reads "Current
                // Year Profit       : 0.00".
                if (sessionFinancialYear.HasValue)
                {
                    var fy1 = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                    var fy = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) && fy.end_time >= DateOnly.FromDateTime(DateTime.Today) && fy.companyid == Companyid);
                    if (EndDate1 < DateOnly.FromDateTime(DateTime.Today) && fy1.start_date < StartDate1)
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else if (EndDate1 == DateOnly.FromDateTime(DateTime.Today))
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else
                    {

                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                }
                // When sessionFinancialYear is null, the lifted less-than comparison is false for
                // every row. The list is then empty and both earlier-year sums are 0.
                var previousFinancialYears = Models.FinancialYearsList(conn, Companyid)
                    .Where(fy => fy.financial_year_id < sessionFinancialYear && fy.companyid == Companyid)
                    .OrderByDescending(fy => fy.financial_year_id)
                    .ToList();
                decimal previousyearprofit = previousFinancialYears.Where(p => p.type == "Profit").Sum(p => p.profitandloss);
                decimal previousyearloss = previousFinancialYears.Where(p => p.type == "Loss").Sum(p => p.profitandloss);
                decimal previousprofitandloss = previousyearprofit - previousyearloss;
                if (previousyearprofit - previousyearloss < 0)
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Loss    : {Math.Abs(c):F2}";
                }
                else
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Profit  : {c:F2}";
                }
                if (profitandloss < 0)
                {
                    bal.currentyear = $"Current Year Loss         : {Math.Abs(profitandloss):F2}";
                }
                else
                {
                    bal.currentyear = $"Current Year Profit       : {profitandloss:F2}";
                }
                bal.Profitandloss = profitandloss + previousprofitandloss;
                // TotalLiabilities always includes Equity, LoansPayable and AccountsPayable;
                // capital is added only when it is zero or more.
                if (bal.Capital >= 0)
                {
                    bal.TotalLiabilities = bal.Profitandloss + bal.Capital + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                }
                else
                {
                    bal.Profitandloss += bal.Capital;
                    bal.TotalLiabilities = bal.Profitandloss + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                    bal.Capital = 0;
                }


                // Each Load method clears and rebuilds its own grid, so repeated searches replace
                // rows instead of adding to them.
                LoadAssets(bal);
                LoadLiabilities(bal);
                LoadEquity(bal);
                LoadTotalSummary(bal);



            }

        }



        /// <summary>
        /// Rebuilds the assets grid from scratch: columns are cleared and added again each time.
        /// Group rows show a two-decimal total. Indented rows show their amount inside "Click to
        /// view (...)" text, and clicking them opens a drill-down through dgvAssets_CellClick.
        /// </summary>
        private void LoadAssets(BalanceSheetModel model)
        {
            dgvAssets.Rows.Clear();
            dgvAssets.Columns.Clear();
            dgvAssets.Columns.Add("Particulars", "Particulars");
            dgvAssets.Columns.Add("Amount", "Amount");
            // Cash-in-Hand, just below, shows its stored string with no click prompt. Its row is
            // not matched by the click handler.
            dgvAssets.Rows.Add("Cash & Cash Equivalents", model.CashEquivalents.ToString("F2"));
            dgvAssets.Rows.Add("    Cash-in-Hand", model.Cash.ToString());
            // The Particulars text of these rows is what dgvAssets_CellClick matches with
            // Contains. Renaming a row here without changing the handler would break its
            // drill-down.
            dgvAssets.Rows.Add("    Bank Deposits", "Click to view (" + model.bank.ToString() + ")");

            // Accounts Receivable
            dgvAssets.Rows.Add("Accounts Receivable", model.AccountsReceivable.ToString("F2"));
            dgvAssets.Rows.Add("    Debtors", "Click to view (" + model.debtor + ")");
            dgvAssets.Rows.Add("    Service Debtors", "Click to view (" + model.servicedebtor.ToString() + ")");
            dgvAssets.Rows.Add("    Current Assets", "Click to view (" + model.currentasset.ToString() + ")");
            dgvAssets.Rows.Add("    Loan Advances", "Click to view (" + model.loanadvance.ToString() + ")");
            dgvAssets.Rows.Add("    Deposits(Assets)", "Click to view (" + model.deposit.ToString() + ")");

            // Inventory
            dgvAssets.Rows.Add("Inventory", model.Inventory.ToString("F2"));
            // Fixed Assets is indented under the Inventory heading, but its amount is not part of
            // Inventory. It is added to TotalAssets as a separate group.
            dgvAssets.Rows.Add("    Fixed Assets", "Click to view (" + model.FixedAssets.ToString() + ")");

            // Total Assets
            dgvAssets.Rows.Add("Total Assets", model.TotalAssets.ToString("F2"));

            // Style last row
            StyleLastRow(dgvAssets);
        }

        /// <summary>
        /// Colours the last row blue with bold white text. Every caller adds its total row last,
        /// and the grids have no new-row placeholder, so Count - 1 is always that total row.
        /// </summary>
        private void StyleLastRow(System.Windows.Forms.DataGridView dgv)
        {
            var row = dgv.Rows[dgv.Rows.Count - 1];
            row.DefaultCellStyle.BackColor = System.Drawing.Color.Blue;
            row.DefaultCellStyle.ForeColor = System.Drawing.Color.White;
            row.DefaultCellStyle.Font = new System.Drawing.Font(dgv.Font, System.Drawing.FontStyle.Bold);
        }

        /// <summary>
        /// Opens a maximized modal window hosting BSViewControl for the stored range. type is the
        /// key chosen by the click handlers, for example "Bank" or "Creditor".
        /// </summary>
        private void ShowDetails(string type)
        {
            // The dates go in as dd/MM/yyyy strings, the same format the pickers display.
            var v = new BSViewControl(StartDate1.ToString("dd/MM/yyyy"), EndDate1.ToString("dd/MM/yyyy"), type);
            Form f = new Form();
            f.Text = "BalancesheetDetails";
            f.StartPosition = FormStartPosition.CenterScreen;
            f.WindowState = FormWindowState.Maximized;
            f.FormBorderStyle = FormBorderStyle.Sizable;
            v.Dock = DockStyle.Fill;
            f.Controls.Add(v);
            // ShowDialog blocks until the window is closed, so only one drill-down can be open
            // from this control at a time.
            f.ShowDialog();
        }

        /// <summary>
        /// Header clicks come in with RowIndex -1 and are ignored. The row's first cell decides
        /// which detail view opens.
        /// </summary>
        private void dgvAssets_CellClick(object? sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            string particulars = dgvAssets.Rows[e.RowIndex].Cells[0].Value?.ToString();
            // "Service Debtors" must be tested before "Debtors", because Contains("Debtors") also
            // matches "Service Debtors". Moving the Debtors test up would open the wrong view for
            // service debtors.
            if (particulars != null && particulars.Contains("Bank Deposits")) ShowDetails("Bank");
            else if (particulars.Contains("Service Debtors")) ShowDetails("Service");
            else if (particulars.Contains("Debtors")) ShowDetails("Debtor");
            else if (particulars.Contains("Current Assets")) ShowDetails("CurrentAsset");
            else if (particulars.Contains("Fixed Assets")) ShowDetails("FixedAsset");
            else if (particulars.Contains("Loan Advances")) ShowDetails("Advance");
            else if (particulars.Contains("Deposits(Assets)")) ShowDetails("Deposit");
        }

        /// <summary>
        /// Maps the liabilities grid's clickable rows to detail keys. Rows such as "Reserve and
        /// Surplus", "Amount Payable" and the total match no test and open nothing.
        /// </summary>
        private void dgvLiabilities_CellClick(object? sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            string particulars = dgvLiabilities.Rows[e.RowIndex].Cells[0].Value?.ToString();
            // The tests run in order and the first match wins. Each key text appears in only one
            // row label written by LoadLiabilities, so keep those labels and these strings in
            // step.
            if (particulars != null && particulars.Contains("Capital")) ShowDetails("Capital");
            else if (particulars.Contains("Investment or Equity")) ShowDetails("Investment");
            else if (particulars.Contains("Creditors")) ShowDetails("Creditor");
            else if (particulars.Contains("Current Liabilities")) ShowDetails("CurrentLiability");
            else if (particulars.Contains("Loans Payable")) ShowDetails("LoanLiability");
        }
        /// <summary>
        /// Rebuilds the liabilities grid: group totals in plain amounts, and detail rows with
        /// "Click to view" text that dgvLiabilities_CellClick matches.
        /// </summary>
        private void LoadLiabilities(BalanceSheetModel model)
        {
            dgvLiabilities.Rows.Clear();
            dgvLiabilities.Columns.Clear();
            dgvLiabilities.Columns.Add("Particulars", "Particulars");
            dgvLiabilities.Columns.Add("Amount", "Amount");

            // After the negative-capital rule, this row shows 0.00 and the capital has been moved
            // into Reserve and Surplus.
            dgvLiabilities.Rows.Add("Capital", "Click to view (" + model.Capital.ToString("F2") + ")");
            dgvLiabilities.Rows.Add("Investment or Equity", "Click to view (" + model.Equity.ToString("F2") + ")");
            // Reserve and Surplus shows the combined profit. The two rows under it show the
            // labelled earlier-year and current-year strings.
            dgvLiabilities.Rows.Add("Reserve and Surplus", model.Profitandloss.ToString("F2"));
            dgvLiabilities.Rows.Add("    Previous Year", model.Previousprofit.ToString());
            dgvLiabilities.Rows.Add("    Current Year", model.currentyear.ToString());
            // Amount Payable is current liabilities plus netted creditors. Loans Payable is listed
            // under it but is not included in this figure.
            dgvLiabilities.Rows.Add("Amount Payable", model.AccountsPayable.ToString("F2"));
            dgvLiabilities.Rows.Add("    Creditors", "Click to view (" + model.Creditor.ToString() + ")");
            dgvLiabilities.Rows.Add("    Current Liabilities", "Click to view (" + model.currentlaibilty.ToString() + ")");
            dgvLiabilities.Rows.Add("    Loans Payable", "Click to view (" + model.LoansPayable.ToString("F2") + ")");

            // Total Liabilities
            dgvLiabilities.Rows.Add("Total Liabilities", model.TotalLiabilities.ToString("F2"));

            // Style last row
            StyleLastRow(dgvLiabilities);
        }

        /// <summary>
        /// Shows OwnersEquity and TotalEquity as read straight from the model. Nothing in this
        /// class assigns either of them.
        /// </summary>
        private void LoadEquity(BalanceSheetModel model)
        {
            dgvEquity.Rows.Clear();
            dgvEquity.Columns.Clear();
            dgvEquity.Columns.Add("Particulars", "Particulars");
            dgvEquity.Columns.Add("Amount", "Amount");

            // Owner's Equity
            dgvEquity.Rows.Add("Owner's Equity", model.OwnersEquity.ToString("F2"));

            // Total Equity
            dgvEquity.Rows.Add("Total Equity", model.TotalEquity.ToString("F2"));

            StyleLastRow(dgvEquity);
        }

        /// <summary>
        /// One-row grid with TotalLiabilitiesAndEquity read from the model. Because there is only
        /// one row, StyleLastRow colours that row.
        /// </summary>
        private void LoadTotalSummary(BalanceSheetModel model)
        {
            dgvSummary.Rows.Clear();
            dgvSummary.Columns.Clear();
            dgvSummary.Columns.Add("Particulars", "Particulars");
            dgvSummary.Columns.Add("Amount", "Amount");

            dgvSummary.Rows.Add("Total Liabilities and Equity", model.TotalLiabilitiesAndEquity.ToString("F2"));

            StyleLastRow(dgvSummary);
        }

        /// <summary>
        /// Sets the height to the header height plus every row's height plus 5 pixels. For example,
        /// a 23-pixel header and three 22-pixel rows give 23 + 66 + 5 = 94.
        /// </summary>
        private void AdjustGridHeight(System.Windows.Forms.DataGridView dgv)
        {
            int totalHeight = dgv.ColumnHeadersHeight; // Header height
            foreach (System.Windows.Forms.DataGridViewRow row in dgv.Rows)
            {
                totalHeight += row.Height; // Add each row's height
            }
            dgv.Height = totalHeight + 5; // Add spacing
        }


        /// <summary>
        /// Used only at construction. It takes the range from the session financial year, stores it
        /// in StartDate1/EndDate1, and returns the same model that Search would build for that
        /// range. It returns a filled model on every path that reaches the end, even when no year
        /// is found.
        /// </summary>
        private BalanceSheetModel? LoadBalanceSheet()
        {

            int Companyid;
            var bal = new BalanceSheetModel();

            int? sessionFinancialYear = YearID ;
            models Models = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new
        SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();

                Companyid = CompanyID ?? 1;
                // When YearID is null or no year row matches, StartDate1/EndDate1 stay at their
                // default 01/01/0001 and the sheet is built for that range.
                if (sessionFinancialYear.HasValue)
                {
                    // The list is fetched for the company and then filtered again on companyid and
                    // the exact year id. FirstOrDefault returns null when nothing matches.
                    var fy = Models.FinancialYearsList(conn, CompanyID ?? 1)
    .FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                    if (fy != null)
                    {

                        // The dates go to text and back through the same dd/MM/yyyy pattern with
                        // the invariant culture. ParseExact therefore reads back the same date and
                        // cannot fail on a day/month swap.
                        string startStr = fy.start_date.ToString("dd/MM/yyyy");
                        string endStr = fy.end_time.ToString("dd/MM/yyyy");

                        DateTime startDate = DateTime.ParseExact(startStr, "dd/MM/yyyy",
                            System.Globalization.CultureInfo.InvariantCulture);
                        DateTime endDate = DateTime.ParseExact(endStr, "dd/MM/yyyy",
                            System.Globalization.CultureInfo.InvariantCulture);

                        StartDate1 = DateOnly.FromDateTime(startDate);
                        EndDate1 = DateOnly.FromDateTime(endDate);
                    }
                    var fy1 = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) && fy.end_time >= DateOnly.FromDateTime(DateTime.Today) && fy.companyid == Companyid);
                }
                // From here on, the steps match BtnSearch_Click, with the year's dates in place of
                // the picker dates.
                DateOnly start = StartDate1;
                DateOnly end = EndDate1;
                lblTitle.Text = $"BalanceSheet as of {start:dd/MM/yyyy} to {end:dd/MM/yyyy}";
                // Built after the range is set above, so balances and stock cover the full
                // financial year.
                var calculator = new ProfitAndLossCalculator(StartDate1, EndDate1, Models, Companyid);
                var creditors = calculator.CalculateSundryCreditors();
                decimal creditsum = 0;
                var debtorsService = calculator.CalculateSundryDebtors();
                decimal debitsum = 0;
                var debtorsServiceList = calculator.CalculateSundryDebtorsService();
                decimal debitsumservice = 0;

                // Combine all outstanding amounts
                foreach (var p in debtorsService)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                foreach (var p in creditors)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsum += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }
                //-------------------------------------------------------
                foreach (var p in debtorsServiceList)
                {
                    if (p.OutstandingAmount > 0)
                    {
                        debitsumservice += p.OutstandingAmount;
                    }
                    else
                    {
                        creditsum += Math.Abs(p.OutstandingAmount);
                    }
                }

                var cashinhandbal = Models.FinancialList(conn, Companyid).FirstOrDefault(p => p.account_type == "Cash-in-Hand" && p.companyid == Companyid);
                decimal cashinhand = cashinhandbal?.balance ?? 0;
                decimal bankaccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Bank Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal loansandadvances = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loans & Advances(Asset)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal deposits = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Deposits(Assets)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal Currentassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal fixedassets = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Fixed Assets" && p.companyid == Companyid).ToList().Sum(p => p.balance);


                bal.CashEquivalents = calculator.CalculateCashamounts() + calculator.CalculateBankamounts();
                decimal cash = calculator.CalculateCashamounts();
                bal.Cash = cash.ToString("F2");
                decimal bank = calculator.CalculateBankamounts();
                bal.bank = bank.ToString("F2");

                bal.AccountsReceivable = calculator.CalculateLoanandAdvances() + calculator.CalculateDepositsAssets() + calculator.CalculateCurrentAssets();
                bal.AccountsReceivable += debitsum;
                bal.AccountsReceivable += debitsumservice;
                bal.debtor = debitsum.ToString("F2");
                decimal loanadvances = calculator.CalculateLoanandAdvances();
                bal.loanadvance = loanadvances.ToString("F2");
                decimal deposites = calculator.CalculateDepositsAssets();
                bal.deposit = deposites.ToString("F2");
                bal.servicedebtor = debitsumservice.ToString("F2");
                bal.currentasset = calculator.CalculateCurrentAssets().ToString();

                bal.FixedAssets = calculator.CalculateFixedAssets();
                var closingstockdata = calculator.GetNewClosingStockAsync();
                decimal openingstock = closingstockdata.openingstock;
                decimal closingstock = closingstockdata.closingstock;
                bal.Inventory = closingstock;
                // Same stock rule: when the financial year ends today or later, the live closing
                // stock value is used.
                if(EndDate1 >= DateOnly.FromDateTime(DateTime.Now))
                {
                    var closingstockdata1 = calculator.GetTotalClosingStockValueAsync();
                    bal.Inventory = closingstockdata1.closingstock;
                }
                bal.TotalAssets = bal.CashEquivalents + bal.AccountsReceivable + bal.FixedAssets + bal.Inventory;

                decimal loansandliability = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Loan(Liability)" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal investment = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Investment" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal currentliabilities = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Current Liabilities" && p.companyid == Companyid).ToList().Sum(p => p.balance);
                decimal CapitalAccounts = Models.FinancialList(conn, Companyid).Where(p => p.account_type == "Capital Accounts" && p.companyid == Companyid).ToList().Sum(p => p.balance);

                decimal currentliab = calculator.CalculateCurrentLiabilites();
                bal.AccountsPayable = currentliab;
                bal.AccountsPayable += creditsum;
                bal.Creditor = creditsum.ToString("F2");

                bal.LoansPayable = calculator.CalculateLoanLiability();
                bal.Equity = calculator.CalculateInvestments();
                bal.Capital = calculator.CalculateCapital();
                bal.currentlaibilty = currentliab.ToString();

                decimal profitandloss = 0;
                // The same guard as in Search: a null session year leaves the current-year profit
                // at 0.
                if (sessionFinancialYear.HasValue)
                {
                    var fy1 = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                    var fy = Models.FinancialYearsList(conn, Companyid).FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) && fy.end_time >= DateOnly.FromDateTime(DateTime.Today) && fy.companyid == Companyid);
                    if (EndDate1 < DateOnly.FromDateTime(DateTime.Today) && fy1.start_date < StartDate1)
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else if (EndDate1 == DateOnly.FromDateTime(DateTime.Today))
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                    else
                    {
                        var profitCalc = new ProfitAndLossCalculator(fy1.start_date, EndDate1, Models, Companyid);
                        var profitAndLoss = profitCalc.CalculateProfitOrLoss();
                        profitandloss = profitAndLoss;
                    }
                }
                var previousFinancialYears = Models.FinancialYearsList(conn, Companyid)
                    .Where(fy => fy.financial_year_id < sessionFinancialYear && fy.companyid == Companyid)
                    .OrderByDescending(fy => fy.financial_year_id)
                    .ToList();
                decimal previousyearprofit = previousFinancialYears.Where(p => p.type == "Profit").Sum(p => p.profitandloss);
                decimal previousyearloss = previousFinancialYears.Where(p => p.type == "Loss").Sum(p => p.profitandloss);
                decimal previousprofitandloss = previousyearprofit - previousyearloss;
                if (previousyearprofit - previousyearloss < 0)
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Loss    : {Math.Abs(c):F2}";
                }
                else
                {
                    decimal c = previousyearprofit - previousyearloss;
                    bal.Previousprofit = $"Previous Years Profit  : {c:F2}";
                }
                if (profitandloss < 0)
                {
                    bal.currentyear = $"Current Year Loss         : {Math.Abs(profitandloss):F2}";
                }
                else
                {
                    bal.currentyear = $"Current Year Profit       : {profitandloss:F2}";
                }
                bal.Profitandloss = profitandloss + previousprofitandloss;
                if (bal.Capital >= 0)
                {
                    bal.TotalLiabilities = bal.Profitandloss + bal.Capital + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                }
                else
                {
                    bal.Profitandloss += bal.Capital;
                    bal.TotalLiabilities = bal.Profitandloss + bal.Equity + bal.LoansPayable + bal.AccountsPayable;
                    bal.Capital = 0;
                }

                // The connection is disposed when this return leaves the using block.
                return bal;

            }

        }
        /// <summary>
        /// Fills all four grids once at construction, without the user pressing Search. The pickers
        /// are left at their defaults while the grids show the session financial year.
        /// </summary>
        private void LoadBalanceSheet2()
        {
            BalanceSheetModel bal = new BalanceSheetModel();

            // LoadBalanceSheet opens and closes its own connection and also sets
            // StartDate1/EndDate1, which later drill-downs and exports read.
            bal = LoadBalanceSheet();

            LoadAssets(bal);
            LoadLiabilities(bal);
            LoadEquity(bal);
            LoadTotalSummary(bal);
        }



        /// <summary>
        /// Writes the PDF to the fixed working path from models.GetPDFPath, then offers a save
        /// dialog and copies that file to where the user chooses. Sections are in order: owner
        /// header or placeholder text, title, Assets, Liabilities, Equity, and the combined total.
        /// </summary>
        public void GenerateBalanceSheet(DateOnly startDate, DateOnly endDate, BalanceSheetModel bal)
        {
            models Models = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                // Owner details decide the header. When this lookup returns null, a centred
                // placeholder block is written instead of the logo table.
                ownerinformation? owner = Models.GetOwnerInformation(CompanyID ?? 1, conn);
                // Writer, PdfDocument and Document are nested usings, so all three are disposed
                // when the block ends, even if an exception is thrown.
                using (PdfWriter writer = new PdfWriter(models.GetPDFPath(CompanyID ?? 1)))
                using (PdfDocument pdf = new PdfDocument(writer))
                using (Document document = new Document(pdf))
                {
                    // All four are standard PDF fonts created by name, so no font file is needed.
                    // The Courier font is held in the variable boldFont and used only for the
                    // placeholder header.
                    PdfFont font = PdfFontFactory.CreateFont("Times-Roman");
                    PdfFont boldFont = PdfFontFactory.CreateFont("Courier");
                    PdfFont bold = PdfFontFactory.CreateFont("Helvetica-Bold");
                    PdfFont normal = PdfFontFactory.CreateFont("Helvetica");

                    //Header
                    if (owner != null)
                    {
                        // Two columns with 20% and 80% of the page width: the logo or "No Logo" on
                        // the left, and the company details on the right.
                        Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 20, 80 }))
                          .UseAllAvailableWidth();

                        // Load logo
                        string logofilePath = models.GetLogoPath(CompanyID ?? 1);

                        // Without a logo file on disk, the left cell shows "No Logo" in bold, so
                        // the table still has two cells per row.
                        if (File.Exists(logofilePath))
                        {
                            iText.Layout.Element.Image logo = new iText.Layout.Element.Image(iText.IO.Image.ImageDataFactory.Create(logofilePath));

                            // Maximum allowed size
                            float maxWidth = 100f;
                            float maxHeight = 100f;

                            // Maintain aspect ratio while resizing
                            float originalWidth = logo.GetImageWidth();
                            float originalHeight = logo.GetImageHeight();

                            // The smaller of the two ratios keeps the aspect ratio and fits the
                            // logo in a 100 by 100 box. For a 400 by 200 image, min(0.25, 0.5) =
                            // 0.25 gives 100 by 50. Smaller images are scaled up to that box.
                            float scaleFactor = Math.Min(maxWidth / originalWidth, maxHeight / originalHeight);
                            logo.Scale(scaleFactor, scaleFactor);

                            logo.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.LEFT);
                            headerTable.AddCell(new Cell().Add(logo)
                                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                                .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                        }
                        else
                        {
                            // Same borderless, middle-aligned style as the logo cell, so the
                            // header looks the same with or without a logo.
                            headerTable.AddCell(new Cell()
                                .Add(new Paragraph("No Logo").SetFontSize(12).SetFont(bold))
                                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                                .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                        }

                        // Right-side Company Info (All Left Aligned)
                        var paragraph2 = new Paragraph()
                            .Add(new Text("Account Report\n").SetFont(bold).SetFontSize(14))
                            .Add(new Text($"M/s {owner.CompanyName}\n").SetFont(bold).SetFontSize(12))
                            .Add(new Text($"{owner.Address}\n").SetFont(normal).SetFontSize(10))
                            .Add(new Text($"{owner.City}," + $"{owner.State}\n").SetFontSize(10))
                            .Add(new Text($"GSTIN: {owner.GSTno} | Mobile: {owner.Phoneno}\n").SetFont(normal).SetFontSize(10))
                            .Add(new Text($"Email: {owner.email}\n").SetFont(normal).SetFontSize(10))
                            .Add(new Text(owner.Work)).SetFont(normal).SetFontSize(14)
                            .SetTextAlignment(TextAlignment.LEFT);

                        // In paragraph2, the SetFont(normal) and SetFontSize(14) chained after the
                        // last Add apply to the whole paragraph. Text pieces with their own font
                        // keep it; the Work line takes size 14; the City/State line takes the
                        // Helvetica font with its own size 10.
                        headerTable.AddCell(new Cell()
                            .Add(paragraph2)
                            .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                            .SetVerticalAlignment(VerticalAlignment.MIDDLE));

                        document.Add(headerTable);
                    }
                    else
                    {
                        // If ownerInfo is null, only show a basic title
                        Paragraph noOwnerInfo = new Paragraph("Company Name")
                               .SetTextAlignment(TextAlignment.CENTER)
                               .SetFont(boldFont)
                               .SetFontSize(16)
                               .SetFontColor(new DeviceRgb(0, 102, 204))
                               .SetBold()
                               .SetMarginBottom(4);
                        // Placeholder header used when no owner record exists: three centred grey
                        // and blue lines instead of the logo table.
                        document.Add(noOwnerInfo);

                        Paragraph ownerinfo = new Paragraph("Address not available")
                               .SetTextAlignment(TextAlignment.CENTER)
                               .SetFont(boldFont)
                               .SetFontSize(10)
                               .SetFontColor(new DeviceRgb(105, 105, 105)) // Gray Color
                               .SetMarginBottom(2);
                        document.Add(ownerinfo);

                        Paragraph ownerinformation = new Paragraph("Contact information not available")
                               .SetTextAlignment(TextAlignment.CENTER)
                               .SetFont(boldFont)
                               .SetFontSize(10)
                               .SetFontColor(new DeviceRgb(105, 105, 105)) // Gray Color
                               .SetMarginBottom(10);
                        document.Add(ownerinformation);

                    }
                    // The title uses the dates passed in, which the handlers take from
                    // StartDate1/EndDate1, not from the pickers.
                    document.Add(new Paragraph($"Balance Sheet as of {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}")
                         .SetFontSize(16)
                         .SetBold()
                         .SetTextAlignment(TextAlignment.CENTER)
                         .SetMarginBottom(10));


                    //---------------------------------------------------------------------------
                    //Assets

                    document.Add(new Paragraph($"Assets")
                         .SetFontSize(14)
                         .SetBold()
                         .SetMarginBottom(5));

                    // Table(2) fills cells left to right, so every label needs a matching amount
                    // cell to keep the rows aligned.
                    Table assetsTable = new Table(2).UseAllAvailableWidth();
                    assetsTable.AddCell(new Cell().Add(new Paragraph("Particulars")).SetBold());
                    assetsTable.AddCell(new Cell().Add(new Paragraph("Amount")).SetBold());

                    assetsTable.AddCell("Cash & Cash Equivalents");
                    assetsTable.AddCell(bal.CashEquivalents.ToString("F2"));
                    // Detail lines put their amount inside the label text and add an empty second
                    // cell. Leaving out the empty cell would shift every later pair by one column.
                    assetsTable.AddCell("  Cash-in-Hand:" + bal.Cash);
                    assetsTable.AddCell("");
                    assetsTable.AddCell("  Bank Deposits:" + bal.bank);
                    assetsTable.AddCell("");

                    // Receivables follow the same pattern: a group total row, then indented detail
                    // rows whose amounts are part of the label text.
                    assetsTable.AddCell("Accounts Receivable");
                    assetsTable.AddCell(bal.AccountsReceivable.ToString("F2"));
                    assetsTable.AddCell("  Debtors:" + bal.debtor);
                    assetsTable.AddCell("");
                    assetsTable.AddCell("  ServiceDebtors:" + bal.servicedebtor);
                    assetsTable.AddCell("");
                    assetsTable.AddCell("  Loan Advances:" + bal.loanadvance);
                    assetsTable.AddCell("");
                    assetsTable.AddCell("  Deposits(Assets):" + bal.deposit);
                    assetsTable.AddCell("");
                    assetsTable.AddCell("  CurrentAssets:" + bal.currentasset);
                    assetsTable.AddCell("");

                    // Inventory
                    assetsTable.AddCell("Inventory");
                    assetsTable.AddCell(bal.Inventory.ToString("F2"));

                    // Fixed Assets

                    assetsTable.AddCell("Fixed Assets");
                    assetsTable.AddCell(bal.FixedAssets.ToString("F2"));

                    // Total Assets
                    assetsTable.AddCell("Total Assets");
                    assetsTable.AddCell(bal.TotalAssets.ToString("F2")).SetBold();

                    document.Add(assetsTable);
                    //-----------------------------------------------------------------------

                    //Liabilities

                    document.Add(new Paragraph($"Liabilities")
                         .SetFontSize(14)
                         .SetBold()
                         .SetMarginTop(10)
                         .SetMarginBottom(5));

                    // The liabilities table uses the same two-column pairing as the assets table.
                    Table liabilitiesTable = new Table(2).UseAllAvailableWidth();
                    liabilitiesTable.AddCell(new Cell().Add(new Paragraph("Particulars")).SetBold());
                    liabilitiesTable.AddCell(new Cell().Add(new Paragraph("Amount")).SetBold());
                    // Capital is already 0 here if it was negative, because the handler folded it
                    // into Reserve and Surplus.
                    liabilitiesTable.AddCell("Capital");
                    liabilitiesTable.AddCell(bal.Capital.ToString("F2"));
                    liabilitiesTable.AddCell("Investment or Equity");
                    liabilitiesTable.AddCell(bal.Equity.ToString("F2"));
                    liabilitiesTable.AddCell("Reserve and Surplus");
                    liabilitiesTable.AddCell(bal.Profitandloss.ToString("F2"));
                    liabilitiesTable.AddCell("  Previous Profit:" + bal.Previousprofit);
                    liabilitiesTable.AddCell("");
                    liabilitiesTable.AddCell("  Current Year:" + bal.currentyear);
                    liabilitiesTable.AddCell("");
                    liabilitiesTable.AddCell("Amount Payable");
                    liabilitiesTable.AddCell(bal.AccountsPayable.ToString("F2"));
                    liabilitiesTable.AddCell("  Creditors:" + bal.Creditor);
                    liabilitiesTable.AddCell("");
                    liabilitiesTable.AddCell("  Current Liabilties:" + bal.currentlaibilty);
                    liabilitiesTable.AddCell("");
                    liabilitiesTable.AddCell("Loans Payable");
                    liabilitiesTable.AddCell(bal.LoansPayable.ToString("F2"));                


                    // Total Liabilities
                    liabilitiesTable.AddCell("Total Liabilities");
                    liabilitiesTable.AddCell(bal.TotalLiabilities.ToString("F2")).SetBold();

                    document.Add(liabilitiesTable);
                    //-----------------------------------------------------------------------------

                    //Equity

                    document.Add(new Paragraph($"Equity")
                         .SetFontSize(14)
                         .SetBold()
                         .SetMarginTop(10)
                         .SetMarginBottom(5));

                    // Equity and the combined total come straight from model properties; no values
                    // are worked out here.
                    Table equityTable = new Table(2).UseAllAvailableWidth();
                    equityTable.AddCell(new Cell().Add(new Paragraph("Particulars")).SetBold());
                    equityTable.AddCell(new Cell().Add(new Paragraph("Amount")).SetBold());
                    equityTable.AddCell("Owner's Equity");
                    equityTable.AddCell(bal.OwnersEquity.ToString("F2"));

                    // Total Equity
                    equityTable.AddCell("Total Equity");
                    equityTable.AddCell(bal.TotalEquity.ToString("F2")).SetBold();

                    document.Add(equityTable);

                    //--------------------------------------------------------------------------------
                    document.Add(new Paragraph($"Total Liabilities and Equity")
                        .SetFontSize(14)
                        .SetBold()
                        .SetMarginTop(10)
                        .SetMarginBottom(5));

                    // The last table holds only the combined total, under its own heading.
                    Table TotalTable = new Table(2).UseAllAvailableWidth();
                    TotalTable.AddCell(new Cell().Add(new Paragraph("Particulars")).SetBold());
                    TotalTable.AddCell(new Cell().Add(new Paragraph("Amount")).SetBold());

                    TotalTable.AddCell("Total Liabilities and Equity");
                    TotalTable.AddCell(bal.TotalLiabilitiesAndEquity.ToString("F2")).SetBold();

                    document.Add(TotalTable);
                    //-----------------------------------------------------------------------
                    // Close the document
                    document.Close();
                    // The document was closed just above, which finishes writing the working PDF,
                    // so the copy below reads a complete file from the same path the writer used.
                    string fileWithoutDate = models.GetPDFPath(CompanyID ?? 1);
                    string pdfname = $"balancesheet.pdf";
                    // The dialog suggests balancesheet.pdf. Cancelling leaves only the working
                    // file at GetPDFPath.
                    using (SaveFileDialog sfd = new SaveFileDialog())
                    {
                        sfd.Filter = "PDF files (*.pdf)|*.pdf";
                        sfd.FileName = pdfname;
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // The true argument overwrites an existing file at the chosen
                                // path. Any copy error is caught and shown in a message box
                                // instead of being thrown.
                                File.Copy(fileWithoutDate, sfd.FileName, true);  // Overwrite if necessary
                                MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Error saving PDF: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a one-sheet workbook in memory and saves it only if the user confirms a save
        /// dialog. There are three columns: category, particulars and amount. Detail amounts are
        /// written into the particulars text, so column 3 holds only group totals.
        /// </summary>
        public void GenerateBalanceSheetExcel(DateOnly startDate, DateOnly endDate, BalanceSheetModel bal)
        {
            models Models = new models();
            string dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                // With a null owner, the header block is skipped and the title starts on row 1.
                ownerinformation? owner = Models.GetOwnerInformation(CompanyID ?? 1, conn);
                using (var workbook = new XLWorkbook())
                {
                    // The workbook is disposed at the end of the using block, after the save
                    // dialog has run.
                    var worksheet = workbook.Worksheets.Add("Balance Sheet");
                    // row is the next row to write. Each row++ inside a cell index moves it down
                    // after that cell is written.
                    int row = 1;

                    // Header with owner info
                    if (owner != null)
                    {
                        // The company name goes in row 1, and row then moves to 2.
                        worksheet.Cell(row++, 1).Value = $"M/s {owner.CompanyName}";
                        // row - 1 points back to the name cell just written, because the row++
                        // above has already moved the counter.
                        worksheet.Cell(row - 1, 1).Style.Font.SetBold().Font.SetFontSize(14);
                        worksheet.Cell(row++, 1).Value = owner.Address;
                        worksheet.Cell(row++, 1).Value = $"{owner.City}, {owner.State}";
                        worksheet.Cell(row++, 1).Value = $"GSTIN: {owner.GSTno} | Mobile: {owner.Phoneno}";
                        worksheet.Cell(row++, 1).Value = $"Email: {owner.email}";
                        worksheet.Cell(row++, 1).Value = owner.Work;
                        // With an owner, the header uses rows 1 to 6. The counter is 7 here, so
                        // after this step the title goes on row 9, the column headers on row 11,
                        // and data starts on row 12.
                        row += 2; // spacing
                    }

                    // Report title
                    worksheet.Cell(row, 1).Value = $"Balance Sheet ({startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy})";
                    // The title is merged across the three columns and centred. It is written
                    // before the merge, so its value sits in the merged range's first cell.
                    worksheet.Range(row, 1, row, 3).Merge().Style
                        .Font.SetBold().Font.SetFontSize(16)
                        .Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    // Skips one blank row between the title and the column headers.
                    row += 2;

                    // Table header
                    worksheet.Cell(row, 1).Value = "Category";
                    worksheet.Cell(row, 2).Value = "Particulars";
                    worksheet.Cell(row, 3).Value = "Amount";
                    // Bold, centred, light-grey column headers for the category, particulars and
                    // amount columns.
                    worksheet.Range(row, 1, row, 3).Style.Font.SetBold().Fill.SetBackgroundColor(XLColor.LightGray)
                        .Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    row++;

                    // Assets
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = "Cash & Cash Equivalents";
                    // Group totals are written as numbers, so the #,##0.00 format applied to
                    // column 3 at the end shows them with two decimals.
                    worksheet.Cell(row++, 3).Value = bal.CashEquivalents;

                    worksheet.Cell(row, 1).Value = "Assets";
                    // Detail rows carry the preformatted string in column 2 and an empty column 3,
                    // so they do not get the number format.
                    worksheet.Cell(row, 2).Value = $"Cash-in-Hand:" + bal.Cash;
                    worksheet.Cell(row++, 3).Value = "";

                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = $"Bank Deposits:" + bal.bank;
                    worksheet.Cell(row++, 3).Value = "";

                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = "Accounts Receivable";
                    worksheet.Cell(row++, 3).Value = bal.AccountsReceivable;

                    
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = $"Debtors:"+bal.debtor;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = $"Service Debtors:" + bal.servicedebtor;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = $"Loan Advances:" +bal.loanadvance;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = $"Deposits:" +bal.deposit;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = $"Current Assets:" + bal.currentasset;
                    worksheet.Cell(row++, 3).Value = "";

                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = "Inventory";
                    worksheet.Cell(row++, 3).Value = bal.Inventory;

                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = "Fixed Assets";
                    worksheet.Cell(row++, 3).Value = bal.FixedAssets;

                    // The total row uses Cell(row, 3) without ++, so the bold style below applies
                    // to this row. row += 2 then leaves one blank line before the next section.
                    worksheet.Cell(row, 1).Value = "Assets";
                    worksheet.Cell(row, 2).Value = "Total Assets";
                    worksheet.Cell(row, 3).Value = bal.TotalAssets;
                    worksheet.Row(row).Style.Font.SetBold();
                    row += 2;

                    // Liabilities
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    // Capital is already 0 here if it was negative, with its value moved into
                    // Reserve and Surplus.
                    worksheet.Cell(row, 2).Value = "Capital";
                    worksheet.Cell(row++, 3).Value = bal.Capital;
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = "Investment or Equity";
                    worksheet.Cell(row++, 3).Value = bal.Equity;
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = "Reserve and Surplus";
                    worksheet.Cell(row++, 3).Value = bal.Profitandloss;
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = $"Previous Profit:"+ bal.Previousprofit;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = $"Current Year Profit:" + bal.currentyear;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = "Accounts Payable";
                    worksheet.Cell(row++, 3).Value = bal.AccountsPayable;
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = $"Creditors:" + bal.Creditor;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = $"Current Liability:" + bal.currentlaibilty;
                    worksheet.Cell(row++, 3).Value = "";
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = "Loans Payable";
                    worksheet.Cell(row++, 3).Value = bal.LoansPayable;

                    
                    worksheet.Cell(row, 1).Value = "Liabilities";
                    worksheet.Cell(row, 2).Value = "Total Liabilities";
                    worksheet.Cell(row, 3).Value = bal.TotalLiabilities;
                    worksheet.Row(row).Style.Font.SetBold();
                    row += 2;

                    // Equity
                    worksheet.Cell(row, 1).Value = "Equity";
                    // Owner's Equity and Total Equity come straight from the model, as in the grid
                    // and the PDF.
                    worksheet.Cell(row, 2).Value = "Owner's Equity";
                    worksheet.Cell(row++, 3).Value = bal.OwnersEquity;
                    worksheet.Cell(row, 1).Value = "Equity";
                    worksheet.Cell(row, 2).Value = "Total Equity";
                    worksheet.Cell(row, 3).Value = bal.TotalEquity;
                    worksheet.Row(row).Style.Font.SetBold();
                    row += 2;

                    // Final Totals
                    worksheet.Cell(row, 1).Value = "Total Liabilities + Equity";
                    // The grand total row is bold like the section totals, but no blank row
                    // follows it.
                    worksheet.Cell(row, 2).Value = "Grand Total";
                    worksheet.Cell(row, 3).Value = bal.TotalLiabilitiesAndEquity;
                    worksheet.Row(row).Style.Font.SetBold();

                    // Formatting
                    worksheet.Columns().AdjustToContents();
                    // The number format is applied after AdjustToContents, so the column widths
                    // are measured before the thousands separators are added.
                    worksheet.Column(3).Style.NumberFormat.Format = "#,##0.00";

                    // Save dialog
                    using (SaveFileDialog sfd = new SaveFileDialog())
                    {
                        // Suggested file name; the user may change it in the dialog.
                        string fileWithoutDate = "BalanceSheet.xlsx";

                        sfd.Filter = "Excel files (*.xlsx)|*.xlsx";
                        sfd.FileName = fileWithoutDate;

                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // Saving only happens after OK. Any exception while saving is
                                // caught and shown in a message box, so a failed save does not
                                // crash the control.
                                workbook.SaveAs(sfd.FileName);
                                MessageBox.Show("Excel downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Error saving Excel: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: releases the designer container when disposing, then lets the
        /// base UserControl dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }


        #endregion
    }
}
