/*
 * Builds a screen that lists, for a chosen date range, the excise lines recorded against
 * manufacturing processes and totals their BED and NCCR duty. ExciseLines reads products, excise
 * lines and processes through models on a connection of its own and joins them in memory. Show
 * binds that list to the grid and writes the sums into the label under it. The constructor loads
 * the current month up to today once, and the Show button reloads with whatever the two pickers
 * hold.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio
{
    // The central excise return: for a period, the excise lines that manufacturing recorded, with their totals.
    public class CentralExciseControl : UserControl
    {
        private readonly DateTimePicker dtpFrom, dtpTo;
        private readonly DataGridView dgvExcise;
        private readonly Label lblTotals;
        /// <summary>
        /// Read once when the control is built, so this instance does not see a company chosen
        /// later in the session.
        /// </summary>
        private readonly int CompanyID = SessionData.SelectedCompanyId;

        public CentralExciseControl(Panel parentPanel)
        {
            Dock = DockStyle.Fill;
            BackColor = Color.FromArgb(245, 248, 251);
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 50, Padding = new Padding(8) };
            top.Controls.Add(new Label { Text = "Central Excise Return", Font = new Font("Arial", 16, FontStyle.Bold), AutoSize = true, Margin = new Padding(5, 8, 20, 0) });
            var today = DateTime.Today;
            dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 120, Value = new DateTime(today.Year, today.Month, 1) };
            dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 120, Value = today };
            var btnShow = new Button { Text = "Show", Width = 90, Height = 28, BackColor = Color.FromArgb(0, 123, 255), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            btnShow.Click += (s, e) => Show(DateOnly.FromDateTime(dtpFrom.Value), DateOnly.FromDateTime(dtpTo.Value));
            top.Controls.AddRange(new Control[] { new Label { Text = "From", AutoSize = true, Margin = new Padding(5, 10, 0, 0) }, dtpFrom, new Label { Text = "To", AutoSize = true, Margin = new Padding(5, 10, 0, 0) }, dtpTo, btnShow });
            dgvExcise = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White };
            lblTotals = new Label { Dock = DockStyle.Bottom, Height = 30, Font = new Font("Segoe UI", 10, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            // The fill grid is added first and the top bar last: docking lays out the controls
            // added later first, so the bar and the totals label take their edges before the grid
            // fills what remains.
            Controls.Add(dgvExcise);
            Controls.Add(lblTotals);
            Controls.Add(top);
            Show(DateOnly.FromDateTime(dtpFrom.Value), DateOnly.FromDateTime(dtpTo.Value));
        }

        // The excise lines of the processes made between the two dates.
        public List<Cexciseviewmodel> ExciseLines(DateOnly start, DateOnly end)
        {
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                var m = new models();
                // Product names keyed by id for the join below; a line whose product is not in the
                // list shows an empty item name.
                var products = m.ProductList(conn, CompanyID).ToDictionary(p => p.product_id, p => p.product_name);
                // Inner join on the process id, so a line with no matching process is dropped.
                // Both ends of the range are inclusive, so for 01/03 to 15/03 a process dated
                // 15/03 is listed. The query runs only at ToList, which must stay inside the using
                // while the connection is open.
                return (from line in m.ManufactureCExciseList(CompanyID, conn)
                        join process in m.ManufactureList(CompanyID, conn) on line.ManufactureProcessId equals process.Id
                        where process.ManufactureDate >= start && process.ManufactureDate <= end
                        orderby process.ManufactureDate
                        select new Cexciseviewmodel
                        {
                            Id = line.Id, ManufactureProcessId = line.ManufactureProcessId,
                            item = products.TryGetValue(line.product_id, out var name) ? name : "", quantity = line.quantity, Unit = line.Unit,
                            BEDRate = line.BEDRate, BEDAmount = line.BEDAmount, NCCRRate = line.NCCRRate, NCCRAmount = line.NCCRAmount,
                            batchno = process.batchno, date = process.ManufactureDate.ToString("dd/MM/yyyy"),
                        }).ToList();
            }
        }

        private void Show(DateOnly from, DateOnly to)
        {
            var lines = ExciseLines(from, to);
            dgvExcise.DataSource = lines;
            // Total duty adds both columns per line: lines of BED 100 with NCCR 10 and BED 50 with
            // NCCR 5 give 150, 15 and 165; an empty list shows three zeros.
            lblTotals.Text = $"Total BED {lines.Sum(l => l.BEDAmount):N2}    Total NCCR {lines.Sum(l => l.NCCRAmount):N2}    Total duty {lines.Sum(l => l.BEDAmount + l.NCCRAmount):N2}   ";
        }
    }
}
