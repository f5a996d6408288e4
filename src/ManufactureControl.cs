/*
 * Lists manufacture records for the session's company inside a host panel, lets the user filter
 * them by date range or by text, and lets them add, edit or delete a record. The constructor
 * builds the layout and columns, reads the company, login and financial-year IDs from SessionData,
 * and then loads the grid for the whole financial year. LoadProducts and BtnSearch_Click share one
 * pipeline: query manufactures joined to products, keep rows inside an inclusive DateOnly range,
 * flatten them into a string-column DataTable, add display-formatted date columns and bind it. The
 * text box filters that bound table in memory through its DefaultView, and a delete first reverses
 * stock changes before removing the record's rows from every related table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using FontAwesome.Sharp;
using System.Data.Common;
using Velnerio.data;
using System.Text.RegularExpressions;

namespace Velnerio.manufacture3
{
    /// <summary>
    /// A screen hosted inside a caller-supplied panel; navigating to the add or edit form swaps
    /// this control out of that panel, and coming back builds a fresh instance rather than reusing
    /// this one.
    /// </summary>
    public class ManufactureControl : UserControl
    {
        /// <summary>
        /// Host panel whose Controls collection is cleared and refilled when switching between this
        /// list and the add/edit form.
        /// </summary>
        private Panel _parentPanel;
        private DataGridView dgvProducts;
        private IconButton btnAdd;
        private DateTimePicker startDate;
        private DateTimePicker endDate;
        private IconButton search;
        /// <summary>
        /// Session IDs copied in InitializeUI; LoadProducts and DeletePurchase read them, so they
        /// must be set before either runs.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        private Label lblstart;
        private Label lblend;
        private TextBox textsearch;
        /// <summary>
        /// Container released in Dispose; created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public ManufactureControl(Panel parentPanel)
        {
            // InitializeComponent runs first so the component container exists before any UI is
            // built.
            InitializeComponent();
            _parentPanel = parentPanel;
            // InitializeUI must run before LoadProducts: it creates the grid and label that
            // LoadProducts writes to and copies YearID and CompanyID, which the financial-year
            // query needs.
            InitializeUI();
            LoadProducts();
        }
        /// <summary>
        /// Builds the whole layout in code: a single-column table whose rows stack the title, add
        /// button, date pickers with search, the range label with the text filter, and finally the
        /// grid; it also defines the grid columns and hooks up the events.
        /// </summary>
        private void InitializeUI()
        {
            // --- Use a parent TableLayoutPanel ---
            var parentTable = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 5,
                ColumnCount = 1
            };

            // Every row but the last sizes to its content, so the percent row takes all remaining
            // height.
            parentTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));     // Title
            parentTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));     // Add Button
            parentTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));     // Date Pickers + Search
            parentTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));     // Date Range Label
            parentTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // The grid is placed in row index 4, so this percent style is the one that follows it
            // in the styles list.
            parentTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // DataGridView fills rest

            this.Controls.Add(parentTable);


            // --- Set background ---
            this.BackColor = Color.FromArgb(245, 248, 251);


            // --- Title Row ---
            var titleTable = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
            };
            // Both title columns size to content so the icon sits directly beside the heading
            // text.
            titleTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            titleTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            var icon = new IconPictureBox
            {
                IconChar = IconChar.Industry,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Dock = DockStyle.Fill,
            };

            var lbl = new Label
            {
                Text = "Manufacture Pro",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left,
            };

            titleTable.Controls.Add(icon, 0, 0);
            titleTable.Controls.Add(lbl, 1, 0);

            parentTable.Controls.Add(titleTable, 0, 0);


            // --- Variables ---
            CompanyID = SessionData.SelectedCompanyId;
            // Read once here; later changes to SessionData are not seen by this instance, though
            // LoadProducts and BtnSearch_Click read SelectedCompanyId from SessionData directly.
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;


            // --- Add Button Row ---
            btnAdd = new IconButton
            {
                IconChar = IconChar.Plus,
                IconColor = Color.White,
                IconSize = 24,
                Text = "Add Manu Pro",
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Height = 28,
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Margin = new Padding(10),
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            // Opens the add form in place of this list in the host panel.
            btnAdd.Click += BtnAdd_Click;



            var addButtonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            addButtonPanel.Controls.Add(btnAdd);

            parentTable.Controls.Add(addButtonPanel, 0, 1);


            // --- DateTimePickers + Search ---
            startDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200,
            };
            // Both pickers start at their default value and are read only when Search is clicked;
            // the initial load uses the financial year instead.
            endDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 200,
            };
            search = new IconButton
            {
                IconChar = IconChar.MagnifyingGlass,
                IconColor = Color.White,
                IconSize = 24,
                Text = "Search",
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Width = 130,
                Height = 28,
                Anchor = AnchorStyles.Left,
                BackColor = Color.MediumSlateBlue,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
            };
            search.FlatAppearance.BorderSize = 0;
            search.FlatAppearance.MouseOverBackColor = Color.RoyalBlue;
            // Search re-queries the database for the picked range; the text box below only filters
            // rows already loaded.
            search.Click += BtnSearch_Click;

            var datePanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            datePanel.Controls.Add(startDate);
            datePanel.Controls.Add(endDate);
            datePanel.Controls.Add(search);

            parentTable.Controls.Add(datePanel, 0, 2);


            // --- Date Range Label ---
            var lblPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            // Placeholder text; LoadProducts and BtnSearch_Click overwrite it with the active date
            // range.
            lblstart = new Label
            {
                Text = "Current Year",
                Height = 25,
                Width = 600,
                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
            };
            lblPanel.Controls.Add(lblstart);
            textsearch = new TextBox
            {
                Width = 200,
                PlaceholderText = "Search...",
            };
            lblPanel.Controls.Add(textsearch);

            parentTable.Controls.Add(lblPanel, 0, 3);

            // --- DataGridView ---
            dgvProducts = new DataGridView
            {
                Size = new Size(1000, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = Color.White
            };
            parentTable.Controls.Add(dgvProducts, 0, 4);

            // ---------------------------
            // Columns
            // ---------------------------
            // --- DataGridView Columns updated to match ManufactureProcessViewModel ---

            dgvProducts.Columns.Clear();

            // Action Buttons (Edit/Delete)
            var editBtn = new DataGridViewButtonColumn
            {
                Name = "editBtn",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };
            // Both button columns share the header "Action"; code tells them apart by Name, not by
            // header.
            var deleteBtn = new DataGridViewButtonColumn
            {
                Name = "deleteBtn",
                Text = "Delete",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };
            // Edit and delete are added first, so they occupy the two leftmost columns.
            dgvProducts.Columns.Add(editBtn);
            dgvProducts.Columns.Add(deleteBtn);

            // Bound Columns from ViewModel
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Manufacture Date",
                DataPropertyName = "ManufactureDate2"
            });

            // Although named ProductItemId, this column holds the product name, because the
            // query's Select puts product_name into that field.
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Product Name",
                DataPropertyName = "ProductItemId"
            });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Quantity",
                DataPropertyName = "QuantityProduced"
            });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Total Cost",
                DataPropertyName = "TotalCost"
            });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Per Unit Cost",
                DataPropertyName = "CostPerUnit"
            });

            // The lowercase name must match the DataTable column exactly, since the text filter
            // and the binding both refer to it by name.
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Batch No",
                DataPropertyName = "batchno"
            });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Expiry Date",
                DataPropertyName = "ExpiryDate2"
            });



            // CellContentClick fires only on the button area itself, which is what the Edit/Delete
            // handling relies on.
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
            textsearch.TextChanged += txtSearch_TextChanged;


            // Registered after the columns exist; the handler looks columns up by Name on every
            // paint.
            dgvProducts.CellPainting += DgvProducts_CellPainting; // must be here
        }
        /// <summary>
        /// Draws the Edit and Delete cells as solid coloured blocks with white centred text instead
        /// of the standard button look, and sets Handled so the grid does not paint over them.
        /// </summary>
        private void DgvProducts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells (row -1) and row headers (column -1) keep default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            var colName = dgvProducts.Columns[e.ColumnIndex].Name;

            if (colName == "editBtn" || colName == "deleteBtn")
            {
                // Decide what color and label
                string labelText = "";
                Color btnColor = Color.Gray;

                if (colName == "editBtn")
                {
                    labelText = "Edit";
                    btnColor = Color.FromArgb(0, 123, 255); // Blue
                }
                else if (colName == "deleteBtn")
                {
                    labelText = "Delete";
                    btnColor = Color.FromArgb(220, 53, 69); // Red
                }

                // Paints only the background and border, so the cell's gridlines and selection
                // background stay consistent before the custom block is drawn on top.
                e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

                // Custom rendering
                Rectangle buttonRect = new Rectangle(
                    e.CellBounds.X + 2,
                    e.CellBounds.Y + 2,
                    e.CellBounds.Width - 4,
                    e.CellBounds.Height - 4);

                using (Brush brush = new SolidBrush(btnColor))
                {
                    e.Graphics.FillRectangle(brush, buttonRect);
                }

                using (Brush textBrush = new SolidBrush(Color.White))
                {
                    StringFormat format = new StringFormat
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center
                    };

                    e.Graphics.DrawString(labelText, dgvProducts.Font, textBrush, buttonRect, format);
                }

                // Without this the grid would also draw its default button and text over the
                // custom rendering.
                e.Handled = true; // we handled the painting, so DataGridView shouldnt paint its own
            }
        }
        /// <summary>
        /// Filters the rows already bound to the grid, with no database call, by product name,
        /// quantity or batch number containing the typed text.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // The filter only applies when the grid is bound to a DataTable; before the first load
            // or after a failed load nothing happens.
            var dt = dgvProducts.DataSource as DataTable;
            if (dt != null)
            {
                // Single quotes are doubled because the RowFilter expression wraps the value in
                // single quotes; a name such as O'Neil becomes O''Neil.
                string filter = textsearch.Text.Trim().Replace("'", "''");
                // Wraps [, ], * and % in brackets so RowFilter LIKE treats them as literal
                // characters; typing 50% gives 50[%], which matches a literal percent sign.
                filter = Regex.Replace(filter, @"[\[\]\*%]", "[$0]");

                // LIKE works on QuantityProduced because ConvertToDataTable creates every column
                // as string; an empty box gives '%%', which matches every non-null value.
                dt.DefaultView.RowFilter = $"ProductItemId LIKE '%{filter}%' OR QuantityProduced LIKE '%{filter}%' OR batchno LIKE '%{filter}%' ";
            }
        }
        /// <summary>
        /// Loads all manufacture records dated within the session's financial year and binds them
        /// to the grid; if that year is not found it shows a message and returns, leaving the grid
        /// as it was.
        /// </summary>
        private void LoadProducts()
        {
            DataTable dt = new DataTable();

            // Data-access helper; its list methods are given the open connection below so all
            // reads share it.
            models model = new models();

            // The company filter here comes from SessionData at call time, while the
            // financial-year lookup uses the CompanyID field captured in InitializeUI.
            int Companyid = SessionData.SelectedCompanyId;


            // Each load opens its own SQLite connection, which is closed when the using block
            // ends.
            string dbPath = models.GetDBpath();
            string connectionString = $"Data Source={dbPath}";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                long startUnix, endUnix;

                // 1. Get the financial year
                using (var cmdLatest = new SQLiteCommand(
                    "SELECT * FROM financial_year WHERE financial_year_id = @id AND companyid = @comp",
                    conn))
                {
                    // The year lookup is scoped to the company, so a year ID belonging to another
                    // company yields no row.
                    cmdLatest.Parameters.AddWithValue("@id", YearID);
                    cmdLatest.Parameters.AddWithValue("@comp", CompanyID);

                    using (var reader = cmdLatest.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // start_date and end_time are stored as integers and converted to
                            // DateTime by DateTimeConverter.FromUnixMilliseconds below.
                            startUnix = Convert.ToInt64(reader["start_date"]);
                            endUnix = Convert.ToInt64(reader["end_time"]);
                        }
                        else
                        {
                            // Returning inside the using block still disposes the reader and
                            // connection.
                            MessageBox.Show("Financial year not found.");
                            return;
                        }
                    }
                }

                // Converted here and shown on the label, so the user sees the range actually used
                // by the query.
                DateTime StartDate = DateTimeConverter.FromUnixMilliseconds(startUnix);
                DateTime EndDate = DateTimeConverter.FromUnixMilliseconds(endUnix);

                // Show current year
                lblstart.Text = $"Date Range: {StartDate:dd/MM/yyyy} to {EndDate:dd/MM/yyyy}";


                // Time of day is dropped so the comparison below is by calendar date and includes
                // both end days.
                System.DateOnly StartDate1 = DateOnly.FromDateTime(StartDate);
                System.DateOnly EndDate1 = DateOnly.FromDateTime(EndDate);

                // Inner join on product ID: a manufacture whose product is missing from
                // ProductList does not appear at all. The Where keeps dates from StartDate1 to
                // EndDate1 inclusive; for a 01/04 to 31/03 year, records dated on either of those
                // days are kept.
                var sortedTxs = model.ManufactureList(Companyid, conn)
                                        .Join(model.ProductList(conn, Companyid),
                                              manupro => manupro.ProductItemId,
                                              pro => pro.product_id,
                                              (manupro, pro) => new { manupro, pro })
                                      .Where(a => a.manupro.ManufactureDate >= StartDate1 && a.manupro.ManufactureDate <= EndDate1 && a.manupro.companyid == Companyid)
                                      .Select(a => new ManufactureProcessViewModel
                                      {
                                          batchno = a.manupro.batchno,
                                          QuantityProduced = a.manupro.QuantityProduced,
                                          CostPerUnit = a.manupro.CostPerUnit,
                                          ProductItemId = a.pro.product_name,
                                          TotalCost = a.manupro.TotalCost,
                                          ManufactureDate = a.manupro.ManufactureDate,
                                          ExpiryDate = a.manupro.ExpiryDate,
                                          Id = a.manupro.Id,
                                      })
                    .ToList();
                // ---------------------------
                // Convert list to DataTable, Convert DateTime -> String
                // ---------------------------
                dt = ConvertToDataTable(sortedTxs);

                // 1) Create the new column for "ManufactureDate2"
                if (dt.Columns.Contains("ManufactureDate"))
                {
                    // A second column is added instead of overwriting ManufactureDate, so the grid
                    // binds to ManufactureDate2 while the original value stays in the table.
                    dt.Columns.Add("ManufactureDate2", typeof(string));

                    // 2) Copy the data, using whatever date format you want
                    foreach (DataRow row in dt.Rows)
                    {
                        // Rows with no date keep a null ManufactureDate2 and show an empty cell.
                        if (row["ManufactureDate"] != DBNull.Value)
                        {
                            // Parses the stored date text back through Convert.ToDateTime, so it
                            // depends on the current culture reading that text the same way it was
                            // written.
                            DateOnly newdate = DateOnly.FromDateTime(Convert.ToDateTime(row["ManufactureDate"]));
                            // e.g. "dd/MM/yyyy" or whatever you need
                            row["ManufactureDate2"] = newdate.ToString("dd/MM/yyyy");
                        }
                    }
                }
                // Expiry dates get the same treatment; a record without an expiry date shows an
                // empty Expiry Date cell.
                if (dt.Columns.Contains("ExpiryDate"))
                {
                    dt.Columns.Add("ExpiryDate2", typeof(string));

                    // 2) Copy the data, using whatever date format you want
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["ExpiryDate"] != DBNull.Value)
                        {
                            DateOnly newdate = DateOnly.FromDateTime(Convert.ToDateTime(row["ExpiryDate"]));
                            // e.g. "dd/MM/yyyy" or whatever you need
                            row["ExpiryDate2"] = newdate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // ---------------------------
                // Bind to DataGridView
                // ---------------------------
                dgvProducts.DataSource = dt;
            }
        }
        /// <summary>
        /// Replaces this list with an empty AddManuControl in the host panel; the callback it
        /// receives rebuilds a fresh list when the form is done.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // The callback builds a new ManufactureControl, whose constructor already loads the
            // grid; ReloadData then runs the same query once more.
            AddManuControl addControl = new AddManuControl(_parentPanel, () =>
            {
                _parentPanel.Controls.Clear();
                ManufactureControl control = new ManufactureControl(_parentPanel);
                control.Dock = DockStyle.Fill;
                _parentPanel.Controls.Add(control);
                control.ReloadData();
            });

            addControl.Dock = DockStyle.Fill;
            // Clearing the panel removes this control from view; it is not disposed here.
            _parentPanel.Controls.Clear();
            _parentPanel.Controls.Add(addControl);
        }
        // Event for edit and delete buttons
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Any button column qualifies here; the Name checks below decide between edit and
            // delete, and header row clicks (index -1) are skipped.
            if (e.RowIndex >= 0 && dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
            {
                // Reads the Id through DataRowView, so the grid must be bound to a DataTable; Id
                // is stored as text and Convert.ToInt32 turns it back into an integer.
                int id = Convert.ToInt32(((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["Id"]);
                var columnName = dgvProducts.Columns[e.ColumnIndex].Name;

                if (columnName == "editBtn")
                {
                    // Same as the add flow, but passes the record ID so the form opens on the
                    // existing manufacture.
                    AddManuControl editControl = new AddManuControl(_parentPanel, () =>
                    {
                        _parentPanel.Controls.Clear();
                        ManufactureControl control = new ManufactureControl(_parentPanel);
                        control.Dock = DockStyle.Fill;
                        _parentPanel.Controls.Add(control);
                        control.ReloadData();
                    }, id);

                    editControl.Dock = DockStyle.Fill;
                    _parentPanel.Controls.Clear();
                    _parentPanel.Controls.Add(editControl);
                    // Runs after this control has been removed from the panel, refreshing a grid
                    // that is no longer shown.
                    LoadProducts();
                }
                else if (columnName == "deleteBtn")
                {
                    // Nothing is deleted unless the user explicitly answers Yes.
                    if (MessageBox.Show("Are you sure to delete this record?", "Confirm Delete", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        DeletePurchase(id);
                        // Reloads the financial-year range after deleting, replacing whatever
                        // search range was shown before.
                        LoadProducts();
                    }
                }
            }
        }
        /// <summary>
        /// For the last grid row, replaces the Edit and Delete button values with empty text.
        /// </summary>
        private void dgvProducts_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex == dgvProducts.Rows.Count - 1) // Last row (total row)
            {
                var colName = dgvProducts.Columns[e.ColumnIndex].Name;
                if (colName == "editBtn" || colName == "deleteBtn")
                {
                    e.Value = "";
                    e.FormattingApplied = true;
                }
            }
        }
        /// <summary>
        /// Reloads the grid for the range picked in the two date pickers instead of the financial
        /// year, using the same query and table conversion as LoadProducts.
        /// </summary>
        private void BtnSearch_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();

            models model = new models();

            int Companyid = SessionData.SelectedCompanyId;


            string dbPath = models.GetDBpath();
            string connectionString = $"Data Source={dbPath}";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {


                conn.Open();

                // ---------------------------
                // 1. Read and format date inputs
                // ---------------------------
                string fromDate = startDate.Value.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                string toDate = endDate.Value.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                DateTime StartDate1 = DateTime.MinValue;
                DateTime EndDate1 = DateTime.MinValue;

                if (!string.IsNullOrEmpty(fromDate))
                {
                    // Formatting and parsing with the same pattern and InvariantCulture
                    // round-trips the date with its time of day stripped, e.g. 15/06/2024 14:30
                    // becomes 15/06/2024 00:00.
                    StartDate1 = DateTime.ParseExact(fromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                if (!string.IsNullOrEmpty(toDate))
                {
                    EndDate1 = DateTime.ParseExact(toDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                // The label shows exactly the range the filter uses.
                lblstart.Text = "Date Range: " + fromDate + " to " + toDate;

                // If the start date is later than the end date, no record can satisfy both bounds
                // and the grid comes back empty.
                System.DateOnly StartDate = DateOnly.FromDateTime(StartDate1);
                System.DateOnly EndDate = DateOnly.FromDateTime(EndDate1);

                long startMillis = DateTimeConverter.ToUnixMilliseconds(StartDate1);
                long endMillis = DateTimeConverter.ToUnixMilliseconds(EndDate1);


                // Same inner join and inclusive DateOnly filter as LoadProducts, with bounds taken
                // from the pickers.
                var sortedTxs = model.ManufactureList(Companyid, conn)
                                        .Join(model.ProductList(conn, Companyid),
                                              manupro => manupro.ProductItemId,
                                              pro => pro.product_id,
                                              (manupro, pro) => new { manupro, pro })
                                      .Where(a => a.manupro.ManufactureDate >= StartDate && a.manupro.ManufactureDate <= EndDate && a.manupro.companyid == Companyid)
                                      .Select(a => new ManufactureProcessViewModel
                                      {
                                          batchno = a.manupro.batchno,
                                          QuantityProduced = a.manupro.QuantityProduced,
                                          CostPerUnit = a.manupro.CostPerUnit,
                                          ProductItemId = a.pro.product_name,
                                          TotalCost = a.manupro.TotalCost,
                                          ManufactureDate = a.manupro.ManufactureDate,
                                          ExpiryDate = a.manupro.ExpiryDate,
                                          Id = a.manupro.Id
                                      })
                    .ToList();

                // Display date columns are added below just as in LoadProducts, so the grid
                // bindings stay the same.
                dt = ConvertToDataTable(sortedTxs);

                // 1) Create the new column for "ManufactureDate2"
                if (dt.Columns.Contains("ManufactureDate"))
                {
                    dt.Columns.Add("ManufactureDate2", typeof(string));

                    // 2) Copy the data, using whatever date format you want
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["ManufactureDate"] != DBNull.Value)
                        {
                            DateOnly newdate = DateOnly.FromDateTime(Convert.ToDateTime(row["ManufactureDate"]));
                            // e.g. "dd/MM/yyyy" or whatever you need
                            row["ManufactureDate2"] = newdate.ToString("dd/MM/yyyy");
                        }
                    }
                }
                if (dt.Columns.Contains("ExpiryDate"))
                {
                    dt.Columns.Add("ExpiryDate2", typeof(string));

                    // 2) Copy the data, using whatever date format you want
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row["ExpiryDate"] != DBNull.Value)
                        {
                            DateOnly newdate = DateOnly.FromDateTime(Convert.ToDateTime(row["ExpiryDate"]));
                            // e.g. "dd/MM/yyyy" or whatever you need
                            row["ExpiryDate2"] = newdate.ToString("dd/MM/yyyy");
                        }
                    }
                }

                // ---------------------------
                // Bind to DataGridView
                // ---------------------------
                dgvProducts.DataSource = dt;
            }
        }
        /// <summary>
        /// Public entry point that re-runs the financial-year load; used by the callbacks that
        /// rebuild this list after the add/edit form.
        /// </summary>
        public void ReloadData()
        {
            LoadProducts();
        }

        /// <summary>
        /// Deletes one manufacture record: it first reverses its stock effects (removes the
        /// produced quantity from the finished product and gives back the raw quantities used),
        /// then deletes the record's child rows and finally the manufacture row itself. The related
        /// rows are read before any change so the delete decisions use the state as it was.
        /// </summary>
        private void DeletePurchase(int Purchaseid)
        {
            // Let's open a connection
            models model = new models();

            string dbPath =models.GetDBpath();
            string connectionString = $"Data Source={dbPath}";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {

                conn.Open();

                // 1) Get the current manufacture record from DB
                var originalManupro = model.ManufactureList(CompanyID.GetValueOrDefault(1), conn)
                                  .FirstOrDefault(p => p.Id == Purchaseid && p.companyid == CompanyID);


                var manutems = model.ManufactureItemsList(CompanyID.GetValueOrDefault(1), conn)
                                 .Where(p => p.ManufactureProcessId == originalManupro.Id && p.companyid == CompanyID).ToList();

                var manuexpense = model.ManufactureExpenseList(CompanyID.GetValueOrDefault(1), conn)
                                 .Where(p => p.ManufactureProcessId == originalManupro.Id && p.companyid == CompanyID).ToList();

                // Batch-stock rows from this record are kept in two groups by transtype:
                // "Manufacture" rows and the one "Produced" row.
                var manustocks = model.BatchstockList(CompanyID.GetValueOrDefault(1), conn)
                                 .Where(p => p.trans_id == originalManupro.Id && p.transtype == "Manufacture" && p.companyid == CompanyID).ToList();


                var manustockproduced = model.BatchstockList(CompanyID.GetValueOrDefault(1), conn)
                 .Where(p => p.trans_id == originalManupro.Id && p.transtype == "Produced" && p.companyid == CompanyID).FirstOrDefault();

                var manucentral = model.ManufactureCExciseList(CompanyID.GetValueOrDefault(1), conn)
                     .Where(p => p.ManufactureProcessId == originalManupro.Id && p.companyid == CompanyID).ToList();


                // The finished product whose stock this manufacture increased.
                product pro = model.ProductList(conn, CompanyID.GetValueOrDefault(1))
                                  .FirstOrDefault(p => p.product_id == originalManupro.ProductItemId && p.companyid == CompanyID);

                if (pro != null)
                {
                    // QuantityProduced is cast to int before decimal, so any fractional part is
                    // dropped: 12.5 produced removes 12 from stock.
                    pro.stock -= (decimal)(int)originalManupro.QuantityProduced;
                    // cost_price is set to zero, not recalculated.
                    pro.cost_price = 0;
                    model.UpdateProduct(pro, conn, CompanyID.GetValueOrDefault(1));
                }

                // Each raw item used gets its quantity added back to that product's stock.
                if (manutems != null)
                {
                    foreach (var tx in manutems)
                    {
                        product item = model.getProductById(tx.PurchaseItemId, conn, CompanyID.GetValueOrDefault(1));
                        if (item != null)
                        {
                            // Live mapping check
                            var map = model.getmapping(tx.Unit, tx.PurchaseItemId, "Product", conn, CompanyID.GetValueOrDefault(1));

                            decimal stocktotal = tx.QuantityUsed;

                            // Convert only if mapping says so
                            if (map != null &&
                                map.BaseUnit != tx.Unit &&
                                map.ConvertedUnit == tx.Unit)
                            {
                                stocktotal = tx.QuantityUsed * map.ConversionFactor;
                            }

                            item.stock += stocktotal;


                            // Each item is saved right away on the same connection, and no
                            // transaction spans these updates and the deletes below.
                            model.UpdateProduct(item, conn, CompanyID.GetValueOrDefault(1));
                        }

                    }
                }


                // Deletetransaction
                SQLiteCommand deleteItemsCmd = new SQLiteCommand(
                          "DELETE FROM manufacturingraws WHERE ManufactureProcessId =@purid and companyid=@comp", conn);
                deleteItemsCmd.Parameters.AddWithValue("@purid", Purchaseid);
                deleteItemsCmd.Parameters.AddWithValue("@comp", CompanyID);
                deleteItemsCmd.ExecuteNonQuery();

                if (manucentral.Count > 0)
                {
                    SQLiteCommand deleteCentralCmd = new SQLiteCommand(
                              "DELETE FROM manufacturingcentralexcises WHERE ManufactureProcessId =@purid and companyid=@comp", conn);
                    deleteCentralCmd.Parameters.AddWithValue("@purid", Purchaseid);
                    deleteCentralCmd.Parameters.AddWithValue("@comp", CompanyID);
                    deleteCentralCmd.ExecuteNonQuery();
                }

                // Removes the batch-stock entry that recorded the produced output.
                if (manustockproduced != null)
                {
                    SQLiteCommand batchdelete = new SQLiteCommand(
                             "Delete from batchstocks where trans_id=@purid and transtype=@type and companyid=@comp", conn);
                    batchdelete.Parameters.AddWithValue("@purid", Purchaseid);
                    batchdelete.Parameters.AddWithValue("@type", "Produced");
                    batchdelete.Parameters.AddWithValue("@comp", CompanyID);
                    batchdelete.ExecuteNonQuery();
                }
                // Removes the batch-stock entries that recorded raw consumption for this
                // manufacture.
                if (manustocks.Count > 0)
                {
                    SQLiteCommand batchdelete = new SQLiteCommand(
                         "Delete from batchstocks where trans_id=@purid and transtype=@type and companyid=@comp", conn);
                    batchdelete.Parameters.AddWithValue("@purid", Purchaseid);
                    batchdelete.Parameters.AddWithValue("@type", "Manufacture");
                    batchdelete.Parameters.AddWithValue("@comp", CompanyID);
                    batchdelete.ExecuteNonQuery();
                }
                if (manuexpense.Count > 0)
                {
                    SQLiteCommand deleteexpCmd = new SQLiteCommand(
                    "Delete from manufacturingexpenses where ManufactureProcessId =@purid and companyid=@comp ", conn);
                    deleteexpCmd.Parameters.AddWithValue("@purid", Purchaseid);
                    deleteexpCmd.Parameters.AddWithValue("@comp", CompanyID);
                    deleteexpCmd.ExecuteNonQuery();
                }

                // The manufacture row is deleted last, after all its child rows.
                SQLiteCommand deletetxCmd = new SQLiteCommand(
                      "Delete from  manufactures  where Id=@purid and companyid=@comp", conn);
                deletetxCmd.Parameters.AddWithValue("@purid", Purchaseid);
                deletetxCmd.Parameters.AddWithValue("@comp", CompanyID);
                deletetxCmd.ExecuteNonQuery();
            }

        }
        /// <summary>
        /// Flattens the view models into a DataTable so the grid can use DataRowView lookups and
        /// RowFilter; every column is created without a type and so is a string column.
        /// </summary>
        private DataTable ConvertToDataTable(List<ManufactureProcessViewModel> sortedTxs)
        {
            DataTable dt = new DataTable();

            // Add columns
            dt.Columns.Add("batchno");
            dt.Columns.Add("QuantityProduced");
            dt.Columns.Add("CostPerUnit");
            dt.Columns.Add("ProductItemId");
            dt.Columns.Add("TotalCost");
            dt.Columns.Add("ManufactureDate");
            dt.Columns.Add("ExpiryDate");
            // Id is included so the click handler can recover the record ID from the bound row.
            dt.Columns.Add("Id");
            dt.Columns.Add("companyid");
            dt.Columns.Add("loginid");

            // Add rows
            foreach (var tx in sortedTxs)
            {
                // Values must follow the column order declared above, because Rows.Add fills
                // columns by position.
                dt.Rows.Add(
                    tx.batchno,
                    tx.QuantityProduced,
                    tx.CostPerUnit,
                    tx.ProductItemId,
                    tx.TotalCost,
                    tx.ManufactureDate,
                    tx.ExpiryDate,
                    tx.Id,
                    tx.companyid,
                    tx.loginid
                );
            }

            return dt;
        }
        /// <summary>
        /// Releases the designer container along with the base control's resources.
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
        /// Creates the component container and sets font-based scaling; all visible controls are
        /// built in InitializeUI.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
