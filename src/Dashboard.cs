/*
 * Builds the start screen of the accounting app as a WinForms user control. At construction it
 * reads balances, latest transactions, low-stock products and monthly sales totals from the SQLite
 * database for the company in SessionData, and stores them as formatted strings and lists on the
 * control's properties. It then lays out a header, a grid of quick-action buttons, summary cards,
 * a low-stock list and a WebView2 line chart from those properties, and does no queries of its own
 * while doing so, so LoadData must run first. Every quick-action button goes through one click
 * handler, which opens the matching entry control in a maximized modal form or opens a report
 * window. The chart is built last and asynchronously, and if it fails the rest of the dashboard
 * stays in place.
 */
using Velnerio.data;
using Velnerio.details;
using Velnerio.purchases;
using Velnerio.returns;
using Velnerio.Sales;

using FontAwesome.Sharp;

using System.Data;
using System.Data.SQLite;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Velnerio.reports;
using System.Windows.Forms;

namespace Velnerio
{
    public class DashboardControl : UserControl
    {
        #region Private Fields

        private Panel mainPanel;
        private FlowLayoutPanel quickActionsPanel;
        private GroupBox recentTransactionsGroup;
        private GroupBox accountSummaryGroup;
        private GroupBox lowStockGroup;
        private ListBox lowStockList;
        private WebView2 webView;

        /// <summary>
        /// Panel handed to the constructor and passed on to every entry control the quick actions
        /// open. It is only read in the click handler, so it is already set by the time any button
        /// can be clicked.
        /// </summary>
        private Panel _parentpanel;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Display strings filled by LoadData with balances formatted to two decimals. BuildLayout
        /// appends them after a rupee sign in the Account Summary card.
        /// </summary>
        public string Cash { get; set; }
        public string bank { get; set; }
        public string deposit { get; set; }
        public string debtor { get; set; }
        public string loanadvance { get; set; }
        public string Creditor { get; set; }
        public string servicedebtor { get; set; }
        /// <summary>
        /// Ready-made sentences for the Recent Transactions card: either the amount and date of the
        /// newest record, or a "No recent ..." message when there is none.
        /// </summary>
        public string Lastpurchase { get; set; }
        public string Lastsales { get; set; }
        public string Lastservice { get; set; }
        public int Companyid { get; set; }
        public int Loginid { get; set; }
        /// <summary>
        /// Set only when the session names a financial year that exists for this company, in
        /// dd/MM/yyyy form; otherwise they stay null.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// Parallel lists with one entry per calendar month that has sales, oldest first, so index
        /// i of Months labels index i of SalesData on the chart. The initializers keep them
        /// non-null before LoadData replaces them.
        /// </summary>
        public List<decimal> SalesData { get; set; } = new List<decimal>();
        public List<string> Months { get; set; } = new List<string>();
        /// <summary>
        /// Products whose stock is at or below their redl value; CreateLowStockPanel writes one
        /// label per entry.
        /// </summary>
        public List<product> LowStockProducts { get; set; } = new List<product>();
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters: LoadData fills the properties that BuildLayout reads. BuildLayout is
        /// async void, so it returns here as soon as the first awaited step of the chart setup is
        /// pending, after all other sections exist. _parentpanel is assigned after that, which is
        /// early enough because only a button click reads it.
        /// </summary>
        public DashboardControl(Panel parentpanel)
        {
            InitializeComponent();

            LoadData();
            BuildLayout();


            _parentpanel = parentpanel;
        }
        /// <summary>
        /// Creates the whole control tree from the values LoadData stored. Because the method is
        /// async void, an exception after an await would go to the UI thread's synchronization
        /// context instead of the caller; the try around the chart call keeps chart failures inside
        /// this method.
        /// </summary>
        private async void BuildLayout()
        {
            this.Dock = DockStyle.Fill;
            // Scrollable root that hosts every section. AutoScroll lets the stacked sections grow
            // taller than the visible area.
            Panel mainPanel = new Panel { Dock = DockStyle.Fill };
            mainPanel.AutoScroll = true;
            mainPanel.Padding = new Padding(20);
            mainPanel.BackColor = Color.FromArgb(245, 248, 251);
            this.Controls.Add(mainPanel);
            this.BackColor = Color.FromArgb(245, 248, 251);

            // Outer container
            FlowLayoutPanel outerPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoSize = true,
                Dock = DockStyle.Top
            };
            // outerPanel stacks sections top to bottom in the order they are added: header,
            // subtitle, quick actions, the two-card row, the low-stock row and finally the chart.
            mainPanel.Controls.Add(outerPanel);

