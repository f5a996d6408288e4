/*
 * Shows the current company's products in a read-only grid that can be filtered by name or HSN.
 * Every change to the search text rereads the grid from the database. Adding or editing a product
 * opens `AddEditProductForm`. The Batches button opens a batch details window for that product.
 * The grid is bound to a `DataTable` holding whole `product` rows, which lets the button handler
 * read `product_id` even though that column is never shown.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using FontAwesome.Sharp;
using Velnerio.data;

namespace Velnerio
{
    // Lists the company's products (name or HSN search) and opens AddEditProductForm to add or edit one.
    public class ProductControl : UserControl
    {
        private readonly DataGridView dgvProducts;
        private readonly TextBox textsearch;
        /// <summary>
        /// Read once when the control is built, so the list stays on the company selected at that
        /// moment.
        /// </summary>
        private readonly int CompanyID = SessionData.SelectedCompanyId;

        public ProductControl()
        {
            Dock = DockStyle.Fill;
            BackColor = Color.FromArgb(245, 248, 251);
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 50, Padding = new Padding(8) };
            top.Controls.Add(new Label { Text = "Products", Font = new Font("Arial", 16, FontStyle.Bold), AutoSize = true, Margin = new Padding(5, 8, 20, 0) });
            var btnAdd = new IconButton
            {
                Text = "Add Product", IconChar = IconChar.Plus, IconColor = Color.White, IconSize = 24, AutoSize = true,
                BackColor = Color.FromArgb(0, 123, 255), ForeColor = Color.White, FlatStyle = FlatStyle.Flat
            };
            // The list is reloaded only when the add dialog returns OK.
            btnAdd.Click += (s, e) => { using (var form = new AddEditProductForm()) if (form.ShowDialog() == DialogResult.OK) LoadProducts(); };
            top.Controls.Add(btnAdd);
            textsearch = new TextBox { Width = 220, PlaceholderText = "Search name or HSN...", Margin = new Padding(20, 8, 0, 0) };
            // Each keystroke runs a new query, so the grid filters as the user types.
            textsearch.TextChanged += (s, e) => LoadProducts();
            top.Controls.Add(textsearch);

            dgvProducts = new DataGridView
            {
                Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White
            };
            // Each pair is a header and its data column; the HSN column shows the `sku` field,
            // which the search also matches.
            foreach (var (header, column) in new[] { ("Name", "product_name"), ("HSN", "sku"), ("Category", "Categories"), ("Unit", "Unit"), ("Cost", "cost_price"),
                ("Sale Price", "sale_price"), ("GST %", "GST"), ("Cess %", "cess"), ("Stock", "stock"), ("Reorder", "redl") })
                dgvProducts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, DataPropertyName = column });
            dgvProducts.Columns.Add(new DataGridViewButtonColumn { Name = "editBtn", HeaderText = "", Text = "Edit", UseColumnTextForButtonValue = true });
            dgvProducts.Columns.Add(new DataGridViewButtonColumn { Name = "batchBtn", HeaderText = "", Text = "Batches", UseColumnTextForButtonValue = true });
            dgvProducts.CellContentClick += (s, e) =>
            {
                // A row index of -1 is the header row, and clicks on text cells are ignored.
                if (e.RowIndex < 0 || !(dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)) return;
                // `product_id` comes from the bound `DataRowView`, so this works only while the
                // grid is filled by `LoadProducts`.
                int id = Convert.ToInt32(((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["product_id"]);
                if (dgvProducts.Columns[e.ColumnIndex].Name == "batchBtn")
                {
                    var form = new Form { Text = "Batch Details", StartPosition = FormStartPosition.CenterScreen, Size = new Size(1000, 600) };
                    form.Controls.Add(new Purchase.BatchDetailsControl(id));
                    form.ShowDialog();
                    return;
                }
                // Unlike adding, editing reloads whatever the dialog returns, so changes are
                // always picked up.
                using (var form = new AddEditProductForm(id)) form.ShowDialog();
                LoadProducts();
            };
            // The grid is added before the top bar so docking gives the bar the top edge first,
            // and the Fill grid takes only the space below it.
            Controls.Add(dgvProducts);
            Controls.Add(top);
            LoadProducts();
        }

        private void LoadProducts()
        {
            var dt = new DataTable();
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT * FROM product WHERE companyid = @comp AND (product_name LIKE @s OR sku LIKE @s) ORDER BY product_name", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                // Empty search text becomes "%%", which matches every product of the company;
                // SQLite `LIKE` ignores case for ASCII letters.
                cmd.Parameters.AddWithValue("@s", "%" + textsearch.Text.Trim() + "%");
                new SQLiteDataAdapter(cmd).Fill(dt);
            }
            // Replacing the data source on each reload rebuilds the rows while keeping the
            // hand-made columns, since auto-generation is off.
            dgvProducts.DataSource = dt;
        }
    }
}
