/*
 * Builds an expiry report screen entirely in code and fills its grid with stock batches whose
 * expiry date falls in a chosen calendar month. InitializeUI creates the controls and wires the
 * events. The expiry button turns the picked date into a dd/MM/yyyy string and hands it to
 * LoadPurchaseExpiry, which reads batch, product and purchase lists over one SQLite connection,
 * joins and filters them, and binds the result as a DataTable. The text box handler then narrows
 * that same bound table through its DefaultView, so it has an effect only after a load has set the
 * grid's DataSource. Company and year are read from SessionData when the controls are built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velnerio.data;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms.VisualStyles;
using static Velnerio.data.models;
using System.Text.RegularExpressions;

namespace Velnerio.Purchase
{
    public class ExpiryProControl : UserControl
    {
        private Panel _parentpanel;
        private int? _id; // purchase_id
        /// <summary>
        /// Copied from SessionData in InitializeUI; a null company falls back to 1 when the report
        /// is loaded.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        private DateTimePicker startDatePicker;
        private DateTimePicker endDatePicker;
        private DateTimePicker expiryPicker;
        private Button btnexpiry;
        private Button searchButton;
        private Button printButton;
        private Button printExcel;
        /// <summary>
        /// Shows only the seven columns added in InitializeUI, because AutoGenerateColumns is off;
        /// each is bound by DataPropertyName to a column of the table LoadPurchaseExpiry builds.
        /// </summary>
        private DataGridView dgvStockReport;
        private Label reportRangeLabel;
        private DateOnly StartDate1;
        private DateOnly EndDate1;
        private TextBox textsearch;
        private Label totalAmt;
        private System.ComponentModel.IContainer components;

       
        /// <summary>
        /// InitializeComponent runs first so the components container exists before the UI is built
        /// and before Dispose can reach it.
        /// </summary>
        public ExpiryProControl()
        {
            InitializeComponent();
            InitializeUI();
        }

        private void InitializeUI()
        {
            // Session values are read only here, so a later change in SessionData reaches this
            // control only if a new instance is created.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // --- Main Panel ---
            Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(panel);
            this.BackColor = System.Drawing.Color.FromArgb(245, 248, 251);

            // --- Header Label ---
            Label lblHeader = new Label
            {
                Text = "Expiry Monthly Report",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                Location = new System.Drawing.Point(10, 10)
            };
            panel.Controls.Add(lblHeader);

            // ---- ROW 1: START DATE + END DATE + SEARCH BUTTON ----

            var startDateLabel = new Label
            {
                Text = "Start Date",
                Location = new System.Drawing.Point(10, 50)
            };

            startDatePicker = new DateTimePicker
            {
                Name = "startDatePicker",
                Location = new System.Drawing.Point(10, 80),
                Width = 200,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
            };

            var endDateLabel = new Label
            {
                Text = "End Date",
                Location = new System.Drawing.Point(210, 50)
            };

            endDatePicker = new DateTimePicker
            {
                Name = "endDatePicker",
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Location = new System.Drawing.Point(210, 80),
                Width = 200,
            };

            searchButton = new Button
            {
                Text = "Search By Date",
                Location = new System.Drawing.Point(430, 80),
                Width = 120,
            };
            StyleButton(searchButton);

            // ---- Stock Report range label ----
            reportRangeLabel = new Label
            {
                Name = "reportRangeLabel",
                Text = "Stock Report from -- to --",
                Font = new Font("Segoe UI", 10, FontStyle.Italic),
                Location = new System.Drawing.Point(10, 110),
                AutoSize = true
            };
            textsearch = new TextBox
            {
                Width = 200,
                PlaceholderText = "Search...",
                Location = new System.Drawing.Point(435, 110)
            };
            var expirylbl = new Label
            {
                Text = "Expiry Date",
                Location = new System.Drawing.Point(10, 150)
            };
            panel.Controls.Add(expirylbl);
            // Only the year and month of this value matter, because the load widens it to the
            // whole calendar month.
            expiryPicker = new DateTimePicker
            {
                Name = "expiryPicker",
                Location = new System.Drawing.Point(10, 180),
                Width = 200,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
            };
            panel.Controls.Add(expiryPicker);
            btnexpiry = new Button
            {
                Text = "Search By Expiry",
                Width = 120,
                Location = new System.Drawing.Point(220, 180)
            };
            panel.Controls.Add(btnexpiry);
            StyleButton(btnexpiry);




            // --- DataGridView ---
            dgvStockReport = new DataGridView
            {
                Name = "dgvStockReport",
                Location = new System.Drawing.Point(10, 210),
                Size = new System.Drawing.Size(1100, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = System.Drawing.Color.White
            };


            // Column order here is display order; each DataPropertyName must match a column name
            // in the bound table, or that column's cells stay empty.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Product Name",
                DataPropertyName = "product_name",
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "INV-Date",
                DataPropertyName = "trans_date2",
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Manufacture Date",
                DataPropertyName = "mfgdate2",
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Expiry Date",
                DataPropertyName = "expirydate2",
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Batch No",
                DataPropertyName = "batchno",
            });
            // Bound to quantity, which the load fills from the product's stock, not from the batch
            // row.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Stock",
                DataPropertyName = "quantity",
            });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Slotno",
                DataPropertyName = "slotno",
            });


            panel.Controls.Add(dgvStockReport);

            // --- Totals ---
            totalAmt = new Label { Location = new System.Drawing.Point(10, 580), Width = 400, Font = new System.Drawing.Font("Segoe UI", 12, FontStyle.Bold) };
            panel.Controls.Add(totalAmt);
            searchButton.Click += SearchButton_Click;
            textsearch.TextChanged += Textsearch_TextChanged;
            // A local function can be called above its declaration, so both buttons get the same
            // size, colours and font.
            void StyleButton(Button btn)
            {
                btn.Height = 28;
                btn.BackColor = System.Drawing.Color.FromArgb(0, 123, 255); // Blue
                btn.ForeColor = System.Drawing.Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }

            btnexpiry.Click += Btnexpiry_Click;
        }

        private void Btnexpiry_Click(object? sender, EventArgs e)
        {
            string expirydate1;
            // Date drops the time part; LoadPurchaseExpiry parses the string built here with the
            // same pattern.
            var expiry = expiryPicker.Value.Date;
            expirydate1 = expiry.ToString("dd/MM/yyyy");
            LoadPurchaseExpiry(_id ?? 0, expirydate1);
        }

        private void Textsearch_TextChanged(object? sender, EventArgs e)
        {
            // Does nothing until a load has bound a DataTable. The filter acts on its DefaultView,
            // so rows stay in the table, and an empty box gives '%%', which matches every row with
            // a value in any of the four columns.
            if (dgvStockReport.DataSource is DataTable dt)
            {
                // For example, O'Neil becomes O''Neil, so the quote does not end the string
                // literal in the filter expression.
                string filterText = textsearch.Text.Trim().Replace("'", "''"); // escape single quotes
                // Wraps each [, ], * and % in brackets so LIKE matches it literally; for example,
                // 50% becomes 50[%] and finds that text instead of acting as a wildcard.
                filterText = Regex.Replace(filterText, @"[\[\]\*%]", "[$0]");

                // All four columns hold text in the table, so LIKE also applies to quantity; a row
                // shows when any of the four contains the typed text.
                dt.DefaultView.RowFilter =
                    $"product_name LIKE '%{filterText}%'  OR quantity LIKE '%{filterText}%' OR batchno LIKE '%{filterText}%' OR slotno LIKE '%{filterText}%'  ";
            }
        }

        private void SearchButton_Click(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the grid for the calendar month of the expiry string. Any exception from
        /// parsing, the database or the query is shown in a message box.
        /// </summary>
        private void LoadPurchaseExpiry(int productId, string expiry)
        {
            try
            {
               
                // Falls back to company 1 when the session held no company.
                int Companyid = CompanyID ?? 1;
                int YearIDId = YearID ?? 1;

                // The string must match dd/MM/yyyy exactly under the invariant culture; only its
                // year and month are used below.
                DateTime selected = DateTime.ParseExact(expiry, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                int year = selected.Year;
                int month = selected.Month;

                data.models db = new data.models();
                string conn = data.models.GetDBpath();

                // The connection is disposed when this block ends, after ToList has forced the
                // whole query inside it.
                using (SQLiteConnection connection = new SQLiteConnection($"Data Source={conn}"))
                {
                    

                    // Receives one row per distinct combination of product, name, batch, dates,
                    // stock and slot. Duplicate batch rows with that key collapse into one, and
                    // the row's date is the newest purchase_date among its matched purchases.
                    List<batchstockViewModel> dbStocksData = new List<batchstockViewModel>();

                    // Opened before the list calls, which all receive this connection.
                    connection.Open();
                    DateOnly monthStart = new DateOnly(year, month, 1);
                    // Gives the inclusive last day of the month: for a date in February of a leap
                    // year, monthStart is the 1st and monthEnd is 1 March minus one day, the 29th.
                    DateOnly monthEnd = monthStart.AddMonths(1).AddDays(-1);

                   // The inner join to products by product_id drops batches that have no matching
                   // product. GroupJoin with SelectMany and DefaultIfEmpty keeps every batch even
                   // when no purchase has a purchase_id equal to its trans_id, with purchase set
                   // to null. The Where then passes only Purchase batches of this company, for
                   // products of the same company with positive stock and an expiry from
                   // monthStart to monthEnd inclusive.
                   dbStocksData = db.BatchstockList(Companyid, connection)
                    .Join(
                        db.ProductList(connection, Companyid),
                        bat => bat.product_id,
                        pro => pro.product_id,
                        (bat, pro) => new { bat, pro }
                    )
                    .GroupJoin(
                        db.PurchasesListById(Companyid, connection),
                        a => a.bat.trans_id,
                        purchase => purchase.purchase_id,
                        (a, purchaseJoin) => new { a, purchaseJoin }
                    )
                    .SelectMany(
                        a => a.purchaseJoin.DefaultIfEmpty(), // left join replacement
                        (a, purchase) => new { a, purchase }
                    )
                    .Where(x =>
                        x.a.a.bat.transtype == "Purchase" &&
                        x.a.a.bat.companyid == Companyid &&
                        x.a.a.pro.companyid == Companyid &&
                        x.a.a.pro.stock > 0 &&
                        x.a.a.bat.expirydate >= monthStart && x.a.a.bat.expirydate <= monthEnd
                        )
                    .GroupBy(
                        x => new { x.a.a.bat.product_id, x.a.a.pro.product_name, x.a.a.bat.batchno, x.a.a.bat.mfgdate, x.a.a.bat.expirydate, x.a.a.pro.stock, x.a.a.bat.slotno },
                        x => new { x.a.a.bat, x.purchase }
                    )
                    .Select(g => new
                    {
                        g,
                        // choose latest purchase per group
                        latestPurchase = g
                            .Where(x => x.purchase != null)
                            .OrderByDescending(x => x.purchase.purchase_date)
                            .FirstOrDefault()
                    })
                    .Select(a => new batchstockViewModel
                    {
                        product_id = a.g.Key.product_id,
                        product_name = a.g.Key.product_name,
                        batchno = a.g.Key.batchno,
                        mfgdate = a.g.Key.mfgdate,
                        expirydate = a.g.Key.expirydate,
                        trans_date = a.latestPurchase.purchase.purchase_date,
                        quantity = a.g.Key.stock,
                        slotno = a.g.Key.slotno,

                    })
                    .ToList();

                    // Convert to DataTable
                    DataTable dataTable = ConvertToDataTable(dbStocksData);

                    // Format dates only
                    if (dataTable.Columns.Contains("trans_date"))
                    {
                        // The grid binds to this new string column, not the raw one; rows whose
                        // source is null leave it empty.
                        dataTable.Columns.Add("trans_date2", typeof(string));

                        foreach (DataRow row in dataTable.Rows)
                        {
                            if (row["trans_date"] != DBNull.Value)
                            {
                                // The stored value is text, so Convert.ToDateTime parses it with
                                // the current culture before it is rewritten as dd/MM/yyyy.
                                DateOnly dateOnly = DateOnly.FromDateTime(Convert.ToDateTime(row["trans_date"]));
                                row["trans_date2"] = dateOnly.ToString("dd/MM/yyyy");
                            }
                        }
                    }

                    // Format dates only
                    if (dataTable.Columns.Contains("mfgdate"))
                    {
                        // Add a new string column for display
                        dataTable.Columns.Add("mfgdate2", typeof(string));

                        foreach (DataRow row in dataTable.Rows)
                        {
                            if (row["mfgdate"] != DBNull.Value)
                            {
                                DateOnly dateOnly = DateOnly.FromDateTime(Convert.ToDateTime(row["mfgdate"]));
                                row["mfgdate2"] = dateOnly.ToString("dd/MM/yyyy");
                            }
                        }
                    }

                    // Format dates only
                    if (dataTable.Columns.Contains("expirydate"))
                    {
                        // Same pattern for expiry, feeding the grid's Expiry Date column.
                        dataTable.Columns.Add("expirydate2", typeof(string));

                        foreach (DataRow row in dataTable.Rows)
                        {
                            if (row["expirydate"] != DBNull.Value)
                            {
                                DateOnly dateOnly = DateOnly.FromDateTime(Convert.ToDateTime(row["expirydate"]));
                                row["expirydate2"] = dateOnly.ToString("dd/MM/yyyy");
                            }
                        }
                    }

                    // Bind to grid
                    dgvStockReport.DataSource = dataTable;

                    if (dgvStockReport.Columns.Contains("Balance"))
                    {
                        dgvStockReport.Columns["Balance"].Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure ends the load before DataSource is replaced, so the grid keeps its
                // previous rows.
                MessageBox.Show("Error: " + ex.Message, "Load Purchase Expiry",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Rows.Add fills by position, so the column order here must match the order of the values
        /// below. No DataType is given, so every column is a string column and values are stored as
        /// text. Fields the projection never sets, such as transtype, serialno and Balance, keep
        /// their defaults.
        /// </summary>
        private DataTable ConvertToDataTable(List<batchstockViewModel> sortedTxs)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("product_name");
            dt.Columns.Add("transtype");  // Transaction type (Purchase, Sales, etc.)
            dt.Columns.Add("serialno");
            dt.Columns.Add("trans_date");
            dt.Columns.Add("expirydate");
            dt.Columns.Add("mfgdate");
            dt.Columns.Add("batchno");
            dt.Columns.Add("quantity");
            dt.Columns.Add("slotno");
            dt.Columns.Add("Balance");

            foreach (var item in sortedTxs)
            {
                dt.Rows.Add(
                        item.product_name,
                        item.transtype,
                        item.serialno,
                        item.trans_date,
                        item.expirydate,
                        item.mfgdate,
                        item.batchno,
                        item.quantity,
                        item.slotno,
                        item.Balance
                    );
            }

            return dt;
        }

        /// <summary>
        /// The container from InitializeComponent is released only when disposing is true; the base
        /// call then releases the control and its children.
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
        /// Runs before InitializeUI, so the container and font-based scaling are in place before
        /// any control is created.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
