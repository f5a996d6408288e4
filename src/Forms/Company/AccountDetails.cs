/*
 * Lists the selected company's account detail records, each joined to its financial account for
 * the account name. They appear in a read-only, full-row-select grid with an add button, a search
 * box and an Edit button on each row. Construction builds the layout, reads the company and login
 * ids from SessionData, and loads rows from SQLite into a DataTable bound by DataPropertyName.
 * Search filters that table's default view in memory on four columns. Add and Edit open
 * AddEditAcctDetailsForm modally and then reload the whole table, which replaces the bound
 * DataTable.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;
using FontAwesome.Sharp;
using System.Text.RegularExpressions;

namespace Velnerio
{
    public class AccountDetailControl : UserControl
    {
        private DataGridView dgvProducts;
        private Button btnAdd;
        private int? CompanyID = null;
        private int? LoginID = null;
        private TextBox textsearch;
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// InitializeUI must run before LoadProducts, because it creates the grid and sets
        /// CompanyID.
        /// </summary>
        public AccountDetailControl()
        {
            InitializeComponent();
            InitializeUI();
            LoadProducts();
        }

        private void InitializeUI()
        {
            // Main Layout
            var mainPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 3,
                ColumnCount = 1
            };
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));  // Header
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));// Top Panel
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // Grid
            Controls.Add(mainPanel);

            // ---------------- New Header Section with Icon ----------------
            BackColor = Color.FromArgb(245, 248, 251);

            var headerPanel = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,

            };
            headerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            headerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            var icon = new IconPictureBox
            {
                IconChar = IconChar.UserTie,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Dock = DockStyle.Fill
            };

            var title = new Label
            {
                Text = "AccountDetails",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left,
            };

            headerPanel.Controls.Add(icon, 0, 0);
            headerPanel.Controls.Add(title, 1, 0);

            mainPanel.Controls.Add(headerPanel, 0, 0);

            // Top Panel with Add button
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            // AutoSize lets the button widen to fit its longer label instead of using a fixed
            // width.
            btnAdd = new IconButton
            {
                Text = "Add Acct-Details",
                IconChar = IconChar.Plus,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true,
                Height = 28,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Margin = new Padding(10),
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            btnAdd.Click += BtnAdd_Click;

            textsearch = new TextBox
            {
                Width = 200,
                Margin = new Padding(10),
                PlaceholderText = "Search...",

            };

            FlowLayoutPanel topPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                WrapContents = false,
                Dock = DockStyle.Fill,
                Padding = new Padding(0)
            };
            topPanel.Controls.Add(btnAdd);
            topPanel.Controls.Add(textsearch);
            mainPanel.Controls.Add(topPanel, 0, 1);

            // Products DataGridView
            dgvProducts = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false, // ✅ columns handled manually
                AllowUserToAddRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White,
            };
            // AutoGenerateColumns is off, so only the columns added below are shown. Keys such as
            // detail_id remain in the bound table for the edit handler but are not displayed.
            mainPanel.Controls.Add(dgvProducts, 0, 2);


            // ✅ Explicitly define only the columns you want
            dgvProducts.Columns.Clear();

            // Edit button column
            var editBtn = new DataGridViewButtonColumn
            {
                Text = "Edit",
                Name = "editBtn",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };
            // The column is named editBtn, and DgvProducts_CellPainting compares against this
            // name, so the two must change together.
            dgvProducts.Columns.Add(editBtn);

            // Custom product columns
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Account Name", DataPropertyName = "account_name" });
            // Apart from account_name, which the query selects from financial_accounts, each bound
            // column has to come from account_details through p.*.
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "AccountType", DataPropertyName = "account_type" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Company Name", DataPropertyName = "company_name" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Phone", DataPropertyName = "phone_no" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Address", DataPropertyName = "address" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Email", DataPropertyName = "email" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "GSTNo", DataPropertyName = "gst_no" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "AdhaarNo", DataPropertyName = "adhaar_no" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Panno", DataPropertyName = "panno" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "City", DataPropertyName = "City" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "State", DataPropertyName = "State" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "StateCode", DataPropertyName = "StateCode" });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Pincode", DataPropertyName = "Pincode" });


            // Handlers are attached only after every column has been added.
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
        textsearch.TextChanged += txtSearch_TextChanged;
        dgvProducts.CellPainting += DgvProducts_CellPainting;
       
    
             
        }
         /// <summary>
         /// Draws Edit cells as a blue box with centred white Edit text, inset 2 pixels from the
         /// cell edges, over the normal background and border. Header cells and all other columns
         /// return early and are painted normally.
         /// </summary>
         private void DgvProducts_CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            string colName = dgvProducts.Columns[e.ColumnIndex].Name;
            string label = "";
            Color fillColor = Color.Gray;




            if (colName == "editBtn")
            {
                label = "Edit";
                fillColor = Color.FromArgb(0, 123, 255);
            }
            else
            {
                return;
            }


            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);


            // A 60 by 22 cell at (0, 30) gives a box at (2, 32) sized 56 by 18.
            Rectangle rect = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2,
                                           e.CellBounds.Width - 4, e.CellBounds.Height - 4);


            using (Brush brush = new SolidBrush(fillColor))
                e.Graphics.FillRectangle(brush, rect);


            using (Brush textBrush = new SolidBrush(Color.White))
            {
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                e.Graphics.DrawString(label, dgvProducts.Font, textBrush, rect, format);
            }


            // Handled stops the default button rendering from painting over the custom box.
            e.Handled = true;
        }


        /// <summary>
        /// Filters the bound table in memory. It does nothing until LoadProducts has bound a
        /// DataTable.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            if (dgvProducts.DataSource is DataTable dt)
            {
                // Doubling single quotes keeps the typed text inside the quoted LIKE literals
                // built below.
                string filter = textsearch.Text.Trim().Replace("'", "''"); // sanitize
                // Brackets make RowFilter read [, ], * and % literally. For example, a*b becomes
                // a[*]b and is searched as %a[*]b%.
                filter = Regex.Replace(filter, @"[\[\]\*%]", "[$0]");
                // Matches the text anywhere in the account name, account type, company name or
                // phone. Email, GST number, address and the other shown columns are not searched.
                dt.DefaultView.RowFilter = 
                    $"account_name LIKE '%{filter}%' " +
                    $"OR account_type LIKE '%{filter}%' " +
                    $"OR company_name LIKE '%{filter}%' " +
                    $"OR phone_no LIKE '%{filter}%'";
            }
        }

        /// <summary>
        /// Loads the company's account details, each with its account name, into a fresh DataTable
        /// and binds it. The new table replaces the previous one, so an earlier filter is not
        /// applied to it until the search text changes.
        /// </summary>
        private void LoadProducts()
        {
            var dt = new DataTable();

                     string _dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source= {_dbPath}"))
            {
                conn.Open();
                // The inner join keeps only details whose account_id matches a financial_accounts
                // row. @comp is applied to both tables, so a detail and its account must belong to
                // the same company; the one parameter fills both placeholders.
                var cmd = new SQLiteCommand(" SELECT p.*, f.account_name  FROM account_details p INNER JOIN financial_accounts f ON p.account_id = f.account_id where p.companyid=@comp And f.companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                var da = new SQLiteDataAdapter(cmd);
                da.Fill(dt);

                // Binding inside the using block is fine here, because the filled DataTable no
                // longer depends on the connection.
                dgvProducts.DataSource = dt;
            }
        }

        /// <summary>
        /// Reloads only on OK, so a cancelled add keeps the current rows and filter.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            using (var frm = new AddEditAcctDetailsForm())
            {
                if (frm.ShowDialog() == DialogResult.OK) LoadProducts();
            }
        }

        /// <summary>
        /// Any button column triggers an edit of the row's detail_id, read from the bound
        /// DataRowView. The grid reloads after the dialog closes, whatever result it returned.
        /// </summary>
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
            {
                var row = (DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem;
                int id = Convert.ToInt32(row["detail_id"]);

                var frm = new AddEditAcctDetailsForm(id);
                frm.ShowDialog();
                LoadProducts();
            }
        }

        /// <summary>
        /// Releases the container from InitializeComponent before the base UserControl disposes its
        /// child controls.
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
        /// Creates the container that Dispose releases and enables font-based scaling. The
        /// constructor calls it first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