            // Header
            FlowLayoutPanel headerPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                AutoSize = true,
                Margin = new Padding(0, 10, 0, 0)
            };
            outerPanel.Controls.Add(headerPanel);


            // Create the IconPictureBox
            IconPictureBox dashboardIcon = new IconPictureBox
            {
                IconChar = IconChar.GaugeHigh,
                IconColor = Color.FromArgb(33, 37, 41), // Dark Gray
                IconSize = 36, // Adjust size as needed
                Size = new Size(40, 40),
                BackColor = Color.Transparent,
                Margin = new Padding(0, 5, 10, 0) // Spacing from heading
            };
            headerPanel.Controls.Add(dashboardIcon);

            Label heading = new Label
            {
                Text = "Welcome to Velnerio Dashboard",
                Font = new Font("Segoe UI", 18, FontStyle.Bold),
                AutoSize = true,
                Margin = new Padding(0, 8, 0, 0)
            };
            headerPanel.Controls.Add(heading);

            Label welcomeSub = new Label
            {
                Text = "Manage your accounts with ease.",
                Font = new Font("Segoe UI", 12),
                AutoSize = true,
                Margin = new Padding(50, 5, 0, 20)
            };
            outerPanel.Controls.Add(welcomeSub);

            // Quick Actions
            FlowLayoutPanel quickActionsPanel1 = new FlowLayoutPanel
            {
                AutoSize = true,
                WrapContents = true,
                FlowDirection = FlowDirection.LeftToRight,
                Margin = new Padding(0, 0, 0, 20)
            };

            // Each key is both the button caption and its Tag. QuickActionButton_Click switches on
            // the Tag text, so renaming a key here needs the same change in the switch, or the
            // click falls to the "Unknown Action" message.
            Dictionary<string, IconChar> quickActions = new Dictionary<string, IconChar> {
    { "Add Purchase", IconChar.CartShopping },
    { "Add Sales", IconChar.CashRegister },
    { "Add Returns Purchase", IconChar.ArrowRotateLeft },
    { "Add Returns Sales", IconChar.RightLeft },
    { "Add Payment", IconChar.MoneyCheckDollar },
    { "Add Receipt", IconChar.Receipt },
    { "Add Service", IconChar.ScrewdriverWrench },
    { "Add TDS", IconChar.Percent },
    { "Add Contra", IconChar.ArrowsLeftRight },
    { "Check Report", IconChar.ChartLine },
    { "SmartScreen1", IconChar.Display },
    { "SmartScreen2", IconChar.TabletScreenButton },
    { "Sales Order", IconChar.Book },
    { "Purchase Order", IconChar.CalendarCheck },
    { "Service Order", IconChar.Tags }
};


            // Buttons are added in the dictionary's enumeration order and wrap onto new rows as
            // the panel width allows.
            foreach (var quickAction in quickActions)
            {
                IconButton btn = new IconButton
                {
                    Text = quickAction.Key,
                    IconChar = quickAction.Value,
                    IconColor = Color.White,
                    IconFont = IconFont.Auto,
                    TextAlign = ContentAlignment.BottomCenter,
                    TextImageRelation = TextImageRelation.ImageAboveText,
                    BackColor = Color.Teal,
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Width = 120,
                    Height = 120,
                    Margin = new Padding(15),
                    Font = new Font("Segoe UI", 10, FontStyle.Bold),
                    Tag = quickAction.Key,
                    IconSize = 40 // Adjust icon size for visibility
                };
                btn.FlatAppearance.BorderSize = 0;
                // All buttons share one handler, and the Tag set above is how it tells them apart.
                btn.Click += QuickActionButton_Click;
                quickActionsPanel1.Controls.Add(btn);
            }
            outerPanel.Controls.Add(quickActionsPanel1);

