/*
 * Shows company owner records in a read-only grid with a search box and an Add button, all built
 * in code at construction. The constructor builds the layout, then loads every row of the
 * ownerinformation table from the SQLite database into a DataTable bound to the grid. Typing in
 * the search box filters that table's default view on owner name, company name and phone. The Add
 * button and each row's Edit cell open AddEditCompanyForm, and afterwards the table is reloaded
 * from the database so the grid shows any changes.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using Velnerio.data;
using Guna.UI2.WinForms;
using System.Drawing.Drawing2D;
using FontAwesome.Sharp;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Velnerio
{
    public class CompanyControl : UserControl
    {
        /// <summary>
        /// Created in InitializeUI and read by every handler; LoadProducts replaces its DataSource
        /// with a fresh DataTable on each load.
        /// </summary>
        private DataGridView dgvProducts;
        private Button btnAdd;
        private Guna2TextBox textsearch;
        /// <summary>
        /// Not assigned anywhere in this class, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public CompanyControl()
        {
            // InitializeUI must run before LoadProducts because LoadProducts binds to the grid
            // created there; reversing them would dereference a null dgvProducts.
            InitializeComponent();
            InitializeUI();
            LoadProducts();
        }

        /// <summary>
        /// Attached to Load in InitializeComponent but empty; all setup happens in the constructor.
        /// </summary>
        private void CompanyControl_Load(object sender, EventArgs e)
        {

        }

            private void InitializeUI()
        {
            TableLayoutPanel baseLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 3,
                ColumnCount = 1
            };
            // The first two rows size to their content (the title, then the button and search
            // box), and the last takes 100 percent of the remaining height so the grid fills the
            // rest of the control.
            baseLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            baseLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));     
            baseLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));   
            
            this.Controls.Add(baseLayout);

            this.BackColor = Color.FromArgb(245, 248, 251);


            TableLayoutPanel topPanel = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true
            };
            // Two auto-sized columns place the icon directly beside the title.
            topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            topPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // Icon
            var icon = new IconPictureBox
            {
                IconChar = IconChar.BuildingCircleCheck,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32,32),
                Dock = DockStyle.Fill
            };

            // Label
            Label lblTitle = new Label
            {
                Text = "Companies",
                Font = new Font("Arial", 16, FontStyle.Bold),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left
            };

            topPanel.Controls.Add(icon, 0, 0);
            topPanel.Controls.Add(lblTitle, 1, 0);

            baseLayout.Controls.Add(topPanel, 0, 0);

            // Add Button + Search
            btnAdd = new IconButton
            {
                Text = "Add Company",
                IconChar = IconChar.Plus ,
                IconColor = Color.White,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true,
                Height = 28,
                BackColor = Color.FromArgb(0,123,255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                IconSize = 24,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Margin = new Padding(10)
            };
            // Without a border the button shows only its blue fill, turning dark cyan on hover.
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
            btnAdd.Click += BtnAdd_Click;



            textsearch = new Guna2TextBox
            {
                Width = 200,
                Height = 25,
                Margin = new Padding(10),
                PlaceholderText = "Search..."
            };

            // WrapContents false keeps the search box on the same row as the button even when the
            // control is narrow.
            FlowLayoutPanel crud = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                WrapContents = false,
                Dock = DockStyle.Fill,
                Padding = new Padding(0),
            
            };
            crud.Controls.Add(btnAdd);
            crud.Controls.Add(textsearch);
            baseLayout.Controls.Add(crud, 0, 1);


            // DataGridView
            dgvProducts = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White
            };

            baseLayout.Controls.Add(dgvProducts, 0, 2);

            // Columns are declared explicitly because AutoGenerateColumns is off; each
            // DataPropertyName must match a column name returned by the SELECT * in LoadProducts,
            // or that column stays empty.
            dgvProducts.Columns.Clear();
            // This is the grid's only button column, so both the click handler's type test and the
            // painter's name test pick out this column.
            var editBtn = new DataGridViewButtonColumn
            {
                Name = "editBtn",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Width = 60,
                HeaderText = "Action"
            };

            dgvProducts.Columns.Add(editBtn);
            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Owner Name", DataPropertyName = "OwnerName" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "CompanyName", DataPropertyName = "CompanyName" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Address", DataPropertyName = "Address" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Phone", DataPropertyName = "Phoneno" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Email", DataPropertyName = "email" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "GST-No", DataPropertyName = "GSTno" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Aadhaar-No", DataPropertyName = "Adhaarno" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Pan-No", DataPropertyName = "PanNo" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "BankName", DataPropertyName = "Bankname" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Account-No", DataPropertyName = "AccNo" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "IFSC-Code", DataPropertyName = "IFSCcode" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Category", DataPropertyName = "Work" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "BillType", DataPropertyName = "BillType" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Allow", DataPropertyName = "AllowNegative" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "City", DataPropertyName = "City" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "State", DataPropertyName = "State" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "StateCode", DataPropertyName = "StateCode" });

            dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
            { HeaderText = "Pincode", DataPropertyName = "Pincode" });

            // Events
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
            // The filter is rebuilt on every keystroke against whatever table is currently bound.
            textsearch.TextChanged += new EventHandler(txtSearch_TextChanged);
            dgvProducts.CellPainting += DgvProducts_CellPainting;
        }

        /// <summary>
        /// Replaces the stock button look in the Edit column with a flat blue rectangle. Header
        /// cells (row or column index -1) and every other column return early and paint normally.
        /// For an Edit cell it paints only the background and border, fills a rectangle inset 2
        /// pixels on each side (a 60 by 22 cell gets a 56 by 18 fill at offset 2,2), then centres
        /// white "Edit" text in the grid's font.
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

            // Marking the event handled stops the grid from drawing its default button over the
            // custom one.
            e.Handled = true;
        }
        /// <summary>
        /// Builds a DataView RowFilter expression from the trimmed search text. Single quotes are
        /// doubled so they cannot end the string literal, and each of [, ], * and % is wrapped in
        /// brackets so LIKE matches it literally; for example O'Neil 50% becomes O''Neil 50[%]. An
        /// empty box still produces a filter whose patterns are just %%. Nothing happens until the
        /// grid is bound to a DataTable.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            DataTable dt = dgvProducts.DataSource as DataTable;
            if (dt != null)
            {
                string searchText = textsearch.Text.Trim().Replace("'", "''"); // escape single quotes
                searchText = Regex.Replace(searchText, @"[\[\]\*%]", "[$0]");
                dt.DefaultView.RowFilter =
                    $"OwnerName LIKE '%{searchText}%' " +
                    $"OR CompanyName LIKE '%{searchText}%' " +
                    $"OR Phoneno LIKE '%{searchText}%'";
            }
        }
        /// <summary>
        /// Opens a new connection on each call, fills a fresh DataTable with every ownerinformation
        /// row and binds it; the connection closes when the using block ends, while the filled
        /// table stays bound in memory.
        /// </summary>
        private void LoadProducts()
        {
            DataTable dt = new DataTable();
            string connectionString = models.GetDBpath();

            using (var conn = new SQLiteConnection($"Data Source= {connectionString}"))
            {
                conn.Open();
                var adapter = new SQLiteDataAdapter("SELECT * FROM ownerinformation", conn);
                adapter.Fill(dt);
                dgvProducts.DataSource = dt;
            }
        }

        /// <summary>
        /// Reloads only when the dialog returns OK, so a cancelled add leaves the grid as it is.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            using (var form = new AddEditCompanyForm())
            {
                if (form.ShowDialog() == DialogResult.OK)
                    LoadProducts();
            }
        }

        /// <summary>
        /// Opens the editor for the clicked row's ID value, read from the bound DataRowView, so
        /// ownerinformation must supply an ID column. Header clicks (row -1) are ignored. The grid
        /// reloads after the dialog closes, whatever its result.
        /// </summary>
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {

                if (dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
                {
                    int id = Convert.ToInt32(((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["ID"]);
                    var form = new AddEditCompanyForm(id);
                    form.ShowDialog();
                    LoadProducts();
                }
            }

        }

        /// <summary>
        /// components is disposed only when non-null, which never holds in this class.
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
        /// Sets font-based autoscaling and hooks the empty Load handler; no child controls are
        /// created here.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "CompanyControl";
            this.Load += new EventHandler(CompanyControl_Load);
            this.ResumeLayout(false);
        }
        
    }
}
