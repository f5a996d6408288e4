/*
 * Builds a services screen with a header, an add button beside a search box, and a read-only grid
 * filled from the `suppliers` table rows that belong to the company held in SessionData. The
 * constructor builds the controls first and then loads the grid. That order matters because
 * InitializeUI creates the grid and copies the company id that the query needs. Typing in the
 * search box filters the bound table in memory and does not query the database again. Grid buttons
 * open the service edit form or a barcode window. An accepted add dialog, or any closed edit
 * dialog, reloads the whole table. SessionData, at the end, keeps the session's selected company,
 * year and login as static properties.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using FontAwesome.Sharp;

namespace Velnerio;

public class ServiceControl : UserControl
{
    /// <summary>
    /// Bound to the DataTable that LoadProducts builds. Its columns are defined by hand in
    /// InitializeUI rather than generated from the table.
    /// </summary>
    DataGridView dgvProducts;
    Button btnAdd;
    /// <summary>
    /// Both are copied from SessionData in InitializeUI. CompanyID is the value the load query
    /// filters on, and it stays null until that copy runs.
    /// </summary>
    int? CompanyID,LoginID;
    TextBox textsearch;
    private System.ComponentModel.IContainer components;

    public ServiceControl()
    {
        
        // InitializeUI must run before LoadProducts, because it creates dgvProducts and sets
        // CompanyID, and the load uses both.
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
        // The header and button bar take only their natural height, so the percent row below gives
        // every remaining pixel to the grid.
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
            IconChar = FontAwesome.Sharp.IconChar.Servicestack,
            IconColor = Color.FromArgb(0, 123, 255),  // Modern Blue
            IconSize = 24,
            Size = new Size(32, 32),
            Dock = DockStyle.Fill

        };

        var title = new Label
        {
            Text = "Services",
            Font = new Font("Arial", 16, FontStyle.Bold),
            AutoSize = true,
            TextAlign = ContentAlignment.MiddleLeft,
            Anchor = AnchorStyles.Left
        };

        header.Controls.Add(iconPicture, 0, 0);
        header.Controls.Add(title, 1, 0);
        main.Controls.Add(header, 0, 0);
        // The session values are read once, while the control is being built. A company chosen
        // later is only picked up by a newly created control.
        CompanyID = SessionData.SelectedCompanyId;
        LoginID = SessionData.SelectedLoginId;
        // Add Services button
        btnAdd = new FontAwesome.Sharp.IconButton
        {
            Text = "Add Services",
            Width = 130,
            Height = 28,
            IconChar = IconChar.Add,
            IconColor = Color.White,
            IconSize = 24,
            TextImageRelation = TextImageRelation.ImageBeforeText,
            BackColor = Color.FromArgb(0, 123, 255),
            ForeColor = Color.White,
            FlatStyle = FlatStyle.Flat,
            Font = new Font("Segoe UI", 9F, FontStyle.Bold),
            Margin = new Padding(10)
        };
        btnAdd.FlatAppearance.BorderSize = 0;
        btnAdd.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DarkCyan;
        // Opens the add dialog. The grid is reloaded only if that dialog returns OK.
        btnAdd.Click += BtnAdd_Click;

        // Its TextChanged handler, wired at the end of InitializeUI, filters on every keystroke.
        textsearch = new TextBox
        {
            Width = 200,
            Height = 25,
            Margin = new Padding(10),
            PlaceholderText = "Search..."
        };
        // WrapContents off keeps the add button and the search box on one line, left to right.
        var panel = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            AutoSize = true,
            WrapContents = false,
            Dock = DockStyle.Fill,
            Padding = new Padding(0, 0, 0, 0)
        };
        panel.Controls.Add(btnAdd);
        panel.Controls.Add(textsearch);
        main.Controls.Add(panel, 0, 1);

        // 4) DataGridView (bottom)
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
        // AutoGenerateColumns is off, so only the columns added below appear. Each column takes
        // its value from the result column named in its DataPropertyName.
        main.Controls.Add(dgvProducts, 0, 2);


       
        // Edit and barcode button columns
        dgvProducts.Columns.Clear();
        // The names editBtn and barBtn are what DgvProducts_CellPainting and
        // DgvProducts_CellContentClick compare against. Renaming a column means changing those
        // handlers as well.
        var editCol = new DataGridViewButtonColumn
        {
            Name = "editBtn",
            UseColumnTextForButtonValue = true,
            Text = "Edit",
            Width = 60,
            HeaderText="Action"
        };
        dgvProducts.Columns.Add(editCol);
        var barCol = new DataGridViewButtonColumn
        {
            Name = "barBtn",
            UseColumnTextForButtonValue = true,
            Text = "Barcode",
            Width = 60,
            HeaderText = "Action"
        };
        dgvProducts.Columns.Add(barCol);
        // HsnCode, Description, Unit etc. columns below…

        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Service Name",
            DataPropertyName = "service_name"
        });
        // The header reads SAC_CODE, but the cell shows the row's HSNcode field. The search filter
        // also matches on HSNcode.
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "SAC_CODE",
            DataPropertyName = "HSNcode"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Description",
            DataPropertyName = "Description"
        });
        // The price is numeric in the table, which is why the search converts it to text before
        // applying LIKE.
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "CostPrice",
            DataPropertyName = "cost_price"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Unit",
            DataPropertyName = "Unit"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "GST",
            DataPropertyName = "gst"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Categories",
            DataPropertyName = "category"
        });
        dgvProducts.Columns.Add(new DataGridViewTextBoxColumn
        {
            HeaderText = "Cess%",
            DataPropertyName = "cess"
        });
        // Handles clicks on the Edit and Barcode buttons of data rows.
        dgvProducts.CellContentClick += DgvProducts_CellContentClick;
        dgvProducts.VirtualMode = true;

        // **4) Wire up the search box TextChanged event**
        this.textsearch.TextChanged += txtSearch_TextChanged;
        // Replaces the stock rendering of the button columns with flat coloured blocks.
        dgvProducts.CellPainting += DgvProducts_CellPainting;
    }
    /// <summary>
    /// Draws each button cell itself: it picks a label and colour from the column name, lets the
    /// grid paint only the background and border, then fills an inset rectangle and centres white
    /// text on it. Columns whose names match none of the branches fall through to default painting.
    /// </summary>
    private void DgvProducts_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        // Row index -1 is the column header row and column index -1 is the row header. Both keep
        // their default look.
        if (e.RowIndex < 0 || e.ColumnIndex < 0)
            return;

        var colName = dgvProducts.Columns[e.ColumnIndex].Name;
        string text = "";
        Color bg = Color.Gray;

        // match a button column
        if (colName == "editBtn") { text = "Edit"; bg = Color.FromArgb(0, 123, 255); }
        else if (colName == "barBtn") { text = "Barcode"; bg = Color.BlueViolet; }
        else if (colName == "pdfBtn") { text = "PDF"; bg = Color.FromArgb(40, 167, 69); }
        else return;

        
            // The content part is left out here, so the stock button is not drawn under the custom
            // one.
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            
            // The rectangle is inset 2 pixels on each side. For example, a 60×22 cell at (100,50)
            // gives a rectangle at (102,52) that is 56×18.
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

            // Marking the event handled stops the grid from painting over the custom drawing.
            e.Handled = true;
        
    }
    /// <summary>
    /// Filters the already loaded table through its DefaultView, which the bound grid displays, so
    /// no query is run. If the grid has no DataTable bound yet, nothing happens.
    /// </summary>
    private void txtSearch_TextChanged(object sender, EventArgs e)
    {
        var dt = dgvProducts.DataSource as DataTable;
        if (dt != null)
        {
            // Single quotes are doubled so that they stay inside the quoted filter literal. For
            // example, O'Neil becomes O''Neil.
            string searchText = textsearch.Text
                                    .Trim()
                                    .Replace("'", "''");
            // The escaped text is placed between % wildcards in each LIKE, so it matches anywhere
            // in any of the five fields. A match in any one field keeps the row.
            searchText = EscapeLikeWildcards(searchText);

            // 3) Apply multi-column filter on DataView.RowFilter
            dt.DefaultView.RowFilter =
                $"service_name LIKE '%{searchText}%' OR " +
                $"HSNcode LIKE '%{searchText}%' OR " +
                $"category LIKE '%{searchText}%' OR " +
                $"Description LIKE '%{searchText}%'  OR " +
                $"CONVERT(cost_price, 'System.String') LIKE '%{searchText}%'  ";


        }
    }

    /// <summary>
    /// Wraps each of [, ], * and % in brackets so the RowFilter parser reads it as a literal
    /// character. For example, "50%" becomes "50[%]" and "a*b" becomes "a[*]b". All other
    /// characters pass through unchanged.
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
    /// Runs a fresh query for the current company's rows and binds a new table to the grid each
    /// time it is called, replacing the previous table.
    /// </summary>
    private void LoadProducts()
    {
        var dt = new DataTable();
        var _dbPath = Velnerio.data.models.GetDBpath();
        // The using declaration closes the connection when the method returns. The adapter has
        // finished reading by then.
        using var conn = new SQLiteConnection($@"Data Source={_dbPath}");
        conn.Open();

        var cmd = new SQLiteCommand("SELECT * FROM suppliers where companyid=@comp", conn);
        // The company id is passed as a parameter rather than concatenated into the SQL.
        cmd.Parameters.AddWithValue("@comp", CompanyID);
        new SQLiteDataAdapter(cmd).Fill(dt);
       

        // Binding a new table gives a new default view. Any row filter set on the previous table
        // is not carried over.
        dgvProducts.DataSource = dt;
    }

    private void BtnAdd_Click(object sender, EventArgs e)
    {
        using var detail = new AddEditServiceForm();
        // Cancelling the dialog leaves the grid as it is.
        if (detail.ShowDialog() == DialogResult.OK)
            LoadProducts();
    }

    /// <summary>
    /// Reads the clicked row's key before looking at which button was pressed. Because of this,
    /// every button click needs a supplier_id field in the bound row.
    /// </summary>
    private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        // Row -1 is the header, so clicks there are ignored. Text columns are ignored as well.
        if (e.RowIndex >= 0 && dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
        {
            var productId = Convert.ToInt32(
                ((DataRowView)dgvProducts.Rows[e.RowIndex].DataBoundItem)["supplier_id"]);
            
            
            // EDIT
            if(dgvProducts.Columns[e.ColumnIndex].Name == "editBtn")
            {
                // The grid is reloaded after the dialog closes, whatever result it returns.
                var detail = new AddEditServiceForm(productId);
                detail.ShowDialog();
            
                LoadProducts();
            }
           if(dgvProducts.Columns[e.ColumnIndex].Name == "barBtn")
            {
                // The barcode view is hosted in a maximised modal window, so this handler does not
                // return until that window closes.
                var barcode = new Sales.ItemQrCodeControl((int?)productId);
                var form = new Form { Text = "Barcode Print", StartPosition = FormStartPosition.CenterScreen, WindowState = FormWindowState.Maximized, FormBorderStyle = FormBorderStyle.Sizable };
                barcode.Dock = DockStyle.Fill;
                form.Controls.Add(barcode);
                form.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Disposes the components container when called from Dispose(). The base class then disposes
    /// the child controls added in InitializeUI.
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
    /// Creates the container that Dispose releases and scales the layout by font.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.AutoScaleMode = AutoScaleMode.Font;
    }
}
/// <summary>
/// Static values shared by every screen for the current session. A value set anywhere is seen by
/// every control that reads it later.
/// </summary>
public static class SessionData
{
    /// <summary>
    /// Declared as a plain int, so the id copied into CompanyID is never null. If nothing has set
    /// it, it reads as 0.
    /// </summary>
    public static int SelectedCompanyId { get; set; }
    public static int SelectedFinancialYearId { get; set; }
    public static string SelectedCompanyName { get; set; }
    public static int SelectedLoginId { get; set; }
        public static string SelectedLoginName { get; set; }
}