            // Create a TableLayoutPanel inside the outer panel
            TableLayoutPanel mainLayout = new TableLayoutPanel
            {
                ColumnCount = 2, // create 2 columns
                AutoSize = true, // automatically resize
                Dock = DockStyle.Top // Dock to the top of the outer panel
            };

            // Add columns with percentage width
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F)); // 60% for Recent Transactions
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F)); // 50% for Account Summary

            // Add your panels to each column
            mainLayout.Controls.Add(CreateCard2("Recent Transactions", new[] { 
                "Purchase Tran #1 - " + Lastpurchase,
                 "Sales Tran #2 - " + Lastsales,
                  "Service Tran #3 - " + Lastservice
            }), 0, 0); // column 0 (Recent Transactions)

            // Both card texts are built from strings LoadData already prepared, so no number
            // formatting happens here; the amounts already carry two decimals.
            mainLayout.Controls.Add(CreateCard("Account Summary", new[] { "Cash Balance: ₹ " +Cash,
                "Bank Deposits: ₹ "+ bank,
                "Debtors: ₹ "+debtor,
                "Creditors: ₹ "+Creditor,
                "Service Debtors: ₹ "+servicedebtor}), 1, 0); // column 1 (Account Summary)

            // Add the mainLayout to the outer panel
            outerPanel.Controls.Add(mainLayout);

            // Create the TableLayoutPanel
            TableLayoutPanel tablePanel = new TableLayoutPanel
            {
                RowCount = 1,
                ColumnCount = 2,
                Dock = DockStyle.Top,
                Width = 1200,
                Height = 300,
                CellBorderStyle = TableLayoutPanelCellBorderStyle.None
            };

            // Set columns to 50% width each
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));


            // Only column 0 of this two-column row is filled. The low-stock panel is fixed at 600
            // by 200 pixels and scrolls when its list is longer.
            Panel lowStockGroup = CreateLowStockPanel();
            tablePanel.Controls.Add(lowStockGroup, 0, 0);





            outerPanel.Controls.Add(tablePanel);

            // The chart needs the WebView2 runtime, a writable common application data folder and
            // the chart.js file. Any exception from those is swallowed here, so the dashboard
            // still shows without a chart.
            try
            {
                await AddSalesChartWebViewAsync(outerPanel, Months, SalesData);
            }
            catch (Exception)
            {
                // chart is optional; continue without it
            }


        }

        private Panel CreateCard(string title, string[] lines)
        {
            // Outer card panel
            Panel card = new Panel
            {
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Padding = new Padding(10),
                Margin = new Padding(10),
                Width = 400,
                Height = 200
            };

            // Title Label (at TOP)
            Label titleLabel = new Label
            {
                Text = title,
                Font = new Font("Segoe UI", 12, FontStyle.Bold),
                ForeColor = Color.DarkBlue,
                AutoSize = true,
                Dock = DockStyle.Top // <<< Important: Dock to top
            };
            card.Controls.Add(titleLabel);

            // Add other lines manually below
            int y = 40; // Start after title
            foreach (var line in lines)
            {
                Label lbl = new Label
                {
                    Text = line,
                    Location = new Point(10, y),
                    AutoSize = true,
                    Font = new Font("Segoe UI", 9, FontStyle.Bold)
                };
                card.Controls.Add(lbl);
                y += 25; // Spacing
            }

            return card;
        }

        /// <summary>
        /// Same card as CreateCard but 600 pixels wide, used for the longer transaction lines.
        /// </summary>
        private Panel CreateCard2(string title, string[] lines)
        {// Outer card panel
            Panel card = new Panel
            {
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Padding = new Padding(10),
                Margin = new Padding(10),
                Width = 600,
                Height = 200
            };

            // Title Label (at TOP)
            Label titleLabel = new Label
            {
                Text = title,
                Font = new Font("Segoe UI", 12, FontStyle.Bold),
                ForeColor = Color.DarkBlue,
                AutoSize = true,
                Dock = DockStyle.Top // <<< Important: Dock to top
            };
            card.Controls.Add(titleLabel);

            // Add other lines manually below
            int y = 40; // Start after title
            foreach (var line in lines)
            {
                Label lbl = new Label
                {
                    Text = line,
                    Location = new Point(10, y),
                    AutoSize = true,
                    Font = new Font("Segoe UI", 9, FontStyle.Bold)
                };
                card.Controls.Add(lbl);
                y += 25; // Spacing
            }

            return card;
        }


        private void DashboardControl_Load(object sender, EventArgs e)
        {



        }


        /// <summary>
        /// Reads the action name from the Tag of the clicked button and opens the matching screen.
        /// IconButton derives from Button, so the cast succeeds for the quick-action buttons. A
        /// null sender or Tag gives a null action, which matches no case and reaches the default
        /// message.
        /// </summary>
        private void QuickActionButton_Click(object sender, EventArgs e)
        {
            string action = (sender as Button)?.Tag?.ToString();
            Form form = null;

            models model = new models();
            string Dbpath = models.GetDBpath();

            // The connection is opened for every action, but only the two SmartScreen branches
            // query it. Because ShowDialog blocks inside this using block, the connection stays
            // open until the modal form closes.
            using (SQLiteConnection dbconnection = new SQLiteConnection($"Data Source={Dbpath}"))
            {
                dbconnection.Open();

                switch (action)
                {
                    case "Add Purchase":
                        // The close callback captures the variable form, not its current value.
                        // form is still null here, but it is assigned on the next line before the
                        // dialog can run, so the callback closes the right window when the entry
                        // control invokes it.
                        AddPurchaseControl p1 = new AddPurchaseControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add Purchase";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p1.Dock = DockStyle.Fill;
                        form.Controls.Add(p1);
                        // Each entry screen is shown the same way: a borderless form maximized
                        // over the screen, with the control docked to fill it. The form is opened
                        // modally, so this handler waits here until it is closed.
                        form.ShowDialog();
                        break;

                    // The branches through Add Contra repeat the purchase pattern; only the
                    // control type and the caption change.
                    case "Add Sales":
                        AddSalesControl p2 = new AddSalesControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add Sales";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p2.Dock = DockStyle.Fill;
                        form.Controls.Add(p2);
                        form.ShowDialog();
                        break;

                    case "Add Returns Purchase":
                        AddPurchaseReturnControl p3 = new AddPurchaseReturnControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add PurchaseReturn";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p3.Dock = DockStyle.Fill;
                        form.Controls.Add(p3);
                        form.ShowDialog();
                        break;

                    case "Add Returns Sales":
                        AddSalesReturnControl p4 = new AddSalesReturnControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add SalesReturn";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p4.Dock = DockStyle.Fill;
                        form.Controls.Add(p4);
                        form.ShowDialog();
                        break;

                    case "Add Payment":
                        AddPaymentControl p5 = new AddPaymentControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add Payment";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p5.Dock = DockStyle.Fill;
                        form.Controls.Add(p5);
                        form.ShowDialog();
                        break;

                    case "Add Receipt":
                        AddReceiptControl p6 = new AddReceiptControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add Receipt";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p6.Dock = DockStyle.Fill;
                        form.Controls.Add(p6);
                        form.ShowDialog();
                        break;

                    case "Add Service":
                        AddSaleServiceControl p7 = new AddSaleServiceControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add SaleService";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p7.Dock = DockStyle.Fill;
                        form.Controls.Add(p7);
                        form.ShowDialog();
                        break;

                    case "Add TDS":
                        AddEditTDSControl p8 = new AddEditTDSControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add TDS";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p8.Dock = DockStyle.Fill;
                        form.Controls.Add(p8);
                        form.ShowDialog();
                        break;

                    case "Add Contra":
                        AddEditContraentryControl p9 = new AddEditContraentryControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "Add Contra";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        p9.Dock = DockStyle.Fill;
                        form.Controls.Add(p9);
                        form.ShowDialog();
                        break;

                    case "SmartScreen1":
                         SmartScreenControl2 smartScreen1 = new SmartScreenControl2(this._parentpanel, () => form.Close());
                        
                         form = new Form();
                        form.Text = "SmartScreen1";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        smartScreen1.Dock = DockStyle.Fill;
                        form.Controls.Add(smartScreen1);

                        // The company's product list is read while the connection is open and
                        // handed to the control before the form is shown, so the screen opens
                        // already filled.
                        var productList = model.ProductList(dbconnection, SessionData.SelectedCompanyId).ToList();
                        smartScreen1.LoadProducts(productList);

                        form.ShowDialog();
                        break;

                    case "SmartScreen2":


                        SmartScreenControl smartScreen2 = new SmartScreenControl(this._parentpanel, () => form.Close());
                        form = new Form();
                        form.Text = "SmartScreen2";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.WindowState = FormWindowState.Maximized;
                        form.FormBorderStyle = FormBorderStyle.None;
                        smartScreen2.Dock = DockStyle.Fill;
                        form.Controls.Add(smartScreen2);

                        // This screen is filled from SupplierList instead of ProductList, through
                        // the same LoadProducts call. SupplierList takes the company id first and
                        // the connection second.
                        var productList2 = model.SupplierList(SessionData.SelectedCompanyId, dbconnection).ToList();
                        smartScreen2.LoadProducts(productList2);

                        form.ShowDialog();
                        break;

                    case "Sales Order":
                    case "Purchase Order":
                    case "Service Order":
                        // The three order actions share one branch. The title is the action text,
                        // and the control type is picked by comparing that same text. Unlike the
                        // other entry branches, this form keeps its default border.
                        form = new Form { Text = action, StartPosition = FormStartPosition.CenterScreen, WindowState = FormWindowState.Maximized };
                        UserControl order = action == "Sales Order" ? new AddSalesOrderControl(this._parentpanel, () => form.Close())
                            : action == "Purchase Order" ? new AddPurchaseOrderControl(this._parentpanel, () => form.Close())
                            : new AddServiceOrderControl(this._parentpanel, () => form.Close());
                        order.Dock = DockStyle.Fill;
                        form.Controls.Add(order);
                        form.ShowDialog();
                        break;

                    case "Check Report":
                        // Reports open as a separate, non-modal window and this dashboard control
                        // is hidden; nothing in this handler shows it again.
                        ReportForm main = new ReportForm();
                        main.Show();
                        this.Hide();
                        break;

                    default:
                        MessageBox.Show("Unknown Action");
                        break;
                }
            }
        }


        /// <summary>
        /// Runs every query synchronously on one connection for SessionData.SelectedCompanyId and
        /// stores the results in the properties. Each list is filtered again by companyid in
        /// memory. Any database exception propagates up to the constructor.
        /// </summary>
        private void LoadData()
        {

            models Model = new models();
            string Dbpath = models.GetDBpath();

            using (SQLiteConnection dbconnection = new SQLiteConnection($"Data Source={Dbpath}"))
            {
                dbconnection.Open();
                var Companyid = SessionData.SelectedCompanyId;
                int? sessionFinancialYear = SessionData.SelectedFinancialYearId;
                // StartDate and EndDate are set only when the session's financial year is found
                // for this company; the dates are formatted with the invariant culture in
                // day/month/year order.
                if (sessionFinancialYear != null)
                {
                    financial_year? model_f = Model.FinancialYearsList(dbconnection, Companyid)
      .FirstOrDefault(f => f.financial_year_id == sessionFinancialYear
                          && f.companyid == Companyid);

                    if (model_f != null)
                    {
                        StartDate = model_f.start_date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        EndDate = model_f.end_time.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        DateTime start = DateTime.ParseExact(StartDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        DateTime end = DateTime.ParseExact(EndDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        DateOnly startdate1 = DateOnly.FromDateTime(start);
                        DateOnly endDate1 = DateOnly.FromDateTime(end);
                    }
                }

                // Finds the financial year of this company whose start and end range contains
                // today's date; the result is null when none does.
                financial_year active_year = Model.FinancialYearsList(dbconnection, Companyid)
   .FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today)
                         && fy.end_time >= DateOnly.FromDateTime(DateTime.Today)
                         && fy.companyid == Companyid);
                // The three party groups are matched by exact account_type text, so spelling and
                // case must match the stored values.
                List<financial_accounts> creditAccounts = Model.FinancialList(dbconnection, Companyid)
.Where(p => p.account_type == "Sundry Creditors(Suppliers)" && p.companyid == Companyid).ToList();
                decimal totalcreator = 0;
                List<financial_accounts> debitrsAccounts = Model.FinancialList(dbconnection, Companyid)
.Where(p => p.account_type == "Sundry Debtors(customers)" && p.companyid == Companyid).ToList();
                decimal totaldebtor = 0;
                List<financial_accounts> salecreditrsAccounts = Model.FinancialList(dbconnection, Companyid)
.Where(p => p.account_type == "Sundry Debtors(Services)" && p.companyid == Companyid).ToList();
                decimal totaldebtor2 = 0;
                // Balances are split by sign, not by group: a positive balance adds to the debtor
                // total, and a negative one adds its absolute value to the creditor total. For
                // example, debtor balances 500 and -120 with creditor balances -300 and 50 give
                // debtor = 550 and Creditor = 420.
                foreach (var account in debitrsAccounts)
                {
                    if (account.balance > 0)
                        totaldebtor += account.balance;
                    else
                        totalcreator += Math.Abs(account.balance);
                }

                foreach (var account in creditAccounts)
                {
                    if (account.balance > 0)
                        totaldebtor += account.balance;
                    else
                        totalcreator += Math.Abs(account.balance);
                }
                // Positive balances of service debtor accounts go to a separate total shown as
                // Service Debtors, while their negative balances still join the creditor total. A
                // balance of exactly zero takes the else branch and adds nothing.
                foreach (var account in salecreditrsAccounts)
                {
                    if (account.balance > 0)
                        totaldebtor2 += account.balance;
                    else
                        totalcreator += Math.Abs(account.balance);
                }
                financial_accounts? cashRecord = Model.FinancialList(dbconnection,Companyid)
        .FirstOrDefault(p => p.account_type == "Cash-in-Hand" && p.companyid == Companyid);
                // With no cash account the balance is 0 rather than null.
                decimal cashbalance = cashRecord?.balance ?? 0;

                List<financial_accounts>? bankRecord = Model.FinancialList(dbconnection, Companyid)
        .Where(p => p.account_type == "Bank Accounts" && p.companyid == Companyid).ToList();

                // All bank accounts are summed, and an empty list sums to 0.
                decimal bankbalance = bankRecord?.Sum(p => p.balance) ?? 0;
                decimal totalamount = cashbalance + bankbalance;

                // F2 gives two decimals in the current culture; for example, 1234.5 becomes
                // 1234.50.
                Cash = cashbalance.ToString("F2");
                debtor = totaldebtor.ToString("F2");
                Creditor = totalcreator.ToString("F2");
                servicedebtor = totaldebtor2.ToString("F2");
                bank = bankbalance.ToString("F2");
                // Fetch the last purchase record ordered by date (descending)
                var purchases = Model.PurchasesListById(Companyid, dbconnection)
                     .Where(p => p.companyid == Companyid)
                    .OrderByDescending(p => p.purchase_date)
                    .FirstOrDefault();
                // The newest purchase is the one with the latest purchase_date. The "/" in the
                // format is the current culture's date separator, and the date text is not shown
                // when there is no purchase.
                string date = purchases?.purchase_date.ToString("dd/MM/yyyy") ?? "N/A";
                Lastpurchase = purchases != null
                    ? $"Purchase Amount: {purchases.total_amount:F2}  On Date {date}"
                    : "No recent purchases available.";
                sales? sales1 = Model.SalesListById(dbconnection, Companyid)
    .Where(p => p.companyid == Companyid)
    .OrderByDescending(p => p.sale_date)
    .FirstOrDefault();
                string date1 = sales1?.sale_date.ToString("dd/MM/yyyy") ?? "N/A";
                Lastsales = sales1 != null
                    ? $"Sales Amount: {sales1.total_amount:F2}  On Date {date1}"
                    : "No recent sales available.";

                invoice? service = Model.InvoiceListById(Companyid, dbconnection)
    .Where(p => p.companyid == Companyid)
    .OrderByDescending(p => p.service_date)
    .FirstOrDefault();
                string date2 = service?.service_date.ToString("dd/MM/yyyy") ?? "N/A";
                Lastservice = service != null
                    ? $"Service Amount: {service.total_amount:F2}  On Date {date2}"
                    : "No recent services available.";

                // A product counts as low when stock is less than or equal to redl, so equal
                // values are included.
                LowStockProducts = Model.ProductList(dbconnection, Companyid)
     .Where(p => p.stock <=p.redl && p.companyid == Companyid).ToList();
                // Sales are grouped by calendar year and month and summed. Each group is keyed by
                // the first day of its month so that OrderBy sorts them in time order. Months with
                // no sales produce no entry, so the chart's axis skips them.
                var salesData = Model.SalesListById(dbconnection, Companyid)
         .GroupBy(s => new { s.sale_date.Year, s.sale_date.Month })
         .Select(g => new
         {
             MonthYear = new DateTime(g.Key.Year, g.Key.Month, 1),
             Total = g.Sum(x => x.total_amount)
         })
         .OrderBy(x => x.MonthYear)
         .ToList();

                // "MMM yyyy" uses the current culture's abbreviated month names. Both lists are
                // projected from the same ordered list, so their indexes line up.
                Months = salesData.Select(x => x.MonthYear.ToString("MMM yyyy")).ToList();
                SalesData = salesData.Select(x => x.Total).ToList();

            }
        }

        /// <summary>
        /// Builds a bordered, scrolling 600 by 200 panel with a red title followed by one label per
        /// LowStockProducts entry; with an empty list only the title appears.
        /// </summary>
        private Panel CreateLowStockPanel()
        {
            Panel lowStockGroup = new Panel
            {
                Width = 600,
                Height = 200,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.White,
                AutoScroll = true,
                Margin = new Padding(10, 20, 0, 0)
            };

            // FlowLayoutPanel for low stock vertical list
            FlowLayoutPanel stockFlowPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                Dock = DockStyle.Fill,
                AutoSize = true,
                WrapContents = false
            };

            // Title
            Label lowStockTitle = new Label
            {
                Text = "Low Stock Products",
                Font = new Font("Segoe UI", 12, FontStyle.Bold),
                ForeColor = Color.Red,
                AutoSize = true,
                Margin = new Padding(10, 10, 0, 10)
            };
            stockFlowPanel.Controls.Add(lowStockTitle);

            foreach (var product in LowStockProducts)
            {

                Label productLabel = new Label
                {
                    Text = $"Product # {product.product_name} - Only {product.stock} left!",
                    Font = new Font("Segoe UI", 9, FontStyle.Bold),
                    AutoSize = true,
                    Margin = new Padding(10, 2, 0, 2)
                };
                stockFlowPanel.Controls.Add(productLabel);
            }

            lowStockGroup.Controls.Add(stockFlowPanel);
            return lowStockGroup;
        }


        /// <summary>
        /// Replaces any existing chart view and creates a WebView2 docked at the bottom of the
        /// given container. It initializes the view with a fixed user-data folder and then loads a
        /// self-contained HTML page. It adds controls, so it must run on the UI thread. Failures in
        /// creating the runtime or reading chart.js reach the caller as exceptions.
        /// </summary>
        public async Task AddSalesChartWebViewAsync(
    Panel container,
    List<string> months,
    List<decimal> salesData)
        {
            // remove existing webView if present (useful when refreshing)
            if (webView != null)
            {
                // Removing and disposing the old view before creating a new one stops a repeated
                // call from stacking charts.
                container.Controls.Remove(webView);
                webView.Dispose();
                webView = null;
            }

            // create and add WebView2
            webView = new WebView2
            {
                Dock = DockStyle.Bottom,
                Height = 300
            };
            container.Controls.Add(webView);

            // ---- Use a shared folder under ProgramData (works in EXE and Installer/Program Files) ----
            string userDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Velnerio",
                "WebView2"
            );

            // Create environment and WebView2 core
            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
            // The user data folder sits under the common application data folder, so every Windows
            // user of the machine shares it. CoreWebView2 stays null until EnsureCoreWebView2Async
            // completes, so this await must come before any use of it.
            await webView.EnsureCoreWebView2Async(env);

            // Load inline HTML with embedded chart.js
            string html = GenerateChartHtmlEmbedded(months, salesData);
            // NavigateToString renders the generated markup directly without a file or server;
            // chart.js travels inside the page.
            webView.CoreWebView2.NavigateToString(html);
        }

        /// <summary>
        /// Returns the Bottom of the most recently added direct child, or 0 when there are none.
        /// </summary>
        private int GetLastControlBottom()
        {
            if (Controls.Count == 0) return 0;
            return Controls[Controls.Count - 1].Bottom;
        }

        private string GenerateChartHtmlEmbedded(List<string> months, List<decimal> salesData)
        {
            // Each month label is wrapped in single quotes to form a JavaScript string array.
            // Sales totals use the invariant culture, so 1500.5 is written with a dot whatever the
            // system locale, giving for example 1500.5,200 for two months.
            var monthsJs = string.Join(",", months.Select(m => $"'{m}'"));
            var salesJs = string.Join(",", salesData.Select(s => s.ToString(System.Globalization.CultureInfo.InvariantCulture)));

            // read chart.js from the app folder
            var chartJsPath = System.IO.Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, "images", "chart.js");

            // Reads chart.js from the images folder beside the executable. If the file is missing
            // this throws, and BuildLayout's catch leaves the already added WebView2 without
            // content.
            var chartJsText = System.IO.File.ReadAllText(chartJsPath);

            // Double braces are escapes in this interpolated verbatim string and reach the page as
            // single braces. The chart draws a filled, smoothed line, and with maintainAspectRatio
            // off it fills the 300-pixel height of the view.
            return $@"
