/*
 * Shows a user control for deleting unreconciled bank statement rows. The user picks a bank
 * account and a date range, Search lists the unreconciled rows for that account and range in a
 * grid, and Delete removes them from the bankstatements table. The constructor builds the controls
 * first and then fills the bank combo from financial_accounts. Search and Delete both read the two
 * date pickers and the combo's SelectedValue. The company, login and year IDs come from
 * SessionData; a null company ID becomes 1 in Search and Delete. After a delete, the control
 * clicks Search in code so the grid shows the rows that remain.
 */
using Velnerio.data;
using FontAwesome.Sharp;
using System.ComponentModel;
using System.Data.SQLite;
using System.Linq;

namespace Velnerio.gst
{
    /// <summary>
    /// Builds its whole interface in code inside a scrolling panel. It uses a six-row table:
    /// header, filter bar, range label and a statements grid.
    /// </summary>
    public class BankReconciliation2Control : UserControl
    {
        private Panel _parentPanel;

        /// <summary>
        /// Copied from SessionData once, during InitializeUI, so the control keeps the selection
        /// that was active when it was built. Search and Delete replace a null company with 1, but
        /// LoadAccounts passes the raw value.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;

        ComboBox cmbBankList;

        /// <summary>
        /// These three lists are set to new empty lists at the start of each getAddLists call.
        /// </summary>
        private List<Transaction> Transactions;
        private List<Transaction> SortedTransactions;
        private List<automatches>? matches;

        private DataGridView dgvBankStatements;
        private DataGridView dgvBankLedger;

        private DateTimePicker startDate;
        private DateTimePicker endDate;
        private Button search;
        private Label lblstart;
        private Label lblend;
        private ComboBox methodlist;
        private Button delete;

        private IContainer components;

        /// <summary>
        /// Call order matters: InitializeComponent creates the components container, and
        /// InitializeUI must run before LoadAccounts because LoadAccounts binds to cmbBankList,
        /// which InitializeUI creates.
        /// </summary>
        public BankReconciliation2Control(Panel panel)
        {
            InitializeComponent();
            _parentPanel = panel;

            InitializeUI();
            LoadAccounts();
        }

        private void InitializeUI()
        {
            Panel mainPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(10)
            };
            Controls.Add(mainPanel);

