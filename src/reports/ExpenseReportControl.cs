/*
 * Shows expenses paid from cash-in-hand or bank accounts over a date range in a grid, and exports
 * the same rows to PDF or Excel. Each query joins the payment list with the financial account list
 * twice, once for the expense head and once for the paying account, then projects the matches into
 * IndirectExpenseReportVM rows that split each amount into cash, bank and TDS columns. The
 * constructor builds the controls, fills the payment-account list and loads a first report for the
 * whole session financial year across all cash and bank accounts. The search button stores the
 * picked range in StartDate1 and EndDate1, and the PDF and Excel exports reuse that range with the
 * selected expense type and payment account.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Properties;
using DeviceRgb = iText.Kernel.Colors.DeviceRgb;
using Image = iText.Layout.Element.Image;
using System.Text.RegularExpressions;

namespace Velnerio.reports
{
    /// <summary>
    /// User control for the expense report; it opens its own SQLite connection per action rather
    /// than holding one, so each handler can run on its own.
    /// </summary>
    public class ExpenseReportControl : UserControl
    {
        private DateTimePicker startDatePicker;
        private DateTimePicker endDatePicker;
        private Button searchButton;
        private Button printButton;
        private Button printExcel;
        /// <summary>
        /// Grid bound to a DataTable built by ConvertToDataTable; its columns bind by
        /// DataPropertyName, not by position.
        /// </summary>
        private DataGridView dgvStockReport;
        private Label reportRangeLabel;
        /// <summary>
        /// Session values copied once in InitializeUI; wherever a company is needed, a null
        /// CompanyID falls back to 1.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        private ComboBox cmbExpenseType;
        private ComboBox cmbPaymentMethod;
        /// <summary>
        /// Report range shared between methods: set from the financial year by LoadAccount or from
        /// the pickers by SearchButton_Click, and read by the PDF and Excel exports. Moving the
        /// pickers without pressing search leaves these unchanged.
        /// </summary>
        DateOnly StartDate1;
        DateOnly EndDate1;
        TextBox textsearch;
        /// <summary>
        /// Shows the summed TDS column, despite the field name; cashAmt and bankamt show the cash
        /// and bank sums.
        /// </summary>
        Label totalAmt;
        Label cashAmt;
        Label bankamt;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Order matters: InitializeUI must create the combo boxes and select the first expense
        /// type before LoadAccounts fills the payment accounts and LoadAccount reads the expense
        /// type to build the first report.
        /// </summary>
        public ExpenseReportControl()
        {

            InitializeComponent();
            InitializeUI();
            LoadAccounts();
            LoadAccount();
        }

        /// <summary>
        /// Builds every control at fixed pixel positions inside a scrolling panel and wires the
        /// event handlers; it also copies the session IDs, which the later load methods rely on.
        /// </summary>
        private void InitializeUI()
        {
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;
            // AutoScroll lets the fixed 1100-pixel grid and the totals row below it be reached
            // when the control is smaller than the layout.
            var outerPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            Controls.Add(outerPanel);

            this.BackColor = Color.FromArgb(245, 248, 251);

            Label title = new Label { Text = "Expense Report", Font = new Font("Segoe UI", 14, FontStyle.Bold), AutoSize = true, Location = new Point(10, 10) };
            outerPanel.Controls.Add(title);

            Label lblStartDate = new Label { Text = "Start Date", Location = new Point(10, 50), Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
            outerPanel.Controls.Add(lblStartDate);
            startDatePicker = new DateTimePicker { Name = "startDatePicker", Location = new Point(10, 80), Width = 200, Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy" };
            outerPanel.Controls.Add(startDatePicker);

            Label lblEndDate = new Label { Text = "End Date", Location = new Point(210, 50), Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
            outerPanel.Controls.Add(lblEndDate);
            endDatePicker = new DateTimePicker { Name = "endDatePicker", Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Location = new Point(210, 80), Width = 200 };
            outerPanel.Controls.Add(endDatePicker);

            Label lblexpenseType = new Label { Text = "Expense Type", Location = new Point(10, 110), Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
            outerPanel.Controls.Add(lblexpenseType);
            cmbExpenseType = new ComboBox { Name = "cmbExpenseType", Location = new Point(10, 135), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            // Items are anonymous objects, so the handlers read Value through reflection; Value is
            // compared directly with account_type in the queries, so it must match the stored type
            // text exactly.
            cmbExpenseType.Items.Add(new { Text = "Indirect Expense", Value = "Expenses Indirect" });
            cmbExpenseType.Items.Add(new { Text = "Direct Expense", Value = "Direct Expenses" });
            cmbExpenseType.DisplayMember = "Text";
            cmbExpenseType.ValueMember = "Value";
            // Selecting index 0 here guarantees LoadAccount, run from the constructor, gets a
            // non-null expense type on first load.
            cmbExpenseType.SelectedIndex = 0;
            outerPanel.Controls.Add(cmbExpenseType);

            // Payment Method Label
            Label lblPaymentMethod = new Label { Text = "Payment Method", Location = new Point(210, 110), Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
            outerPanel.Controls.Add(lblPaymentMethod);
            // DropDownList forces a pick from the loaded accounts; the list itself is set later by
            // LoadAccounts as financial_accounts objects.
            cmbPaymentMethod = new ComboBox { Name = "cmbPaymentMethod", Location = new Point(210, 135), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            outerPanel.Controls.Add(cmbPaymentMethod);

            searchButton = new Button { Text = "Search By Date", Location = new Point(430, 80), Width = 120 };
            outerPanel.Controls.Add(searchButton);
            StyleButton(searchButton);

            reportRangeLabel = new Label { Name = "reportRangeLabel", Text = "Expenses Report from -- to --", Font = new Font("Segoe UI", 10, FontStyle.Italic), Location = new Point(10, 160), AutoSize = true };
            outerPanel.Controls.Add(reportRangeLabel);

            textsearch = new TextBox { Width = 200, PlaceholderText = "Search...", Location = new Point(430, 110) };        
            outerPanel.Controls.Add(textsearch);


            Button btnPrint = new Button { Text ="Print", Location = new Point(630, 80), Width = 80 };
            outerPanel.Controls.Add(btnPrint);
            StyleButton(btnPrint);

            printExcel = new Button { Text = "Download Excel", Width = 200, Location = new Point(830, 80) };
            outerPanel.Controls.Add(printExcel);
            StyleButton(printExcel);

            // AutoGenerateColumns is off, so only the eight columns declared below appear even if
            // the bound table has more.
            dgvStockReport = new DataGridView
            {
                Name = "dgvStockReport",
                Location = new Point(10, 180),
                Size = new Size(1100, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = Color.White
            };

            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Date",
                DataPropertyName = "PaymentDate"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "VoucherNo",
                DataPropertyName = "VoucherNo"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Head",
                DataPropertyName = "AccountName"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "CashAmt",
                DataPropertyName = "CashAmount"
            });        
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "BankAmt",
                DataPropertyName = "BankAmount"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "TDSAmt",
                DataPropertyName = "TDSAmount"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Mode",
                DataPropertyName = "PaymentMethod"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Details",
                DataPropertyName = "Description"
            });
         

            outerPanel.Controls.Add(dgvStockReport);

            totalAmt = new Label
            {
                Location = new Point(730, 580),
                Width = 300,
                Font = new Font("Segoe UI", 12, FontStyle.Bold)
            };
            outerPanel.Controls.Add(totalAmt);
            cashAmt = new Label
            {
                Location = new Point(10, 580),
                Width = 300,
                Font = new Font("Segoe UI", 12, FontStyle.Bold)
            };
            outerPanel.Controls.Add(cashAmt);
            bankamt = new Label
            {
                Location = new Point(420, 580),
                Width = 300,
                Font = new Font("Segoe UI", 12, FontStyle.Bold)
            };
            outerPanel.Controls.Add(bankamt);
            // Handlers are attached only after all controls exist, since each one reads several of
            // them.
            searchButton.Click += SearchButton_Click;
            btnPrint.Click += PrintButton_Click;
            textsearch.TextChanged += Textsearch_TextChanged;
            printExcel.Click += PrintExcel_Click;

            // Local function used above its declaration, which C# allows for local functions; it
            // gives every action button the same flat blue look.
            void StyleButton(Button btn)
            {
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }
        }

        /// <summary>
        /// Filters the rows already in the grid without touching the database. DataView LIKE
        /// patterns need quotes doubled and the wildcard and bracket characters wrapped in brackets
        /// to be taken literally, e.g. typing 10% becomes 10[%], so only text containing "10%"
        /// matches.
        /// </summary>
        private void Textsearch_TextChanged(object? sender, EventArgs e)
        {
            // Only a DataTable source can be filtered; before any data is bound the text change
            // does nothing.
            var dt = dgvStockReport.DataSource as DataTable;
            if (dt != null)
            {
                string filterValue = textsearch.Text.Trim().Replace("'", "''");
                filterValue = Regex.Replace(filterValue, @"[\[\]\*%]", "[$0]");
                // All columns from ConvertToDataTable are strings, so LIKE also works on the
                // amount columns; date and TDS columns are not searched. A new search binds a
                // fresh table, so this filter is dropped until the text changes again.
                dt.DefaultView.RowFilter = $"AccountName LIKE '%{filterValue}%' OR VoucherNo LIKE '%{filterValue}%'  OR CashAmount LIKE '%{filterValue}%' OR BankAmount LIKE '%{filterValue}%' OR PaymentMethod LIKE '%{filterValue}%' OR Description LIKE '%{filterValue}%'";
            }
        }

        /// <summary>
        /// Exports to Excel using the stored report range rather than the pickers, together with
        /// the current expense type and payment account.
        /// </summary>
        private void PrintExcel_Click(object? sender, EventArgs e)
        {
            var dbModel = new models();
            string p = models.GetDBpath();   // Database path
            int companyId = CompanyID ?? 1;

            MessageBox.Show("Download Excel function triggered.");

            DateOnly StartDate = this.StartDate1;
            DateOnly EndDate = this.EndDate1;

            // ✅ Get selected Expense type values
            string expense = cmbExpenseType.SelectedItem?.GetType().GetProperty("Value")?.GetValue(cmbExpenseType.SelectedItem)?.ToString();
            var selectedAcc = cmbPaymentMethod.SelectedItem as financial_accounts;
            // Without a selected payment account there is no account to filter on, so the export
            // stops silently after the message above.
            if (selectedAcc == null) return;

            OnPostDownloadExcelAsync(StartDate, EndDate, expense, selectedAcc.account_id);


        }
        /// <summary>
        /// Builds the first report shown by the constructor: covers the whole session financial
        /// year and every cash and bank account, not just the selected one.
        /// </summary>
        private void LoadAccount()
        {
            int? sessionFinancialYear = YearID;

            // Expense type value from dropdown
            string expense = cmbExpenseType.SelectedItem?.GetType().GetProperty("Value")?.GetValue(cmbExpenseType.SelectedItem)?.ToString();

            var dbModel = new models();
            string dbPath = models.GetDBpath();   // Database path

            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                  

                int Companyid = CompanyID ?? 1;
                if (sessionFinancialYear != null)
                {
                    // The year is looked up by both its ID and the company, so an ID belonging to
                    // another company does not set the range.
                    var fyList = dbModel.FinancialYearsList(conn, CompanyID ?? 1);
                    var fy = fyList.FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                    if (fy != null)
                    {
                        // If year is found, ensure start/end vars set
                        string yearStart = fy.start_date.ToString("dd/MM/yyyy");
                        string yearEnd = fy.end_time.ToString("dd/MM/yyyy");

                        DateTime sDate = DateTime.ParseExact(yearStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        DateTime eDate = DateTime.ParseExact(yearEnd, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                        // If no year matches, StartDate1 and EndDate1 keep their previous values,
                        // which at construction are default DateOnly values.
                        StartDate1 = DateOnly.FromDateTime(sDate);
                        EndDate1 = DateOnly.FromDateTime(eDate);

                    }
                }

                var EndDate = EndDate1;
                var StartDate = StartDate1;
                reportRangeLabel.Text = $"{expense} Report from {StartDate:dd/MM/yyyy} to {EndDate:dd/MM/yyyy}";
                // Inner joins: a payment appears only if both its account_id and its
                // payment_method resolve to accounts of this company. A row passes if its head has
                // the chosen expense type or is the TDS Payable Account, and it was paid from any
                // cash or bank account; the Where after the query repeats these same conditions.
                var SortedTxs =
                                (from p in dbModel.PaymentListById(Companyid, conn)
                                 join a in dbModel.FinancialList(conn, Companyid)
                                     on Convert.ToInt32(p.account_id) equals a.account_id
                                 join contra in dbModel.FinancialList(conn, Companyid)
                                     on Convert.ToInt32(p.payment_method) equals contra.account_id
                                 where p.payment_date >= StartDate1 && p.payment_date <= EndDate1
                                       && p.companyid == Companyid
                                       && a.companyid == Companyid && (a.account_type == expense || a.account_name == "TDS Payable Account") &&
                                       (contra.account_type == "Cash-in-Hand" || contra.account_type == "Bank Accounts")
                                 select new
                                 {
                                     // A payment can fill two columns: a TDS payment of 500 made
                                     // in cash gets CashAmount 500 and TDSAmount 500, so it counts
                                     // in both totals.
                                     p,
                                     a,
                                     contra
                                 }).Where(x => x.p.payment_date >= StartDate1 && x.p.payment_date <= EndDate1 && x.p.companyid == Companyid
                                       && x.a.companyid == Companyid && (x.a.account_type == expense || x.a.account_name == "TDS Payable Account") &&
                                       (x.contra.account_type == "Cash-in-Hand" || x.contra.account_type == "Bank Accounts"))
                               .OrderBy(x => x.p.payment_date)
                                     .Select(x => new IndirectExpenseReportVM
                                     {
                                         PaymentDate = x.p.payment_date,
                                         AccountName = x.a.account_name,
                                         PaymentMethod = x.contra.account_name,
                                         CashAmount = x.contra.account_type == "Cash-in-Hand" ? x.p.amount_paid : 0,
                                         BankAmount = x.contra.account_type == "Bank Accounts" ? x.p.amount_paid : 0,
                                         TDSAmount = (x.a.account_name == "TDS Payable Account") ? x.p.amount_paid : 0,
                                         VoucherNo = x.p.serialnumber,
                                         Description = x.p.description
                                     }).ToList();
                var filteredTxs = ConvertToDataTable(SortedTxs);
                dgvStockReport.DataSource = filteredTxs;
                // Sums come from the full list, not the grid's filtered view, so the search box
                // never changes the totals.
                decimal totalamt = SortedTxs.Sum(p => p.TDSAmount);
                decimal cash = SortedTxs.Sum(p => p.CashAmount);
                decimal bank = SortedTxs.Sum(p => p.BankAmount);
                totalAmt.Text = "TDS Amount => "+totalamt.ToString("F2");
                cashAmt.Text = "TotalCash Amt => "+ cash.ToString("F2");
                bankamt.Text = "TotalBank Amt => "+ bank.ToString("F2");

            }
        }
        /// <summary>
        /// Fills the payment-method combo box with this company's cash-in-hand and bank accounts;
        /// search, print and Excel all return early when nothing is selected here.
        /// </summary>
        private void LoadAccounts()
        {
            List<financial_accounts> paymentItems = new List<financial_accounts>();

            string p = models.GetDBpath();

            using (var conn = new SQLiteConnection($"Data Source={p}"))
            {
                conn.Open();


                // If CompanyID is null, the SQL comparison with a NULL parameter matches no rows
                // and the combo box stays empty.
                string query = @" SELECT * FROM financial_accounts      WHERE companyid = @comp       AND account_type IN ('Cash-in-Hand', 'Bank Accounts') ";
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", YearID);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            paymentItems.Add(new financial_accounts
                            {
                                account_id = Convert.ToInt32(reader["account_id"]),
                                account_name = reader["account_name"].ToString(),
                                account_type = reader["account_type"].ToString(),
                                balance = Convert.ToDecimal(reader["balance"]),
                            });
                        }
                    }
                }
            }

            // Binding a list makes SelectedItem a financial_accounts object, which the handlers
            // cast to read account_id and account_type.
            cmbPaymentMethod.DataSource = paymentItems;
            cmbPaymentMethod.DisplayMember = "DisplayName";
            cmbPaymentMethod.ValueMember = "account_id";
        }
        /// <summary>
        /// Copies report rows into an untyped DataTable so the grid's view can be filtered with
        /// RowFilter.
        /// </summary>
        private DataTable ConvertToDataTable(List<IndirectExpenseReportVM> sortedTxs)
        {
            var dt = new DataTable();

            // Columns added by name only default to string, which is what lets the search box use
            // LIKE on amounts.
            dt.Columns.Add("PaymentDate");
            dt.Columns.Add("VoucherNo");
            dt.Columns.Add("AccountName");
            dt.Columns.Add("CashAmount");
            dt.Columns.Add("TDSAmount");
            dt.Columns.Add("BankAmount");
            dt.Columns.Add("PaymentMethod");
            dt.Columns.Add("Description");
            foreach (var item in sortedTxs)
            {
                // Values are positional, so their order must follow the column order above (TDS
                // before Bank), not the grid's display order.
                dt.Rows.Add(
                    item.PaymentDate,
                    item.VoucherNo,
                    item.AccountName,
                    item.CashAmount,
                    item.TDSAmount,
                    item.BankAmount,
                    item.PaymentMethod,
                    item.Description
                );
            }
            return dt;
        }
        /// <summary>
        /// Runs the report for the picked dates, expense type and a single payment account, and
        /// stores the range for later export.
        /// </summary>
        private void SearchButton_Click(object? sender, EventArgs e)
        {
            string start = startDatePicker.Value.ToString("dd/MM/yyyy");
            string end = endDatePicker.Value.ToString("dd/MM/yyyy");

            // Expense type value from dropdown
            string expense = cmbExpenseType.SelectedItem?.GetType().GetProperty("Value")?.GetValue(cmbExpenseType.SelectedItem)?.ToString();
            var selectedAcc = cmbPaymentMethod.SelectedItem as financial_accounts;
            // Returning here also skips storing the new dates, so exports keep using the old
            // range.
            if (selectedAcc == null) return;


            var dbModel = new models();
            string dbPath = models.GetDBpath();   // Database path

            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();


                int Companyid = CompanyID ?? 1;
                DateOnly startDate = DateOnly.FromDateTime(startDatePicker.Value.Date);
                DateOnly enddate1 = DateOnly.FromDateTime(endDatePicker.Value.Date);
                // The range is saved before the query because the query reads the fields, not the
                // locals.
                StartDate1 = startDate;
                EndDate1 = enddate1;

                // start and end are already strings, so the dd/MM/yyyy format in the interpolation
                // is ignored and the text is used as built above.
                reportRangeLabel.Text = $"{expense} Report from {start:dd/MM/yyyy} to {end:dd/MM/yyyy}";

                // Unlike LoadAccount, the expense-type test is applied only in the Where after the
                // query, and the paying account is limited to the one selected rather than to any
                // cash or bank type.
                var SortedTxs =
                                (from p in dbModel.PaymentListById(Companyid, conn)
                                 join a in dbModel.FinancialList(conn, Companyid)
                                     on Convert.ToInt32(p.account_id) equals a.account_id
                                 join contra in dbModel.FinancialList(conn, Companyid)
                                     on Convert.ToInt32(p.payment_method) equals contra.account_id
                                 where p.payment_date >= StartDate1 && p.payment_date <= EndDate1
                                       && p.companyid == Companyid
                                       && a.companyid == Companyid
                                 select new
                                 {
                                     p,
                                     a,
                                     contra
                                 })
                                .Where(x => x.p.payment_date >= StartDate1 && x.p.payment_date <= EndDate1 && x.p.companyid == Companyid
                                       && x.a.companyid == Companyid && (x.a.account_type == expense || x.a.account_name== "TDS Payable Account")&&
                                       x.contra.account_id == selectedAcc.account_id )
                               .OrderBy(x => x.p.payment_date)
                                     .Select(x => new IndirectExpenseReportVM
                                     {
                                         PaymentDate = x.p.payment_date,
                                         AccountName = x.a.account_name,
                                         PaymentMethod = x.contra.account_name,
                                         CashAmount = x.contra.account_type == "Cash-in-Hand" ? x.p.amount_paid : 0,
                                         BankAmount = x.contra.account_type == "Bank Accounts" ? x.p.amount_paid : 0,
                                         TDSAmount = (x.a.account_name== "TDS Payable Account") ? x.p.amount_paid : 0,
                                         VoucherNo = x.p.serialnumber,
                                         Description = x.p.description
                                     }).ToList();


                decimal totalamt = SortedTxs.Sum(p => p.TDSAmount);
                decimal cash = SortedTxs.Sum(p => p.CashAmount);
                decimal bank = SortedTxs.Sum(p => p.BankAmount);
                totalAmt.Text = "TDS Amount => "+totalamt.ToString("F2");
                cashAmt.Text = "TotalCash Amt => "+ cash.ToString("F2");
                bankamt.Text = "TotalBank Amt => "+ bank.ToString("F2");
                var filteredTxs = ConvertToDataTable(SortedTxs);
                dgvStockReport.DataSource = filteredTxs;


            }
        }

        /// <summary>
        /// Re-runs the selected-account query over the stored range and passes its rows and totals
        /// to GenerateSalesReportPdf.
        /// </summary>
        private void PrintButton_Click(object? sender, EventArgs e)
        {

            var dbModel = new models();
            string dbPath = models.GetDBpath();   // Database path

            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();

                int Companyid = CompanyID ?? 1;
                MessageBox.Show("Print PDF function triggered.");
                DateOnly StartDate = this.StartDate1;
                DateOnly EndDate = this.EndDate1;
                // ✅ Get selected Expense type values
                string expense = cmbExpenseType.SelectedItem?.GetType().GetProperty("Value")?.GetValue(cmbExpenseType.SelectedItem)?.ToString();
                var selectedAcc = cmbPaymentMethod.SelectedItem as financial_accounts;
                if (selectedAcc == null) return;
                // The selected account's type decides which amount column becomes the PDF total.
                string mode = selectedAcc.account_type;
                // Same join and filter as the search, so the PDF matches the grid after a search
                // with the same selections.
                var SalesReport =
                                (from p in dbModel.PaymentListById(Companyid, conn)
                                 join a in dbModel.FinancialList(conn, Companyid)
                                     on Convert.ToInt32(p.account_id) equals a.account_id
                                 join contra in dbModel.FinancialList(conn, Companyid)
                                     on Convert.ToInt32(p.payment_method) equals contra.account_id
                                 where p.payment_date >= StartDate1 && p.payment_date <= EndDate1
                                       && p.companyid == Companyid
                                       && a.companyid == Companyid && (a.account_type == expense || a.account_name == "TDS Payable Account") &&
                                       contra.account_id == selectedAcc.account_id
                                 select new
                                 {
                                     p,
                                     a,
                                     contra
                                 })
                                .Where(x => x.p.payment_date >= StartDate1 && x.p.payment_date <= EndDate1 && x.p.companyid == Companyid
                                       && x.a.companyid == Companyid && (x.a.account_type == expense || x.a.account_name == "TDS Payable Account")&&
                                       x.contra.account_id == selectedAcc.account_id)
                               .OrderBy(x => x.p.payment_date)
                                     .Select(x => new IndirectExpenseReportVM
                                     {
                                         PaymentDate = x.p.payment_date,
                                         AccountName = x.a.account_name,
                                         PaymentMethod = x.contra.account_name,
                                         CashAmount = x.contra.account_type == "Cash-in-Hand" ? x.p.amount_paid : 0,
                                         BankAmount = x.contra.account_type == "Bank Accounts" ? x.p.amount_paid : 0,
                                         TDSAmount = (x.a.account_name == "TDS Payable Account") ? x.p.amount_paid : 0,
                                         VoucherNo = x.p.serialnumber,
                                         Description = x.p.description
                                     }).ToList();

                decimal totalAmt = 0,tdsamount=0;
                // Only Cash-in-Hand sums the cash column; any other type, in practice Bank
                // Accounts, sums the bank column. The TDS sum is taken the same way in both
                // branches.
                if (mode == "Cash-in-Hand")
                {
                    totalAmt = SalesReport.Sum(itme => itme.CashAmount);
                    tdsamount = SalesReport.Sum(itme => itme.TDSAmount);
                }
                else
                {
                    totalAmt = SalesReport.Sum(itme => itme.BankAmount);
                    tdsamount = SalesReport.Sum(itme => itme.TDSAmount);
                }


                GenerateSalesReportPdf(StartDate, EndDate, SalesReport, totalAmt, tdsamount);
            }
        }
        /// <summary>
        /// Writes the report to the company's PDF path, then offers a save dialog and copies that
        /// file to the chosen location.
        /// </summary>
        private void GenerateSalesReportPdf(DateOnly StartDate, DateOnly EndDate, List<IndirectExpenseReportVM> SalesReport, decimal totalamt,decimal tdsamount)
        {

            var dbModel = new models();

            string p = models.GetDBpath();   // Database path
            using var conn = new SQLiteConnection($"Data Source={p}");
            conn.Open();

            // Owner details for the letterhead; when none are found a placeholder header is drawn
            // instead.
            ownerinformation OI
                        = dbModel.GetOwnerInformation(CompanyID ?? 1, conn);
            string tempPdf = models.GetPDFPath(companyId: CompanyID ?? 1);

            // The writer, PDF document and layout document are nested so the file is finished
            // before the copy below reads it.
            using (PdfWriter writer = new PdfWriter(tempPdf))
            {
                using (PdfDocument pdf = new PdfDocument(writer))
                {
                    using (iText.Layout.Document document = new iText.Layout.Document(pdf))
                    {
                        // Fonts
                        PdfFont timesRomanFont = PdfFontFactory.CreateFont("Times-Roman");
                        PdfFont courierFont = PdfFontFactory.CreateFont("Courier");
                        PdfFont helveticaBoldFont = PdfFontFactory.CreateFont("Helvetica-Bold");
                        PdfFont helveticaFont = PdfFontFactory.CreateFont("Helvetica");

                        // Get company info
                        if (OI != null)
                        {
                            // Create table with 2 columns
                            var headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 20, 80 }))
                                .UseAllAvailableWidth();

                            // Left Cell → Logo
                            string logoPath = models.GetLogoPath(companyId: CompanyID ?? 1);
                            if (File.Exists(logoPath))
                            {
                                Image img = new Image(iText.IO.Image.ImageDataFactory.Create(logoPath));
                                float origWidth = img.GetImageWidth();
                                float origHeight = img.GetImageHeight();
                                float maxWidth = 100f;
                                float maxHeight = 100f;
                                // Taking the smaller ratio fits the logo inside 100×100 while
                                // keeping its shape: a 400×200 image gets scale 0.25 and ends
                                // 100×50. Smaller images are enlarged the same way, so a 50×50
                                // logo becomes 100×100.
                                float scale = Math.Min(maxWidth / origWidth, maxHeight / origHeight);
                                img.Scale(scale, scale);
                                img.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.LEFT);
                                headerTable.AddCell(new Cell().Add(img).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                            }
                            else
                            {
                                headerTable.AddCell(new Cell().Add(new Paragraph("No Logo").SetFontSize(12).SetFont(helveticaBoldFont)).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));
                            }

                            // Right Cell → Company Details
                            var companyParagraph = new Paragraph()
                                .Add(new iText.Layout.Element.Text($"Account Report\n").SetFont(helveticaBoldFont).SetFontSize(14))
                                .Add(new iText.Layout.Element.Text($"M/s {OI.CompanyName}\n").SetFont(helveticaBoldFont).SetFontSize(12))
                                .Add(new iText.Layout.Element.Text($"{OI.Address}\n").SetFont(helveticaFont).SetFontSize(10))
                                .Add(new iText.Layout.Element.Text($"{OI.City}," + $"{OI.State}\n").SetFontSize(10))
                                .Add(new iText.Layout.Element.Text($"GSTIN: {OI.GSTno} | Mobile: {OI.Phoneno}\n").SetFont(helveticaFont).SetFontSize(10))
                                .Add(new iText.Layout.Element.Text($"Email: {OI.email}\n").SetFont(helveticaFont).SetFontSize(10))
                                .Add(new iText.Layout.Element.Text(OI.Work)).SetFont(helveticaFont).SetFontSize(14)
                                .SetTextAlignment(iText.Layout.Properties.TextAlignment.LEFT);

                            headerTable.AddCell(new Cell().Add(companyParagraph).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(iText.Layout.Properties.VerticalAlignment.MIDDLE));

                            // Add header to document
                            document.Add(headerTable);
                        }
                        else
                        {
                            // Fallback header used when no owner information exists, so the PDF
                            // still has a top block.
                            var CName = new Paragraph("Company Name")
                                    .SetTextAlignment(TextAlignment.CENTER)
                                    .SetFont(courierFont)
                                    .SetFontSize(16)
                                    .SetFontColor(new DeviceRgb(0, 102, 204))
                                    .SetBold()
                                    .SetMarginBottom(4);
                            document.Add(CName);

                            var CompanyAddress = new Paragraph("Address not available")
                                .SetTextAlignment(TextAlignment.CENTER)
                                .SetFont(courierFont)
                                .SetFontSize(10)
                                .SetFontColor(new DeviceRgb(105, 105, 105))
                                .SetMarginBottom(2);
                            document.Add(CompanyAddress);

                            var CompanyContact = new Paragraph("Contact information not available")
                                .SetTextAlignment(TextAlignment.CENTER)
                                .SetFont(courierFont)
                                .SetFontSize(10)
                                .SetFontColor(new DeviceRgb(105, 105, 105))
                                .SetMarginBottom(10);
                            document.Add(CompanyContact);
                        }

                        // Report Title
                        document.Add(new Paragraph("Expense Report")
                            .SetFontSize(16)
                            .SetBold()
                            .SetTextAlignment(TextAlignment.CENTER)
                            .SetMarginBottom(10));

                        // Report Period
                        string reportPeriod = StartDate.ToString("dd/MM/yyyy") + " to " + EndDate.ToString("dd/MM/yyyy");
                        document.Add(new Paragraph(reportPeriod)
                            .SetFontSize(12)
                            .SetTextAlignment(TextAlignment.LEFT)
                            .SetMarginBottom(10));

                        // Table
                        if (SalesReport != null && SalesReport.Count > 0)
                        {
                            // Eight relative widths, one per header below; the details column gets
                            // the most room.
                            var table = new Table(new float[] { 1.5f, 1.5F, 2.5f, 1.5f, 1.5f, 1.5f, 1.5f, 3 }).UseAllAvailableWidth();
                            var headers = new[] { "Date", "VoucherNo", "Head", "CashAmt", "BankAmt", "TDSAmt", "Mode", "Details" };
                            foreach (var h in headers)
                                table.AddHeaderCell(new Paragraph(h).SetBold().SetFontSize(10).SetBackgroundColor(iText.Kernel.Colors.ColorConstants.LIGHT_GRAY));

                            foreach (var itme in SalesReport)
                            {
                                // Table.AddCell with a string returns the table, so SetFontSize(9)
                                // sets the table's font size, which the cells inherit.
                                table.AddCell(itme.PaymentDate.ToString("dd/MM/yyyy")).SetFontSize(9);
                                table.AddCell(itme.VoucherNo.ToString()).SetFontSize(9);
                                table.AddCell(itme.AccountName).SetFontSize(9);
                                table.AddCell(itme.CashAmount.ToString("F2")).SetFontSize(9);
                                table.AddCell(itme.BankAmount.ToString("F2")).SetFontSize(9);
                                table.AddCell(itme.TDSAmount.ToString("F2")).SetFontSize(9);
                                table.AddCell(itme.PaymentMethod.ToString()).SetFontSize(9);
                                table.AddCell(itme.Description).SetFontSize(9);
                            }

                            document.Add(table);

                            // Total
                            var totalPara = new Paragraph($"Total Amount: {totalamt.ToString("F2")}")
                                .SetFontSize(12).SetBold().SetTextAlignment(TextAlignment.RIGHT).SetMarginTop(10);
                            document.Add(totalPara);

                            var Tdspara = new Paragraph($"TDS Amount: {tdsamount.ToString("F2")}")
                                .SetFontSize(12).SetBold().SetTextAlignment(TextAlignment.RIGHT).SetMarginTop(10);
                            document.Add(Tdspara);
                        }
                        else
                        {
                            document.Add(new Paragraph("No sales data found for the selected dates.").SetFontSize(12).SetItalic());
                        }

                        document.Close();
                    }
                }
            }

            // 2. Let user choose save location
            string sourcePath = models.GetPDFPath(companyId: CompanyID ?? 1);
            string dst = "Expensereport.pdf";

            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.Filter = "PDF files (*.pdf)|*.pdf";
                saveDialog.FileName = dst;

                // On cancel nothing is copied and the generated file stays at its internal path.
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Overwrite is allowed because the dialog has already asked the user about
                        // replacing an existing file.
                        File.Copy(sourcePath, saveDialog.FileName, true);
                        MessageBox.Show("PDF downloaded successfully.", "Success",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error saving PDF: " + ex.Message, "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Runs synchronously despite its name: repeats the selected-account query for the given
        /// range, writes a single worksheet and saves it where the user chooses.
        /// </summary>
        private void OnPostDownloadExcelAsync(DateOnly startDate, DateOnly endDate,string expense,int accountId)
        {


            var dbModel = new models();

            string dbPath = models.GetDBpath();   // Database path
            using var conn = new SQLiteConnection($"Data Source={dbPath}");
            conn.Open();



            int companyId = CompanyID ?? 1;

            // Same filters as the print query, but driven by the parameters rather than the
            // fields.
            var expenseTxs =
                 (from p in dbModel.PaymentListById(companyId, conn)
                  join a in dbModel.FinancialList(conn, companyId)
                      on Convert.ToInt32(p.account_id) equals a.account_id
                  join contra in dbModel.FinancialList(conn, companyId)
                      on Convert.ToInt32(p.payment_method) equals contra.account_id
                  where p.payment_date >= startDate && p.payment_date <= endDate
                        && p.companyid == companyId
                        && a.companyid == companyId && (a.account_type == expense || a.account_name == "TDS Payable Account") &&
                        contra.account_id == accountId
                  select new
                  {
                      p,
                      a,
                      contra
                  }).Where(x => x.p.payment_date >= startDate && x.p.payment_date <= endDate && x.p.companyid == companyId
                        && x.a.companyid == companyId && (x.a.account_type == expense || x.a.account_name == "TDS Payable Account") &&
                       x.contra.account_id == accountId)
                 .OrderBy(x => x.p.payment_date)
                       .Select(x => new IndirectExpenseReportVM
                       {
                           PaymentDate = x.p.payment_date,
                           AccountName = x.a.account_name,
                           PaymentMethod = x.contra.account_name,
                           CashAmount = x.contra.account_type == "Cash-in-Hand" ? x.p.amount_paid : 0,
                           BankAmount = x.contra.account_type == "Bank Accounts" ? x.p.amount_paid : 0,
                           TDSAmount = (x.a.account_name == "TDS Payable Account") ? x.p.amount_paid : 0,
                           VoucherNo = x.p.serialnumber,
                           Description = x.p.description
                       }).ToList();
            using (var workbook = new ClosedXML.Excel.XLWorkbook())
            {
               
             

                var ws = workbook.Worksheets.Add("Expenselist");
                // Row 1 holds headers in the grid's column order, so data starts at row 2 (i + 2).
                ws.Cell(1, 1).Value = "Date";
                ws.Cell(1, 2).Value = "Voucher No";
                ws.Cell(1, 3).Value = "Head";
          
                ws.Cell(1, 4).Value = "CashAmt";
                ws.Cell(1, 5).Value = "BankAmt";
                ws.Cell(1, 6).Value = "TDSAmt";
                ws.Cell(1, 7).Value = "Mode";
                ws.Cell(1, 8).Value = "Details";
                for (int i = 0; i < expenseTxs.Count; i++)
                {
                    // The date is written as formatted text, while the amount columns stay numeric
                    // so they can be summed in a spreadsheet.
                    ws.Cell(i + 2, 1).Value = expenseTxs[i].PaymentDate.ToString("dd/MM/yyyy");

                    ws.Cell(i + 2, 2).Value = expenseTxs[i].VoucherNo;
                    ws.Cell(i + 2, 3).Value = expenseTxs[i].AccountName;
                    ws.Cell(i + 2, 4).Value = expenseTxs[i].CashAmount;
                    ws.Cell(i + 2, 5).Value = expenseTxs[i].BankAmount;
                    ws.Cell(i + 2, 6).Value = expenseTxs[i].TDSAmount;
                    ws.Cell(i + 2, 7).Value = expenseTxs[i].PaymentMethod;
                    ws.Cell(i + 2, 8).Value = expenseTxs[i].Description;
                   
                }

                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Filter = "Excel Workbook (*.xlsx)|*.xlsx";
                    sfd.Title = "Save GSTR-1 Excel Report";
                    sfd.FileName = "ExpensesReport_Velnerio.xlsx";

                    // The workbook is saved straight to the chosen path; cancelling discards it
                    // when the using block ends.
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            workbook.SaveAs(sfd.FileName);
                            MessageBox.Show("Excel report saved successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error saving Excel file:\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Standard disposal: releases the component container created in InitializeComponent, then
        /// the base control's resources.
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
        /// Creates the container that Dispose releases and sets font-based scaling for the control.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
