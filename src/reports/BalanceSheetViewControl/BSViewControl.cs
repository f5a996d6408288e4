/*
 * Shows one balance-sheet category as a read-only grid of party names and balances, with a closing
 * total row. The constructor stores the date range and a category string, then calls InitializeUI
 * and LoadAccount in that order. InitializeUI reads the company, login and year IDs from
 * SessionData and builds the title label and the grid. LoadAccount parses the dates and picks a
 * branch by the category string. Each branch calls one or more Get methods, keeps the rows it
 * wants and binds a two-column DataTable to the grid.
 */
using Velnerio.data;
using System.Data;
using System.Globalization;
using System.ComponentModel;

namespace Velnerio.reports
{
    public partial class BSViewControl : UserControl
    {
        /// <summary>
        /// The one grid every branch of LoadAccount binds to. It is created in InitializeUI, so it
        /// is null until that has run.
        /// </summary>
        private DataGridView dgvdetails;
        /// <summary>
        /// Read from SessionData in InitializeUI. A null CompanyID makes LoadAccount fall back to
        /// company 1.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;

        /// <summary>
        /// Both dates must be in dd/MM/yyyy form, because LoadAccount parses them with ParseExact
        /// against that exact pattern.
        /// </summary>
        private string startdate { get; set; }
        private string enddate { get; set; }
        /// <summary>
        /// Picks the report branch in LoadAccount by exact, case-sensitive match. A value that
        /// matches no branch leaves the grid empty and the title as "Balance Sheet".
        /// </summary>
        private string type { get; set; }
        private Label lblTitle;
        private IContainer components;

        public BSViewControl(string StartDate, string EndDate, string type2)
        {
            InitializeComponent();
            startdate = StartDate;
            enddate = EndDate;
            type = type2;
            // InitializeUI must run before LoadAccount, since LoadAccount writes to lblTitle and
            // dgvdetails, which only exist after InitializeUI.
            InitializeUI();
            LoadAccount();
        }

        /// <summary>
        /// Builds a fixed title strip above a scrollable area. The area holds a one-column
        /// TableLayoutPanel that contains the grid.
        /// </summary>
        private void InitializeUI()
        {
            // The IDs are taken from the session at the moment the control is built, so a later
            // change to the session does not reach this control.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;

            lblTitle = new Label
            {
                Text = "Balance Sheet",
                Font = new Font("Segoe UI", 12, FontStyle.Bold),
                AutoSize = true,
                Padding = new Padding(10)
            };

            var headerPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 40
            };
            headerPanel.Controls.Add(lblTitle);

            // DataGridView
            dgvdetails = new DataGridView
            {
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true,
                Dock = DockStyle.Fill
            };

            // TableLayoutPanel to hold the grid
            var mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(10)
            };

            // The grid sits in the layout panel, which sits in an auto-scrolling panel, so a grid
            // taller than the control can be scrolled rather than clipped.
            mainLayout.Controls.Add(dgvdetails);
           
