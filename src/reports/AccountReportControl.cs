/*
 * Builds a transaction report screen entirely in code: a filter strip with start and end date
 * pickers, an account dropdown and three buttons, then a block of heading labels, then a read-only
 * grid filling the rest. The constructor runs the designer setup, keeps the host panel, builds the
 * layout and only then loads accounts, so every control exists before anything fills it. The
 * session's company, login and financial-year ids are copied into fields during layout. Click,
 * cell and paint events are wired to handlers declared elsewhere in the class, and the using list
 * brings in ClosedXML and iText for spreadsheet and PDF output.
 */
using Velnerio.data;
using ClosedXML.Excel;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Layout;
using iText.IO.Font.Constants;
using iText.Kernel.Pdf.Action;

namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        public AccountReportControl(Panel parentpanel)
        {
            InitializeComponent();

            _parentpanel = parentpanel;
            // The combo box and the other controls are created only inside this call, so it has to
            // run before LoadAccounts2 or anything else that touches them.
            InitializeAccountReportLayout();
            LoadAccounts2();
           
        }

        private void InitializeAccountReportLayout()
        {
            // Setup standard button style
            void StyleButton(Button btn)
            {
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }

            lblStartDate = new Label { Text = "Start Date:", AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold),ForeColor = Color.FromArgb(33, 37, 41) };
            lblEndDate = new Label { Text = "End Date:", AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
            lblAccount = new Label { Text = "Account:", AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
            // The bracketed placeholder text stays on screen until other code replaces it.
            lblReportTitle = new Label { Text = "Transaction Report for [Loading...]", Font = new Font("Segoe UI", 10F, FontStyle.Bold), AutoSize = true };
            lblDateRange = new Label { Text = $"Date Range: [Loading...]", AutoSize = true, Font = new Font("Segoe UI", 10F,FontStyle.Bold) };
            lblAccountSummary = new Label { Text = "Account Summary", Font = new Font("Segoe UI", 10F, FontStyle.Bold), AutoSize = true };
            // The ids are nullable and read once here, so a later change to the session selection
            // is not seen by this control.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // The custom format shows day-first dates such as 05/03/2024 whatever the machine's
            // culture is.
            dtpStartDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 200 };
            dtpEndDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 200 };
            cmbAccount = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            btnFilter = new Button { Text = "Filter", Width = 80 };
            btnExportPDF = new Button { Text = "Export PDF", Width = 100 };
            btnExportExcel = new Button { Text = "Export Excel", AutoSize =true };
           

            // All three buttons get the same flat blue look and a fixed 28-pixel height, while
            // each keeps the width set when it was created.
            StyleButton(btnFilter);
            StyleButton(btnExportPDF);
            StyleButton(btnExportExcel);

            // DataGridView setup
            dgvTransactions = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                ReadOnly = true,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White,
            };
            // Wrapped cells together with AllCells row sizing let long text wrap onto several
            // lines and make each row grow to fit it.
            dgvTransactions.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgvTransactions.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            // Panel setup
            var filterPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                Padding = new Padding(10),
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true
            };
            // Because WrapContents is on, controls that don't fit across a narrow control move
            // onto a further row and the auto-sized panel grows taller.
            filterPanel.Controls.AddRange(new Control[] {
                lblStartDate, dtpStartDate,
                lblEndDate, dtpEndDate,
                lblAccount, cmbAccount,
                btnFilter, btnExportPDF, btnExportExcel
            });

            var summaryPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                FlowDirection = FlowDirection.TopDown,
                Padding = new Padding(10)
            };
            summaryPanel.Controls.Add(lblReportTitle);
            summaryPanel.Controls.Add(lblDateRange);
            summaryPanel.Controls.Add(lblAccountSummary);

            var gridPanel = new Panel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(10)
            };
            gridPanel.Controls.Add(dgvTransactions);

            // WinForms docks controls in reverse order of adding, so the filter strip added last
            // sits at the very top, the summary panel goes below it, and the Fill grid panel,
            // added first, takes whatever space is left.
            Controls.Add(gridPanel);
            Controls.Add(summaryPanel);
            Controls.Add(filterPanel);
            this.BackColor = Color.FromArgb(245, 248, 251);

            // Events
            btnFilter.Click += BtnFilter_Click;
            dgvTransactions.CellContentClick += dgvTransactions_CellContentClick;
            btnExportPDF.Click += BtnExportPDF_Click;
            btnExportExcel.Click += BtnExportExcel_Click;
            dgvTransactions.CellPainting += DgvTransactions_CellPainting;

        }




        public List<financial_accounts> accountType { get; set; }
        public string AccountName { get; set; }
        public string AccountType { get; set; }
        public int AccountID { get; set; }


    }
}
