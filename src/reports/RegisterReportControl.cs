/*
 * Shows one document kind's register for a date range. Register queries the kind's table with SQL
 * built from the kind's table and column names, joins the party's account name, derives the
 * taxable amount and turns the stored millisecond dates into dd/MM/yyyy text. ShowRegister binds
 * that table, hides the ID, appends an Edit button column and sums the amounts into the label.
 * Edit opens the screen that the open factory builds, modally, and reloads the register once it
 * closes. The small subclasses at the end each fix a kind and its edit screen.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.purchases;
using Velnerio.returns;
using Velnerio.Sales;

namespace Velnerio.reports
{
    // A register: the documents of one kind in a period, with their totals; Edit opens a document in its own screen.
    public class RegisterReportControl : UserControl
    {
        private readonly InvoiceKind kind;
        /// <summary>
        /// Builds the edit screen from a callback that closes its host form and the ID of the
        /// document to open.
        /// </summary>
        private readonly Func<Action, int, InvoiceControl> open;
        private readonly DateTimePicker dtpFrom, dtpTo;
        private readonly DataGridView dgvRegister;
        private readonly Label lblTotals;
        private readonly int CompanyID = SessionData.SelectedCompanyId;

        public RegisterReportControl(InvoiceKind kind, Func<Action, int, InvoiceControl> open)
        {
            this.kind = kind;
            this.open = open;
            Dock = DockStyle.Fill;
            BackColor = Color.FromArgb(245, 248, 251);
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 50, Padding = new Padding(8) };
            top.Controls.Add(new Label { Text = kind.Title + " Register", Font = new Font("Arial", 16, FontStyle.Bold), AutoSize = true, Margin = new Padding(5, 8, 20, 0) });
            dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 120, Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1) };
            // Without a Value the picker starts at the current date and time; Register uses only
            // the date part.
            dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 120 };
            var btnShow = new Button { Text = "Show", Width = 90, Height = 28, BackColor = Color.FromArgb(0, 123, 255), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            btnShow.Click += (s, e) => ShowRegister();
            top.Controls.AddRange(new Control[] { new Label { Text = "From", AutoSize = true, Margin = new Padding(5, 10, 0, 0) }, dtpFrom, new Label { Text = "To", AutoSize = true, Margin = new Padding(5, 10, 0, 0) }, dtpTo, btnShow });
            dgvRegister = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White };
            dgvRegister.CellContentClick += (s, e) =>
            {
                // Header clicks arrive with row index -1 and are ignored, as are clicks outside
                // the Edit column.
                if (e.RowIndex < 0 || dgvRegister.Columns[e.ColumnIndex].Name != "editBtn") return;
                var form = new Form { Text = kind.Title, StartPosition = FormStartPosition.CenterScreen, WindowState = FormWindowState.Maximized };
                var screen = open(() => form.Close(), Convert.ToInt32(((DataRowView)dgvRegister.Rows[e.RowIndex].DataBoundItem)["ID"]));
                form.Controls.Add(screen);
                form.ShowDialog();
                // ShowDialog blocks until the form closes, so the reload picks up whatever the
                // edit saved.
                ShowRegister();
            };
            lblTotals = new Label { Dock = DockStyle.Bottom, Height = 30, Font = new Font("Segoe UI", 10, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            Controls.Add(dgvRegister);
            Controls.Add(lblTotals);
            Controls.Add(top);
            ShowRegister();
        }

        // The documents dated between the two days, oldest first.
        public DataTable Register(DateOnly start, DateOnly end)
        {
            var table = new DataTable();
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                // Only the company and the dates are parameters; the table and column names are
                // spliced in from kind. Taxable is the total less GST and cess, so 1180 with 180
                // GST and no cess gives 1000. The LEFT JOIN keeps a document whose account is
                // missing, with an empty party.
                var cmd = new SQLiteCommand($@"SELECT d.{kind.IdColumn} AS ID, d.serialnumber AS Number, d.{kind.DateColumn} AS DateMs, f.account_name AS Party,
                    d.{kind.AmountColumn} - d.gst_amount - d.cess_amount AS Taxable, d.gst_amount AS GST, d.cess_amount AS Cess, d.{kind.AmountColumn} AS Total
                    FROM {kind.Table} d LEFT JOIN financial_accounts f ON f.account_id = d.account_id
                    WHERE d.companyid = @comp AND d.{kind.DateColumn} BETWEEN @start AND @end ORDER BY d.{kind.DateColumn}, d.serialnumber", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                // Dates are stored as Unix milliseconds, so the range runs from midnight of the
                // start day to the last tick of the end day, and BETWEEN includes both; 1 to 31
                // March takes every document of 31 March.
                cmd.Parameters.AddWithValue("@start", DateTimeConverter.ToUnixMilliseconds(start.ToDateTime(TimeOnly.MinValue)));
                cmd.Parameters.AddWithValue("@end", DateTimeConverter.ToUnixMilliseconds(end.ToDateTime(TimeOnly.MaxValue)));
                new SQLiteDataAdapter(cmd).Fill(table);
            }
            // The new text column replaces DateMs; after the removal it sits last, and SetOrdinal
            // moves it to index 2, giving ID, Number, Date, Party, Taxable, GST, Cess, Total.
            table.Columns.Add("Date");
            foreach (DataRow row in table.Rows) row["Date"] = DateTimeConverter.FromUnixMilliseconds(Convert.ToInt64(row["DateMs"])).ToString("dd/MM/yyyy");
            table.Columns.Remove("DateMs");
            table.Columns["Date"].SetOrdinal(2);
            return table;
        }

        private void ShowRegister()
        {
            var table = Register(DateOnly.FromDateTime(dtpFrom.Value), DateOnly.FromDateTime(dtpTo.Value));
            // Clearing first drops the Edit column of the previous load, which would otherwise be
            // added a second time.
            dgvRegister.Columns.Clear();
            dgvRegister.DataSource = table;
            dgvRegister.Columns["ID"].Visible = false;
            dgvRegister.Columns.Add(new DataGridViewButtonColumn { Name = "editBtn", HeaderText = "", Text = "Edit", UseColumnTextForButtonValue = true });
            // An empty table gives zero for each sum and a count of 0 documents.
            decimal Sum(string c) => table.AsEnumerable().Sum(r => Convert.ToDecimal(r[c]));
            lblTotals.Text = $"{table.Rows.Count} documents    Taxable {Sum("Taxable"):N2}    GST {Sum("GST"):N2}    Cess {Sum("Cess"):N2}    Total {Sum("Total"):N2}   ";
        }
    }

    /// <summary>
    /// Each register pairs a kind with its edit screen; the factory passes the close callback and
    /// the row's ID on to that screen's constructor.
    /// </summary>
    public class SalesReportControl : RegisterReportControl
    {
        public SalesReportControl() : base(new SalesKind(), (close, id) => new AddSalesControl(null, close, id)) { }
    }

    public class PurchaseReportControl : RegisterReportControl
    {
        public PurchaseReportControl() : base(new PurchaseKind(), (close, id) => new AddPurchaseControl(null, close, id)) { }
    }

    public class SalesReturnReportControl : RegisterReportControl
    {
        public SalesReturnReportControl() : base(new SalesReturnKind(), (close, id) => new AddSalesReturnControl(null, close, id)) { }
    }

    public class PurchaseReturnReportControl : RegisterReportControl
    {
        public PurchaseReturnReportControl() : base(new PurchaseReturnKind(), (close, id) => new AddPurchaseReturnControl(null, close, id)) { }
    }

    public class ServiceReportControl : RegisterReportControl
    {
        public ServiceReportControl() : base(new ServiceSaleKind(), (close, id) => new AddSaleServiceControl(null, close, id)) { }
    }
}