<!doctype html>
<html>
<head>
  <meta charset='utf-8'/>
  <style>
    html,body,canvas{{height:100%;margin:0;padding:0}}body{{height:100%}}
  </style>
  <script>
    {chartJsText}
  </script>
</head>
<body>
 
  <canvas id='salesChart' style='width:100%;height:100%'></canvas>
  <script>
    const ctx = document.getElementById('salesChart').getContext('2d');
    new Chart(ctx, {{
      type: 'line',
      data: {{
        labels: [{monthsJs}],
        datasets: [{{
          label: 'Sales (₹)',
          data: [{salesJs}],
          borderColor: 'rgba(75,192,192,1)',
          backgroundColor: 'rgba(75,192,192,0.2)',
          fill: true,
          tension: 0.4
        }}]
      }},
      options: {{
        responsive: true,
        maintainAspectRatio: false
      }}
    }});
  </script>
</body>
</html>";
        }
        /// <summary>
        /// Disposes the WebView2 explicitly during managed disposal, ignores any exception from it,
        /// and nulls the field afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose your designer components
                components?.Dispose();

                // Dispose the WebView2 explicitly (important)
                if (webView != null)
                {
                    try
                    {
                        webView.Dispose();
                    }
                    catch { /* ignore */ }
                    webView = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: font-based autoscaling from 7 by 17 base dimensions and the Load
        /// handler. The constructor calls it before LoadData.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "DashboardControl";
            Load += DashboardControl_Load;
            ResumeLayout(false);
        }

        #endregion
    }
}
