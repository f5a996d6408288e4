/*
 * A month picker drives a read-only grid of the company's GST documents, and two buttons write the
 * GSTR-1 JSON and Excel files for that month. Choosing a month reloads the grid through
 * LoadDocuments, which calls the overridable Documents and appends a totals row. The buttons go
 * through Run, which opens a connection and shows any exception in a message box. Subclasses
 * change the output by overriding CreateJson, ExcelSheets and Documents, and the files land in the
 * company folder, named by the control's type and the period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using ClosedXML.Excel;
using Velnerio.data;

namespace Velnerio.gst
{
    // GSTR-1 for goods: the month's GST documents (each opening its screen for edit), the return's JSON and its Excel.
    public partial class ReturnGSTControl : UserControl
    {
        private readonly Panel _parentPanel;
        private readonly DataGridView dgvProducts;
        private readonly DateTimePicker dtpMonth;
        /// <summary>
        /// Read once when the control is built; switching the session's company later does not
        /// change it.
        /// </summary>
        protected readonly int CompanyID = SessionData.SelectedCompanyId;

        public ReturnGSTControl(Panel parentPanel) : this(parentPanel, "GSTR-1 Goods") { }

        /// <summary>
        /// LoadDocuments runs at the end of this constructor, so a subclass's Documents override
        /// already runs during base construction.
        /// </summary>
        protected ReturnGSTControl(Panel parentPanel, string title)
        {
            _parentPanel = parentPanel;
            Dock = DockStyle.Fill;
            BackColor = Color.FromArgb(245, 248, 251);
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 50, Padding = new Padding(8) };
            top.Controls.Add(new Label { Text = title, Font = new Font("Arial", 16, FontStyle.Bold), AutoSize = true, Margin = new Padding(5, 8, 20, 0) });
            // Only month and year are shown, stepped with up-down arrows; Period ignores the day.
            dtpMonth = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "MMMM yyyy", ShowUpDown = true, Width = 150, Margin = new Padding(5, 8, 5, 0) };
            dtpMonth.ValueChanged += (s, e) => LoadDocuments();
            top.Controls.Add(dtpMonth);
            // Each button wraps its step in Run, so the step gets an open connection and its
            // errors become a message box.
            foreach (var (text, action) in new (string, Action)[] { ("JSON", () => Run(CreateJson)), ("Excel", () => Run(CreateExcel)) })
            {
                var button = new Button { Text = text, Width = 90, Height = 30, BackColor = Color.FromArgb(0, 123, 255), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                button.Click += (s, e) => action();
                top.Controls.Add(button);
            }
            dgvProducts = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White };
            dgvProducts.CellContentClick += DgvProducts_CellContentClick;
            dgvProducts.CellFormatting += dgvProducts_CellFormatting;
            // The grid is added before the top bar so that Fill docking leaves room for the
            // Top-docked bar.
            Controls.Add(dgvProducts);
            Controls.Add(top);
            LoadDocuments();
        }

        // The first and last day of the chosen month, as Unix milliseconds.
        protected (long Start, long End, DateTime Month) Period()
        {
            // Example: March 2024 gives a start of 1 Mar 00:00:00.000 and an end of 31 Mar
            // 23:59:59.999, local time.
            var month = new DateTime(dtpMonth.Value.Year, dtpMonth.Value.Month, 1);
            return (DateTimeConverter.ToUnixMilliseconds(month), DateTimeConverter.ToUnixMilliseconds(month.AddMonths(1).AddMilliseconds(-1)), month);
        }

        /// <summary>
        /// Setting the picker fires ValueChanged when the value differs, which reloads the grid.
        /// </summary>
        public void SetMonth(DateTime month) => dtpMonth.Value = month;

        /// <summary>
        /// The connection is closed whether the action returns or throws; an exception is shown as
        /// a message and not rethrown.
        /// </summary>
        private void Run(Action<SQLiteConnection> action)
        {
            try
            {
                using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
                {
                    conn.Open();
                    action(conn);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "GSTR-1", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected virtual void CreateJson(SQLiteConnection conn)
        {
            var (start, end, month) = Period();
            CreateJsonfile(CompanyID, start, end, conn, month);
        }

        // The return's JSON, written beside the company's reports; the user is told where.
        private void SaveGSTRJson(GSTJson gstJson) => SaveGSTRJsonFile(gstJson);

        protected void SaveGSTRJsonFile(GSTJson gstJson)
        {
            string path = ReturnFile(gstJson.fp, "json");
            // Overwrites any earlier file for the same screen and period, writing the JSON
            // indented.
            File.WriteAllText(path, JsonSerializer.Serialize(gstJson, new JsonSerializerOptions { WriteIndented = true }));
            MessageBox.Show("GSTR-1 JSON saved at:\n" + path, "GSTR-1", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The file name carries the runtime type. Goods and services returns for March 2024 become
        /// ReturnGSTControl_GSTR1_032024.json and ReturnGST2Control_GSTR1_032024.json in the
        /// company folder.
        /// </summary>
        protected string ReturnFile(string fp, string extension) =>
            Path.Combine(Path.GetDirectoryName(models.GetPDFPath(CompanyID)), $"{GetType().Name}_GSTR1_{fp}.{extension}");

        // The sheets of the Excel workbook, each a list of rows.
        protected virtual IEnumerable<(string Sheet, IEnumerable<object> Rows)> ExcelSheets(SQLiteConnection conn, long start, long end)
        {
            // The credit-note sheets take dates, so the range is turned back into local dates; the
            // other sheets take the milliseconds.
            var from = DateOnly.FromDateTime(DateTimeConverter.FromUnixMilliseconds(start));
            var to = DateOnly.FromDateTime(DateTimeConverter.FromUnixMilliseconds(end));
            yield return ("b2b", models.getB2BExcelData(conn, CompanyID, start, end));
            yield return ("b2cl", models.getB2CLExcelData(conn, CompanyID, start, end));
            yield return ("b2cs", models.getB2CSExcelData(conn, CompanyID, start, end));
            yield return ("cdnr", GetCDNRData(CompanyID, from, to));
            yield return ("cdnur", GetCDNURData(CompanyID, from, to));
            yield return ("hsn", models.getHSNEXCEL(conn, CompanyID, start, end));
        }

        private void CreateExcel(SQLiteConnection conn)
        {
            var (start, end, month) = Period();
            // Saved as .xlsx next to the JSON, replacing any earlier workbook for that month.
            string path = ReturnFile(month.ToString("MMyyyy"), "xlsx");
            using (var workbook = new XLWorkbook())
            {
                foreach (var (sheetName, rows) in ExcelSheets(conn, start, end))
                {
                    var sheet = workbook.Worksheets.Add(sheetName);
                    // Column headers are the properties of the first row's runtime type, and every
                    // row is read through them. An empty list gives a sheet with no cells.
                    var list = rows.ToList();
                    var props = list.FirstOrDefault()?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0];
                    for (int c = 0; c < props.Length; c++)
                    {
                        sheet.Cell(1, c + 1).Value = props[c].Name;
                        for (int r = 0; r < list.Count; r++)
                            sheet.Cell(r + 2, c + 1).Value = XLCellValue.FromObject(props[c].GetValue(list[r]));
                    }
                    sheet.Row(1).Style.Font.Bold = true;
                    sheet.Columns().AdjustToContents();
                }
                workbook.SaveAs(path);
            }
            MessageBox.Show("GSTR-1 Excel saved at:\n" + path, "GSTR-1", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // The month's documents with GST: ID and T_type open their screen; the last row holds the totals.
        protected virtual DataTable Documents(SQLiteConnection conn, DateOnly from, DateOnly to)
        {
            var m = new models();
            var accounts = m.FinancialList(conn, CompanyID).ToDictionary(a => a.account_id, a => a.account_name);
            var gstins = m.AccountDetailsList(CompanyID, conn).GroupBy(d => d.account_id).ToDictionary(g => g.Key, g => g.First().gst_no);
            var table = NewDocumentTable();
            // Covers outward documents only: sales, sales returns (SR) and purchase returns (PR),
            // each within the range and with GST above zero. Taxable is total less GST and cess.
            foreach (var s in m.SalesListById(conn, CompanyID).Where(s => s.sale_date >= from && s.sale_date <= to && s.gst_amount > 0))
                AddDocument(table, s.sale_id, "Sales", s.serialnumber, s.sale_date, s.account_id, s.total_amount - s.gst_amount - s.cess_amount, s.gst_amount, s.cess_amount, s.total_amount);
            foreach (var r in m.SalesReturnListById(CompanyID, conn).Where(r => r.Date >= from && r.Date <= to && r.gst_amount > 0))
                AddDocument(table, r.sales_Rid, "SR", r.serialnumber, r.Date, r.account_id, r.amount - r.gst_amount - r.cess_amount, r.gst_amount, r.cess_amount, r.amount);
            foreach (var r in m.PurchaseReturnListById(CompanyID, conn).Where(r => r.Date >= from && r.Date <= to && r.gst_amount > 0))
                AddDocument(table, r.purchase_Rid, "PR", r.serialnumber, r.Date, r.account_id, r.amount - r.gst_amount - r.cess_amount, r.gst_amount, r.cess_amount, r.amount);
            return table;

            // Values follow the column order of NewDocumentTable; an account without a name or
            // GSTIN gets empty text.
            void AddDocument(DataTable t, int id, string type, int number, DateOnly date, int account, decimal taxable, decimal gst, decimal cess, decimal total) =>
                t.Rows.Add(id, type, number, date.ToString("dd/MM/yyyy"), accounts.TryGetValue(account, out var name) ? name : "", gstins.TryGetValue(account, out var g) ? g : "", taxable, gst, cess, total);
        }

        /// <summary>
        /// ID is int and the four amount columns are decimal, which the totals row in LoadDocuments
        /// sums with Field&lt;decimal&gt;.
        /// </summary>
        protected static DataTable NewDocumentTable()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            foreach (var c in new[] { "T_type", "Number", "Date", "Party", "GSTIN" }) table.Columns.Add(c);
            foreach (var c in new[] { "Taxable", "GST", "Cess", "Total" }) table.Columns.Add(c, typeof(decimal));
            return table;
        }

        private void LoadDocuments()
        {
            var (start, end, _) = Period();
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                var table = Documents(conn, DateOnly.FromDateTime(DateTimeConverter.FromUnixMilliseconds(start)), DateOnly.FromDateTime(DateTimeConverter.FromUnixMilliseconds(end)));
                // The totals row gets ID 0 and T_type TOTAL. Its amounts sum every document row
                // and are zero for an empty month.
                var totals = table.NewRow();
                totals["ID"] = 0;
                totals["T_type"] = "TOTAL";
                foreach (var c in new[] { "Taxable", "GST", "Cess", "Total" }) totals[c] = table.AsEnumerable().Sum(r => r.Field<decimal>(c));
                table.Rows.Add(totals);
                // Clearing the columns first removes the previous load's Edit button column before
                // the new one is appended.
                dgvProducts.Columns.Clear();
                dgvProducts.DataSource = table;
                dgvProducts.Columns["ID"].Visible = false;
                dgvProducts.Columns.Add(new DataGridViewButtonColumn { Name = "editBtn", HeaderText = "", Text = "Edit", UseColumnTextForButtonValue = true });
            }
        }
    }

    // Checks a GSTIN: its 15-character pattern (state code, PAN, entity, 'Z', check character) and its check character.
    public static class GSTValidator
    {
        private const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static bool IsValidGSTIN(string gstin)
        {
            // Null or blank is invalid; otherwise the value is trimmed and upper-cased, so
            // lower-case input is accepted.
            if (string.IsNullOrWhiteSpace(gstin)) return false;
            gstin = gstin.Trim().ToUpperInvariant();
            // The pattern is two digits, five letters, four digits, a letter, a digit 1-9 or a
            // letter, a literal Z, then any digit or letter.
            if (!System.Text.RegularExpressions.Regex.IsMatch(gstin, "^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][1-9A-Z]Z[0-9A-Z]$")) return false;
            int sum = 0;
            for (int i = 0; i < 14; i++)
            {
                // Each of the first 14 characters is weighted 1 or 2 by position, and the base-36
                // digits of the product are added. For example, Z (35) at an odd index gives 70,
                // which adds 1 + 34 = 35.
                int product = Characters.IndexOf(gstin[i]) * (i % 2 == 0 ? 1 : 2);
                sum += product / 36 + product % 36;
            }
            // The check character is the one that brings the total to a multiple of 36. A sum of
            // 100 leaves 28, so 8 is expected; a remainder of 0 expects 0.
            return Characters[(36 - sum % 36) % 36] == gstin[14];
        }
    }
}