            this.BackColor = Color.FromArgb(245, 248, 251);
            TableLayoutPanel layout = new TableLayoutPanel()
            {
                Dock = DockStyle.Fill,
                RowCount = 6,
                ColumnCount = 1
            };
            // Main panel rows
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Header
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Top controls
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // Date range label
            // Percent rows share the height left after the AutoSize rows, in the ratio 70:50.
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 70f)); // Bank statements
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            mainPanel.Controls.Add(layout);

            // Header
            TableLayoutPanel headerLayout = new TableLayoutPanel()
            {
                ColumnCount = 2,
                AutoSize = true
            };
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            headerLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // Icons for Header
            IconPictureBox iconHeader = new IconPictureBox
            {
                IconChar = IconChar.Backspace,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Dock = DockStyle.Fill
            };

            // Header label
            Label header = new Label
            {
                Text = "Delete Bank Reconciliation",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41),
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Padding = new Padding(0, 10, 0, 10),
                Margin = new Padding(5),
                TextAlign = ContentAlignment.MiddleLeft
            };

            // Add Identifier and Header with it's Icons on Separate Columns
            headerLayout.Controls.Add(iconHeader, 0, 0);
            headerLayout.Controls.Add(header, 1, 0);

            // Add the header layout to the main panel, spanning across the panel
            layout.Controls.Add(headerLayout, 0, 0);

            // Read here rather than in each handler, so a later change of company or year in the
            // session does not reach this control.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // Initialize DateTimePickers
            startDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 200 };
            endDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 200 };

            // Search button with icon
            search = new IconButton
            {
                Text = "Search",
                Width = 120,
                Height = 28,
                Anchor = AnchorStyles.Left,
                IconChar = IconChar.Search,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };
            search.Click += new EventHandler(BtnSearch_Click);
            // StyleButton is a local function declared at the end of InitializeUI; C# allows
            // calling it before that point. It also sets Height again, to the same 28.
            StyleButton(search);

            cmbBankList = new ComboBox
            {
                Name = "cmbBankList",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 200,
                Margin = new Padding(5)
            };
            // ComboBox for Query method
            methodlist = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 200,
                Margin = new Padding(5),
            };
            // BtnSearch_Click reads the selected entry as a string and passes it on to
            // getAddLists.
            methodlist.DataSource = new List<string> { "FuzzyRatio", "Logical" };

            delete = new IconButton
            {
                Text = "Delete",
                Width = 120,
                Height = 28,
                Anchor = AnchorStyles.Left,
                IconChar = IconChar.Backspace,
                IconColor = Color.White,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };
            StyleButton(delete);

            FlowLayoutPanel filterlistPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };

            // Add controls to the FlowLayoutPanel
            filterlistPanel.Controls.Add(startDate); // Start and End date, For Query
            filterlistPanel.Controls.Add(endDate); // Start and End date, For Query
            filterlistPanel.Controls.Add(search); // Searching
            filterlistPanel.Controls.Add(cmbBankList); // Combobox, For Query
            // Flow order sets the on-screen order: dates, Search, bank account and then Delete,
            // left to right.
            filterlistPanel.Controls.Add(delete); // Deletion

            // Add to layout
            layout.Controls.Add(filterlistPanel, 0, 1);

            FlowLayoutPanel UnionLabelPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };

            // Starts as a placeholder; every Search replaces the text with the chosen date range.
            lblstart = new Label
            {
                Text = "Current Year",
                Height = 25,
                Width = 600,
                Anchor = AnchorStyles.Left
            };

            UnionLabelPanel.Controls.Add(lblstart);

            layout.Controls.Add(UnionLabelPanel, 0, 2);

            // Read-only grid that shows only what getAddLists binds to it; DataPropertyName on its
            // generated columns drives the date formatting below.
            dgvBankStatements = new DataGridView()
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White
            };

            layout.Controls.Add(dgvBankStatements, 0, 3);

            dgvBankLedger = new DataGridView()
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White
            };

            // Delete button handler
            delete.Click += new EventHandler(Delete_Click);

            // Format date column to dd/MM/yyyy
            dgvBankStatements.CellFormatting += new DataGridViewCellFormattingEventHandler((s, e) =>
            {
                // Only DateOnly values in the Date and PostDate columns are rewritten as
                // dd/MM/yyyy. Any other value type falls through to the grid's default formatting,
                // because FormattingApplied stays false.
                if (dgvBankStatements.Columns[e.ColumnIndex].DataPropertyName == "Date")
                {
                    if (e.Value is DateOnly date)
                    {
                        e.Value = date.ToString("dd/MM/yyyy");
                        e.FormattingApplied = true;
                    }
                }

                if (dgvBankStatements.Columns[e.ColumnIndex].DataPropertyName == "PostDate")
                {
                    if (e.Value is DateOnly date)
                    {
                        e.Value = date.ToString("dd/MM/yyyy");
                        e.FormattingApplied = true;
                    }
                }
            });

            // Gives the Search and Delete buttons the same blue flat look, a white bold font and a
            // dark-cyan hover colour.
            void StyleButton(Button btn)
            {
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }
        }

        /// <summary>
        /// Asks for confirmation first. On Yes, it deletes every row for this company and account
        /// whose Date lies between the two picked days and whose Reconciled flag is 0, then
        /// refreshes the grid. On No, it only shows a notice, and nothing is changed.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            var confirmResult = MessageBox.Show("Are you sure you want to delete report?", "Confirm Report Generation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (confirmResult == DialogResult.Yes)
            {
                try
                {
                    DateTime startdate1 = startDate.Value.Date;
                    DateTime enddate1 = endDate.Value.Date;

                    // The Date column is compared with these millisecond values, so stored
                    // statement dates must use the same unit. Both bounds are midnight of their
                    // day, and BETWEEN is inclusive, so the range ends exactly at midnight of the
                    // end day.
                    long startMillis = DateTimeConverter.ToUnixMilliseconds(startdate1);
                    long endMillis = DateTimeConverter.ToUnixMilliseconds(enddate1);
                    // Convert.ToInt32 turns a null SelectedValue, meaning no account is chosen,
                    // into 0.
                    int selectedaccountID = Convert.ToInt32(cmbBankList.SelectedValue);

                    string sR = models.GetDBpath();

                    using (var conn = new SQLiteConnection($"Data Source={sR}"))
                    {
                        conn.Open();

                        var insertCommand = new SQLiteCommand("Delete from bankstatements where companyid=@comp and Date between @start and @end and bankaccount_id=@id and Reconciled=0 ", conn);
                        // A null session company falls back to 1, the same fallback Search uses,
                        // so delete and display look at the same company.
                        insertCommand.Parameters.AddWithValue("@comp", CompanyID ?? 1);
                        insertCommand.Parameters.AddWithValue("@start", startMillis);
                        insertCommand.Parameters.AddWithValue("@end", endMillis);
                        insertCommand.Parameters.AddWithValue("@id", selectedaccountID);

                        insertCommand.ExecuteNonQuery();

                        // Runs Search in code to reload the grid. This happens while this
                        // connection is still open; BtnSearch_Click opens its own connection.
                        search.PerformClick();
                    }
                }
                catch (Exception ex)
                {
                    // Catches any failure, from reading the combo value to opening the database or
                    // running the SQL, and reports it in a dialog. Nothing is rethrown, so the
                    // control stays usable.
                    MessageBox.Show("Failed to Delete." + "\nError: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Delete Operation Cancelled.", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Opens one connection, turns the picked days into DateOnly values and the combo value
        /// into an account ID, updates the range label and hands everything to getAddLists. The
        /// connection is closed when getAddLists returns.
        /// </summary>
        private void BtnSearch_Click(object sender, EventArgs e)
        {
            string dbP = models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbP))
            {
                conn.Open();
                DateTime startdate1 = startDate.Value.Date;
                DateTime enddate1 = endDate.Value.Date;

                // DateOnly is used because getAddLists compares these bounds with the DateOnly
                // Date of each statement.
                DateOnly startdate = DateOnly.FromDateTime(startdate1);
                DateOnly enddate = DateOnly.FromDateTime(enddate1);

                int selectedaccountID = Convert.ToInt32(cmbBankList.SelectedValue);
                string selectedMethod = methodlist.SelectedItem as string;

                lblstart.Text = $"Date Range: {startdate1:dd/MM/yyyy} to {enddate1:dd/MM/yyyy}";

                getAddLists(selectedaccountID, CompanyID ?? 1, startdate, enddate, conn, selectedMethod);
            }
        }

        /// <summary>
        /// Fills the bank combo with the company's accounts whose account_type is 'Bank Accounts'.
        /// It reads each row into a financial_accounts object and binds the list. Any error is not
        /// caught here, so it escapes to the constructor.
        /// </summary>
        private void LoadAccounts()
        {
            List<financial_accounts> cashAccounts = new List<financial_accounts>();

            string sR = models.GetDBpath();

            using (var conn = new SQLiteConnection($"Data Source={sR}"))
            {
                conn.Open();

                using (var cmd = new SQLiteCommand(" SELECT * FROM financial_accounts " +
                                                   "     WHERE companyid = @comp " +
                                                   "       AND account_type IN ('Bank Accounts') ", conn))
                {
                    cmd.Parameters.AddWithValue("@id", YearID);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cashAccounts.Add(new financial_accounts
                            {
                                account_id = Convert.ToInt32(reader["account_id"]),
                                account_name = reader["account_name"].ToString(),
                                account_type = reader["account_type"].ToString(),
                                balance = Convert.ToDecimal(reader["balance"])
                            });

                        }
                    }
                }
            }
            // Bind the cash list to the ComboBox
            cmbBankList.DataSource = cashAccounts;
            // The combo shows each account's DisplayName property. SelectedValue is account_id,
            // which Search and Delete convert to int.
            cmbBankList.DisplayMember = "DisplayName";
            cmbBankList.ValueMember = "account_id";
        }

        /// <summary>
        /// Loads the company's lists through models on the shared connection. It then inner-joins
        /// bank statements to financial accounts on bankaccount_id to get each account name. It
        /// keeps rows with Reconciled equal to State.None, for the chosen account, dated from
        /// startdate to enddate inclusive. The result is bound to dgvBankStatements.
        /// </summary>
        private void getAddLists(
           int accountId, int companyid, DateOnly startdate, DateOnly enddate, SQLiteConnection conn, string method)
        {
            models _models = new models();
            var purchaselist = _models.PurchasesListById(companyid, conn);
            var accountlist = _models.FinancialList(conn, companyid);
            var saleslist = _models.SalesListById(conn, companyid);
            var purchasereturnlist = _models.PurchaseReturnListById(companyid, conn);
            var salesreturnlist = _models.SalesReturnListById(companyid, conn);
            var contralist = _models.ContraEntryListById(companyid, conn);
            var receiptslist = _models.ReceiptsListById(companyid, conn);
            var paymentlist = _models.PaymentListById(companyid, conn);
            var invoicelist = _models.InvoiceListById(companyid, conn);
            var bankstatementlist = _models.BankList(companyid, conn);

            // These fields are reset on every search, so their contents never carry over from the
            // previous one.
            Transactions = new List<Transaction>();
            SortedTransactions = new List<Transaction>();
            matches = new List<automatches>();

            // As an inner join, this drops any statement whose bankaccount_id has no matching
            // account. If an account ID appears more than once, each matching statement appears
            // once per match.
            var query = from p in bankstatementlist
                        join f in accountlist
                        on p.bankaccount_id equals f.account_id
                        where p.Reconciled == (int)State.None && p.bankaccount_id == accountId && p.Date >= startdate && p.Date <= enddate
                        select new BankStatementViewModel
                        {
                            Date = p.Date,
                            Description = p.Description,
                            PostDate = p.PostDate,
                            Referencenumber = p.Referencenumber,
                            Debit = p.Debit,
                            Credit = p.Credit,
                            Balance = p.Balance,
                            bankaccountname = f.account_name,
                            ID = p.ID
                        };

            // Distinct removes repeats under BankStatementViewModel's own equality. Whether rows
            // with equal fields merge depends on that type.
            var filteredList = query.Distinct().ToList();
            var count = filteredList.Count();

            // Each search binds a new BindingList, replacing the previous rows rather than adding
            // to them.
            dgvBankStatements.DataSource = new BindingList<BankStatementViewModel>(filteredList);
        }

        /// <summary>
        /// Disposes the components container made in InitializeComponent, then lets the base class
        /// dispose the child controls.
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
        /// Creates the components container that Dispose releases, and scales the layout by font
        /// size.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
