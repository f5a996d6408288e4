/*
 * Builds a trial balance report as a WinForms user control: a title header, a toolbar with two
 * date pickers and Search, Print and Excel buttons, and a read-only four-column grid, all created
 * in code when the control is constructed. The company, login and financial-year IDs are copied
 * from SessionData once, during layout, into nullable fields. The Excel button gathers signed
 * balances group by group from a ProfitAndLossCalculator and a series of Get helpers. It turns
 * each balance into a debit or credit row and hands the finished list to
 * GenerateTrialBalanceExcel. That list is kept in the public trialBalanceData property and rebuilt
 * from empty on every click.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Velnerio.data;


namespace Velnerio.reports
{
    public partial class TrialBalanceControl : UserControl
    {
        // Controls
        private DateTimePicker dtpStartDate;
        private DateTimePicker dtpEndDate;
        private Button btnSearch;
        private Button btnPrint;
        private Button btnExcel;
        private Label lblTitle;
        private DataGridView dgvTrial;
        /// <summary>
        /// Holds the panel passed to the constructor.
        /// </summary>
        private Panel _parentpanel;

        /// <summary>
        /// These stay null when the session has no selection. The Excel handler replaces a null
        /// with a fixed fallback through the ?? operator.
        /// </summary>
        private int? CompanyID, LoginID, YearID;
        /// <summary>
        /// Every query in the Excel handler uses this date range. The date pickers there only
        /// change the title text.
        /// </summary>
        private DateOnly StartDate1, EndDate1;
        /// <summary>
        /// Holds the rows of the most recent Excel run, in the order they were appended. Each run
        /// assigns a new list instead of clearing the old one, so a caller holding the previous
        /// list keeps the previous rows.
        /// </summary>
        public List<TrialBalanceItem> trialBalanceData
        {
            get; set;
        }

        public ownerinformation ownerInformation { get; set; }


        /// <summary>
        /// InitializeComponent runs first, then the code-built layout, then LoadData. LoadData
        /// therefore runs after the pickers, buttons and grid exist and after the session IDs have
        /// been copied.
        /// </summary>
        public TrialBalanceControl(Panel parentpanel)
        {
            InitializeComponent();
            _parentpanel = parentpanel;
            InitializeLayout();
            LoadData();
        }

        /// <summary>
        /// Creates every control in code, places them in three stacked containers and wires the
        /// button events at the end. The session IDs are read here, so this must run before any
        /// handler that uses CompanyID or YearID.
        /// </summary>
        private void InitializeLayout()
        {
            // Optional: Base style for buttons
            void StyleButton(Button btn)
            {
                // Applied to each of the three buttons after they are created. It sets the height,
                // colours, flat style and font, and leaves the width of 100 from the initializer
                // unchanged.
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);  // Bootstrap blue
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }

            // ----------- Control Initialization ------------
            CompanyID = SessionData.SelectedCompanyId;
            // The IDs are copied when the layout is built. The Excel handler reads these copies,
            // not SessionData.
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            // Both pickers show day/month/year, the same pattern the Excel handler uses for the
            // title text.
            dtpStartDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 120
            };
         

            dtpEndDate = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy",
                Width = 120
            };
            btnSearch = new Button { Text = "Search", Width = 100 };
            btnPrint = new Button { Text = "Print", Width = 100 };
            btnExcel = new Button { Text = "Excel", Width = 100 };

            StyleButton(btnSearch);
            StyleButton(btnPrint);
            StyleButton(btnExcel);


            lblTitle = new Label
            {
                Text = "Trial Balance",
                Font = new Font("Segoe UI", 12f, FontStyle.Bold),
                AutoSize = true,
                Padding = new Padding(10)
            };

            // A fixed 40-pixel strip that holds only the title label. The Excel handler rewrites
            // that label's text.
            Panel headerPanel = new Panel { Dock = DockStyle.Top, Height = 40 };
            headerPanel.Controls.Add(lblTitle);

            // -------- Filter Toolbar Panel --------
            FlowLayoutPanel toolbar = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 50,
                Padding = new Padding(10),
                AutoSize = true
            };
            // A FlowLayoutPanel places its children left to right in the order they are added.
            // That is why each caption label is added just before its picker, and the buttons come
            // last.
            toolbar.Controls.Add(new Label
            {
                Text = "Start Date:",
                AutoSize = true,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            });
            toolbar.Controls.Add(dtpStartDate);

            toolbar.Controls.Add(new Label
            {
                Text = "End Date:",
                AutoSize = true,
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            });
            toolbar.Controls.Add(dtpEndDate);
            toolbar.Controls.Add(btnSearch);
            toolbar.Controls.Add(btnPrint);
            toolbar.Controls.Add(btnExcel);

            // -------- Grid --------
            dgvTrial = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle

            };

            // The first argument is the column name, and it is the key that the alignment lines
            // below look up. Renaming Debit or Credit here means changing those lookups too, or
            // the indexer returns null and the line throws.
            dgvTrial.Columns.Add("AccountType", "Account Type");
            dgvTrial.Columns.Add("AccountName", "Account Name");
            dgvTrial.Columns.Add("Debit", "Debit (₹)");
            dgvTrial.Columns.Add("Credit", "Credit (₹)");

            // Right-aligning the money columns keeps the figures' digits lined up across rows.
            dgvTrial.Columns["Debit"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvTrial.Columns["Credit"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;


            // Container for layout via TableLayoutPanel (for better padding and alignment)
            TableLayoutPanel summaryContainer = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 4,
                RowCount = 1,
                AutoSize = true
            };
            // Four equal 25 percent columns and one 100 percent row, so the grid can span the full
            // width of the control.
            summaryContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
            summaryContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
            summaryContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
            summaryContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
            summaryContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

            // Add DataGridView to occupy full space in top row (across all 4 columns)
            summaryContainer.Controls.Add(dgvTrial, 0, 0);
            // Without the span, the grid would sit in the first column only and use a quarter of
            // the width.
            summaryContainer.SetColumnSpan(dgvTrial, 4);


            // Docked controls are laid out starting from the last one added. The header therefore
            // takes the top edge first, the toolbar docks below it, and the Fill container gets
            // the rest. Changing this order moves the grid under the header or toolbar.
            Controls.Add(summaryContainer);
            Controls.Add(toolbar);
            Controls.Add(headerPanel);
            // Events
            btnSearch.Click += BtnSearch_Click;
            // The handlers are attached only after all controls exist.
            btnPrint.Click += BtnPrint_Click;
            btnExcel.Click += BtnExcel_Click;
        }

        /// <summary>
        /// Opens a database connection, sets the title from the pickers, then builds
        /// trialBalanceData one account group at a time and exports it. Asset-like groups put a
        /// positive balance in Debit and a negative one in Credit. Liability-like groups do the
        /// reverse. Income rows always credit, and expense rows always debit, the absolute amount.
        /// The order of the blocks below is the row order passed to the export.
        /// </summary>
        private void BtnExcel_Click(object sender, EventArgs e)
        {
            models model = new models();
            string DBpath = models.GetDBpath();

            // The connection to the SQLite file at models.GetDBpath is disposed when the using
            // block ends, including when one of the later calls throws.
            using (SQLiteConnection conn = new SQLiteConnection($"Data Source={DBpath}"))
            {
                conn.Open();
                // A null session ID falls back to these fixed values, so the handler does not
                // throw on a missing selection.
                int companyId = CompanyID ?? 1;
                int yearId = YearID ?? 2;
                MessageBox.Show("Print PDF function triggered.");
                // Value.Date drops the time of day before the conversion to DateOnly. These two
                // values are used only in the title string below.
                DateOnly detailedStartDate = DateOnly.FromDateTime(this.dtpStartDate.Value.Date);
                DateOnly detailedEndDate = DateOnly.FromDateTime(this.dtpEndDate.Value.Date);
                lblTitle.Text= $"TrialBalance  as of {detailedStartDate:dd/MM/yyyy} to {detailedEndDate:dd/MM/yyyy}";
                // The calculator receives the StartDate1 and EndDate1 fields, not the picker
                // values, plus the models instance and the resolved company ID.
                var calculator = new ProfitAndLossCalculator(this.StartDate1, this.EndDate1, model, companyId);
                // Create the new TrialBalance object
                trialBalanceData = new List<TrialBalanceItem>();

                // Fill AccountType and AccountName dynamically
                var creditors = calculator.CalculateSundryCreditors();
                // The three party lists are fetched before any rows are added. Each list then goes
                // through the same sign test in its own loop.
                var debitors = calculator.CalculateSundryDebtors();
                var debitorsService = calculator.CalculateSundryDebtorsService();

                // A debtor with a positive balance becomes a debit row under customers. Any other
                // balance becomes a credit row under suppliers. For example, an amount of −1500
                // gives Debit 0 and Credit 1500.
                foreach (var debtor in debitors)
                {
                    // Only a strictly positive amount takes the debit branch. A zero balance falls
                    // to the else branch and appends a supplier row with Credit 0.
                    if (debtor.OutstandingAmount > 0)
                    {
                        TrialBalanceItem assetItem = new TrialBalanceItem
                        {

                            AccountName = debtor.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = debtor.OutstandingAmount > 0 ? debtor.OutstandingAmount : 0.0M,
                            Credit = 0.0M

                        };
                        trialBalanceData.Add(assetItem);
                    }
                    else
                    {
                        TrialBalanceItem assetItem = new TrialBalanceItem
                        {

                            AccountName = debtor.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0.0M,
                            Credit = Math.Abs(debtor.OutstandingAmount)

                        };
                        trialBalanceData.Add(assetItem);
                    }

                }



                // Creditor entries follow the same rule as debtors. The sign decides the label, so
                // a creditor with a positive balance is listed under customers as a debit.
                foreach (var cred in creditors)
                {
                    if (cred.OutstandingAmount > 0)
                    {
                        TrialBalanceItem assetItem = new TrialBalanceItem
                        {

                            AccountName = cred.AccountName,
                            AccountType = "Sundry Debtors(customers)",
                            Debit = cred.OutstandingAmount > 0 ? cred.OutstandingAmount : 0.0M,
                            Credit = 0.0M

                        };
                        trialBalanceData.Add(assetItem);
                    }
                    else
                    {
                        TrialBalanceItem assetItem = new TrialBalanceItem
                        {

                            AccountName = cred.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0.0M,
                            Credit = Math.Abs(cred.OutstandingAmount)

                        };
                        trialBalanceData.Add(assetItem);
                    }

                }

                // Service debtors use the Services label when positive. Zero or negative balances
                // are relabelled as suppliers and credited with the absolute amount.
                foreach (var cred in debitorsService)
                {
                    if (cred.OutstandingAmount > 0)
                    {
                        TrialBalanceItem assetItem = new TrialBalanceItem
                        {

                            AccountName = cred.AccountName,
                            AccountType = "Sundry Debtors(Services)",
                            Debit = cred.OutstandingAmount > 0 ? cred.OutstandingAmount : 0.0M,
                            Credit = 0.0M

                        };
                        trialBalanceData.Add(assetItem);
                    }
                    else
                    {
                        TrialBalanceItem assetItem = new TrialBalanceItem
                        {

                            AccountName = cred.AccountName,
                            AccountType = "Sundry Creditors(Suppliers)",
                            Debit = 0.0M,
                            Credit = Math.Abs(cred.OutstandingAmount)

                        };
                        trialBalanceData.Add(assetItem);
                    }

                }

    
                
                // Exactly one Cash row is added, whatever the amount. A balance of 0 gives a row
                // with both sides 0. A balance of −400 gives Credit 400.
                decimal cashAmount = calculator.CalculateCashamounts();
                TrialBalanceItem assetItem1 = new TrialBalanceItem
                {

                    AccountName = "Cash",
                    AccountType = "Cash",
                    Debit = cashAmount > 0 ? cashAmount : 0.0M,
                    Credit = cashAmount < 0 ? Math.Abs(cashAmount) : 0.0M
                };
                trialBalanceData.Add(assetItem1);

                // Bank balances use the asset convention. For example, 2500 gives Debit 2500, and
                // −250 gives Credit 250 for an overdrawn account.
                var BankAccount = GetBankaccount(StartDate1, EndDate1, companyId);

                foreach (var bank in BankAccount)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Bank Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Loans and advances, deposits, current assets and fixed assets all use this same
                // asset convention, each under its own AccountType label.
                var loanandAdvance = GetLoanandAdvances(StartDate1, EndDate1, companyId);

                foreach (var bank in loanandAdvance)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Loans & Advances(Asset)",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                var depositsasset = GetDepositsAssets(StartDate1, EndDate1, companyId);

                foreach (var bank in depositsasset)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Deposits(Assets)",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                var currentAssets = GetCurrentAssets(StartDate1, EndDate1, companyId);

                foreach (var bank in currentAssets)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Current Assets",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M
                    };
                    trialBalanceData.Add(bankItem);
                }

                // For an asset, a zero balance leaves both Debit and Credit at 0, but the row is
                // still appended.
                var fixedAssets = GetFixedAssets(StartDate1, EndDate1, companyId);

                foreach (var bank in fixedAssets)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Fixed Assets",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M,
                        Credit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Step 2: LoanLiabilities (Liability)
                var loanLiabilitiesList = GetLoanLiabilities(StartDate1, EndDate1, companyId);

                // Liabilities flip the convention: a positive balance is a credit. For example,
                // 10000 gives Credit 10000, and −300 gives Debit 300.
                foreach (var bank in loanLiabilitiesList)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Loan(Liability)",
                        Debit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Step 3: Investments
                var investmentsList = GetInvestments(StartDate1, EndDate1, companyId);

                // Investments are mapped with the liability convention, so a positive investment
                // balance appears in Credit.
                foreach (var bank in investmentsList)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Investment",
                        Debit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Current liabilities follow the same flipped convention as loan liabilities.
                var currentLiabilities = GetCurrentLiabilities(StartDate1, EndDate1, companyId);

                foreach (var bank in currentLiabilities)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Current Liabilities",
                        Debit = bank.OutstandingAmount < 0 ? Math.Abs(bank.OutstandingAmount) : 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                var Capitaldhareaccount = GetCapitalAcc(StartDate1, EndDate1, companyId);

                // Capital rows start at 0 on both sides, and then one side is filled in.
                foreach (var bank in Capitaldhareaccount)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Capital Accounts",
                        Debit = 0m,
                        Credit = 0m

                    };
                    // The test here is >= 0, so a zero capital balance lands on the Credit side as
                    // 0. A negative balance such as −800 gives Debit 800.
                    if (bank.OutstandingAmount >= 0)
                    {
                        bankItem.Credit = bank.OutstandingAmount;
                    }
                    else
                    {
                        bankItem.Debit = Math.Abs(bank.OutstandingAmount);
                    }
                    trialBalanceData.Add(bankItem);
                }


                // Both branches of the Credit expression give the absolute value, so every income
                // row is a credit. For example, −75 gives Credit 75, and Debit stays 0.
                var directTDSIncome = GetTDSDirectIncomeList(StartDate1, EndDate1, companyId);

                foreach (var bank in directTDSIncome)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Direct TDS Income",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)

                    };
                    trialBalanceData.Add(bankItem);
                }

                var inDirectTDSIncome = GetTDSIndirectIncomeList(StartDate1, EndDate1, companyId);

                foreach (var bank in inDirectTDSIncome)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Indirect TDS Income",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Expense rows mirror the income rows. Debit always gets the absolute amount and
                // Credit stays 0, whatever the sign.
                var directTDSExpense = GetTDSDirectExpenseList(StartDate1, EndDate1, companyId);

                foreach (var bank in directTDSExpense)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Direct TDS Expense",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0.0M
                    };
                    trialBalanceData.Add(bankItem);
                }

                var inDirectTDSExpense = GetTDSIndirectExpenseList(StartDate1, EndDate1, companyId);

                foreach (var bank in inDirectTDSExpense)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Indirect TDS Expense",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Rows come from GetInDirectExpenseList and are debited under Indirect Expense
                // with the absolute amount.
                var indriectExpenseanceTDSExpense = GetInDirectExpenseList(StartDate1, EndDate1, companyId);

                foreach (var bank in indriectExpenseanceTDSExpense)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Indirect Expense",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }
                // Rows come from GetDirectExpenseList and are debited under Direct Expense.
                var directanceTDSExpense = GetDirectExpenseList(StartDate1, EndDate1, companyId);

                foreach (var bank in directanceTDSExpense)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Direct Expense",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Rows come from GetDirectIncomeList and are labelled Direct Income, whatever the
                // variable name suggests. They are credited with the absolute amount.
                var indirectincome = GetDirectIncomeList(StartDate1, EndDate1, companyId);

                foreach (var bank in indirectincome)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Direct Income",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Indirect income rows are credited with the absolute amount, like the other
                // income groups.
                var inIncome = GetInDirectIncomeList(StartDate1, EndDate1, companyId);

                foreach (var bank in inIncome)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Indirect Income",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)
                    };
                    trialBalanceData.Add(bankItem);
                }

                // Purchases are debited with the absolute amount under Purchase Accounts.
                var purchase = GetpurchaseList(StartDate1, EndDate1, companyId);

                foreach (var bank in purchase)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Purchase Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0.0M

                    };
                    trialBalanceData.Add(bankItem);
                }
                // Purchase returns share the Purchase Accounts label but go to Credit. A purchase
                // of 1000 and a return of 200 therefore appear as two rows, Debit 1000 and Credit
                // 200, not as a net figure.
                var purchasereturn = GetpurchasereturnList(StartDate1, EndDate1, companyId);

                foreach (var bank in purchasereturn)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Purchase Accounts",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Sales are credited with the absolute amount under Sales Accounts.
                var sales = GetsalesList(StartDate1, EndDate1, companyId);

                foreach (var bank in sales)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Sales Accounts",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount)

                    };
                    trialBalanceData.Add(bankItem);
                }

                // Sales returns share the Sales Accounts label but go to Debit, so sales and their
                // returns stay as separate opposite-side rows.
                var salesreturn = GetsalesreturnList(StartDate1, EndDate1, companyId);

                foreach (var bank in salesreturn)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Sales Accounts",
                        Debit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                        Credit = 0.0M
                    };
                    trialBalanceData.Add(bankItem);
                }



                // Service income is credited with the absolute amount, like the other income
                // groups.
                var service = GetServiceIncomeList(StartDate1, EndDate1, companyId);

                foreach (var bank in service)
                {
                    TrialBalanceItem bankItem = new TrialBalanceItem
                    {

                        AccountName = bank.AccountName,
                        AccountType = "Service Income",
                        Debit = 0.0M,
                        Credit = bank.OutstandingAmount > 0 ? bank.OutstandingAmount : Math.Abs(bank.OutstandingAmount),
                    };
                    trialBalanceData.Add(bankItem);
                }

                

                // The export gets the same field date range as the queries and the fully built
                // list. It runs while the connection is still open, inside the using block.
                GenerateTrialBalanceExcel(StartDate1, EndDate1, trialBalanceData);
            }
        }




    }
}
