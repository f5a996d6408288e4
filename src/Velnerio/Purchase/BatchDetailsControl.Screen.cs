/*
 * Shows one product's batch movements in a grid, filtered by a From/To date range, with the Search
 * button wired to SearchButton_Click. ConvertToDataTable turns batch rows into a typed DataTable
 * for the grid. GetStockDate2 works the product's stock back from today's figure to the start of a
 * chosen day.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.Purchase
{
    // A product's batch movements (purchases, sales, returns, manufacturing) with the running stock.
    public partial class BatchDetailsControl : UserControl
    {
        private readonly DateTimePicker startDatePicker, endDatePicker;
        private readonly Label reportRangeLabel;
        private readonly DataGridView dgvStockReport;
        /// <summary>
        /// Company and year are read from SessionData once, when the control is built.
        /// </summary>
        private readonly int? CompanyID = SessionData.SelectedCompanyId;
        private readonly int? YearID = SessionData.SelectedFinancialYearId;
        private readonly int? _id;
        /// <summary>
        /// These are read after LoadAccount runs; a default value counts as unset.
        /// </summary>
        private DateOnly StartDate1, EndDate1;

        public BatchDetailsControl(int? productId)
        {
            _id = productId;
            Dock = DockStyle.Fill;
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 75, Padding = new Padding(8) };
            startDatePicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 120 };
            endDatePicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 120 };
            var searchButton = new Button { Text = "Search", Width = 90, Height = 28 };
            searchButton.Click += SearchButton_Click;
            reportRangeLabel = new Label { AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Italic), Margin = new Padding(15, 8, 0, 0) };
            top.Controls.AddRange(new Control[] { new Label { Text = "From", AutoSize = true, Margin = new Padding(5, 8, 0, 0) }, startDatePicker,
                new Label { Text = "To", AutoSize = true, Margin = new Padding(5, 8, 0, 0) }, endDatePicker, searchButton, reportRangeLabel });
            dgvStockReport = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White };
            // The grid is added before the top bar, so the bar docks first and takes its strip and
            // the grid fills the rest.
            Controls.Add(dgvStockReport);
            Controls.Add(top);
            LoadAccount();
            // An unset start date falls back to one month before today and an unset end date to
            // today; set dates are shown at midnight.
            startDatePicker.Value = StartDate1 == default ? DateTime.Today.AddMonths(-1) : StartDate1.ToDateTime(TimeOnly.MinValue);
            endDatePicker.Value = EndDate1 == default ? DateTime.Today : EndDate1.ToDateTime(TimeOnly.MinValue);
        }

        /// <summary>
        /// Column order must match the value order in Rows.Add below; the five text columns are
        /// untyped (string), DateOnly values become midnight DateTimes, and an empty list gives a
        /// table with columns but no rows.
        /// </summary>
        private static DataTable ConvertToDataTable(List<batchstockViewModel> rows)
        {
            var table = new DataTable();
            foreach (var c in new[] { "product_name", "transtype", "serialno", "batchno", "slotno" }) table.Columns.Add(c);
            foreach (var c in new[] { "trans_date", "mfgdate", "expirydate" }) table.Columns.Add(c, typeof(DateTime));
            table.Columns.Add("quantity", typeof(decimal));
            table.Columns.Add("Balance", typeof(int));
            foreach (var r in rows)
                table.Rows.Add(r.product_name, r.transtype, r.serialno, r.batchno, r.slotno, r.trans_date.ToDateTime(TimeOnly.MinValue),
                    r.mfgdate.ToDateTime(TimeOnly.MinValue), r.expirydate.ToDateTime(TimeOnly.MinValue), r.quantity, r.Balance);
            return table;
        }

        // The product's stock before the given day (dd/MM/yyyy): today's stock less what moved in and out since.
        private decimal GetStockDate2(string date, int productId)
        {
            // ParseExact throws FormatException unless the text is exactly dd/MM/yyyy.
            var day = DateOnly.FromDateTime(DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture));
            int company = CompanyID ?? 1;
            var m = new models();
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                // Maps each lower-cased transtype to its documents' id-to-date table, so a batch
                // row's date can be found from its trans_id; ToDictionary throws if a list repeats
                // an id.
                var dates = new Dictionary<string, Dictionary<int, DateOnly>>
                {
                    ["purchase"] = m.PurchasesListById(company, conn).ToDictionary(p => p.purchase_id, p => p.purchase_date),
                    ["sales"] = m.SalesListById(conn, company).ToDictionary(s => s.sale_id, s => s.sale_date),
                    ["salesreturn"] = m.SalesReturnListById(company, conn).ToDictionary(s => s.sales_Rid, s => s.Date),
                    ["purchasereturn"] = m.PurchaseReturnListById(company, conn).ToDictionary(p => p.purchase_Rid, p => p.Date),
                    ["manufacture"] = m.ManufactureList(company, conn).ToDictionary(p => p.Id, p => p.ManufactureDate),
                };
                // Rows typed produced share the manufacture dates, so their trans_id is looked up
                // among manufacture record ids.
                dates["produced"] = dates["manufacture"];
                decimal stock = m.getProductById(productId, conn, company)?.stock ?? 0;
                foreach (var b in m.BatchstockList(company, conn).Where(b => b.product_id == productId))
                {
                    string type = b.transtype?.ToLower() ?? "";
                    // Rows with an unknown type, an id that is not found, or a date before the day
                    // are left in; movements on the day itself and later are undone.
                    if (!dates.TryGetValue(type, out var byId) || !byId.TryGetValue(b.trans_id, out var when) || when < day) continue;
                    // Inward types are taken off and outward types added back: with stock 50, a
                    // purchase of 10 on the day and a sale of 4 later, the result is 50 - 10 + 4 =
                    // 44.
                    stock += type == "purchase" || type == "salesreturn" || type == "produced" ? -b.quantity : b.quantity;
                }
                return stock;
            }
        }
    }
}
