/*
 * Shows a GST collection report for the session's company over a date range. Each GST entry is
 * listed with its account name, and the control also provides net GST and cess totals, a text
 * filter, PDF and Excel export, and an Edit button per row. Construction builds the controls, then
 * LoadAccount fills the grid for the session's financial year; Search By Date replaces that range
 * with the pickers' dates. The active range lives in StartDate1 and EndDate1, which the print and
 * Excel handlers read, so exports follow whichever load or search ran last rather than the
 * pickers' current values. Every handler opens its own SQLite connection, joins GSTList to
 * FinancialList, and uses company 1 when no company is selected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Velnerio.Sales;
using Velnerio.returns;
using Velnerio.purchases;
using Velnerio.data;
using iText.Layout;

using iText.Kernel.Pdf;
using iText.Kernel.Font;
using iText.IO.Font;
using iText.Layout.Element;
using iText.Layout.Properties;
using System.Globalization;
using System.Drawing;

using iText.Layout.Borders;
using iText.Kernel.Colors;
using Color = System.Drawing.Color;
using System.Drawing.Printing;
using Document = iText.Layout.Document;
using System.Text.RegularExpressions;




namespace Velnerio.reports
{
    /// <summary>
    /// A user control placed in a panel given by the caller; that same panel is handed on to each
    /// edit control opened from the Action column.
    /// </summary>
    public class GSTReportControl : UserControl
    {
        /// <summary>
        /// The pickers are read only by SearchButton_Click; every other path uses the stored range
        /// fields instead.
        /// </summary>
        private DateTimePicker startDatePicker, endDatePicker;
        private Button searchButton, printButton, printExcel;
        /// <summary>
        /// Bound to a DataTable built by ConvertToDataTable; the text filter needs that DataSource
        /// to be a DataTable, and CellClick reads its "type" and "related_id" cells by column name.
        /// </summary>
        private DataGridView dgvStockReport;
        private Label reportRangeLabel;
        /// <summary>
        /// Session selections copied once in InitializeUI; wherever a company is needed, a null
        /// CompanyID is replaced with 1.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        /// <summary>
        /// The shared report range. LoadAccount sets it from the financial year and
        /// SearchButton_Click sets it from the pickers; both exports read it. Until one of those
        /// runs it holds default(DateOnly), 1 January 0001.
        /// </summary>
        private DateOnly StartDate1;
        private DateOnly EndDate1;

        /// <summary>
        /// Filters the bound table's DefaultView in memory; it never queries the database and does
        /// not affect the PDF or Excel output.
        /// </summary>
        private TextBox textsearch;


        /// <summary>
        /// Shows the bill, GST and cess totals from whichever of load, search or print ran last.
        /// </summary>
        private Label totalAmt;
        /// <summary>
        /// Stored only so it can be passed to the edit controls opened from the grid.
        /// </summary>
        private Panel _parentpanel;

        /// <summary>
        /// Container created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The order of calls matters. InitializeUI copies the session IDs and creates the grid,
        /// labels and handlers, and LoadAccount then uses all of them, so it has to run last.
        /// </summary>
        public GSTReportControl(Panel parentpanel)
        {
            InitializeComponent();
            _parentpanel = parentpanel;
            InitializeUI();


            LoadAccount();
        }

        /// <summary>
        /// Builds the whole layout in code at fixed pixel positions inside one auto-scrolling
        /// panel, then wires the event handlers once every control exists.
        /// </summary>
        private void InitializeUI()
        {

            // Shared styling for the three action buttons; it sets height, colours, font and
            // margin only, so each button keeps the width and location given where it is created.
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
            // Copied at construction, so session changes made after this control is built do not
            // reach it.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;


            // All visible controls go into this docked panel, so scrolling moves the grid and the
            // totals label along with the inputs.
            Panel contentPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                AutoScroll = true // optional: enable scrolling if content is long
            };

            this.Controls.Add(contentPanel);

            this.BackColor = Color.FromArgb(245, 248, 251);
            Label titleLabel = new Label
            {
                Text = "GST Collection  Report",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(10, 10)
            };
            contentPanel.Controls.Add(titleLabel);

            Label startDateLabel = new Label
            {
                Text = "Start Date",
                Location = new Point(10, 50),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            contentPanel.Controls.Add(startDateLabel);

            // The day-first custom format matches the dd/MM/yyyy strings used in the range label
            // and in every report row.
            startDatePicker = new DateTimePicker
            {
                Name = "startDatePicker",
                Location = new Point(10, 80),
                Width = 200,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy"
            };
            contentPanel.Controls.Add(startDatePicker);

            Label endDateLabel = new Label
            {
                Text = "End Date",
                Location = new Point(210, 50),
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            contentPanel.Controls.Add(endDateLabel);

            endDatePicker = new DateTimePicker
            {
                Name = "endDatePicker",
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Location = new Point(210, 80),
                Width = 200
            };
            contentPanel.Controls.Add(endDatePicker);

            // Search Button (second row)
            searchButton = new Button
            {
                Text = "Search By Date",
                Location = new Point(430, 80),
                Width = 120,
            };
            contentPanel.Controls.Add(searchButton);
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
            contentPanel.Controls.Add(reportRangeLabel);

            // Filtering runs on every keystroke through the TextChanged handler wired at the end
            // of this method.
            textsearch = new TextBox();
            textsearch.Width = 200;
            textsearch.PlaceholderText = "Search...";
            textsearch.Location = new Point(435, 110);
           
            contentPanel.Controls.Add(textsearch);

            // Kept only as a local; the Click subscription below is its sole link to the rest of
            // the class.
            Button printButton1 = new Button
            {
                Text = "Print",
                Location = new Point(10, 140),
                Width = 80,
            };
            contentPanel.Controls.Add(printButton1);
            StyleButton(printButton1);


            // Its handler exports with the stored range, which may differ from what the pickers
            // show if they were changed without searching.
            printExcel = new Button
            {
                Text = "Download Excel",
                Width = 200,
                Location = new Point(120, 140)
            };
            
            contentPanel.Controls.Add(printExcel);
            StyleButton(printExcel);

            // DataGridView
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
            // AutoGenerateColumns is false, so only the columns declared here appear. A cell binds
            // only when its DataPropertyName matches a column added in ConvertToDataTable.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Date",
                DataPropertyName = "Date"
            });
            // Given the Name "type" so CellClick can read the voucher type through Cells["type"].
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "TransType",
                DataPropertyName = "type",
                Name = "type"
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "INV-N0",
                DataPropertyName = "serialnumber"
            });





            // Despite the header, this column shows account names, because every query puts
            // account_name into the account_id field.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "AccountID", DataPropertyName = "account_id" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Bill Amount", DataPropertyName = "bill_amount" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "GST Amount", DataPropertyName = "gst_amount" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Cess Amount", DataPropertyName = "cess_amount" });
            
            contentPanel.Controls.Add(dgvStockReport);
            // Hidden but required: CellClick reads related_id by name to open the source voucher
            // for editing.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "RelatedID",
                DataPropertyName = "related_id",
                Name = "related_id",
                Visible = false
            });


            // With UseColumnTextForButtonValue every row shows "Edit" regardless of data;
            // DgvStockReport_CellPainting then draws its own blue button in place of the default
            // one.
            DataGridViewButtonColumn actionColumn = new DataGridViewButtonColumn
            {
                HeaderText = "Action",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Name = "Action"
            };
            dgvStockReport.Columns.Add(actionColumn);
            // Positioned directly under the grid, whose top is at 180 and height is 400, so the
            // label starts at 580.
            totalAmt = new Label
            {
                Location = new Point(10, 580),
                Width = 1100,
                Font = new Font("Segoe UI", 12, FontStyle.Bold)
            };
            contentPanel.Controls.Add(totalAmt);

            // Handlers are attached only here, after the layout is built, so none of them can fire
            // against controls that are still being created.
            searchButton.Click += SearchButton_Click;
            printButton1.Click += PrintButton_Click;
            textsearch.TextChanged += Textsearch_TextChanged;
            printExcel.Click += PrintExcel_Click;
            dgvStockReport.CellClick += dgvDaySummary_CellClick;
            dgvStockReport.CellPainting += DgvStockReport_CellPainting;
        }
        /// <summary>
        /// Replaces the default drawing of the Action column's cells with a filled blue rectangle
        /// labelled "Edit"; all other cells keep normal painting.
        /// </summary>
        private void DgvStockReport_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // RowIndex -1 is the column header row and ColumnIndex -1 the row header, and both
            // keep default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return; // skip header row and header column

            string colName = dgvStockReport.Columns[e.ColumnIndex].Name;
            string buttonText = "";
            Color buttonColor = Color.Gray; // default fallback

            // Decide what to do based on column name
            if (colName == "Action")
            {
                // Only the Action column gets here; every other column returns before any drawing,
                // so its default rendering is untouched.
                buttonText = "Edit";
                buttonColor = Color.FromArgb(0, 123, 255);
            }
            else
            {
                return; // Not our custom button column
            }

            // Paint the cell background and border
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            // Define button rectangle
            Rectangle rect = new Rectangle(
                e.CellBounds.X + 2,
                e.CellBounds.Y + 2,
                e.CellBounds.Width - 4,
                e.CellBounds.Height - 4
            );

            // Paint button background
            using (Brush brush = new SolidBrush(buttonColor))
            {
                // The rectangle is inset 2 pixels on each side, so a 100x22 cell gives a 96x18
                // button at (X+2, Y+2) and the cell border stays visible around it.
                e.Graphics.FillRectangle(brush, rect);
            }

            // Paint centered text
            using (Brush textBrush = new SolidBrush(Color.White))
            {
                // Centering on both axes puts the label in the middle of the inset rectangle.
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                // Drawn with the grid's own font so it matches the row text. Handled is set
                // afterwards so the grid does not paint its stock button on top.
                e.Graphics.DrawString(buttonText, dgvStockReport.Font, textBrush, rect, format);
            }

            // Prevent default painting of the button cell
            e.Handled = true;
        }
        /// <summary>
        /// Starts the Excel export for the stored range. OnPostDownloadExcelAsync runs its own
        /// query and save dialog.
        /// </summary>
        private void PrintExcel_Click(object? sender, EventArgs e)
        {
            models _models = new models();
            string dbPath = models.GetDBpath();
            using var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath);

            con.Open();
            int CompanyID = this.CompanyID ?? 1;


            MessageBox.Show("Print PDF function triggered.");
            var startDate = StartDate1;
            var endDate = EndDate1;
            // The call is synchronous: the method returns void and blocks on its own save dialog.
            OnPostDownloadExcelAsync(startDate,endDate);
        }
        
        /// <summary>
        /// Narrows the grid to rows where any of six text columns contains the typed text,
        /// case-insensitively, through DataView.RowFilter.
        /// </summary>
        private void Textsearch_TextChanged(object? sender, EventArgs e)
        {

            // Does nothing until a DataTable has been bound by a load or search.
            if (dgvStockReport.DataSource is DataTable table)
            {
                // Doubling single quotes keeps the text inside the filter's quoted literal, so
                // O'Neil becomes O''Neil.
                string filterText = textsearch.Text.Trim().Replace("'", "''"); // escape quotes
                // Wraps [, ], * and % in brackets so LIKE treats them literally: "10%" becomes
                // "10[%]". An empty box gives LIKE '%%', which matches any non-null value, so
                // clearing the box removes the narrowing.
                filterText = Regex.Replace(filterText, @"[\[\]\*%]", "[$0]");

                // Filter across multiple columns (optional)
                table.DefaultView.RowFilter =
                    $"account_id LIKE '%{filterText}%' OR Type LIKE '%{filterText}%'  OR serialnumber LIKE '%{filterText}%' OR bill_amount LIKE '%{filterText}%' OR gst_amount LIKE '%{filterText}%' OR cess_amount LIKE '%{filterText}%' ";
            }

        }

        /// <summary>
        /// Re-queries the stored range, shows gross totals in the label, and then builds the PDF.
        /// The text filter is not applied, so the PDF lists every row in the range.
        /// </summary>
        private void PrintButton_Click(object? sender, EventArgs e)
        {
            models _models = new models();
            string dbPath = models.GetDBpath();
            using var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath);
            con.Open();
            // Same fallback to company 1 used by every handler here.
            int CompanyID = this.CompanyID ?? 1;

            MessageBox.Show("Print PDF function triggered.");
            var startDate = StartDate1;
            var endDate = EndDate1;
            // Inner join, so GST rows whose account_id has no entry in FinancialList are dropped.
            // Rows are ordered newest date first, with ties broken by gst_rate_id descending.
            var gst_rates = (from g in _models.GSTList(CompanyID,con)
                             join account in _models.FinancialList(con, CompanyID)
                                 on g.account_id equals account.account_id
                             where g.date >= StartDate1 && g.date <= EndDate1
                             orderby g.date descending, g.gst_rate_id descending
                             select new gstratesviewmodel
                             {
                                 // The view model's account_id carries the account name, and the
                                 // grid, PDF and Excel all show that name.
                                 account_id = account.account_name,
                                 bill_amount = g.bill_amount,
                                 gst_amount = g.gst_amount,
                                 date = g.date.ToString("dd/MM/yyyy"),
                                 related_id = g.related_id,
                                 type = g.type,
                                 gst_rate_id = g.gst_rate_id,
                                 serialnumber = g.serialnumber,
                                 cess_amount=g.cess_amount
                                 
                                 
                             }).ToList();
           
            // Plain sums across every type, without signs: purchase GST 100 plus sales GST 250
            // gives 350 here, not the signed net that load and search display.
            var TotalBILLAMOUNT = gst_rates.Sum(p => p.bill_amount);
            var TotalGSTAmount = gst_rates.Sum(p => p.gst_amount);
            var TotalCess = gst_rates.Sum(p => p.cess_amount);
            // These type-filtered bill and GST sums are passed to GenerateSalesReportPdf, which
            // builds its printed summary from the list itself.
            var totalPurchasereturngst = gst_rates
            .Where(p => p.type == "Purchase")
            .Sum(p => p.bill_amount);
            var totalSalesreturngst = gst_rates
           .Where(p => p.type == "Sales")
           .Sum(p => p.bill_amount);
            var TotalSalesGSTAmount = gst_rates
           .Where(p => p.type == "Sales")
           .Sum(p => p.gst_amount);
            var TotalPurchaseGSTAmount = gst_rates
                .Where(p => p.type == "Purchase")
                .Sum(p => p.gst_amount);
            var TotalSalesCess = gst_rates
             .Where(p => p.type == "Sales")
             .Sum(p => p.cess_amount);

            
                // Overwrites the label set by load or search with these gross figures.
                totalAmt.Text = $"Total Bill Amount => {TotalBILLAMOUNT.ToString("F2")} GST Amount=> {TotalGSTAmount.ToString("F2")} Cess Amount=> {TotalCess.ToString("F2")} ";
            
            
            GenerateSalesReportPdf(startDate, endDate, gst_rates, totalPurchasereturngst, totalSalesreturngst, TotalPurchaseGSTAmount, TotalSalesGSTAmount, TotalSalesCess);
        }
        /// <summary>
        /// Reads the pickers, stores their dates as the shared range, reloads the grid, and shows
        /// the net GST total.
        /// </summary>
        private void SearchButton_Click(object? sender, EventArgs? e)
        {
            // These strings feed only the range label; the query uses the DateOnly values below.
            string startdate = startDatePicker.Value.ToString("dd/MM/yyyy");
            string enddate = endDatePicker.Value.ToString("dd/MM/yyyy");
            models _models = new models();
            string dbPath = models.GetDBpath();
            using var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath);
            con.Open();
            int Companyid = this.CompanyID ?? 1;

            // Date strips the picker's time of day, and the filter compares whole dates, so both
            // end days are included.
            DateOnly startDate = DateOnly.FromDateTime(startDatePicker.Value.Date);
            DateOnly endDate = DateOnly.FromDateTime(endDatePicker.Value.Date);
            // Stored for later use by the print and Excel handlers.
            this.StartDate1 = startDate;
            this.EndDate1 = endDate;

            reportRangeLabel.Text = $"GST Collection Report from {startdate} to {enddate}";
            
            // Same join, filter and order as LoadAccount and PrintButton_Click; the four query
            // copies must be kept in step.
            var gst_rates = (from g in _models.GSTList(Companyid, con)
                             join account in _models.FinancialList(con, Companyid)
                                    on g.account_id equals account.account_id
                             where g.date >= StartDate1 && g.date <= EndDate1
                             orderby g.date descending, g.gst_rate_id descending
                             select new gstratesviewmodel
                             {
                                 account_id = account.account_name,
                                 bill_amount = g.bill_amount,
                                 gst_amount = g.gst_amount,
                                 date = g.date.ToString("dd/MM/yyyy"),
                                 related_id = g.related_id,
                                 type = g.type,
                                 gst_rate_id = g.gst_rate_id,
                                 serialnumber = g.serialnumber,
                                 cess_amount=g.cess_amount
                             }).ToList();
            var TotalBILLAMOUNT = gst_rates.Sum(p => p.bill_amount);
            var TotalSalesAmount = gst_rates
           .Where(p => p.type == "Sales")
           .Sum(p => p.gst_amount);
            var TotalPurchaseAmount = gst_rates
                .Where(p => p.type == "Purchase")
                .Sum(p => p.gst_amount);
            var TotalServiceAmount = gst_rates
            .Where(p => p.type == "Services")
            .Sum(p => p.gst_amount);
            var TotalSalesReturnAmount = gst_rates
            .Where(p => p.type == "SalesReturn")
            .Sum(p => p.gst_amount);
            var TotalPurchaseReturnAmount = gst_rates
            .Where(p => p.type == "PurchaseReturn")
            .Sum(p => p.gst_amount);
            // Net GST is purchase GST, minus sales, service and purchase-return GST, plus
            // sales-return GST. With Purchase 100, Sales 250, Services 30, PurchaseReturn 10 and
            // SalesReturn 20, that gives 100 - 250 - 30 - 10 + 20 = -170. Types outside these five
            // add nothing.
            var OverAllAmount = (TotalPurchaseAmount - TotalSalesAmount - TotalServiceAmount- TotalPurchaseReturnAmount)+TotalSalesReturnAmount;
            // Holds the cess total across all rows of every type.
            var TotalGSTAMOUNT = gst_rates.Sum(p => p.cess_amount);
            totalAmt.Text = $"Total Bill Amount => {TotalBILLAMOUNT.ToString("F2")} GST Amount=> {OverAllAmount.ToString("F2")} Cess Amount=> {TotalGSTAMOUNT.ToString("F2")} ";


            // --- Convert to DataTable ---
            var dataTable = ConvertToDataTable(gst_rates);
            // The new table's DefaultView starts unfiltered, so any text in the search box stops
            // applying until that text is edited again.
            dgvStockReport.DataSource = dataTable;



        }
        /// <summary>
        /// Sets the initial range from the session's financial year, binds the grid, and shows the
        /// net totals.
        /// </summary>
        private void LoadAccount()
        {
            int? sessionFinancialYear = YearID;
            models _models = new models();
            string dbPath = models.GetDBpath();
            using var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath);
            con.Open();
            // Local copy of the company ID, with the same null fallback to company 1.
            int Companyid = this.CompanyID ?? 1;

            // If there is no session year or no matching year, the range stays at
            // default(DateOnly), so only rows dated 1 January 0001 pass the filter.
            if (sessionFinancialYear != null)
            {
                // The match needs both the year ID and the company, so a year belonging to another
                // company is ignored.
                var fy = _models.FinancialYearsList(con, this.CompanyID ?? 1)
                    .FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);
                // Use the financial year's start and end dates as the report range
                if (fy != null)
                {

                    // Formatting and then parsing with the same pattern yields a DateTime at
                    // midnight, dropping any time of day before conversion to DateOnly.
                    var startFormatted1 = fy.start_date.ToString("dd/MM/yyyy");
                    var endFormatted1 = fy.end_time.ToString("dd/MM/yyyy");

                    DateTime startDateTime = DateTime.ParseExact(startFormatted1, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    DateTime endDateTime = DateTime.ParseExact(endFormatted1, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                    this.StartDate1 = DateOnly.FromDateTime(startDateTime);
                    this.EndDate1 = DateOnly.FromDateTime(endDateTime);



                }
            }
            var endDate = EndDate1;
            var startDate = StartDate1;

            reportRangeLabel.Text = $"GST Collection Report from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";

            // Same query shape as SearchButton_Click, run over the financial-year range.
            var gst_rates = (from g in _models.GSTList(Companyid, con)
                             join account in _models.FinancialList(con, Companyid)
                                    on g.account_id equals account.account_id
                             where g.date >= StartDate1 && g.date <= EndDate1
                             orderby g.date descending, g.gst_rate_id descending
                             select new gstratesviewmodel
                             {
                                 account_id = account.account_name,
                                 bill_amount = g.bill_amount,
                                 gst_amount = g.gst_amount,
                                 date = g.date.ToString("dd/MM/yyyy"),
                                 related_id = g.related_id,
                                 type = g.type,
                                 gst_rate_id = g.gst_rate_id,
                                 serialnumber = g.serialnumber,
                                 cess_amount=g.cess_amount
                             }).ToList();


            // --- Convert to DataTable ---
            var dataTable = ConvertToDataTable(gst_rates);
            // Bound before the totals are computed; neither step depends on the other.
            dgvStockReport.DataSource = dataTable;

            var TotalBILLAMOUNT = gst_rates.Sum(p => p.bill_amount);

            var totalSalesgst = gst_rates
            .Where(p => p.type == "Sales")
            .Sum(p => p.gst_amount);
            var totalPurchasegst = gst_rates
                .Where(p => p.type == "Purchase")
                .Sum(p => p.gst_amount);
            var TotalServiceAmount = gst_rates
                .Where(p => p.type == "Services")
                .Sum(p => p.gst_amount);
            var totalSalesreturngst = gst_rates
                .Where(p => p.type == "SalesReturn")
                .Sum(p => p.gst_amount);
            var totalPurchasereturngst = gst_rates
                .Where(p => p.type == "PurchaseReturn")
                .Sum(p => p.gst_amount);
            // Same signed net formula as SearchButton_Click, so the label means the same thing
            // after load or search.
            var totalgstpurchasesalesservices = totalPurchasegst - totalSalesgst - TotalServiceAmount-totalPurchasereturngst+totalSalesreturngst;
            var TotalGSTAMOUNT = gst_rates.Sum(p => p.cess_amount);
            totalAmt.Text = $"Total Bill Amount => {TotalBILLAMOUNT.ToString("F2")} GST Amount=> {totalgstpurchasesalesservices.ToString("F2")} Cess Amount=> {TotalGSTAMOUNT.ToString("F2")} ";



        }
        /// <summary>
        /// Builds the grid's data source from the view models. Columns.Add with only a name makes
        /// string columns, so amounts are stored as text, and that is what lets the filter apply
        /// LIKE to them.
        /// </summary>
        private DataTable ConvertToDataTable(List<gstratesviewmodel> sortedTxs)
        {

            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("date");
            dataTable.Columns.Add("type");
            dataTable.Columns.Add("account_id");
            dataTable.Columns.Add("serialnumber"); // instead of sales_id/purchase_id etc.
            dataTable.Columns.Add("bill_amount");
            dataTable.Columns.Add("gst_amount");
            dataTable.Columns.Add("cess_amount");
            // related_id feeds the hidden grid column that CellClick uses to open the voucher.
            dataTable.Columns.Add("related_id");

            foreach (var tx in sortedTxs)
            {
                // Values are given in the same order as the columns above; reordering one list
                // without the other would put data under the wrong column.
                dataTable.Rows.Add(tx.date, tx.type, tx.account_id, tx.serialnumber, tx.bill_amount, tx.gst_amount, tx.cess_amount, tx.related_id);
            }

            return dataTable;
        }

        /// <summary>
        /// Builds the PDF into a per-company working file, then lets the user copy it to a location
        /// of their choice. The printed summary is recomputed from gst_rates.
        /// </summary>
        private void GenerateSalesReportPdf(DateOnly StartDate, DateOnly EndDate, List<gstratesviewmodel> gst_rates, decimal TotalPurchaseAmount, decimal TotalSalesAmount, decimal TotalPurchaseGST, decimal TotalSalesGST, decimal TotalSalesCess)
        {
            models _models = new models();
            string dbPath = models.GetDBpath();
            using var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath);
            // A separate connection, used only to fetch the owner details for the header.
            con.Open();

            // Fetch owner info for the header
            var owner = _models.GetOwnerInformation(CompanyID ?? 1,con);


            // The writer targets the fixed path from GetPDFPath; the using blocks end before the
            // copy below reads that file.
            using (PdfWriter writer = new PdfWriter(models.GetPDFPath(CompanyID ?? 1)))
            using (PdfDocument pdfdoc = new PdfDocument(writer))
            using (Document document = new Document(pdfdoc))
            {
                // Font setup
                PdfFont timesRomanB = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.TIMES_ROMAN);
                // Standard PDF fonts need no embedded font file.
                PdfFont courier = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.COURIER);
                PdfFont helveticaBold = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.HELVETICA_BOLD);

                PdfFont helviticapad = PdfFontFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.HELVETICA);


                // Without owner data the header falls back to centred placeholder lines in
                // Courier.
                if (owner != null)
                {
                    // Two columns at 20% and 80% of the page width: the logo or "No Logo" on the
                    // left, company details on the right.
                    Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 20f, 80f })).UseAllAvailableWidth();
                    string logoPath = models.GetLogoPath(CompanyID ?? 1);
                    // The logo is optional; a missing file gives a text cell instead.
                    if (File.Exists(logoPath))
                    {
                        iText.Layout.Element.Image logo = new iText.Layout.Element.Image(iText.IO.Image.ImageDataFactory.Create(logoPath));

                        // Get the original image width/height
                        float originalWidth = logo.GetImageWidth();
                        float originalHeight = logo.GetImageHeight();

                        // Set desired max box size
                        float maxWidth = 100f;   // desired width in points
                        float maxHeight = 100f;  // desired height in points

                        // Calculate scale factor for width and height
                        float scaleX = maxWidth / originalWidth;
                        // The smaller factor fits the image inside a 100x100 point box while
                        // keeping its shape. For a 400x200 image, scaleX is 0.25 and scaleY is
                        // 0.5, so 0.25 is used and the logo becomes 100x50.
                        float scaleY = maxHeight / originalHeight;

                        // Use the smaller factor to preserve aspect ratio
                        float scale = Math.Min(scaleX, scaleY);

                        // Apply the scale
                        logo.Scale(scale, scale);

                        // Align image left inside cell
                        logo.SetHorizontalAlignment(iText.Layout.Properties.HorizontalAlignment.LEFT);

                        // Borderless and vertically centred so the logo lines up with the text
                        // block beside it.
                        headerTable.AddCell(new Cell().Add(logo).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(VerticalAlignment.MIDDLE));
                    }
                    else
                    {

                        // Keeps the header table at two cells, so the company details still land
                        // in the right-hand column.
                        headerTable.AddCell(new Cell().Add(new iText.Layout.Element.Paragraph("No Logo").SetFontSize(12).SetFont(helveticaBold)).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(VerticalAlignment.MIDDLE));
                    }
                    // The final SetFont and SetFontSize apply to the paragraph, not to the last
                    // Text, so they act as the default for parts without their own font. The
                    // City/State part sets only a size and takes the paragraph's Helvetica.
                    Paragraph companyInfo1 = new Paragraph()
                        .Add(new iText.Layout.Element.Text("Account Report\n").SetFont(helveticaBold).SetFontSize(14))
                        .Add(new iText.Layout.Element.Text("M/s " + owner.CompanyName + "\n").SetFont(helveticaBold).SetFontSize(12))
                        .Add(new iText.Layout.Element.Text(owner.Address + "\n").SetFont(helviticapad).SetFontSize(10))
                        .Add(new iText.Layout.Element.Text(owner.City + "," + owner.State + "\n").SetFontSize(10))
                        .Add(new iText.Layout.Element.Text($"GSTIN: {owner.GSTno} | Mobile: {owner.Phoneno}\n").SetFont(helviticapad).SetFontSize(10))
                        .Add(new iText.Layout.Element.Text("Email: " + owner.email + "\n").SetFont(helviticapad).SetFontSize(10))
                        .Add(new iText.Layout.Element.Text(owner.Work)).SetFont(helviticapad).SetFontSize(14)
                        .SetTextAlignment(TextAlignment.LEFT);

                    headerTable.AddCell(new Cell().Add(companyInfo1).SetBorder(iText.Layout.Borders.Border.NO_BORDER).SetVerticalAlignment(VerticalAlignment.MIDDLE));
                    document.Add(headerTable);
                }
                else
                {
                    Paragraph companyHeader = new Paragraph("Company Name")
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetFont(courier)
                        .SetFontSize(16)
                        .SetFontColor(new DeviceRgb(0, 102, 204)) // nice blue
                        .SetBold()
                        .SetMarginBottom(4);
                    document.Add(companyHeader);

                    Paragraph companyAddress = new Paragraph("Address not available")
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetFont(courier)
                        .SetFontSize(10)
                        .SetFontColor(new DeviceRgb(105, 105, 105)) // gray
                        .SetMarginBottom(2);
                    document.Add(companyAddress);

                    Paragraph companyContact = new Paragraph("Contact information not available")
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetFont(courier)
                        .SetFontSize(10)
                        .SetFontColor(new DeviceRgb(105, 105, 105))
                        .SetMarginBottom(10);
                    document.Add(companyContact);
                }

                // Title
                document.Add(new Paragraph("GST Ins and Outs Report")
                    .SetFontSize(16)
                    .SetBold()
                    .SetTextAlignment(TextAlignment.CENTER)
                    .SetMarginBottom(10));

                // Date range
                string dateRange = $"{StartDate.ToString("dd/MM/yyyy")} to {EndDate.ToString("dd/MM/yyyy")}";
                // Uses the range passed in, which the print handler takes from the stored fields.
                document.Add(new Paragraph(dateRange)
                    .SetFontSize(12)
                    .SetTextAlignment(TextAlignment.LEFT)
                    .SetMarginBottom(10));

                // An empty or null list prints a single notice instead of an empty table.
                if (gst_rates != null && gst_rates.Count > 0)
                {
                    // Seven relative widths for seven headers; the width array and the headers
                    // list must keep the same count.
                    Table table = new Table(new float[] { 1.5f,1.5f,2.5f,3f,1.5f,1.5f,1.5f }).UseAllAvailableWidth();

                    // Table headers
                    string[] headers = { "Invoice No", "Type", "Date", "AccountName", "BillAmount", "GSTAmount","CessAmount" };
                    foreach (var header in headers)
                    {
                        // Header cells repeat at the top of each page when the table spans pages.
                        table.AddHeaderCell(new Paragraph(header).SetBold().SetFontSize(10).SetBackgroundColor(ColorConstants.LIGHT_GRAY));
                    }

                    // Add rows
                    foreach (var p in gst_rates)
                    {
                        // Cells are added in header order, and the table starts a new row after
                        // every seven cells, so the order of these calls decides each value's
                        // column.
                        table.AddCell(p.serialnumber.ToString());
                        table.AddCell(p.type);
                        table.AddCell(p.date);
                        table.AddCell(p.account_id);
                        table.AddCell(p.bill_amount.ToString("F2"));
                        table.AddCell(p.gst_amount.ToString("F2"));
                        table.AddCell(p.cess_amount.ToString("F2"));
                        
                    }

                    document.Add(table);


                    // Summary info
                    var TotalBILLAMOUNT = gst_rates.Sum(p => p.bill_amount);
                    var TotalSalesGSTAmount = gst_rates
                   .Where(p => p.type == "Sales")
                   .Sum(p => p.gst_amount);
                    var TotalPurchaseGSTAmount = gst_rates
                        .Where(p => p.type == "Purchase")
                        .Sum(p => p.gst_amount);
                    var TotalServiceGSTAmount = gst_rates
                        .Where(p => p.type == "Services")
                        .Sum(p => p.gst_amount);
                    var TotalSalesReturnGSTAmount = gst_rates
                        .Where(p => p.type == "SalesReturn")
                        .Sum(p => p.gst_amount);
                    var TotalPurchaseReturnGSTAmount = gst_rates
                        .Where(p => p.type == "PurchaseReturn")
                        .Sum(p => p.gst_amount);
                    var NetGSTAmount = TotalPurchaseGSTAmount - TotalSalesGSTAmount - TotalServiceGSTAmount - TotalPurchaseReturnGSTAmount + TotalSalesReturnGSTAmount;
                    var TotalCessAmount = gst_rates.Sum(p => p.cess_amount);

                    document.Add(new Paragraph($"Total Bill Amount => {TotalBILLAMOUNT.ToString("F2")} GST Amount=> {NetGSTAmount.ToString("F2")} Cess Amount=> {TotalCessAmount.ToString("F2")} ")
                        .SetFontSize(12)
                        .SetBold()
                            .SetTextAlignment(TextAlignment.LEFT)
                            .SetMarginTop(10));
                }
                else
                {
                    // No table is added here, so the PDF holds only the header, title, range and
                    // this notice.
                    document.Add(new Paragraph("No GST data found for the selected dates.")
                        .SetFontSize(12)
                        .SetItalic());
                }

                // Closing the Document finalises the PDF and closes the writer, so the file is
                // complete before it is copied below.
                document.Close();
            }
            // Same path the writer used; the working file stays there after the copy.
            string sourcePath = models.GetPDFPath(CompanyID ?? 1);

            // Get filename with extension
            string defaultFileName ="GSTcollectionReport.pdf";

            // Cancelling the dialog leaves only the working copy.
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
                saveFileDialog.FileName = defaultFileName;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Overwrite is true, so an existing file with the chosen name is replaced.
                        // Failures such as a locked target are shown in a message and not
                        // rethrown.
                        File.Copy(sourcePath, saveFileDialog.FileName, true);
                        MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error saving PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Exports the stored range to an .xlsx workbook chosen through a save dialog. It runs its
        /// own query rather than reading the grid, so the text filter does not apply.
        /// </summary>
        private void OnPostDownloadExcelAsync(DateOnly startDate, DateOnly endDate)
        {
            models _models = new models();
            string dbPath = models.GetDBpath();
            using var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dbPath);
            con.Open();
            // Same fallback to company 1 as the other handlers.
            int Companyid = this.CompanyID ?? 1;
            // Unlike the other queries, this one also requires both the GST row and the account to
            // carry the company ID.
            var gst_rates = (from g in _models.GSTList(Companyid, con)
                             join account in _models.FinancialList(con, Companyid)
                                    on g.account_id equals account.account_id
                             where g.date >= StartDate1 && g.date <= EndDate1 && g.companyid == Companyid && account.companyid == Companyid
                             orderby g.date descending, g.gst_rate_id descending
                             select new gstratesviewmodel
                             {
                                 account_id = account.account_name,
                                 bill_amount = g.bill_amount,
                                 gst_amount = g.gst_amount,
                                 date = g.date.ToString("dd/MM/yyyy"),
                                 related_id = g.related_id,
                                 type = g.type,
                                 gst_rate_id = g.gst_rate_id,
                                 serialnumber = g.serialnumber,
                                 cess_amount=g.cess_amount
                             }).ToList();

            // --- Generate Excel ---
            using var workbook = new XLWorkbook();
            // The workbook holds a single sheet; the using declaration disposes it when the method
            // returns.
            var worksheet = workbook.Worksheets.Add("GSTCollectionlist");

            // Row 1 holds the headers, which ClosedXML addresses from 1.
            worksheet.Cell(1, 1).Value = "Account Name";
            worksheet.Cell(1, 2).Value = "Bill Amount";
            worksheet.Cell(1, 3).Value = "GST Amount";
            worksheet.Cell(1, 4).Value = "Cess Amount";
            worksheet.Cell(1, 5).Value = "Date";
            worksheet.Cell(1, 6).Value = "Type";
            worksheet.Cell(1, 7).Value = "RelatedID";
            worksheet.Cell(1, 8).Value = "ID";

            // Data starts on row 2, so item i goes to row i + 2: the first item is on row 2 and
            // the tenth on row 11.
            for (int i = 0; i < gst_rates.Count; i++)
            {
                worksheet.Cell(i + 2, 1).Value = gst_rates[i].account_id;
                worksheet.Cell(i + 2, 2).Value = gst_rates[i].bill_amount;
                worksheet.Cell(i + 2, 3).Value = gst_rates[i].gst_amount;
                worksheet.Cell(i + 2, 4).Value = gst_rates[i].cess_amount;
                worksheet.Cell(i + 2, 5).Value = gst_rates[i].date;
                worksheet.Cell(i + 2, 6).Value = gst_rates[i].type;
                worksheet.Cell(i + 2, 7).Value = gst_rates[i].serialnumber;
                worksheet.Cell(i + 2, 8).Value = gst_rates[i].gst_rate_id;
            }

            // Disposed at the end of the method along with the workbook.
            using var saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Workbook (*.xlsx)|*.xlsx",
                Title = "Save GSTR-1 Excel Report",
                FileName = "GSTCollectionReport_Velnerio.xlsx"
            };

            // If the user cancels, nothing is written to disk.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    workbook.SaveAs(saveFileDialog.FileName);
                    MessageBox.Show("Excel report saved successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error saving Excel file:\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Opens a modal editor for the source voucher when an Action cell is clicked, choosing the
        /// editor from the row's type.
        /// </summary>
        private void dgvDaySummary_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indexes mean a header was clicked, and those clicks are ignored.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // Only the Action column opens an editor; clicks in other columns do nothing.
                if (dgvStockReport.Columns[e.ColumnIndex].Name == "Action")
                {
                    // Reads the hidden related_id cell by name; Convert.ToInt32 parses the string
                    // stored by ConvertToDataTable.
                    int? relatedId = Convert.ToInt32(dgvStockReport.Rows[e.RowIndex].Cells["related_id"].Value);
                    // The null-conditional gives null for an empty cell, and null matches no case,
                    // so it reaches the default branch.
                    string voucherType = dgvStockReport.Rows[e.RowIndex].Cells["type"].Value?.ToString();

                    // Declare "form" here so we can use it inside the lambda
                    Form form = null;

                    // Declared before the lambdas so each closure captures the variable itself;
                    // when the edit control calls its close action, form already holds the window
                    // created in that case.
                    switch (voucherType)
                    {
                        case "Receipt":

                            // Each case follows the same pattern: build the matching edit control
                            // with the parent panel, a close callback and the related ID, dock it
                            // into a maximised form, and show it modally. ShowDialog blocks until
                            // the form closes.
                            var addreceiptControl = new AddReceiptControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit Receipt",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addreceiptControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addreceiptControl);
                            form.ShowDialog();
                            break;

                        case "Payment":
                            var addpaymentControl = new AddPaymentControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit Payment",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addpaymentControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addpaymentControl);
                            form.ShowDialog();
                            break;

                        case "Sales":
                            var addsalesControl = new AddSalesControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit Sales",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addsalesControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addsalesControl);
                            form.ShowDialog();
                            break;

                        case "Purchase":
                            var addpurchaseControl = new AddPurchaseControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit Purchase",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addpurchaseControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addpurchaseControl);
                            form.ShowDialog();
                            break;

                        case "Services":
                            var addsalesserviceControl = new AddSaleServiceControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit SaleService",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addsalesserviceControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addsalesserviceControl);
                            form.ShowDialog();
                            break;

                        case "PurchaseReturn":
                            var addpurchasereturnControl = new AddPurchaseReturnControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit PurchaseReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addpurchasereturnControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addpurchasereturnControl);
                            form.ShowDialog();
                            break;

                        case "SalesReturn":
                            var addsalesreturnControl = new AddSalesReturnControl(_parentpanel, () => form.Close(), relatedId);
                            form = new Form
                            {
                                Text = "Edit SalesReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            addsalesreturnControl.Dock = DockStyle.Fill;
                            form.Controls.Add(addsalesreturnControl);
                            form.ShowDialog();
                            break;

                        // Types with no editor, including any value not listed above, show this
                        // message instead.
                        default:
                            MessageBox.Show("Please select a type.");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the designer container before the base class disposes the child controls.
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
        /// Creates the container that Dispose releases and sets font-based auto scaling.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
