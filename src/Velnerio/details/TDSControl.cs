/*
 * A WinForms control lists TDS transactions for the session's company from a SQLite database in a
 * read-only grid. On construction it loads up to 50 rows for the current financial year; the date
 * pickers and Search button reload the grid for another range, and the text box filters the loaded
 * rows in memory. Add and Edit replace the host panel's content with AddEditTDSControl and pass a
 * callback that puts back a fresh TDSControl. Delete first reverses the transaction's effect on
 * account balances, then removes the row. Dates are stored as Unix milliseconds and turned into a
 * sale_date_display text column that the grid binds to.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using FontAwesome.Sharp;
using System.Data.SQLite;
using ZXing.Common;
using SkiaSharp;
using System.Data.Common;
using System.Globalization;
using Convert = System.Convert;
using System.Text.RegularExpressions;

namespace Velnerio.details
{
    public partial class TDSControl : UserControl
    {

        /// <summary>
        /// Host panel whose Controls are cleared and swapped when moving to the add/edit form and
        /// back, so this control is removed from it on navigation.
        /// </summary>
        private Panel _parentPanel;
        private DataGridView dgvProducts;
        private IconButton btnAdd;
        private DateTimePicker startDate;
        private DateTimePicker endDate;
        private IconButton search;
        /// <summary>
        /// Copied from SessionData in InitializeUI; CompanyID filters every query and YearID
        /// selects the financial year row in LoadProducts.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        private Label lblstart;
        private Label lblend;
        private TextBox textsearch;

        /// <summary>
        /// InitializeUI must run before LoadProducts, because LoadProducts reads CompanyID and
        /// YearID and writes to lblstart and dgvProducts, which InitializeUI sets and creates.
        /// </summary>
        public TDSControl(Panel parentPanel)
        {
            InitializeComponent();
            _parentPanel = parentPanel;
            InitializeUI();
            LoadProducts(); // Load existing products
        }
        private void InitializeUI()
        {
            // One column and five rows: title, add button, date search, range label with search
            // box, and grid. The last row is 100 percent, so the grid takes all remaining height.
            var panel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 5,
                ColumnCount = 1

            };
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // lblTitle
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Add row
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F)); // Grid
            Controls.Add(panel);

            BackColor = Color.FromArgb(245, 248, 251);
            var titleLayoutNew = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true
            };
            titleLayoutNew.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            titleLayoutNew.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // FontAwesome Icon
            var productIcon = new FontAwesome.Sharp.IconPictureBox
            {
                IconChar = FontAwesome.Sharp.IconChar.ArrowDown91,
                IconColor = Color.FromArgb(0, 123, 255),                   // Match your heading color
                IconSize = 24,                                            // Adjust size as needed
                Size = new System.Drawing.Size(32, 32),                   // Icon is just an image, not a button
                Dock = DockStyle.Fill
            };

            // Label Title
            var lblTitle = new Label
            {
                Text = "TDS Trans",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left
            };

            // Add to layout
            titleLayoutNew.Controls.Add(productIcon, 0, 0);
            titleLayoutNew.Controls.Add(lblTitle, 1, 0);

            panel.Controls.Add(titleLayoutNew, 0, 0);
            // These are value copies taken once, so a later change in SessionData does not reach
            // an existing instance; a new TDSControl picks it up.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // Add Button
            this.btnAdd = new IconButton
            {
                Text = "Add TDS Trans",
                IconChar = FontAwesome.Sharp.IconChar.Plus, // or any other appropriate icon
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Height = 28,
                Anchor = AnchorStyles.Left,
                AutoSize = true,
                Margin = new Padding(10),
                BackColor = System.Drawing.Color.FromArgb(0x00, 0x7B, 0xFF),
                ForeColor = System.Drawing.Color.White,
                FlatStyle = FlatStyle.Flat,
                Font= new System.Drawing.Font("Segoe UI", 9, FontStyle.Bold),
            };
            this.btnAdd.FlatAppearance.BorderSize = 0;
            this.btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            this.btnAdd.Click += new EventHandler(BtnAdd_Click);

            var addButtonLayout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            addButtonLayout.Controls.Add(this.btnAdd);
            panel.Controls.Add(addButtonLayout, 0, 1);

            // Both pickers show dd/MM/yyyy. Only BtnSearch_Click reads their values; loading the
            // financial year does not move them.
            startDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200
            };

            endDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200
            };

            search = new IconButton
            {
                Text = "Search",
                IconChar = IconChar.Search, // Optional: add an icon
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Width = 130,
                Height = 28,
                BackColor = Color.MediumSlateBlue,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Left,
                Font = new System.Drawing.Font("Segoe UI", 9, FontStyle.Bold),
            };
            this.search.FlatAppearance.BorderSize = 0;
            this.search.FlatAppearance.MouseOverBackColor = Color.RoyalBlue;
            this.search.Click += new EventHandler(BtnSearch_Click);

            var searchButtonLayout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            searchButtonLayout.Controls.Add(this.startDate);
            searchButtonLayout.Controls.Add(this.endDate);
            searchButtonLayout.Controls.Add(this.search);
            panel.Controls.Add(searchButtonLayout, 0, 2);

            // Create FlowLayoutPanel
            var labelLayout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };

            // The "Current Year" text is only a placeholder; LoadProducts and BtnSearch_Click
            // overwrite it with the date range shown.
            lblstart = new Label
            {
                Text = "Current Year",
                Height = 25,
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Font = new System.Drawing.Font("Segoe UI", 10, FontStyle.Bold),
            };
            labelLayout.Controls.Add(lblstart);
            textsearch = new TextBox
            {
                Width = 200,
                PlaceholderText = "Search...",
            };
            labelLayout.Controls.Add(textsearch); // Add to layout
            panel.Controls.Add(labelLayout, 0, 3); // Row 3


            // DataGridView
            this.dgvProducts = new DataGridView
            {
                Size = new System.Drawing.Size(1000, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = Color.White
            };
            panel.Controls.Add(dgvProducts, 0, 4);
            // Ensures Edit and Delete are the first two columns, ahead of the data columns added
            // next.
            dgvProducts.Columns.Clear(); // In case columns exist already

            // Edit button column
            var editBtnColumn = new DataGridViewButtonColumn
            {
                Name = "editBtn",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };

            // Delete button column
            var deleteBtnColumn = new DataGridViewButtonColumn
            {
                Name = "deleteBtn",
                Text = "Delete",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };

            // Add them to the grid
            dgvProducts.Columns.Add(editBtnColumn);
            dgvProducts.Columns.Add(deleteBtnColumn);

            // Add other columns
            
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Date", DataPropertyName = "sale_date_display" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Account Name", DataPropertyName = "account_name" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Amount", DataPropertyName = "Amount" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Type", DataPropertyName = "TransactionType" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Description", DataPropertyName = "description" });

            // CellContentClick handles the Edit/Delete actions, TextChanged does the in-memory
            // filtering, and CellPainting draws the two button columns.
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
            this.textsearch.TextChanged += new EventHandler(txtSearch_TextChanged);
            dgvProducts.CellPainting += DgvProducts_CellPainting;

        }
        /// <summary>
        /// Draws the Edit and Delete cells as filled coloured rectangles with centred white text,
        /// inset 2 pixels on each side. For example, a 60x22 cell at (0,0) gets a 56x18 fill at
        /// (2,2). Setting Handled stops the default button drawing.
        /// </summary>
        private void DgvProducts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Index -1 marks header cells, which keep their normal painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            string colName = dgvProducts.Columns[e.ColumnIndex].Name;
            string text = "";
            Color bgColor = Color.Gray;

            if (colName == "editBtn")
            {
                text = "Edit";
                bgColor = Color.FromArgb(0, 123, 255); // Bootstrap Primary
            }
            else if (colName == "deleteBtn")
            {
                text = "Delete";
                bgColor = System.Drawing.Color.FromArgb(0xDC, 0x35, 0x45); // Bootstrap Danger
            }
            else
            {
                return; // Only paint for edit or delete button columns
            }

            // Paint background and border
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            Rectangle rect = new Rectangle(
                e.CellBounds.X + 2, e.CellBounds.Y + 2,
                e.CellBounds.Width - 4, e.CellBounds.Height - 4);

            using (Brush bgBrush = new SolidBrush(bgColor))
            {
                e.Graphics.FillRectangle(bgBrush, rect);
            }

            // White text
            using (Brush textBrush = new SolidBrush(Color.White))
            {
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                e.Graphics.DrawString(text, dgvProducts.Font, textBrush, rect, format);
            }

            e.Handled = true; // We painted this cell manually
        }



        /// <summary>
        /// Filters the bound DataTable's DefaultView, so rows are hidden without a new query. It
        /// does nothing unless the grid is bound to a DataTable, and the filter covers account
        /// name, amount and type.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            if (dgvProducts.DataSource is DataTable dt)
            {
                // Doubling single quotes keeps the text inside the quoted LIKE literal; for
                // example, O'Neil becomes O''Neil.
                string filter = this.textsearch.Text.Trim().Replace("'", "''");
                // Wraps [, ], * and % in brackets so RowFilter matches them literally. For
                // example, 5% becomes 5[%], giving the pattern '%5[%]%'.
                filter = Regex.Replace(filter, @"[\[\]\*%]", "[$0]");

                dt.DefaultView.RowFilter =
                    $"account_name LIKE '%{filter}%' " +
                    $"OR CONVERT(Amount, 'System.String') LIKE '%{filter}%' " +
                    $"OR TransactionType LIKE '%{filter}%'";
            }
        }
        /// <summary>
        /// Works in two steps on one connection. It reads the financial year's start and end, then
        /// fetches transactions within that range and binds them to the grid.
        /// </summary>
        private void LoadProducts() {
            DataTable dt = new DataTable();
            string dbpath = models.GetDBpath();
            using(SQLiteConnection conn =new SQLiteConnection($"Data Source="+ dbpath))
            {
                conn.Open();
                // The year row must belong to both the session's year id and company.
                string query = @"SELECT * FROM financial_year WHERE financial_year_id = @id AND companyid = @comp";
                long tdstartUnix = 0;
                long tdsendUnix = 0;
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", YearID);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        // With no matching year, the method shows a message and returns, so the
                        // grid and label keep whatever they showed before.
                        if (reader.Read())
                        {
                            // Both bounds are integers read as Unix milliseconds, the same scale
                            // as TransactionDate, so they can be passed to the query unconverted.
                            tdstartUnix = Convert.ToInt64(reader["start_date"]);
                            tdsendUnix = Convert.ToInt64(reader["end_time"]);
                        }
                        else
                        {
                            MessageBox.Show("Financial year not found.");
                            return;

                        }
                    }
                }
                DateTime startDate = DateTimeConverter.FromUnixMilliseconds(tdstartUnix);
                DateTime endDate = DateTimeConverter.FromUnixMilliseconds(tdsendUnix);

                // The range label is set from the converted year bounds.
                this.lblstart.Text = $"Date Range: {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";
                // Fetch TDS transactions within the date range


                string selectQuery = @"
          SELECT p.*, f. account_name      FROM tdstransactions p     INNER JOIN financial_accounts f ON p. account_id = f. account_id where p. companyid=@comp And f. companyid=@comp and p. TransactionDate BETWEEN @start AND @end order by p. TransactionDate,p. ID Desc Limit 50";
                // Joins each transaction to its account name and requires the company on both
                // tables. BETWEEN includes both bounds. Rows are ordered by TransactionDate
                // ascending and then ID descending, and at most 50 are kept.
                SQLiteCommand selectCmd = new SQLiteCommand(selectQuery, conn);
                selectCmd.Parameters.AddWithValue("@comp", CompanyID);
                selectCmd.Parameters.AddWithValue("@start", tdstartUnix);
                selectCmd.Parameters.AddWithValue("@end", tdsendUnix);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(selectCmd);
                // Fill creates the table's columns from the result set, so TransactionDate, Amount
                // and ID exist only as the query returns them.
                adapter.Fill(dt);
                // Convert TransactionDate from UNIX to DateTime
                if (dt.Columns.Contains("TransactionDate"))
                {
                    // Rows whose TransactionDate is null keep a null display value and show an
                    // empty Date cell.
                    dt.Columns.Add("sale_date_display", typeof(string));
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["TransactionDate"] != DBNull.Value)
                        {
                            DateTime tdsdate = DateTimeConverter.FromUnixMilliseconds(Convert.ToInt64(row["TransactionDate"]));
                            row["sale_date_display"] = tdsdate.ToString("dd/MM/yyyy");
                        }
                    }
                }


                // Configure DataGridView columns
                dgvProducts.DataSource = dt;
                foreach (string colName in new[] { "Amount" })
                {
                    if (dgvProducts.Columns.Contains(colName))
                    {
                        dgvProducts.Columns[colName].DefaultCellStyle.Format = "N2"; // 2 decimal places
                        dgvProducts.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                }
            }
        }
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            
            // The callback runs when the form finishes: it clears the panel, adds a new docked
            // TDSControl, and calls ReloadData on it.
            var detailsControl = new AddEditTDSControl(_parentPanel,() =>
            {
                _parentPanel.Controls.Clear();
               
                var controlc = new TDSControl(_parentPanel) { Dock = DockStyle.Fill };
                _parentPanel.Controls.Add(controlc);
            
                controlc.ReloadData();

            });

            detailsControl.Dock = DockStyle.Fill;
            

            // The form replaces everything in the panel, including this control.
            _parentPanel.Controls.Clear();
            _parentPanel.Controls.Add(detailsControl);
           
        }
        /// <summary>
        /// Only clicks in button columns act. The row's ID comes from the DataRowView bound to it,
        /// so the grid must be bound to a DataTable that has an ID column.
        /// </summary>
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            if (!(dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)) return;

            int id = Convert.ToInt32(((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["ID"]);
            string columnName = dgvProducts.Columns[e.ColumnIndex].Name;

            if (columnName == "editBtn")
            {
                // Same flow as Add, but passes the row id so the form opens that transaction.
                var detailsControl = new AddEditTDSControl(_parentPanel, () =>
                {
                    _parentPanel.Controls.Clear();

                    var controlc = new TDSControl(_parentPanel) { Dock = DockStyle.Fill };
                    _parentPanel.Controls.Add(controlc);

                    controlc.ReloadData();

                }, id);

                detailsControl.Dock = DockStyle.Fill;


                _parentPanel.Controls.Clear();
                _parentPanel.Controls.Add(detailsControl);
              
                // Reloads this instance's grid after it has been taken off the panel.
                LoadProducts(); // Reload grid
            }
            else if (columnName == "deleteBtn")
            {
              
                
                // Only a Yes answer deletes the row and reloads the grid; No leaves the data
                // untouched.
                var confirm = MessageBox.Show("Are you sure to delete this record?", "Confirm Delete", MessageBoxButtons.YesNo);
                if (confirm == DialogResult.Yes)
                {
                    DeletePurchase(id);
                    LoadProducts();
                }
            }

        }
        private void dgvProducts_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex == dgvProducts.Rows.Count - 1)
            {
                string colName = dgvProducts.Columns[e.ColumnIndex].Name;
                if (colName == "editBtn" || colName == "deleteBtn")
                {
                    e.Value = ""; // hide button text in the total row
                    e.FormattingApplied = true;
                }
            }
        }
        /// <summary>
        /// Rebuilds the grid for the picked range using the same query and date conversion as
        /// LoadProducts. Only the bounds come from the pickers instead of the financial year row.
        /// </summary>
        private void BtnSearch_Click(object sender, EventArgs e)
        {
           
            var dt = new DataTable();
            string dbpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbpath))
            {
                conn.Open();
                // The Date part and the dd/MM/yyyy format-and-parse round trip leave each bound at
                // midnight of the picked day.
                string fromDate = startDate.Value.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                string toDate = endDate.Value.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                // Convert to DateTime (validate format)
                DateTime fromDateTime = DateTime.MinValue;
                DateTime toDateTime = DateTime.MinValue;

                if (!string.IsNullOrEmpty(fromDate))
                {
                    fromDateTime = DateTime.ParseExact(fromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(toDate))
                {
                    toDateTime = DateTime.ParseExact(toDate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                this.lblstart.Text = "Date Range: " + fromDate + " to " + toDate;
                // Now convert to UNIX
                long fromUnix = DateTimeConverter.ToUnixMilliseconds(fromDateTime);
                long toUnix = DateTimeConverter.ToUnixMilliseconds(toDateTime);
                // Fetch TDS transactions within the date range


                string selectQuery = @"
          SELECT p.*, f. account_name      FROM tdstransactions p     INNER JOIN financial_accounts f ON p. account_id = f. account_id where p. companyid=@comp And f. companyid=@comp and p. TransactionDate BETWEEN @start AND @end order by p. TransactionDate,p. ID Desc Limit 50";
                SQLiteCommand selectCmd = new SQLiteCommand(selectQuery, conn);
                selectCmd.Parameters.AddWithValue("@comp", CompanyID);
                selectCmd.Parameters.AddWithValue("@start", fromUnix);
                selectCmd.Parameters.AddWithValue("@end", toUnix);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(selectCmd);
                adapter.Fill(dt);
                // ✅ Convert UNIX timestamps into readable DateTime format
                if (dt.Columns.Contains("TransactionDate"))
                {
                    // Rows with a null TransactionDate keep an empty Date cell.
                    dt.Columns.Add("sale_date_display", typeof(string));

                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["TransactionDate"] != DBNull.Value)
                        {
                            DateTime tdsdate = DateTimeConverter.FromUnixMilliseconds(Convert.ToInt64(row["TransactionDate"]));
                            row["sale_date_display"] = tdsdate.ToString("dd/MM/yyyy");
                        }
                    }
                }



            }
                // Configure DataGridView columns
                dgvProducts.DataSource = dt;
            dgvProducts.DataSource=dt;
     
         foreach (string colName in new[] { "Amount" })
            {
                if (dgvProducts.Columns.Contains(colName))
                {
                    dgvProducts.Columns[colName].DefaultCellStyle.Format = "N2"; // 2 decimal places
                    dgvProducts.Columns[colName].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
        }
        /// <summary>
        /// Returns the text before the first '+', or an empty string for null or whitespace input.
        /// For example, "Cash+Bank" gives "Cash", "Cash" gives "Cash", and "+Bank" gives "".
        /// </summary>
        private string CheckMode(string mode)
        {
            if (string.IsNullOrWhiteSpace(mode))
                return "";

            var firstWord = mode.Split('+')
                            [0];
            if (firstWord.Length == 0) return "";
            return firstWord;
        }
        /// <summary>
        /// Public refresh used by the add/edit callbacks on the new control they create.
        /// </summary>
        public void ReloadData()
        {
            LoadProducts();
        }
        /// <summary>
        /// Reverses the transaction's effect on account balances and then deletes it, all on one
        /// connection. The lookups fall back to company 1 when CompanyID is null.
        /// </summary>
        private void DeletePurchase(int Purchaseid)
        {
            Velnerio.data.models models = new Velnerio.data.models();
            string dbpath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbpath))
            {
                conn.Open();

                // Get transaction details and the accounts it affected
                var transaction = models.GetTdsTransactionById(Purchaseid, conn, CompanyID ?? 1);
                var tdsTransaction = models.GetTdsTransactionById(Purchaseid, conn, CompanyID ?? 1);
                var accountData = models.getAccountByIdAndCompany(transaction.account_id, conn, CompanyID ?? 1);
                // Both TDS accounts are found by exact name within the company.
                var payableData = models.getAccountByNameAndCompany("TDS Payable Account", conn, CompanyID ?? 1);
                var receivableData = models.getAccountByNameAndCompany("TDS Receivable Account", conn, CompanyID ?? 1);
                // For "TDS Deduction" or "TDS from Expense", the account is reduced and TDS
                // Payable increased by Amount. For example, with an Amount of 100, the account
                // goes from 500 to 400 and Payable from 200 to 300. Any other type raises the
                // account and lowers TDS Receivable instead.
                if (tdsTransaction.TransactionType == "TDS Deduction" || tdsTransaction.TransactionType == "TDS from Expense")
                {
                    accountData.balance -= tdsTransaction.Amount;
                    payableData.balance += tdsTransaction.Amount;
                    models.updateFinance(accountData, conn);
                    models.updateFinance(payableData, conn);
                }
                else{
                    accountData.balance += tdsTransaction.Amount;
                    receivableData.balance -= tdsTransaction.Amount;
                    models.updateFinance(accountData, conn);
                    models.updateFinance(receivableData, conn);

                }

                // The row is removed only after the balance updates, and only when both the ID and
                // the company match.
                string sql = @"Delete from tdstransactions where ID=@id and companyid=@comp";
                SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@id", Purchaseid);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
