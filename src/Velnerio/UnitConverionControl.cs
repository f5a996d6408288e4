/*
 * Builds a unit-conversion screen with a header, an add button with a search box, and a read-only
 * grid of the current company's unit conversions. Each row's display name comes from either the
 * product or the services table, depending on the row's type. The constructor creates the controls
 * before loading, because InitializeUI creates the grid and sets the company id the query uses.
 * Searching filters the loaded table in memory. The single Edit button opens the conversion form
 * for the row's Id and reloads the grid afterwards.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using FontAwesome.Sharp;

namespace Velnerio;

public class UnitConversionControl : UserControl
{
    /// <summary>
    /// Bound to the table from LoadProducts, using only the hand-built columns below.
    /// </summary>
    DataGridView dgvProducts;
    Button btnAdd;
    /// <summary>
    /// Copied from SessionData in InitializeUI. CompanyID filters the load query.
    /// </summary>
    int? CompanyID, LoginID;
    TextBox textsearch;
    private System.ComponentModel.IContainer components;

    public UnitConversionControl()
    {
        // The order matters: LoadProducts needs the grid and CompanyID that InitializeUI sets up.
        InitializeComponent();
        InitializeUI();
        LoadProducts();
    }

    private void InitializeUI()
    {
        // 1) Root 2×1 grid
        var main = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            RowCount = 2,
            ColumnCount = 1
        };
        main.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // header
        main.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // buttons
        main.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // grid
        this.Controls.Add(main);

        this.BackColor = System.Drawing.Color.FromArgb(245, 248, 251); // Light Blue Background

        // 2) Header icon + title
        var header = new TableLayoutPanel
        {
            ColumnCount = 2,
            AutoSize = true
        };
        header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));



        var iconPicture = new FontAwesome.Sharp.IconPictureBox
        {
            IconChar = FontAwesome.Sharp.IconChar.Shuffle,
            IconColor = Color.FromArgb(0, 123, 255),  // Modern Blue
            IconSize = 24,
            Size = new Size(32, 32),
            Dock = DockStyle.Fill

        };

        var title = new Label
        {
            Text = "UnitsConversion",
            Font = new Font("Arial", 16, FontStyle.Bold),
            AutoSize = true,
            TextAlign = ContentAlignment.MiddleLeft,
            Anchor = AnchorStyles.Left
        };

        header.Controls.Add(iconPicture, 0, 0);
        header.Controls.Add(title, 1, 0);
        main.Controls.Add(header, 0, 0);
        // The session ids are read once, when the control is built.
        CompanyID = SessionData.SelectedCompanyId;
        LoginID = SessionData.SelectedLoginId;
        // Add UnitConversion button
        btnAdd = new FontAwesome.Sharp.IconButton
        {
            Text = "Add UnitConversion",
            AutoSize = true,
            Height = 28,
            IconChar = IconChar.Add,
            IconColor = Color.White,
            IconSize = 24,
            TextImageRelation = TextImageRelation.ImageBeforeText,
            BackColor = Color.FromArgb(0, 123, 255),

            Font = new Font("Segoe UI", 9F, style: FontStyle.Bold),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat,
            Margin = new Padding(10)
        };
        btnAdd.FlatAppearance.BorderSize = 0;
        btnAdd.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkCyan;
        // Reloads the grid only when the add dialog returns OK.
        btnAdd.Click += BtnAdd_Click;

        textsearch = new TextBox
        {
            Width = 200,
            Height = 25,
            Margin = new Padding(10),
            PlaceholderText = "Search..."
        };
        // WrapContents off keeps the add button and the search box side by side.
        var panel = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            AutoSize = true,
            WrapContents = false,
            Dock = DockStyle.Fill,
            Padding = new Padding(0,0,0,0)
        };
        panel.Controls.Add(btnAdd);
        panel.Controls.Add(textsearch);
        main.Controls.Add(panel, 0, 1);

        // 4) DataGridView (bottom)
        dgvProducts = new DataGridView
        {
            Size = new Size(800, 400),
            ReadOnly = true,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
            BackgroundColor = Color.White
        };
        // AutoGenerateColumns is off, so the grid shows only the columns added here, each mapped
        // by DataPropertyName to a field of the query result.
        main.Controls.Add(dgvProducts, 0, 2);


       
        // Edit button column
        dgvProducts.Columns.Clear();
        // editBtn is the name that DgvProducts_CellPainting matches to draw the blue Edit block.
        var editCol = new DataGridViewButtonColumn
        {
            Name = "editBtn",
            UseColumnTextForButtonValue = true,
            Text = "Edit",
            Width = 60,
            HeaderText = "Action"
        };
        dgvProducts.Columns.Add(editCol);
        // ——— custom columns ———————————————————————————
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Item_Name",
            DataPropertyName = "name"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "BaseUnit",
            DataPropertyName = "BaseUnit"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "ConvertedUnit",
            DataPropertyName = "ConvertedUnit"
        });
        // Searching does not cover this numeric column. Only name, BaseUnit, type and
        // ConvertedUnit are filtered on.
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "ConversionFactor",
            DataPropertyName = "ConversionFactor"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Type",
            DataPropertyName = "type"
        });
        
        // Any button column click on a data row opens the edit form for that row.
        dgvProducts.CellContentClick += DgvProducts_CellContentClick;
    
        // **4) Wire up the search box TextChanged event**
        this.textsearch.TextChanged += txtSearch_TextChanged;
        dgvProducts.CellPainting += DgvProducts_CellPainting;
    }
    /// <summary>
    /// Paints the Edit column as a blue block with centred white text and leaves every other column
    /// to default painting.
    /// </summary>
    private void DgvProducts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        // Header row and row-header cells (index -1) keep the grid's normal painting.
        if (e.RowIndex < 0 || e.ColumnIndex < 0)
            return;

        var colName = dgvProducts.Columns[e.ColumnIndex].Name;
        string text = "";
        Color bg = Color.Gray;

        // match the button column
       
        if (colName == "editBtn") { text = "Edit"; bg = Color.FromArgb(0, 123, 255); }
        else return;

        
            // Only the background and border are painted by the grid, so no stock button shows
            // beneath the custom one.
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            
            // The rectangle is inset by 2 pixels on each side. A 60×24 cell becomes a 56×20 block.
            Rectangle br = new Rectangle(
                e.CellBounds.X + 2,
                e.CellBounds.Y + 2,
                e.CellBounds.Width - 4,
                e.CellBounds.Height - 4);

            using (Brush bgBrush = new SolidBrush(bg))
            {
                e.Graphics.FillRectangle(bgBrush, br);
            }

            // draw centered white text
            using (Brush textBrush = new SolidBrush(Color.White))
            {
                var fmt = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                e.Graphics.DrawString(text, dgvProducts.Font, textBrush, br, fmt);
            }

            // Marking the event handled keeps the grid from drawing over this cell.
            e.Handled = true;
        
    }

    /// <summary>
    /// Filters the bound table's default view in memory. It does nothing if no DataTable is bound.
    /// </summary>
    private void txtSearch_TextChanged(object sender, EventArgs e)
    {
        var dt = dgvProducts.DataSource as DataTable;
        if (dt != null)
        {
            // Doubling a quote keeps user text inside the filter's quoted literal. For example,
            // it's becomes it''s.
            string searchText = textsearch.Text
                                    .Trim()
                                    .Replace("'", "''");
            // The escaped text is matched anywhere in any of the four fields. Matching one field
            // is enough to keep a row.
            searchText = EscapeLikeWildcards(searchText);

            // 3) Apply multi-column filter on DataView.RowFilter
            dt.DefaultView.RowFilter =

                $"name LIKE '%{searchText}%' " +
                $"OR BaseUnit LIKE '%{searchText}%' " +
                $"OR type LIKE '%{searchText}%' " +
                $"OR ConvertedUnit LIKE '%{searchText}%'";
        }
    }

    /// <summary>
    /// Puts each of [, ], * and % inside brackets so the filter treats it literally. For example,
    /// "2*3" becomes "2[*]3".
    /// </summary>
    private static string EscapeLikeWildcards(string value)
    {
        var sb = new System.Text.StringBuilder();
        foreach (char ch in value)
        {
            if (ch == '[' || ch == ']' || ch == '*' || ch == '%')
                sb.Append('[').Append(ch).Append(']');
            else
                sb.Append(ch);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Queries the current company's conversions into a new table and binds it, replacing the
    /// previous table.
    /// </summary>
    private void LoadProducts()
    {
        var dt = new DataTable();
        var _dbPath = Velnerio.data.models.GetDBpath();
        using var conn = new SQLiteConnection($@"Data Source={_dbPath}");
        conn.Open();

        // The CASE picks the display name from product when type is 'Product' and from suppliers
        // when type is 'Services'. Any other type gives an empty name. The result is aliased as
        // name, which the Item_Name column binds to.
        var cmd = new SQLiteCommand(@"SELECT uc.Id,uc.Productid,uc.type,
CASE 
    WHEN uc.type = 'Product' THEN (
        SELECT p.product_name FROM product p WHERE p.product_id = uc.Productid
    )
    WHEN uc.type = 'Services' THEN (
        SELECT s.service_name FROM suppliers s WHERE s.supplier_id = uc.Productid
    )
    ELSE ''
END as name,uc.BaseUnit,uc.ConvertedUnit,uc.ConversionFactor FROM unitconversions uc 
Where uc.companyid =@comp ", conn);
        // The company id goes in as a parameter, not as text in the SQL.
        cmd.Parameters.AddWithValue("@comp", CompanyID);
        new SQLiteDataAdapter(cmd).Fill(dt);

        // Binding a new table gives a new default view, so any filter set on the previous one is
        // not carried over.
        dgvProducts.DataSource = dt;
    }

    private void BtnAdd_Click(object sender, EventArgs e)
    {
        // The using declaration disposes the dialog once this handler returns.
        using var detail = new AddEditUnitConverForm();
        if (detail.ShowDialog() == DialogResult.OK)
            LoadProducts();
    }

    private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        // Clicks on the header row or on text columns are ignored.
        if (e.RowIndex >= 0 && dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
        {
            // The row's Id field is the key passed to the edit form.
            var productId = Convert.ToInt32(
                ((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["Id"]);


            // EDIT
            var detail = new AddEditUnitConverForm(productId);
            detail.ShowDialog();
            // The grid is reloaded after the edit form closes, whatever result it returns.
            LoadProducts();

        }
    }

    /// <summary>
    /// Disposes the components container when disposing is true. The base class releases the child
    /// controls.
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
    /// Creates the container that Dispose releases and sets font-based scaling.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.AutoScaleMode = AutoScaleMode.Font;
    }
}