            var scrollPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true
            };
            scrollPanel.Controls.Add(mainLayout);

            // Layout
            Controls.Add(scrollPanel);
            // WinForms docks the last-added control first, so the Top header takes its 40-pixel
            // strip before the Fill scroll panel takes what remains. Reversing the two Add calls
            // would let the scroll panel sit under the header.
            Controls.Add(headerPanel);
        }
        /// <summary>
        /// Every branch builds the same table shape: PartyName as text, OutstandingAmount as
        /// decimal and always non-negative, then a "TOTAL OUTSTANDING" row. The branches are
        /// separate ifs, but the string comparisons let at most one of them run.
        /// </summary>
        private void LoadAccount()
        {

            // ParseExact throws a FormatException for any other layout. For example, "2024-04-01"
            // or "1/4/2024" fail, while "01/04/2024" parses as 1 April.
            DateTime startDateTime = DateTime.ParseExact(startdate, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            DateTime endDateTime = DateTime.ParseExact(enddate, "dd/MM/yyyy", CultureInfo.InvariantCulture);

            DateOnly StartDate = DateOnly.FromDateTime(startDateTime);
            DateOnly EndDate = DateOnly.FromDateTime(endDateTime);
            // The fallback to company 1 applies only when the session had no selected company.
            int Company_ID = CompanyID ?? 1;
            


            // Merges the three Get lists and keeps only negative balances. Zero balances are
            // dropped, and so are positive ones, which belong to the Debtor branch.
            if (type == "Creditor")
            {
                lblTitle.Text = "Creditors List and Balance Amount";
                var CLoanCrList = GetCreditorsList(StartDate, EndDate, Company_ID);
                var CLoanDrList = GetDebtorList(StartDate, EndDate, Company_ID);
                var CLoanDServiceList = GetDebtorServiceList(StartDate, EndDate, Company_ID);

                // If the same account appears in more than one source list, it is not merged and
                // will show as separate rows.
                var ClCrCreditors = new List<CreditorDto>(CLoanCrList.Concat(CLoanDrList).Concat(CLoanDServiceList).ToList()).Where(p => p.OutstandingAmount < 0).ToList();
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                // Without an explicit type the column would default to string. Typing it as
                // decimal keeps the amounts numeric in the grid.
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in ClCrCreditors)
                {
                    // Amounts are shown without their sign. For example, a balance of -250.00 is
                    // listed as 250.00.
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                // The total sums the same absolute values as the rows. For example, -250 and -100
                // give 350. An empty list still adds a total row, with 0, because Sum over no
                // items is zero.
                dt.Rows.Add("TOTAL OUTSTANDING", ClCrCreditors.Sum(p => Math.Abs(p.OutstandingAmount)));
                dgvdetails.DataSource = dt;
               
            }
            // Uses the same merged lists as the Creditor branch but keeps only balances above
            // zero, so no account can appear in both reports.
            if (type == "Debtor")
            {
                lblTitle.Text = "Debtors List and Balance Amount";
                var ClCrList = GetCreditorsList(StartDate, EndDate, Company_ID);
                var ClDrList = GetDebtorList(StartDate, EndDate, Company_ID);
                var ClDrServiceList = GetDebtorServiceList(StartDate, EndDate, Company_ID);

                // The sign is already known to be positive here, so the Math.Abs calls below leave
                // the values unchanged.
                var ClDrDebtors = new List<CreditorDto>(ClCrList.Concat(ClDrList).Concat(ClDrServiceList).ToList()).Where(p => p.OutstandingAmount > 0).ToList();
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal));

                foreach (var p in ClDrDebtors)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", ClDrDebtors.Sum(p => Math.Abs(p.OutstandingAmount)));
                dgvdetails.DataSource = dt;
               
            }
            // Only the service list feeds this report. Its rows are not merged with the other two
            // lists.
            if (type == "Service")
            {
                lblTitle.Text = "Service Debtors List and Balance Amount";
                var ClCrList = GetCreditorsList(StartDate, EndDate, Company_ID);
                var ClDrList = GetDebtorList(StartDate, EndDate, Company_ID);

                var ClDrServiceList = GetDebtorServiceList(StartDate, EndDate, Company_ID);
                // When the service list is empty, no table is bound, so the grid shows no rows and
                // no total row, unlike the other branches.
                if (ClDrServiceList.Any())
                {
                    // Keeps balances above zero only. For example, service balances of 300, 0 and
                    // -50 leave just the 300 row, and a total of 300.
                    var ClDrSDebtors = ClDrServiceList.Where(p => p.OutstandingAmount > 0).ToList();
                    var dt = new DataTable();
                    dt.Columns.Add("PartyName");
                    dt.Columns.Add("OutstandingAmount", typeof(decimal));

                    foreach (var p in ClDrSDebtors)
                    {
                        dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                    }
                    dt.Rows.Add("TOTAL OUTSTANDING", ClDrSDebtors.Sum(p => Math.Abs(p.OutstandingAmount)));
                    dgvdetails.DataSource = dt;
                    
                }
            }
            // From here on, each branch lists every row its Get method returns, with no filter on
            // sign. A negative and a positive balance both appear as positive amounts, and both
            // add to the total.
            if (type == "LoanLiability")
            {
                lblTitle.Text = "Loan/Money Lender List and Balance Amount";
                var loanLiabilities = GetLoanLiabilities(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                // Because of Math.Abs, a lender with 500 and another with -200 total 700, not 300.
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));
                dgvdetails.DataSource = dt;
               
            }
            // The list variable here keeps the name loanLiabilities, but it holds whatever
            // GetInvestments returns.
            if (type == "Investment")
            {
                lblTitle.Text = "Investment Holder List and Balance Amount";
                var loanLiabilities = GetInvestments(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
               
            }
            // Same shape as the branches above it, filled from GetCapitalAcc with no sign filter.
            if (type == "Capital")
            {
                lblTitle.Text = "Capital Holder List and Balance Amount";
                var loanLiabilities = GetCapitalAcc(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
              
            }
            // Same shape as the branches above it, filled from GetLoanandAdvances.
            if (type == "Advance")
            {
                lblTitle.Text = "Loan Advance Holder List and Balance Amount";
                var loanLiabilities = GetLoanandAdvances(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));
                dgvdetails.DataSource = dt;
              
            }
            // Same shape as the branches above it, filled from GetDepositsAssets. The title keeps
            // the double space from its string literal.
            if (type == "Deposit")
            {
                lblTitle.Text = "Bank Deposit  List and Balance Amount";
                var loanLiabilities = GetDepositsAssets(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
            }
            // Same shape as the branches above it, filled from GetFixedAssets.
            if (type == "FixedAsset")
            {
                lblTitle.Text = "Fixed Assets List and Balance Amount";
                var loanLiabilities = GetFixedAssets(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
               
            }
            // Same shape as the branches above it, filled from GetBankaccount. Overdrawn and
            // positive balances are both shown as positive and add to the total.
            if (type == "Bank")
            {
                lblTitle.Text = "Bank Accounts List and Balance Amount";
                var loanLiabilities = GetBankaccount(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
             
            }
            // Same shape as the branches above it, filled from GetCurrentAssets.
            if (type == "CurrentAsset")
            {
                lblTitle.Text = "Current Assets List and Balance Amount";
                var loanLiabilities = GetCurrentAssets(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
             
            }
            // The last branch, filled from GetCurrentLiabilities. After it, the grid holds
            // whichever table was bound, or nothing if no branch matched.
            if (type == "CurrentLiability")
            {
                lblTitle.Text = "Current Liability List and Balance Amount";
                var loanLiabilities = GetCurrentLiabilities(StartDate, EndDate, Company_ID);
                var dt = new DataTable();
                dt.Columns.Add("PartyName");
                dt.Columns.Add("OutstandingAmount", typeof(decimal)); // Decimal formatting

                foreach (var p in loanLiabilities)
                {
                    dt.Rows.Add(p.AccountName, Math.Abs(p.OutstandingAmount));
                }
                dt.Rows.Add("TOTAL OUTSTANDING", loanLiabilities.Sum(p => Math.Abs(p.OutstandingAmount)));

                dgvdetails.DataSource = dt;
            
            }
        }
    }
}
