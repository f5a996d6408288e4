/*
 * Shows a company's stock movements for a date range in a grid, with search and print. The
 * constructor builds the layout, copies the company, login and financial year from SessionData,
 * then fills the grid for the session's financial year. The Search button refills the grid for the
 * picked dates. Both paths open their own SQLite connection and load the company's movement list
 * through data.models. They keep the rows whose date falls inside the inclusive range, copy them
 * into a DataTable and add a dd/MM/yyyy text column for display. The range last loaded is kept in
 * StartDate1 and EndDate1, so Print reports the same period.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using System.Data;
using System.Data.SQLite;
using CsvHelper;
using CsvHelper.Configuration;
using Guna.UI2.WinForms.Enums;


namespace Velnerio.reports
{
    public class StockMovementControl : UserControl
        
    {

 
        private DateTimePicker startDatePicker;
        private DateTimePicker endDatePicker;
        private Button searchButton;
        private Button printButton;
        private DataGridView dgvStockReport;
        private Label reportRangeLabel;
        /// <summary>
        /// Session identifiers copied in InitializeUI. Wherever the company is used, a null value
        /// falls back to 1.
        /// </summary>
        int? CompanyID;
        int? LoginID;
        int? YearID;
        /// <summary>
        /// Bounds of the range last loaded. The Print handler reads them, so printing uses the last
        /// search or the financial year, not whatever the pickers show now.
        /// </summary>
        DateOnly StartDate1;
        DateOnly EndDate1;
        private IContainer components = null;
        public StockMovementControl()
        {
            // Order matters. InitializeUI creates reportRangeLabel and dgvStockReport and copies
            // the session IDs, and LoadAccount needs all of them, so LoadAccount must run last.
            this.InitializeComponent();
            InitializeUI();      // Add UI programmatically
            LoadAccount();
        }
        private void InitializeUI()
        {
            // Initialize layout components
            void StyleButton(Button btn)
            {
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255); // Primary blue
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }
            // These are copied only once, so a session change after the control is built is not
            // seen here.
            CompanyID = SessionData.SelectedCompanyId; // Set from login session
            LoginID = SessionData.SelectedLoginId; // Set from login session
            YearID = SessionData.SelectedFinancialYearId; // Set from login session
            // Everything sits at fixed positions on one scrolling panel, so the 1100-pixel grid
            // can still be reached by scrolling in a narrow host.
            var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            this.Controls.Add(panel);
            this.BackColor = Color.FromArgb(245, 248, 251); // Very light background

            // Header label: Date-wise Stock Movement Report
            var headerLabel = new Label
            {
                Text = "Date-wise Stock Movement  Report",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(10, 10)
            };
            panel.Controls.Add(headerLabel);

            // Start Date Label
            var startDateLabel = new Label
            {
                Text = "Start Date",
                Location = new Point(10, 50),
                Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))))
            };
            panel.Controls.Add(startDateLabel);

            // Start Date Picker
            startDatePicker = new DateTimePicker
            {
                Name = "startDatePicker",
                Location = new Point(10, 80),
                Width = 200,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy"
            };
            panel.Controls.Add(startDatePicker);

            // End Date Label
            var endDateLabel = new Label
            {
                Text = "End Date",
                Location = new Point(210, 50),
                Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41))))),
            };
            panel.Controls.Add(endDateLabel);

            // End Date Picker
            endDatePicker = new DateTimePicker
            {
                Name = "endDatePicker",

                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Location = new Point(210, 80),
                Width = 200
            };
            panel.Controls.Add(endDatePicker);

            // Search Button
            searchButton = new Button
            {
                Text = "Search By Date",
                Location = new Point(430, 80),
                Width = 120
             
            };
            panel.Controls.Add(searchButton);
            StyleButton(searchButton);

            // "Stock Report from - to" label
            reportRangeLabel = new Label
            {
                Name = "reportRangeLabel",
                Text = "Stock Report from -- to --",
                Font = new Font("Segoe UI", 10, FontStyle.Italic),
                Location = new Point(10, 110),
                AutoSize = true
            };
            panel.Controls.Add(reportRangeLabel);

            var printbutton = new Button
            {
                Text = "Print",
                Location = new Point(10, 140),
                Width = 80
              
            };
            panel.Controls.Add(printbutton);
            StyleButton(printbutton);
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
            // Bound to movement_date2, the text column added after loading, not to the raw
            // movement_date. With AutoGenerateColumns off, table columns that have no grid column
            // stay hidden.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Movement Date",
                DataPropertyName = "movement_date2"
            });

     

            // Name is set here and on Average Price so the N2 formatting loop can find these
            // columns by name. The other two columns have no Name.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Closing Stock",
                  DataPropertyName = "closingstock",
                Name = "closingstock"

            });

            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Quantity",
                  DataPropertyName = "stockQty"
             
            });

            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Average Price",
                  DataPropertyName = "averageprice",
                  Name = "averageprice"

            });
            panel.Controls.Add(dgvStockReport);
           
            searchButton.Click += SearchButton_Click;
            // StartDate1 and EndDate1 are read at click time, so the PDF covers the range last
            // loaded. The company falls back to 1, as in the queries.
            printbutton.Click += (s, e) => GridReportPdf.Print(CompanyID ?? 1, "Date-wise Stock Movement Report", StartDate1, EndDate1, dgvStockReport, null, "StockMovementReport.pdf");
        }

        /// <summary>
        /// Reloads the grid for the picker dates. For example, 01/04 and 30/04 keep movements dated
        /// on either of those days and on every day between. A start after the end leaves the grid
        /// empty.
        /// </summary>
        private void SearchButton_Click(object sender, EventArgs e)
        {
            // Load stock movements based on selected date range
            string senddate = startDatePicker.Value.ToString("dd/MM/yyyy");
            // In a custom format, '/' stands for the culture's date separator, so these strings
            // follow the current culture.
            string enddate = endDatePicker.Value.ToString("dd/MM/yyyy");
            var clsmo = new data.models();
            var dbpath = data.models.GetDBpath();
            // The connection is disposed when the method returns, after the list has been read.
            using var connection = new SQLiteConnection($"Data Source={dbpath}");
            connection.Open();
        
            int companyid;

            // A missing company in the session falls back to company 1.
            companyid = CompanyID.GetValueOrDefault(1);

            DateOnly startDate = DateOnly.FromDateTime(startDatePicker.Value.Date);
            DateOnly endDate = DateOnly.FromDateTime(endDatePicker.Value.Date);
            // Stored for Print before the query runs.
            StartDate1 = startDate;
            EndDate1 = endDate;
            // These values are already formatted strings, so the format specifier after each one
            // does not change them.
            reportRangeLabel.Text = $"Stock Report from {senddate:dd/MM/yyyy} to {enddate:dd/MM/yyyy}";

            // Filter stock movements based on selected date range

            List<data.stock_movements> sortedTxs = new List<data.stock_movements>();

            // The company's list is fetched and then filtered in memory, and both bounds are
            // inclusive.
            sortedTxs = (clsmo.Stock_MovementsList(connection, companyid)).Where(p => p.movement_date >= startDate && p.movement_date <= endDate)
                          .ToList();

            DataTable dataTable = ConvertToDataTable(sortedTxs);

            // This is always true, since ConvertToDataTable always adds the column. The dd/MM/yyyy
            // copy is what the Movement Date grid column binds to.
            if (dataTable.Columns.Contains("movement_date"))
            {
                // Add a new column to display formatted date
                dataTable.Columns.Add("movement_date2", typeof(string));

                foreach (DataRow row in dataTable.Rows)
                {
                    // The movement_date column holds text, so Convert.ToDateTime parses it back
                    // before it is reformatted without a time.
                    if (row["movement_date"] != DBNull.Value)
                    {
                        var d = DateOnly.FromDateTime(Convert.ToDateTime(row["movement_date"]));
                        row["movement_date2"] = d.ToString("dd/MM/yyyy");
                    }
                }
            }
            dgvStockReport.DataSource = dataTable;
        
            // Set DefaultCellStyle after columns are fully initialized

            string[] numericColumns = { "averageprice", "closingstock" };
            // N2 shows two decimals with group separators, so 1234.5 becomes 1,234.50 under an
            // English culture. It applies only because these columns hold decimals.
            foreach (var colName in numericColumns)
            {
                // Contains matches the column Name, which only these two grid columns set.
                if (dgvStockReport.Columns.Contains(colName))
                {
                    dgvStockReport.Columns[colName].DefaultCellStyle.Format = "N2";
                    dgvStockReport.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
        }

        /// <summary>
        /// Fills the grid for the session's financial year when the control is created, using the
        /// same filter and display steps as SearchButton_Click.
        /// </summary>
        private void LoadAccount()
        {
            // Load stock movements for the session's financial year

            // Step 1: Set period based on session


            var clsmo = new data.models();
            var dbpath = data.models.GetDBpath();
            using var connection = new SQLiteConnection($"Data Source={dbpath}");
            connection.Open();

            int Companyid;

            var sessionFinancialYear = this.YearID;

            Companyid = CompanyID.GetValueOrDefault(1);

            // If the session has no year, or no year matches, StartDate1 and EndDate1 keep their
            // default value of 01/01/0001, which then serves as both bounds.
            if (sessionFinancialYear.HasValue)
            {
                // A match must agree on both year id and company, so a year id that belongs to
                // another company gives no period.
                var fy = clsmo.FinancialYearsList(connection, CompanyID.GetValueOrDefault(1))
                                        .FirstOrDefault(f => f.financial_year_id == sessionFinancialYear.Value && f.companyid== Companyid);

                if (fy != null)
                {
                    string Startdate = fy.start_date.ToString("dd/MM/yyyy");
                    string Enddate = fy.end_time.ToString("dd/MM/yyyy");
                    // Formatting to text and parsing back keeps only the day, month and year.
                    DateTime parsedStartDate = DateTime.ParseExact(Startdate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    DateTime parsedEndDate = DateTime.ParseExact(Enddate, "dd/MM/yyyy", CultureInfo.InvariantCulture);

                    StartDate1 = DateOnly.FromDateTime(parsedStartDate);
                    EndDate1 = DateOnly.FromDateTime(parsedEndDate);
                }


            }

            DateOnly endDate = EndDate1;
            DateOnly startDate = StartDate1;
            reportRangeLabel.Text = $"Stock Report from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";

            // Filter stock movements based on selected date range

            List<data.stock_movements> sortedTxs = new List<data.stock_movements>();

            // Inclusive on both ends, as in SearchButton_Click. The pickers are not set to this
            // period.
            sortedTxs = (clsmo.Stock_MovementsList(connection,Companyid)).Where(p => p.movement_date >= startDate && p.movement_date <= endDate)
                          .ToList();

            DataTable dataTable = ConvertToDataTable(sortedTxs);
            dgvStockReport.DataSource = dataTable;

            if (dataTable.Columns.Contains("movement_date"))
            {
                // Add a new column to display formatted date
                dataTable.Columns.Add("movement_date2", typeof(string));

                foreach (DataRow row in dataTable.Rows)
                {
                    if (row["movement_date"] != DBNull.Value)
                    {
                        var d = DateOnly.FromDateTime(Convert.ToDateTime(row["movement_date"]));
                        row["movement_date2"] = d.ToString("dd/MM/yyyy");
                    }
                }
            }

            // Set DefaultCellStyle after columns are fully initialized
          
            string[] numericColumns = { "averageprice", "closingstock" };
            foreach (var colName in numericColumns)
            {
                if (dgvStockReport.Columns.Contains(colName))
                {
                    dgvStockReport.Columns[colName].DefaultCellStyle.Format = "N2";
                    dgvStockReport.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
        }

        // Helper method to convert List<stock_movements> to DataTable
        private DataTable ConvertToDataTable(List<data.stock_movements> sortedTxs)
        {
            // Builds the grid's source table. Rows keep the order of the input list.
            DataTable dt = new DataTable();
            // Columns added without a type hold strings. closingstock and averageprice are typed
            // as decimal so the grid's N2 format applies to them.
            dt.Columns.Add("movement_date");
            dt.Columns.Add("closingstock",typeof(decimal));
            dt.Columns.Add("stockQty");
            dt.Columns.Add("averageprice",typeof(decimal));
           
      

            // An empty list gives a table with columns but no rows, which shows as an empty grid.
            foreach (var tx in sortedTxs)
            {
                dt.Rows.Add(tx.movement_date, tx.closingstock,
                    tx.stockQty,
                    tx.averageprice

                    );
            }
            return dt;
        }

        /// <summary>
        /// Disposes the designer container before the base control releases its children.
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
        /// Creates the container that Dispose releases and sets scaling by font. The visible
        /// controls come from InitializeUI.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
