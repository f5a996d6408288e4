/*
 * Shows a company's units in a read-only grid, with an add button, a per-row Edit button and a
 * live text filter. The constructor builds the controls, then loads from SQLite every units row
 * whose companyid matches the company read from SessionData. The rows are bound to the grid as a
 * DataTable. The search box filters that table's DefaultView without going back to the database.
 * After the add dialog returns OK, or after any edit dialog closes, the whole table is reloaded.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FontAwesome.Sharp;

namespace Velnerio
{
    public class UnitsControl : UserControl
    {
        DataGridView dgvProducts;
        Button btnAdd;
        /// <summary>
        /// Read once from SessionData when the UI is built, so a later change of company is not
        /// seen until a new control is created; LoadProducts uses it as the query parameter.
        /// </summary>
        int? CompanyID;
        int? LoginID;
        TextBox textsearch;
        private System.ComponentModel.IContainer components;

        public UnitsControl()
        {
           
            // InitializeUI must run before LoadProducts, because it creates dgvProducts and sets
            // CompanyID. Without it, binding would hit a null grid, and a null company parameter
            // would match no rows, since companyid = NULL is never true in SQL.
            InitializeComponent();
            InitializeUI();           
            LoadProducts();
        }

        private void InitializeUI()
        {
            var layout = new TableLayoutPanel	
            {
                Dock = DockStyle.Fill,
                RowCount = 2,
                ColumnCount = 1
            };
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Header
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Search / Buttons
            // This percent row takes all remaining height and holds the grid added at row index 2,
            // below the auto-sized header and search rows.
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // Grid
            this.Controls.Add(layout);

            this.BackColor = Color.FromArgb(245, 248, 251);
            var headerLayout = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true
            };
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // Icon PictureBox
            var icon = new FontAwesome.Sharp.IconPictureBox
            {
                IconChar = FontAwesome.Sharp.IconChar.ScaleBalanced,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24, // controls the size of the icon
                Size = new Size(32, 32),
                Dock = DockStyle.Fill
            };
            // Label
            var lblHeader = new Label
            {
                Text = "Units",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left
            };
            headerLayout.Controls.Add(icon, 0, 0);
            headerLayout.Controls.Add(lblHeader, 1, 0);
            layout.Controls.Add(headerLayout, 0, 0);

            var searchLayout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                WrapContents = false,
                Dock = DockStyle.Fill,
                Padding = new Padding(0)
            };
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            // The button uses IconButton so the plus icon can sit before the text.
            btnAdd = new FontAwesome.Sharp.IconButton
            {
                Text = "Add Units",
                Width = 120,
                Height = 28,
                IconChar = FontAwesome.Sharp.IconChar.Plus,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Margin = new Padding(10)
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            btnAdd.Click += BtnAdd_Click;
            // The search box is the only filter input; its TextChanged handler is wired at the end
            // of InitializeUI.
            textsearch = new TextBox
            {
                Width = 200,
                Height = 25,
                Margin = new Padding(10),
                PlaceholderText = "Search..."
            };

            searchLayout.Controls.Add(btnAdd);
            searchLayout.Controls.Add(textsearch);
            layout.Controls.Add(searchLayout, 0, 1); // row = 1, col = 0



            // Grid
            dgvProducts = new DataGridView { Size = new Size(500, 400), ReadOnly = true, AutoGenerateColumns = false,  AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
         ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
         BackgroundColor = Color.White };
            layout.Controls.Add(dgvProducts, 0, 2); // row = 2, col = 0

            dgvProducts.Columns.Clear();
            //Step 1: Add a Button Column (Edit ✏️)
            DataGridViewButtonColumn editButton = new DataGridViewButtonColumn();
            editButton.Text = "Edit"; // button را با حروف Edit پر می‌کند
            // CellPainting matches on this exact name; if it is renamed, the column falls back to
            // default painting.
            editButton.Name = "editBtn";               // برای شناخت کلیک ✅
            editButton.UseColumnTextForButtonValue = true; // وادار می‌کند بجای نمایش Value، متن Text نشان داده شود
            editButton.Width = 60;
            editButton.HeaderText = "Action";
            dgvProducts.Columns.Add(editButton);
            // Step 2: Add the rest of the columns (data fields)
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Unit Name",
                DataPropertyName = "name"
            });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Description",
                DataPropertyName = "description"
            });
         
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;

            textsearch.TextChanged += txtSearch_TextChanged;
            dgvProducts.CellPainting += DgvProducts_CellPainting;
        }
        private void DgvProducts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells (row -1) and row-header cells (column -1) keep default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            string colName = dgvProducts.Columns[e.ColumnIndex].Name;

            string buttonText = "";
            Color buttonColor = Color.Gray;

            if (colName == "editBtn")
            {
                buttonText = "Edit";
                buttonColor = Color.FromArgb(0, 123, 255); // Blue
            }


            else return; // اگر مال دکمه‌ها نبود، با نقاشی کاری نداشته باش

            // پس‌زمینه سلول
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            // محدوده دکمه
            Rectangle buttonRect = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2,
                                                 e.CellBounds.Width - 4, e.CellBounds.Height - 4);

            // رسم دکمه
            using (Brush backgroundBrush = new SolidBrush(buttonColor))
            {
                e.Graphics.FillRectangle(backgroundBrush, buttonRect);
            }
           
            // متن دکمه
            using (Brush textBrush = new SolidBrush(Color.White))
            {
                StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                e.Graphics.DrawString(buttonText, dgvProducts.Font, textBrush, buttonRect, format);
            }

            e.Handled = true; // جلوگیری از نقاشی پیش‌فرض
        }

        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // The filter applies only while the grid is bound to a DataTable; before the first
            // load, nothing happens.
            DataTable dt = dgvProducts.DataSource as DataTable;
            if (dt != null)
            {
                // Single quotes are doubled so they stay inside the quoted RowFilter literal; for
                // example, O'Brien becomes O''Brien.
                string search = textsearch.Text.Trim().Replace("'", "''");
                // Brackets, asterisks and percent signs are each wrapped in brackets so LIKE
                // treats them as literal characters; for example, 50% becomes 50[%].
                search = Regex.Replace(search, @"[\[\]\*%]", "[$0]");
                // The filter lives on this table's DefaultView, so a reload that binds a new table
                // starts unfiltered.
                dt.DefaultView.RowFilter =
                    $"name LIKE '%{search}%' " +
                    $"OR description LIKE '%{search}%'";
            }
        }
        /// <summary>
        /// A new DataTable is filled on each call and replaces the grid's DataSource, so earlier
        /// rows and any view filter are dropped.
        /// </summary>
        private void LoadProducts()
        {
            DataTable dt = new DataTable();
            string dbPath = Velnerio.data.models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={dbPath}"))
            {               
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand($"SELECT * FROM units where companyid=@comp", conn);
                // A parameter is used instead of text interpolation, so the company value never
                // becomes part of the SQL string.
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                da.Fill(dt);
                dgvProducts.DataSource = dt;

            }
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // The dialog is modal and disposed on exit; the grid reloads only when it returns OK.
            using (var addForm = new AddEditUnitsForm())
            {
                if (addForm.ShowDialog() == DialogResult.OK)
                {
                    LoadProducts();
                }
            }
        }
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

            // Clicks on header rows have RowIndex -1 and are ignored. Any button column qualifies,
            // and editBtn is the only one.
            if (e.RowIndex >= 0 && dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
            {
                // The row's id is read from the bound DataRowView, so the units query must return
                // an id column convertible to int.
                var editForm = new AddEditUnitsForm(Convert.ToInt32(((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["id"]));
                editForm.ShowDialog();
                // The grid reloads whatever result the edit dialog returns.
                LoadProducts();

            }
        }

        protected override void Dispose(bool disposing)
        {
            // This is the standard disposal of the components container; child controls are
            // disposed through base.Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the components container that Dispose releases and sets font-based auto-scaling.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
