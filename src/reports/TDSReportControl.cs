/*
 * Hosts a TDS transaction report that lists, totals, filters, prints and exports to Excel a
 * company's transactions for a date range. On construction the UI is built and the grid is filled
 * for the session's financial year. "Search By Date" reloads the grid for the picked dates. The
 * query joins TDS transactions to the company's accounts, keeps those inside StartDate1..EndDate1
 * and orders them newest first. StartDate1 and EndDate1 are the shared range: both loading paths
 * write them, and the print and Excel paths read them, so those outputs follow whichever load ran
 * last.
 */
using Guna.UI2.WinForms;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SkiaSharp;
using Microsoft.Web.WebView2.WinForms;
using System.Data.SQLite;
using Velnerio.data;
using System.Drawing.Drawing2D;
using Microsoft.Web.WebView2.Core;
using System.Text.RegularExpressions;

namespace Velnerio.reports
{
    public class TDSReportControl : UserControl
    {
        private DateTimePicker startDatePicker, endDatePicker;
        private Button searchButton, printButton, printExcel;
        private DataGridView dgvStockReport;
        private Label reportRangeLabel;
        /// <summary>
        /// Company, login and financial year ids copied from SessionData in InitializeUI; each
        /// query falls back to company 1 when CompanyID is null.
        /// </summary>
        private int? CompanyID = null;
        private int? LoginID = null;
        private int? YearID = null;
        /// <summary>
        /// Current report range, inclusive at both ends. It stays at DateOnly's default until
        /// LoadAccount or a search sets it.
        /// </summary>
        private DateOnly StartDate1, EndDate1;
        private TextBox textsearch;
        private Label totalAmt;

        public TDSReportControl()
        {
            // InitializeUI must run before LoadAccount, because LoadAccount reads CompanyID and
            // YearID and writes to the grid and labels that InitializeUI creates.
            InitializeComponent();
            InitializeUI();
            LoadAccount();
        }

        private void InitializeUI()
        {
            // Style button utility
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

            // The session ids are read once, when the control is built, so later session changes
            // do not reach an already created control.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // Scrollable container
            Panel parentPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            // All child controls go into this auto-scrolling panel, so a window smaller than the
            // 1100-pixel grid can still scroll to every control.
            this.Controls.Add(parentPanel);

            this.BackColor = Color.FromArgb(245, 248, 251); // light background

            // Title
            Label titleLabel = new Label
            {
                Text = "Date-Wise TDS Trans  Report",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(10, 10)
            };
            parentPanel.Controls.Add(titleLabel);

            // Start Date Label
            Label startLabel = new Label
            {
                Text = "Start Date",
                Location = new Point(10, 50),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            parentPanel.Controls.Add(startLabel);

            // Start Date Picker
            startDatePicker = new DateTimePicker
            {
                Name = "startDatePicker",
                Location = new Point(10, 80),
                Width = 200,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy"
            };
            parentPanel.Controls.Add(startDatePicker);

            // End Date Label
            Label endLabel = new Label
            {
                Text = "End Date",
                Location = new Point(210, 50),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            parentPanel.Controls.Add(endLabel);

            // End Date Picker
            endDatePicker = new DateTimePicker
            {
                Name = "endDatePicker",
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Location = new Point(210, 80),
                Width = 200
            };
            parentPanel.Controls.Add(endDatePicker);

            // Search Button
            searchButton = new Button
            {
                Text = "Search By Date",
                Location = new Point(430, 80),
                Width = 120
            };
            parentPanel.Controls.Add(searchButton);
            StyleButton(searchButton);

            // Report Range Label
            reportRangeLabel = new Label
            {
                Name = "reportRangeLabel",
                Text = "Stock Report from -- to --",
                Font = new Font("Segoe UI", 10, FontStyle.Italic),
                Location = new Point(10, 110),
                AutoSize = true
            };
            parentPanel.Controls.Add(reportRangeLabel);

            textsearch = new TextBox { Width = 200, PlaceholderText = "Search...", Location = new Point(435, 110) };
            parentPanel.Controls.Add(textsearch);

            // Print Button
            printButton = new Button { Text = "Print", Location = new Point(10, 140), Width = 80 };
            parentPanel.Controls.Add(printButton);
            StyleButton(printButton);

            printExcel = new Button { Text = "Download Excel", Width = 200,Location = new Point(120, 140)};
            parentPanel.Controls.Add(printExcel);
            StyleButton(printExcel);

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

            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Date", DataPropertyName = "Date" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Account Name", DataPropertyName = "account_name" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Amount", DataPropertyName = "Amount" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Trans Type", DataPropertyName = "Type" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Trans ID", DataPropertyName = "ID" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Detail", DataPropertyName = "Detail" });
          
            parentPanel.Controls.Add(dgvStockReport);
            // Sits just under the grid, which spans y 180 to 580. It is filled with the sum of
            // Amount each time the grid is loaded.
            totalAmt = new Label { Location = new Point(10, 580), Width = 400, Font = new Font("Segoe UI", 12, FontStyle.Bold) };
            parentPanel.Controls.Add(totalAmt);

            // Event Handlers
            searchButton.Click += SearchButton_Click;
            textsearch.TextChanged += Textsearch_TextChanged;
            printExcel.Click += PrintExcel_Click;
            printButton.Click += PrintButton_Click;
        }

