/*
 * Shows the categories stored in the taxsettings table for the company currently selected in
 * SessionData, in a read-only grid with an Add button and an Edit cell per row. The constructor
 * builds the layout, which also copies the company and login IDs from SessionData, then loads the
 * matching rows into a DataTable bound to the grid. Adding or editing goes through
 * AddEditCategoryForm, and the table is reloaded from the database afterwards.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Velnerio.data;
using System.Drawing;
using System.Data.SQLite;
using FontAwesome.Sharp;
using System.Drawing.Drawing2D;

namespace Velnerio
{
    public class CategoryControl : UserControl
    {
        private DataGridView dgvProducts;

        private Button btnAdd;
        /// <summary>
        /// Copied once from SessionData in InitializeUI; LoadProducts filters on this value, so a
        /// later change of the selected company is not seen by an existing instance.
        /// </summary>
        int? CompanyID;
        int? LoginID;
        private System.ComponentModel.IContainer components;

        public CategoryControl()
        {
            // Order matters: InitializeUI both creates the grid and sets CompanyID, and
            // LoadProducts needs both.
            InitializeComponent();
            InitializeUI();
            LoadProducts();
        }

        private void InitializeUI()
        {
            TableLayoutPanel baseLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 2,
                ColumnCount = 1
            };
            baseLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Header
            baseLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Buttons
            // The Percent row lets the grid take the height left after the header and button rows.
            baseLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F)); // DataGridView

            this.Controls.Add(baseLayout);

            this.BackColor = Color.FromArgb(245, 248, 251);


            TableLayoutPanel topPanel = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true
            };
            topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // Icon
            var icon = new IconPictureBox
            {
                IconChar = IconChar.Tags,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Dock = DockStyle.Fill
            };

            // Label
            Label lblTitle = new Label
            {
                Text = "Category",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left
            };

            topPanel.Controls.Add(icon, 0, 0);
            topPanel.Controls.Add(lblTitle, 1, 0);

            baseLayout.Controls.Add(topPanel, 0, 0);

            // Add Button
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            btnAdd = new IconButton
            {
                Text = "Add Category",
                IconChar = IconChar.Plus,
                IconColor = Color.White,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true,
                Height = 28,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                IconSize = 24,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Margin = new Padding(10)
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            btnAdd.Click += BtnAdd_Click;

            // The flow panel holds only the Add button; this view has no search box.
            FlowLayoutPanel crud = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            crud.Controls.Add(btnAdd);
            baseLayout.Controls.Add(crud, 0, 1);


            // DataGridView
            dgvProducts = new DataGridView
            {
                Size = new Size(400, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = Color.White
            };

            baseLayout.Controls.Add(dgvProducts, 0, 2);

            // With AutoGenerateColumns off, only the Edit button and the tax_name column are
            // shown, even though SELECT * returns every taxsettings column; tax_id still stays in
            // the bound rows for the click handler to read.
            dgvProducts.Columns.Clear(); // clear if needed
            var editBtn = new DataGridViewButtonColumn
            {
                Name = "editBtn",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };

            dgvProducts.Columns.Add(editBtn);

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Category Name", DataPropertyName = "tax_name" });
            

            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
            dgvProducts.CellPainting += DgvProducts_CellPainting;
        }

        /// <summary>
        /// Draws the Edit column as a flat blue rectangle with centred white text, inset 2 pixels
        /// from the cell edges; header cells and all other columns return early and keep the
        /// default painting.
        /// </summary>
        private void DgvProducts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            string columnName = dgvProducts.Columns[e.ColumnIndex].Name;

            string text = "";
            Color bgColor = Color.Gray;

            // Conditional formatting for Edit button
            if (columnName == "editBtn")
            {
                text = "Edit";
                bgColor = Color.FromArgb(0, 123, 255);
            }
                 
            else
                return;

            // Draw default cell
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            // Define button area (inset by 2 pixels)
            Rectangle buttonBounds = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2, e.CellBounds.Width - 4, e.CellBounds.Height - 4);

            // Color background
            using (Brush bgBrush = new SolidBrush(bgColor))
            {
                e.Graphics.FillRectangle(bgBrush, buttonBounds);
            }

            // Draw centered text using GridView's default font
            using (Brush textBrush = new SolidBrush(Color.White))
            {
                var stringFormat = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };

                // Use the grid's font instead of e.CellStyle.Font
                e.Graphics.DrawString(text, dgvProducts.Font, textBrush, buttonBounds, stringFormat);
            }

            // Setting Handled suppresses the grid's own button drawing for this cell.
            e.Handled = true;
        }


        /// <summary>
        /// Selects only rows whose companyid equals the captured CompanyID, passed as a parameter
        /// rather than placed into the SQL text. Each call opens and closes its own connection and
        /// binds a new DataTable.
        /// </summary>
        private void LoadProducts()
        {
            DataTable dt = new DataTable();
            string connectionString = models.GetDBpath();

            using (var conn = new SQLiteConnection($"Data Source={connectionString}"))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT * FROM taxsettings where companyid=@comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                var adapter = new SQLiteDataAdapter(cmd);
                adapter.Fill(dt);
                dgvProducts.DataSource = dt;
            }
        }

        /// <summary>
        /// The grid reloads only when the add dialog returns OK.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            using (var form = new AddEditCategoryForm())
            {
                if (form.ShowDialog() == DialogResult.OK)
                    LoadProducts();
            }
        }

        /// <summary>
        /// Reads tax_id from the clicked row's bound DataRowView and opens the editor with only
        /// that key, not CompanyID. Row -1 (the header) is ignored, and the grid reloads whatever
        /// the dialog returns.
        /// </summary>
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {

                if (dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
                {
                    int id = Convert.ToInt32(((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["tax_id"]);
                    var form = new AddEditCategoryForm(id);
                    form.ShowDialog();
                    LoadProducts();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the components container, so Dispose finds it non-null, and sets font-based
        /// autoscaling.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
