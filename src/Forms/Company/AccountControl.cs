/*
 * Shows the selected company's financial accounts in a read-only grid, with a header, an add
 * button, a search box and an Edit button on each row. The constructor builds the controls and
 * copies the company and login ids from SessionData. It then loads rows from SQLite into a
 * DataTable, and the grid binds to that table through DataPropertyName. Typing in the search box
 * filters that table's default view in memory without querying again. Adding or editing opens
 * AddEditAccountForm modally and then reloads the whole table, replacing the bound DataTable.
 */
using Velnerio.data;
using FontAwesome.Sharp;
using System.Data;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace Velnerio
{
    public class AccountControl : UserControl
    {
        private DataGridView dgvProducts;
        private IconButton btnAdd;
        private int? CompanyID = null;
        private int? LoginID = null;
        private int? YearID = null;
        private TextBox textsearch;
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// The order matters because InitializeUI creates dgvProducts and sets CompanyID, and
        /// LoadProducts needs both.
        /// </summary>
        public AccountControl()
        {
            InitializeComponent();
            InitializeUI();
            LoadProducts();
        }

        private void InitializeUI()
        {
            // Main Layout
            TableLayoutPanel mainPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 2,
                ColumnCount = 1,

            };
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));  // Header
            mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // The grid row takes whatever height is left after the auto-sized header and button
            // rows.
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // Grid
            Controls.Add(mainPanel);

            // ---------------- New Header Section with Icon ----------------
            BackColor = Color.FromArgb(245, 248, 251);

            TableLayoutPanel headerPanel = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,

            };
            headerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            headerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            IconPictureBox icon = new IconPictureBox
            {
                IconChar = IconChar.CircleUser,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Dock = DockStyle.Fill
            };

            Label title = new Label
            {
                Text = "Accounts",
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
            btnAdd = new IconButton
            {
                Text = "Add Account",
                IconChar = IconChar.Plus,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Width = 130,
                Height = 28,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Margin = new Padding(10),
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            // The add handler reloads the grid only when the dialog confirms.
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
                Size = new Size(1000, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = Color.White
            };
            // AutoGenerateColumns is off, so only the columns added below are shown. Extra SQL
            // columns such as account_id stay in the bound table, where the edit handler reads
            // them, but are never displayed.
            mainPanel.Controls.Add(dgvProducts, 0, 2);

            dgvProducts.Columns.Clear();
            // The column is named Edit, and DgvProducts_CellPainting matches that exact name to
            // custom-draw its cells, so renaming one means renaming the other.
            DataGridViewButtonColumn editBtn = new DataGridViewButtonColumn
            {
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action",
                Name = "Edit"
            };
            dgvProducts.Columns.Add(editBtn);


            // ✅ Bind only selected columns
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Account_Name",
                DataPropertyName = "account_name" // SQL column
            });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Account_type",
                DataPropertyName = "account_type" // SQL column
            });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Balance",
                DataPropertyName = "balance" // SQL column
            });
            // Binds to the string column that LoadProducts adds, not to the raw millisecond value
            // in last_updated.
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Last Updated",
                DataPropertyName = "last_updated_display" // SQL column
            });
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "CompanyID",
                DataPropertyName = "companyid",
            });

            // Handlers are attached after the columns exist, so painting and clicks always find
            // the Edit column.
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
        textsearch.TextChanged += txtSearch_TextChanged;
        dgvProducts.CellPainting += DgvProducts_CellPainting;
   
        }
        /// <summary>
        /// Custom-draws only cells of the Edit column. It paints the normal background and border,
        /// fills a blue box inset 2 pixels on each side, and centres white Edit text in it. Header
        /// cells (index -1) and every other column return early and keep the default painting.
        /// </summary>
        private void DgvProducts_CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            string colName = dgvProducts.Columns[e.ColumnIndex].Name;
            string label = "";
            Color fillColor = Color.Gray;




            if (colName == "Edit")
            {
                label = "Edit";
                fillColor = Color.FromArgb(0, 123, 255);
            }
            else
            {
                return;
            }


            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);


            // For a 60 by 24 cell at (100, 40), the box is placed at (102, 42) and sized 56 by 20.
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


            // Setting Handled stops the grid from drawing its default button look over the custom
            // box.
            e.Handled = true;
        }


        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // Skips filtering until a DataTable is bound, so typing before the first load does
            // nothing.
            if (dgvProducts.DataSource is DataTable dt)
            {
                // Doubles single quotes so the text stays inside the quoted LIKE literal. It then
                // wraps [, ], * and % in brackets so RowFilter treats them as literal characters.
                // For example, 50% becomes 50[%], giving the pattern %50[%]%.
                string filter = Regex.Replace(textsearch.Text.Trim().Replace("'", "''"), @"[\[\]\*%]", "[$0]"); // sanitize
                // Balance is converted to a string so the numeric column can be matched with LIKE.
                // An empty box gives the pattern %% on all three columns.
                dt.DefaultView.RowFilter =
                    $"account_name LIKE '%{filter}%' " +
                    $"OR CONVERT(balance, 'System.String') LIKE '%{filter}%' " +
                    $"OR account_type LIKE '%{filter}%'";
            }
        }

        /// <summary>
        /// Reads every financial_accounts row for the current company into a fresh DataTable and
        /// binds it. Because a new table replaces the old one, a filter set earlier does not apply
        /// to the reloaded rows until the search text changes again.
        /// </summary>
        private void LoadProducts()
        {
            DataTable dt = new DataTable();

            string _dbPath = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={_dbPath}"))
            {
                conn.Open();
                // The company id is passed as a parameter rather than joined into the SQL text.
                var cmd = new SQLiteCommand("SELECT * FROM financial_accounts where companyid=@comp ", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                var da = new SQLiteDataAdapter(cmd);
                da.Fill(dt);

                // ✅ Replace UNIX millis column with formatted DateTime
            if (dt.Columns.Contains("last_updated"))
            {
                dt.Columns.Add("last_updated_display", typeof(string));
                foreach (DataRow row in dt.Rows)
                {
                    if (row["last_updated"] != DBNull.Value)
                    {
                        // last_updated holds Unix milliseconds, which DateTimeConverter turns into
                        // a DateTime. The grid then shows it as two-digit day, two-digit month and
                        // four-digit year, separated by slashes.
                        DateTime date = DateTimeConverter.FromUnixMilliseconds(Convert.ToInt64(row["last_updated"]));
                        row["last_updated_display"] = date.ToString("dd/MM/yyyy");
                    }
                }
            }


                // The DataTable is disconnected, so it stays bound and usable after the connection
                // closes at the end of the using block.
                dgvProducts.DataSource = dt;
            }
        }

        /// <summary>
        /// Reloads only when the dialog returns OK, so a cancelled add leaves the grid and its
        /// current filter untouched.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            using (var frm = new AddEditAccountForm())
            {
                if (frm.ShowDialog() == DialogResult.OK) LoadProducts();
            }
        }

        /// <summary>
        /// A click in any button column edits that row. The account_id is read from the bound
        /// DataRowView, because the grid has no column for it. The grid reloads after the dialog
        /// closes, whatever result it returned.
        /// </summary>
        private void DgvProducts_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
            {
                var row = (DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem;
                int id = Convert.ToInt32(row["account_id"]);

                var frm = new AddEditAccountForm(id);
                frm.ShowDialog();
                LoadProducts();
            }
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent, then lets the base UserControl
        /// release its child controls.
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
        /// Creates the components container that Dispose releases and sets font-based scaling. The
        /// constructor calls it before building the layout.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

    }

}