        private void PrintExcel_Click(object sender, EventArgs e)
        {
            // The model, dbpath and Company values here go unused; the export method opens its own
            // connection.
            var model = new data.models();
            var dbpath = data.models.GetDBpath();
            int Company = CompanyID ?? 1;
            // A message box is shown before the export starts, and the export only begins once the
            // user closes it.
            var result = MessageBox.Show("Print PDF function triggered.");
            var startDate = StartDate1;
            var endDate = EndDate1;

            // Passes the current range fields. The export method's query reads StartDate1 and
            // EndDate1 directly, so it uses the same range as the last load.
            OnPostDownloadExcelAsync(startDate, endDate);
        }
        private void Textsearch_TextChanged(object sender, EventArgs e)
        {
          
            // The filter works on the DataTable bound to the grid and is skipped until a load has
            // set one. Filtering through DefaultView hides rows without requerying the database.
            DataTable table = dgvStockReport.DataSource as DataTable;
            if (table != null)
            {
                // Single quotes are doubled so the text stays inside the quoted RowFilter literal;
                // for example, "O'Neil" becomes "O''Neil".
                string search = textsearch.Text.Trim().Replace("'", "''");
                // Wraps each [, ], * and % in brackets so the LIKE expression matches them as
                // plain characters; for example, "50%" becomes "50[%]" and matches only a literal
                // percent sign.
                search = Regex.Replace(search, @"[\[\]\*%]", "[$0]");
                // Matches the text anywhere in account name, amount, detail or type. Amount can
                // use LIKE because ConvertToDataTable stores every column as a string. The date
                // and ID columns are not searched.
                table.DefaultView.RowFilter = $"account_name LIKE '%{search}%' OR Amount LIKE '%{search}%'  OR Detail LIKE '%{search}%' OR Type LIKE '%{search}%'  ";
            }
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            // Prints the grid as it is now shown, including any text filter, with the stored range
            // and the total label's text. The total still reflects every row from the last load,
            // not only the filtered ones.
            GridReportPdf.Print(CompanyID ?? 1, "Date-Wise TDS Trans Report", StartDate1, EndDate1, dgvStockReport, totalAmt.Text, "TDSReport.pdf");
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            // These strings are used only in the range label. Because they are already strings,
            // the dd/MM/yyyy specifier in the interpolation below has no effect on them.
            var start = startDatePicker.Value.ToString("dd/MM/yyyy");
            var end = endDatePicker.Value.ToString("dd/MM/yyyy");

            var model = new Velnerio.data.models();
            var dbpath = Velnerio.data.models.GetDBpath();
            using var connection = new SQLiteConnection("Data Source=" + dbpath);
            connection.Open();
            int Company = CompanyID ?? 1;

            // Time of day is dropped, so the range covers both whole end days.
            DateOnly filteredStartDate = DateOnly.FromDateTime(startDatePicker.Value.Date);
            DateOnly filteredEndDate = DateOnly.FromDateTime(endDatePicker.Value.Date);
            // Storing the range in the fields lets later print and Excel actions reuse it without
            // reading the pickers again.
            StartDate1 = filteredStartDate;
            EndDate1 = filteredEndDate;
            reportRangeLabel.Text = $"TDS Report from {start:dd/MM/yyyy} to {end:dd/MM/yyyy}";
            // An inner join, so a transaction whose account_id has no matching account for this
            // company is left out. Both bounds are inclusive. Rows with the same date are ordered
            // by ID descending.
            var query = from sale in model.TdsTransactionListById( connection, Company)
                        join account in model.FinancialList(connection, Company)
                        on sale.account_id equals account.account_id
                        where account.companyid == Company
                        && sale.TransactionDate >= StartDate1 &&
                        sale.TransactionDate <= EndDate1
                        orderby sale.TransactionDate descending, sale.ID descending
                        select new Velnerio.data.TDSViewModel()
                        {
                            ID = sale.ID,
                            Detail = sale.Description,
                            Type = sale.TransactionType,
                            account_name = account.account_name,
                            Amount = sale.Amount,
                            Date = sale.TransactionDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                        };
            // ToList forces the query to run once. The same list then feeds both the total and the
            // grid table.
            var sortedTxs = query.ToList();
            decimal totalday = sortedTxs.Sum(p => p.Amount);
            // F2 rounds to two decimals in the current culture; for example, amounts 1000 and
            // 234.5 give "Total Amount => 1234.50".
            totalAmt.Text = "Total Amount => " + totalday.ToString("F2");
            DataTable stockTable = ConvertToDataTable(sortedTxs);
            // Replacing the DataSource discards the previous table, so any text filter is lost
            // until the search box text changes again.
            dgvStockReport.DataSource = stockTable;
        }

