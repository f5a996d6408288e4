/*
 * Builds a date-range stock report screen entirely in code and fills in the company, login and
 * financial-year IDs from SessionData. The constructor runs InitializeComponent, then
 * InitializeUI, then LoadAccount. InitializeUI creates every control before anything can use it,
 * places each one at fixed pixel coordinates inside a scrolling panel, and gives the grid twelve
 * columns bound by property name. It ends by attaching the search and print buttons' Click events
 * to this class's handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.reports
{
    public partial class StockReportControl : UserControl
    {
        /// <summary>
        /// Both pickers show dates day first (dd/MM/yyyy) and stay null until InitializeUI has
        /// created them.
        /// </summary>
        private DateTimePicker startDatePicker;
        private DateTimePicker endDatePicker;
        private Button searchButton;
        private Button printButton;
        private DataGridView dgvStockReport;
        private Label reportRangeLabel;
        /// <summary>
        /// These nullable IDs are copied from SessionData once, when InitializeUI runs, so later
        /// changes to the session do not reach this instance unless they are read again.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        /// <summary>
        /// Until something assigns them, both hold DateOnly's default value, 01/01/0001.
        /// </summary>
        private DateOnly StartDate1;
        private DateOnly EndDate1;
        /// <summary>
        /// These running amounts are private auto-properties that each start at zero, while
        /// ClosingStockss has no initializer and so starts as null.
        /// </summary>
        private decimal purchaseInward { get; set; } = 0m;
        private decimal purchaseQty { get; set; } = 0m;
        private decimal saleOutward { get; set; } = 0m;
        private decimal salesQty { get; set; } = 0m;
        private string ClosingStockss { get; set; }
        private Label totalsLabel;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeUI must run before any code touches the pickers, grid or labels, because it is
        /// the method that creates them.
        /// </summary>
        public StockReportControl()
        {
            InitializeComponent();
            InitializeUI();
            LoadAccount();
        }

        private void InitializeUI()
        {
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // Helper function to style buttons
            void StyleButton(Button btn)
            {
                // Both buttons get the same flat blue look with no border, turning dark cyan on
                // hover; this sets only appearance, so text, position and width come from each
                // caller.
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }

            // Apply theme to form and panels
            Panel mainPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            // Every control below sits at a fixed position inside this panel. AutoScroll lets the
            // user reach the 1100-pixel-wide grid and the totals line at y=590 when the control is
            // smaller than that.
            this.Controls.Add(mainPanel);
            this.BackColor = Color.FromArgb(245, 248, 251);

            // Date Label
            Label dateLabel = new Label
            {
                Text = "Date-wise Opening and Closing Stock Analysis  Report",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(10, 10)
            };
            mainPanel.Controls.Add(dateLabel);

            // Date Picker Label
            Label startDateLabel = new Label
            {
                Text = "Start Date",
                Location = new Point(10, 50),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            mainPanel.Controls.Add(startDateLabel);

            // Date Picker
            startDatePicker = new DateTimePicker
            {
                Name = "startDatePicker",
                Location = new Point(10, 80),
                Width = 200,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy"
            };
            mainPanel.Controls.Add(startDatePicker);

            // Date Picker Label
            Label toLabel = new Label
            {
                Text = "End Date",
                Location = new Point(210, 50),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            mainPanel.Controls.Add(toLabel);

            // to datePicker
            endDatePicker = new DateTimePicker
            {
                Name = "endDatePicker",
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Location = new Point(210, 80),
                Width = 200
            };
            mainPanel.Controls.Add(endDatePicker);

            // Search Button
            searchButton = new Button
            {
                Text = "Search By Date",
                Location = new Point(430, 80),
                Width = 120
            };
            // At x=430 the button sits 20 pixels to the right of the end picker, which spans x=210
            // to x=410.
            mainPanel.Controls.Add(searchButton);



            StyleButton(searchButton);

            // The label starts with placeholder dashes in place of the two dates.
            reportRangeLabel = new Label
            {
                Name = "reportRangeLabel",
                Text = "Stock Report from -- to --",
                Font = new Font("Segoe UI", 10F, FontStyle.Italic),
                Location = new Point(10, 110),
                AutoSize = true
            };
            mainPanel.Controls.Add(reportRangeLabel);



            // Print Button
            Button printButton = new Button
            {
                Text = "Print",
                Location = new Point(10, 140),
                Width = 80
            };
            mainPanel.Controls.Add(printButton);
            StyleButton(printButton);

            // DataGridView
            dgvStockReport = new DataGridView
            {
                Name = "dgvStockReport",
                Location = new Point(10, 180),
                Size = new Size(1100, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,  // Disable auto-generation to manually add columns
                AllowUserToAddRows = false,
                BackgroundColor = Color.White
            };
            // With auto-generation off, only properties of the bound objects whose names match
            // these DataPropertyName values appear, in this column order. A column whose name
            // matches no property stays empty.
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Date", DataPropertyName = "Date" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Particulars", DataPropertyName = "Particulars" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Product Name", DataPropertyName = "ProductName" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Purchase Inwards", DataPropertyName = "PurchaseInward" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Purchase Qty", DataPropertyName = "PurchaseQty" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Purchase Price", DataPropertyName = "PurchaseCostprice" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Sales Outwards", DataPropertyName = "SalesOutward" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Sales Qty", DataPropertyName = "SalesQty" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Sales Price", DataPropertyName = "SalesCostprice" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Available Stock", DataPropertyName = "AvailableStock" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Stock Qty", DataPropertyName = "StockQty" });
            dgvStockReport.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Stock Price", DataPropertyName = "StockCostprice" });


            mainPanel.Controls.Add(dgvStockReport);

            //Label Totals
            totalsLabel = new Label
            {
                Name = "totalsLabel",
                Text = "Totals: Purchase Inward = 0.00, Purchase Qty = 0, Sale Outward = 0.00, Sales Qty = 0, Closing Stock = 0.00",
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Location = new Point(10, 590),
                AutoSize = true
            };
            mainPanel.Controls.Add(totalsLabel);

            // Event Handlers
            searchButton.Click += SearchButton_Click;
            printButton.Click += PrintButton_Click;
        }
    }
}