        private void LoadAccount()
        {
            var sessionFinancialYear = YearID;
            var model = new Velnerio.data.models();
            var dbpath = Velnerio.data.models.GetDBpath();
            using var connection = new SQLiteConnection("Data Source=" + dbpath);
            connection.Open();
            int Company = CompanyID ?? 1;
            // With no session financial year, the range fields keep their defaults. Both bounds
            // are then the same default day, so only transactions dated that day can match.
            if (sessionFinancialYear != null)
            {

                // Finds the session's financial year for this company. If there is no match,
                // StartDate1 and EndDate1 keep whatever values they already had.
                var session = model.FinancialYearsList(connection, CompanyID ?? 1).FirstOrDefault(f =>
                 f.financial_year_id == sessionFinancialYear &&
                 f.companyid == Company);

                if (session != null)
                {

                    // The year's bounds are written as dd/MM/yyyy and parsed back with the same
                    // pattern. The DateOnly values they become define the initial report range.
                    string sStartDate = session.start_date.ToString("dd/MM/yyyy");
                    string sEndDate = session.end_time.ToString("dd/MM/yyyy");


                    DateTime parsedStart = DateTime.ParseExact(sStartDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    DateTime parsedEnd = DateTime.ParseExact(sEndDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);


                    StartDate1 = DateOnly.FromDateTime(parsedStart);
                    EndDate1 = DateOnly.FromDateTime(parsedEnd);

                }

                var today = model.FinancialYearsList(connection, Company).FirstOrDefault(fy =>
                      fy.start_date <= DateOnly.FromDateTime(DateTime.Today) &&
                    fy.end_time >= DateOnly.FromDateTime(DateTime.Today) &&
                      fy.companyid == Company);



            }
           
            var endDate = EndDate1;
            var startDate = StartDate1;
            // Here the interpolated values are DateOnly, so the format specifier applies and the
            // label shows both dates as dd/MM/yyyy.
            reportRangeLabel.Text = $"TDS Report from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";
            // Same join, filter and ordering as SearchButton_Click, so the first load and later
            // searches fill the grid in the same way.
            var query = from sale in model.TdsTransactionListById( connection, Company)
                        join account in model.FinancialList(connection, Company)
                        on sale.account_id equals account.account_id
                        where account.companyid == Company
                        && sale.TransactionDate >= StartDate1 &&
                        sale.TransactionDate <= EndDate1
                        orderby sale.TransactionDate descending, sale.ID descending
                        select new Velnerio.data.TDSViewModel()
                        {
                            ID = sale.ID,
                            Detail = sale.Description,
                            Type = sale.TransactionType,
                            account_name = account.account_name,
                            Amount = sale.Amount,
                            Date = sale.TransactionDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                        };
            var sortedTxs = query.ToList();
            DataTable stockTable = ConvertToDataTable(sortedTxs);
            dgvStockReport.DataSource = stockTable;
            decimal totalday = sortedTxs.Sum(p => p.Amount);
            totalAmt.Text = "Total Amount => " + totalday.ToString("F2");

        }




        private DataTable ConvertToDataTable(List<TDSViewModel> sortedTxs)
        {
            // The columns are added without a type, so each is a string column. Amount and ID are
            // stored as text, which lets the RowFilter LIKE work on them.
            DataTable table = new DataTable();
            table.Columns.Add("account_name");
            table.Columns.Add("Amount");
            table.Columns.Add("Detail");
            table.Columns.Add("Type");
            table.Columns.Add("Date");
            table.Columns.Add("ID");

            foreach (var tx in sortedTxs)
            {
                // The values must be passed in the same order as the columns above, because
                // Rows.Add assigns them by position.
                table.Rows.Add(tx.account_name, tx.Amount, tx.Detail, tx.Type, tx.Date, tx.ID);
            }

            return table;
        }



        /// <summary>
        /// Despite the name, this runs synchronously on the UI thread. It requeries the database
        /// rather than reading the grid, so a text filter shown in the grid does not reduce the
        /// exported rows.
        /// </summary>
        private void OnPostDownloadExcelAsync(DateOnly startDate, DateOnly endDate)
        {
            var model = new Velnerio.data.models();
            var dbpath = Velnerio.data.models.GetDBpath();
            using var connection = new SQLiteConnection("Data Source=" + dbpath);
            connection.Open();
            // The query uses the StartDate1 and EndDate1 fields rather than the startDate and
            // endDate parameters. It keeps the grid query's join, filter and order.
            int Companyid = CompanyID ?? 1;
            var sortedTxs = (from sale in model.TdsTransactionListById(connection, Companyid)
                             join account in model.FinancialList(connection, Companyid)
                                 on sale.account_id equals account.account_id  where account.companyid == Companyid
                        && sale.TransactionDate >= StartDate1 &&
                        sale.TransactionDate <= EndDate1
                             orderby sale.TransactionDate descending, sale.ID descending
                             select new Velnerio.data.TDSViewModel()
                             {
                                 ID = sale.ID,
                                 Detail = sale.Description,
                                 Type = sale.TransactionType,
                                 account_name = account.account_name,
                                 Amount = sale.Amount,
                                 Date = sale.TransactionDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                             }).ToList();
            using (var workbook = new XLWorkbook())
            {
                var ws = workbook.Worksheets.Add("TDSlist");
                // Row 1 holds the headers for five columns. The transaction ID is not exported,
                // and the column order differs from the grid.
                ws.Cell(1, 1).Value = "Account Name";
                ws.Cell(1, 2).Value = "Amount";
                ws.Cell(1, 3).Value = "TransType";
                ws.Cell(1, 4).Value = "Date";

                ws.Cell(1, 5).Value = "Details";

                // Add your data rows starting from row 2
                for (int i = 0; i < sortedTxs.Count; i++)
                {
                    // Row i + 2 holds list item i, so the first transaction lands in row 2 under
                    // the headers. Amount is written as a number, and Date as its dd/MM/yyyy text.
                    ws.Cell(i + 2, 1).Value = sortedTxs[i].account_name;
                    ws.Cell(i + 2, 2).Value = sortedTxs[i].Amount;
                    ws.Cell(i + 2, 3).Value =sortedTxs[i].Type;
                    ws.Cell(i + 2, 4).Value = sortedTxs[i].Date;
                    ws.Cell(i + 2, 5).Value = sortedTxs[i].Detail;               
                }

                using (var saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Excel Workbook (*.xlsx)|*.xlsx";
                    saveFileDialog.Title = "Save GSTR-1 Excel Report";
                    saveFileDialog.FileName = "TDSReport_Velnerio.xlsx";

                    // The file is written only if the user confirms the dialog. Cancelling
                    // discards the workbook without a message.
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // A failure when saving, such as a file open in another program, is
                            // caught and shown to the user instead of ending the click handler.
                            workbook.SaveAs(saveFileDialog.FileName);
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

        protected override void Dispose(bool disposing)
        {
            // Releases the container that InitializeComponent creates before the base class
            // disposes the child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        /// <summary>
        /// Creates the components container that Dispose releases and sets font-based auto-scaling.
        /// All visible controls are built in InitializeUI.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
