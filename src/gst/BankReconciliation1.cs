/*
 * Builds a bank reconciliation screen that sets unreconciled bank statement lines beside the
 * company's unreconciled ledger vouchers for one bank account and date range, and pairs them
 * automatically. Clicking Search loads every voucher type (purchases, payments, sales, receipts,
 * contra entries, purchase and sales returns, service invoices) from SQLite through models, turns
 * each into a Transaction, and matches statement lines against them with either a fuzzy or a
 * rule-based method. Both grids are then bound, and button columns are added so the user can mark
 * matched rows as reconciled or open add and edit forms. Each form runs in a modal dialog whose
 * callback closes it and clicks Search again to rebuild the grids. CompanyID and the bank combo
 * box are set up in InitializeUI, so it has to run before LoadAccounts and before any search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.purchases;
using Velnerio.returns;
using Velnerio.Sales;
using FontAwesome.Sharp;
using FuzzySharp;
using Velnerio.details;

namespace Velnerio.gst
{
    /// <summary>
    /// Hosts the whole reconciliation screen; the per-search lists below are replaced on every
    /// Search click, and the grids are rebound to them.
    /// </summary>
    public class BankReconciliation1 : UserControl
    {
        /// <summary>
        /// Host panel received in the constructor; it is handed to every add or edit control and is
        /// the panel NavigateTo fills.
        /// </summary>
        private Panel _parentPanel;
        /// <summary>
        /// Copied from SessionData while the UI is built; CompanyID scopes every query and update,
        /// and the search passes 1 when it is null.
        /// </summary>
        private int? CompanyID, LoginID, YearID;
        private ComboBox cmbBankList;
        /// <summary>
        /// Ledger vouchers of every type for the chosen account and range, in the order they were
        /// gathered, before sorting.
        /// </summary>
        private List<Transaction> Transactions;
        /// <summary>
        /// Date-ordered, distinct ledger list bound to the lower grid; matching writes MatchStatus
        /// straight onto these objects, so the grid shows the result.
        /// </summary>
        private List<Transaction> SortedTransactions;
        /// <summary>
        /// Pairs of statement ID and ledger originalID recorded by the auto-match; it is reset at
        /// the start of each search.
        /// </summary>
        private List<automatches> matches;
        private DataGridView dgvBankStatements, dgvBankLedger;
        private DateTimePicker startDate, endDate;
        private Button search;
        private Label lblstart, lblend;
        /// <summary>
        /// Holds the matching method; "FuzzyRatio" selects the fuzzy branch and any other value
        /// falls to the rule-based branch.
        /// </summary>
        private ComboBox methodlist;
        /// <summary>
        /// Container created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        public BankReconciliation1(Panel panel)
        {
            // Creates the components container first; InitializeUI must then run before
            // LoadAccounts, because LoadAccounts reads CompanyID and binds cmbBankList, and both
            // are set in InitializeUI.
            InitializeComponent();
            InitializeUI();
            _parentPanel = panel;
            LoadAccounts();
        }

        // --- Modern UI setup ---
        private void InitializeUI()
        {
            // Parent panel
            var mainPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(10)
            };
            // The outer panel fills the control and scrolls, while the inner layout docks to the
            // top and grows with its content, so tall content scrolls rather than being clipped.
            Controls.Add(mainPanel);

            // Make the form itself modern
            this.BackColor = Color.FromArgb(245, 248, 251);

            // Create the full layout container
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                RowCount = 6,
                ColumnCount = 1,
            };

            // Six rows top to bottom: header, filter row, range label, statement grid, ledger
            // grid, buttons; only the two grid rows are percent-sized, sharing height 50/50.
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // Header
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // DatePickers row
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // lblStart,lblEnd row
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));// BankStatement GridView
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));// Ledger GridView
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // Buttons            

            mainPanel.Controls.Add(layout);

            // Header
            var header = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true
            };
            // Two auto-sized columns so the icon and title sit side by side at their natural
            // widths.
            header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            var iconPic = new IconPictureBox
            {
                IconChar = FontAwesome.Sharp.IconChar.University,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Dock = DockStyle.Fill
            };

            // --- Header Label ---
            var lblHeader = new Label
            {
                Text = "Bank Reconciliation",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41),
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Padding = new Padding(0, 10, 0, 10),
                Margin = new Padding(5),
                TextAlign = ContentAlignment.MiddleLeft
            };
            // Icon goes in column 0 and the title in column 1 of the header's single row.
            header.Controls.Add(iconPic, 0, 0);
            header.Controls.Add(lblHeader, 1, 0);
            // Add header to main layout (row 0)
            layout.Controls.Add(header, 0, 0);

            // ---- Session Variables ----
            CompanyID = SessionData.SelectedCompanyId;
            // Session values are read here, before the constructor calls LoadAccounts, whose query
            // needs CompanyID.
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;


            // Date pickers (Top Row)
            startDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 200 };
            // Both pickers show dd/MM/yyyy; on search their dates, with the time stripped, become
            // inclusive bounds for statements and vouchers.
            endDate = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy", Width = 200 };
            // Declared as Button but built as an IconButton; the add and edit dialogs call
            // search.PerformClick to refresh the grids after saving.
            search = new IconButton
            {
                Text = "Search",                            // Button text
                IconChar = FontAwesome.Sharp.IconChar.Search,  // The icon to display
                IconColor = Color.White,                       // Icon color when enabled
                IconSize = 24,                                 // Size of the icon
                Width = 120,
                Height = 28,
                Anchor = AnchorStyles.Left,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };
            // Search reads the pickers, bank and method at click time, so changing a filter has no
            // effect until the next click.
            search.Click += BtnSearch_Click;
            // StyleButton is a local function declared at the end of this method; C# lets it be
            // called before its declaration.
            StyleButton(search);
            // Bank dropdown
            cmbBankList = new ComboBox
            {
                Name = "cmbBankList",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 200,
                Margin = new Padding(5)
            };
            // Method picker; its selected string is passed unchanged into getAddLists.
            methodlist = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 200,
                Margin = new Padding(5)
            };
            // The two strings are compared literally in getAddLists; "FuzzyRatio" is first, so it
            // is selected by default.
            methodlist.DataSource = new List<string>() {  "FuzzyRatio", "Logical" };
            // Flow row holding the date pickers, Search button, bank list and method list in that
            // order, wrapping left to right.
            FlowLayoutPanel topRow = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            topRow.Controls.Add(startDate);
            topRow.Controls.Add(endDate);
            topRow.Controls.Add(search);
            topRow.Controls.Add(cmbBankList);
            topRow.Controls.Add(methodlist);
            // Filter row goes in layout row 1.
            layout.Controls.Add(topRow, 0, 1);

            FlowLayoutPanel headers = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Dock = DockStyle.Fill
            };
            // Starts as "Current Year"; each search overwrites it with the selected date range.
            lblstart = new Label
            {
                Text = "Current Year",
                Height = 25,
                Width = 600,
                Anchor = AnchorStyles.Left,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            };
            headers.Controls.Add(lblstart);
            // Label row goes in layout row 2.
            layout.Controls.Add(headers, 0, 2);

            // ---- GridView Section ----
            dgvBankStatements = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                ReadOnly = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White,
                Height = 250
            };
            // The statement grid is left editable so the user can choose an ActionType per row in
            // the combo column added after binding.
            layout.Controls.Add(dgvBankStatements, 0, 3);

            // The ledger grid is read-only; the user acts on it only through its Edit and Update
            // button columns.
            dgvBankLedger = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White,
                Height = 250
            };
            layout.Controls.Add(dgvBankLedger, 0, 4);
            // Both grids route button clicks to handlers that tell the buttons apart by column
            // name.
            dgvBankStatements.CellContentClick += dgvBankStatements_CellContentClick;
            dgvBankLedger.CellContentClick += DgvBankLedger_CellContentClick;

            // Only DateOnly values in the Date column are reformatted as dd/MM/yyyy; other values
            // keep the grid's default formatting.
            dgvBankStatements.CellFormatting += (s, e) =>
            {
                if (dgvBankStatements.Columns[e.ColumnIndex].DataPropertyName == "Date")
                {
                    var value = e.Value;
                    if (value is DateOnly dateOnly)
                    {
                        e.Value = dateOnly.ToString("dd/MM/yyyy");
                        e.FormattingApplied = true;
                    }
                }

                // Same treatment for PostDate; a null or non-DateOnly value leaves
                // FormattingApplied false.
                if (dgvBankStatements.Columns[e.ColumnIndex].DataPropertyName == "PostDate")
                {
                    var value = e.Value;
                    if (value is DateOnly dateOnly)
                    {
                        e.Value = dateOnly.ToString("dd/MM/yyyy");
                        e.FormattingApplied = true;
                    }
                }
            };

            // Ledger grid gets the same dd/MM/yyyy display for its TransactionDate column.
            dgvBankLedger.CellFormatting += (s, e) =>
            {
                if (dgvBankLedger.Columns[e.ColumnIndex].DataPropertyName == "TransactionDate")
                {
                    var value = e.Value;
                    if (value is DateOnly dateOnly)
                    {
                        e.Value = dateOnly.ToString("dd/MM/yyyy");
                        e.FormattingApplied = true;
                    }
                }
            };

            // Shared look for toolbar buttons: fixed 28px height, flat blue with no border, dark
            // cyan on hover, bold 9pt font.
            void StyleButton(Button btn)
            {
                btn.Height = 28;
                btn.BackColor = Color.FromArgb(0, 123, 255);
                btn.ForeColor = Color.White;
                btn.FlatStyle = FlatStyle.Flat;
                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.DarkCyan;
                btn.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                btn.Margin = new Padding(5, 0, 5, 0);
            }
        }
        /// <summary>
        /// Handles the ledger grid's two button columns: "ActionButton" writes the reconciled flag
        /// for a matched voucher, and "ActionEdit" opens that voucher's edit form.
        /// </summary>
        private void DgvBankLedger_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, so header clicks are ignored.
            if (dgvBankLedger.Columns[e.ColumnIndex].Name == "ActionButton" && e.RowIndex >= 0)
            {
                var row = dgvBankLedger.Rows[e.RowIndex];
                // MatchStatus, transactionfile and originalID are bound Transaction columns;
                // transactionfile chooses the table and originalID is that table's key.
                string status = row.Cells["MatchStatus"].Value?.ToString();
                string transactionfile = row.Cells["transactionfile"].Value?.ToString();
                // A null originalID cell converts to 0, which would match no voucher in the
                // update.
                int originalID = Convert.ToInt32(row.Cells["originalID"].Value);
                // SelectedValue is the account_id of the chosen bank, because LoadAccounts sets
                // ValueMember to account_id.
                int banktransid = Convert.ToInt32(cmbBankList.SelectedValue);

                // Only auto-matched rows are written; clicking Update on an Unmatched row does
                // nothing.
                if (status == "Matched")
                {
                    // Each case sets recon = 1 and stores the bank account id on one voucher; the
                    // search keeps only recon == 0 rows, so a written voucher disappears from
                    // later searches.
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
                    {
                        conn.Open();
                        // These strings are the transactionfile values set in getAddLists; each
                        // maps to its own table and key column.
                        switch (transactionfile)
                        {
                            case "Receipt":
                                var cmdreciepts = new SQLiteCommand("Update receipts set recon=@1, banktranid=@2 where companyid=@comp and receipts_id=@3 ", conn);
                                cmdreciepts.Parameters.AddWithValue("@1", 1);
                                cmdreciepts.Parameters.AddWithValue("@2", banktransid);
                                cmdreciepts.Parameters.AddWithValue("@3", originalID);
                                cmdreciepts.Parameters.AddWithValue("@comp", CompanyID);
                                cmdreciepts.ExecuteNonQuery();
                                break;
                            case "Payment":
                                var cmdpayments = new SQLiteCommand("Update payments set recon=@1, banktranid=@2 where companyid=@comp and payment_id=@3 ", conn);
                                cmdpayments.Parameters.AddWithValue("@1", 1);
                                cmdpayments.Parameters.AddWithValue("@2", banktransid);
                                cmdpayments.Parameters.AddWithValue("@3", originalID);
                                cmdpayments.Parameters.AddWithValue("@comp", CompanyID);
                                cmdpayments.ExecuteNonQuery();
                                break;
                            case "Sales":
                                var cmdsales = new SQLiteCommand("Update sales set recon=@1, banktranid=@2 where companyid=@comp and sale_id=@3 ", conn);
                                cmdsales.Parameters.AddWithValue("@1", 1);
                                cmdsales.Parameters.AddWithValue("@2", banktransid);
                                cmdsales.Parameters.AddWithValue("@3", originalID);
                                cmdsales.Parameters.AddWithValue("@comp", CompanyID);
                                cmdsales.ExecuteNonQuery();
                                break;
                            case "Purchase":
                                var cmdpurchase = new SQLiteCommand("Update purchase set recon=@1, banktranid=@2 where companyid=@comp and purchase_id=@3 ", conn);
                                cmdpurchase.Parameters.AddWithValue("@1", 1);
                                cmdpurchase.Parameters.AddWithValue("@2", banktransid);
                                cmdpurchase.Parameters.AddWithValue("@3", originalID);
                                cmdpurchase.Parameters.AddWithValue("@comp", CompanyID);
                                cmdpurchase.ExecuteNonQuery();
                                break;
                            // "Services" rows come from the invoice list, so they update the
                            // invoice table by invoice_id.
                            case "Services":
                                var cmdservices = new SQLiteCommand("Update invoice set recon=@1, banktranid=@2 where companyid=@comp and invoice_id=@3 ", conn);
                                cmdservices.Parameters.AddWithValue("@1", 1);
                                cmdservices.Parameters.AddWithValue("@2", banktransid);
                                cmdservices.Parameters.AddWithValue("@3", originalID);
                                cmdservices.Parameters.AddWithValue("@comp", CompanyID);
                                cmdservices.ExecuteNonQuery();
                                break;
                            case "PurchaseReturn":
                                var cmdpurchasereturn = new SQLiteCommand("Update purchasereturns set recon=@1, banktranid=@2 where companyid=@comp and purchase_Rid=@3 ", conn);
                                cmdpurchasereturn.Parameters.AddWithValue("@1", 1);
                                cmdpurchasereturn.Parameters.AddWithValue("@2", banktransid);
                                cmdpurchasereturn.Parameters.AddWithValue("@3", originalID);
                                cmdpurchasereturn.Parameters.AddWithValue("@comp", CompanyID);
                                cmdpurchasereturn.ExecuteNonQuery();
                                break;
                            case "SalesReturn":
                                var cmdsalesreturn = new SQLiteCommand("Update salesreturns set recon=@1, banktranid=@2 where companyid=@comp and sales_Rid=@3 ", conn);
                                cmdsalesreturn.Parameters.AddWithValue("@1", 1);
                                cmdsalesreturn.Parameters.AddWithValue("@2", banktransid);
                                cmdsalesreturn.Parameters.AddWithValue("@3", originalID);
                                cmdsalesreturn.Parameters.AddWithValue("@comp", CompanyID);
                                cmdsalesreturn.ExecuteNonQuery();
                                break;
                            // Withdrawals and deposits share transactionfile "Contraentry" and
                            // contra_id, so either direction reconciles the same contra row.
                            case "Contraentry":
                                var cmdcontraentry = new SQLiteCommand("Update contraentries set recon=@1, banktranid=@2 where companyid=@comp and contra_id=@3 ", conn);
                                cmdcontraentry.Parameters.AddWithValue("@1", 1);
                                cmdcontraentry.Parameters.AddWithValue("@2", banktransid);
                                cmdcontraentry.Parameters.AddWithValue("@3", originalID);
                                cmdcontraentry.Parameters.AddWithValue("@comp", CompanyID);
                                cmdcontraentry.ExecuteNonQuery();
                                break;
                            // Reached only when transactionfile holds a value none of the cases
                            // handle.
                            default:
                                MessageBox.Show("Please select a type.");
                                break;
                        }
                    }
                    // The message and row removal run after the connection closes, including after
                    // the default case.
                    MessageBox.Show("Updating matched entry...");
                    // The row is removed from view so it cannot be updated twice; the next search
                    // rebuilds the list from the database.
                    dgvBankLedger.Rows.RemoveAt(e.RowIndex);
                }
            }
            // Edit opens the voucher behind the row in its own form, matched or not.
            if (dgvBankLedger.Columns[e.ColumnIndex].Name == "ActionEdit" && e.RowIndex >= 0)
            {
                var row = dgvBankLedger.Rows[e.RowIndex];
                string status = row.Cells["MatchStatus"].Value?.ToString();
                string transactionfile = row.Cells["transactionfile"].Value?.ToString();
                int originalID = Convert.ToInt32(row.Cells["originalID"].Value);
                // frm is declared before the control so the callback can close it; it is assigned
                // before ShowDialog, so it is set by the time the callback can run.
                Form frm = null;
                switch (transactionfile)
                {
                    case "Receipt":
                        {
                            // The third argument, originalID, loads an existing receipt; the
                            // callback closes the dialog and reruns the search so the grids
                            // reflect the edit.
                            var add = new AddReceiptControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit Receipt",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            // ShowDialog blocks until the dialog closes, either through the
                            // callback or by the user.
                            frm.ShowDialog();
                        }
                        break;
                    case "Payment":
                        {
                            // Same pattern for payments: load by payment_id, then close and
                            // refresh when the control calls back.
                            var add = new AddPaymentControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit Payment",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Sales":
                        {
                            // Sales vouchers open in the sales control, keyed by sale_id.
                            var add = new AddSalesControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit Sales",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Purchase":
                        {
                            // Purchases open in the purchase control, keyed by purchase_id.
                            var add = new AddPurchaseControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit Purchase",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Services":
                        {
                            // "Services" rows open the service-sale control with the invoice_id
                            // stored in originalID.
                            var add = new AddSaleServiceControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit SaleService",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "PurchaseReturn":
                        {
                            // Purchase returns open by purchase_Rid.
                            var add = new AddPurchaseReturnControl(_parentPanel, () =>
                            {
                                frm.Close();

                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit PurchaseReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "SalesReturn":
                        {
                            // Sales returns open by sales_Rid.
                            var add = new AddSalesReturnControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit SalesReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Contraentry":
                        {
                            // Contra entries of either direction open in the contra control, keyed
                            // by contra_id.
                            var add = new AddEditContraentryControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            }, originalID);
                            frm = new Form()
                            {
                                Text = "Edit Contraentry",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    // A transactionfile none of the cases handle opens nothing and shows this
                    // prompt.
                    default:
                        MessageBox.Show("Please select a type.");
                        break;
                }
            }
        }
        /// <summary>
        /// Runs one full search: reads the filters, opens a connection, and hands it to
        /// getAddLists, which rebuilds both grids.
        /// </summary>
        private void BtnSearch_Click(object sender, EventArgs e)
        {
            var dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                // Date drops the time part, so a picker set to 10:30 on 5 March still bounds the
                // search at 5 March.
                var date = startDate.Value.Date;
                var date1 = endDate.Value.Date;
                // The model dates are compared as DateOnly, so the bounds are converted the same
                // way.
                DateOnly startDate1 = DateOnly.FromDateTime(date);
                DateOnly endDate1 = DateOnly.FromDateTime(date1);


                // Bank account id from the combo; if nothing is selected the null converts to 0
                // and no rows match.
                int bankaccountid = Convert.ToInt32(cmbBankList.SelectedValue);
                string method = methodlist.SelectedItem as string;
                // The label echoes the range actually searched, in the same dd/MM/yyyy form as the
                // grids.
                lblstart.Text = $"Date Range: {date:dd/MM/yyyy} to {date1:dd/MM/yyyy}";

                // The connection stays open while getAddLists loads all lists, and closes when
                // this using block ends.
                getAddLists(bankaccountid, CompanyID ?? 1, startDate1, endDate1, conn, method);


            }
        }
        // --- Core matching runner ---
        private void getAddLists(int accountId, int companyid, DateOnly startdate, DateOnly enddate, SQLiteConnection conn, string method)
        {
            // Each list is loaded in full for the company, and the account, date and recon filters
            // are then applied in memory below.
            models md = new models();
            List<data.purchases> purchaselist = md.PurchasesListById(companyid, conn);
            List<financial_accounts> accountlist = md.FinancialList(conn, companyid);
            List<sales> saleslist = md.SalesListById(conn, companyid);
            List<PurchaseReturn> purchasereturnlist = md.PurchaseReturnListById(companyid, conn);
            List<SalesReturn> salesreturnlist = md.SalesReturnListById(companyid, conn);
            List<Contraentries> contraentirelist = md.ContraEntryListById(companyid, conn);
            List<receipts> receiptlist = md.ReceiptsListById(companyid, conn);
            List<payments> paymentlist = md.PaymentListById(companyid, conn);
            List<invoice> Invoicelist = md.InvoiceListById(companyid, conn);
            // Bank statement lines for the company; they are filtered to the chosen account and
            // range in the join below.
            var bankstatements = md.BankList(companyid, conn);

            // All three lists are replaced, so results from an earlier search never carry over.
            Transactions = new List<Transaction>();
            SortedTransactions = new List<Transaction>();
            matches = new List<automatches>();

            // The inner join attaches each statement's bank account name; a statement whose
            // bankaccount_id has no account row drops out. Only unreconciled lines (Reconciled ==
            // 0) of the selected account between the dates inclusive are kept.
            var joined = bankstatements
                .Join(accountlist,
                    p => p.bankaccount_id,
                    f => f.account_id,
                    (p, f) => new { p, f })
                .Where(a => a.p.Reconciled == 0
                         && a.p.bankaccount_id == accountId
                         && a.p.Date >= startdate
                         && a.p.Date <= enddate);
            // Flattens each joined pair into the view model the upper grid binds to, carrying the
            // statement ID that the reconcile button writes back.
            var bankstatement = joined.Select(a => new BankStatementViewModel
            {
                Date = a.p.Date,
                Description = a.p.Description,
                PostDate = a.p.PostDate,
                Referencenumber = a.p.Referencenumber,
                Debit = a.p.Debit,
                Credit = a.p.Credit,
                Balance = a.p.Balance,
                bankaccountname = a.f.account_name,
                ID = a.p.ID
            })
                    .Distinct()
                    .ToList();
            var count = bankstatement.Count;

            // Purchases
            var purchases = purchaselist.Where(p1 => p1.recon == 0
                             && p1.purchase_date >= startdate
                             && p1.purchase_date <= enddate
                             && p1.account_id == accountId
                             && p1.companyid == companyid)
                           .Select(p1 => new
                           {
                               OriID = p1.purchase_id,
                               ID = p1.serialnumber,
                               Date = p1.purchase_date,
                               PurchaseWithoutGST = p1.total_amount,
                               PurchaseGST = p1.gst_amount,
                               PurchaseWithGST = p1.total_amount,
                               Descrip = p1.detail
                           })
                           .ToList();
            // Purchases are money leaving the bank, so total_amount goes into creditAmount and
            // detail serves as both reference and description.
            foreach (var purchase in purchases)
            {
                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = purchase.ID,
                    Transaction_type = "Purchase",
                    TransactionDate = purchase.Date,
                    creditAmount = purchase.PurchaseWithoutGST,
                    transactionfile = "Purchase",
                    originalID = purchase.OriID,
                    refno = purchase.Descrip,
                    Description = purchase.Descrip
                });
            }
            var accounts = accountlist.Where(p => p.account_type == "Bank Accounts" && p.companyid == companyid).Select(p => p.account_id).ToList();
            // Payments
            var payments = paymentlist.Where(p => Convert.ToInt32(p.payment_method) == accountId && p.payment_date >= startdate && p.payment_date <= enddate && p.companyid == companyid && p.recon == 0).ToList();


            // Only payments whose payment_method converts to the selected account id count; the
            // counter account's name becomes Transaction_type and is null when that account is
            // missing.
            foreach (var purch in payments)
            {
                // Counter account lookup by the payment's account_id, limited to the same company.
                var account = accountlist.FirstOrDefault(p => p.account_id == purch.account_id && p.companyid == companyid);

                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = purch.serialnumber,
                    Transaction_type = account?.account_name,
                    TransactionDate = purch.payment_date,
                    creditAmount = purch.amount_paid,
                    transactionfile = "Payment",
                    originalID = purch.payment_id,
                    refno = purch.Chequeno,
                    Description = purch.description
                });
            }

            // Sales
            var sales = saleslist.Where(s1 => s1.recon == 0
            && s1.sale_date >= startdate && s1.sale_date <= enddate
            && s1.account_id == accountId
            && s1.companyid == companyid
            )
                .Select(s1 => new
                {
                    OriID = s1.sale_id,
                    ID = s1.serialnumber,
                    Date = s1.sale_date,
                    SalesWithoutGST = s1.total_amount,
                    SalesGST = s1.gst_amount,
                    SalesWithGST = s1.gst_amount,
                    debitAmount = s1.total_amount,
                    descrip = s1.detail
                })
                .ToList();
            // Sales are money arriving in the bank, so total_amount goes into debitAmount under
            // the type "Sales".
            foreach (var sale in sales)
            {
                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = sale.ID,
                    Transaction_type = "Sales",
                    TransactionDate = sale.Date,
                    debitAmount = sale.SalesWithoutGST,
                    transactionfile = "Sales",
                    originalID = sale.OriID,
                    refno = sale.descrip,
                    Description = sale.descrip
                });
            }

            // receipts
            var receipts = receiptlist.Where(p => Convert.ToInt32(p.payment_mode) == accountId && p.date >= startdate && p.date <= enddate && p.companyid == companyid && p.recon == 0).ToList();

            // Receipts link to the bank through payment_mode and to the payer through accountname,
            // both converted to ints; the amount is a debit.
            foreach (var purch in receipts)
            {
                // accountname holds an account id as text; its account's name becomes
                // Transaction_type, which the matcher compares with statement descriptions.
                var account = accountlist.FirstOrDefault(p => p.account_id == Convert.ToInt32(purch.accountname) && p.companyid == companyid);

                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = purch.serialnumber,
                    Transaction_type = account?.account_name,
                    TransactionDate = purch.date,
                    debitAmount = purch.amount_paid,
                    transactionfile = "Receipt",
                    originalID = purch.receipts_id,
                    refno = purch.Chequeno,
                    Description = purch.description
                });
            }
            // Contra entries out of the selected account are withdrawals and are added as credits.
            var withdrawlist = contraentirelist
                .Where(p => p.from_account_id == accountId && p.entry_date >= startdate && p.entry_date <= enddate && p.companyid == companyid && p.recon == 0)
                .ToList();
            foreach (var tt in withdrawlist)
            {
                var accountfrom = accountlist.FirstOrDefault(p => p.account_id == tt.to_account_id && p.companyid == companyid);

                Transactions.Add(new Transaction
                {
                    Accountid = accountId,

                    Voucherno = tt.serialnumber,
                    Transaction_type = "Withdrawal",
                    TransactionDate = tt.entry_date,
                    creditAmount = tt.amount,
                    transactionfile = "Contraentry",
                    originalID = tt.contra_id,
                    refno = tt.description,
                    Description = tt.description
                });
            }

            // Contra entries into the selected account are deposits and are added as debits; a
            // transfer between two accounts appears on either side's search, never twice in one.
            var depositlist = contraentirelist
                .Where(p => p.to_account_id == accountId && p.entry_date >= startdate && p.entry_date <= enddate && p.companyid == companyid && p.recon == 0)
                .ToList();
            foreach (var tt in depositlist)
            {
                var accountfrom = accountlist.FirstOrDefault(p => p.account_id == tt.from_account_id && p.companyid == companyid);

                Transactions.Add(new Transaction
                {
                    Accountid = accountId,

                    Voucherno = tt.serialnumber,
                    Transaction_type = "Deposit",
                    TransactionDate = tt.entry_date,
                    debitAmount = tt.amount,
                    transactionfile = "Contraentry",
                    originalID = tt.contra_id,
                    refno = tt.description,
                    Description = tt.description
                });
            }

            // purchasereturn
            var purchasereturn = purchasereturnlist.Where(p => p.account_id == accountId && p.Date >= startdate && p.Date <= enddate && p.companyid == companyid && p.recon == 0).ToList();

            // Purchase returns bring money back, so they are debits, with the original invoice id
            // as the reference to match against.
            foreach (var purch in purchasereturn)
            {
                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = purch.serialnumber,
                    Transaction_type = "Purchase Return",
                    TransactionDate = purch.Date,
                    debitAmount = purch.amount,
                    transactionfile = "PurchaseReturn",
                    originalID = purch.purchase_Rid,
                    refno = purch.OriinvoiceID,
                    Description = purch.reason
                });
            }

            // salesreturn
            var salesreturn = salesreturnlist.Where(p => p.account_id == accountId && p.Date >= startdate && p.Date <= enddate && p.companyid == companyid && p.recon == 0).ToList();

            // Sales returns pay money out, so they are credits, also referenced by the original
            // invoice id.
            foreach (var purch in salesreturn)
            {
                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = purch.serialnumber,
                    Transaction_type = "Sales Return",
                    TransactionDate = purch.Date,
                    creditAmount = purch.amount,
                    transactionfile = "SalesReturn",
                    originalID = purch.sales_Rid,
                    refno = purch.OriinvoiceID,
                    Description = purch.reason
                });
            }

            // Invoice
            var invoices = Invoicelist.Where(s1 => s1.recon == 0
            && s1.service_date >= startdate && s1.service_date <= enddate
            && s1.account_id == accountId
            && s1.companyid == companyid
            )
                .Select(s1 => new
                {
                    OriID = s1.invoice_id,
                    ID = s1.invoice_id,
                    Date = s1.service_date,
                    SalesWithoutGST = s1.total_amount,
                    SalesGST = s1.gst_amount,
                    SalesWithGST = s1.gst_amount,
                    debitAmount = s1.total_amount,
                    Descrip = s1.detail
                })
                .ToList();
            // Service invoices are debits; invoice_id serves as both voucher number and
            // originalID.
            foreach (var sale in invoices)
            {
                Transactions.Add(new Transaction
                {
                    Accountid = accountId,
                    Voucherno = sale.ID,
                    Transaction_type = "Services",
                    TransactionDate = sale.Date,
                    debitAmount = sale.SalesWithoutGST,
                    transactionfile = "Services",
                    originalID = sale.OriID,
                    refno = sale.Descrip,
                    Description = sale.Descrip
                });
            }

            // OrderBy is stable, so vouchers on the same date keep the order they were added in:
            // purchases, payments, sales, receipts, contras, returns, invoices.
            SortedTransactions = Transactions.OrderBy(p => p.TransactionDate).Distinct().ToList();
            int count1 = SortedTransactions.Count;

            // --- Matching Logic ---
            if (method == "FuzzyRatio")
            {
                // Fuzzy method, greedy in statement order: once a voucher is marked Matched, later
                // statement lines cannot claim it.
                foreach (var statement in bankstatement)
                {

                    // Candidates must be unmatched, dated within 3 whole days of the statement,
                    // and mirror its amounts (bank credit equals ledger debit and bank debit
                    // equals ledger credit). They are ranked by exact reference, then reference
                    // containment, then the type name containing the description, then
                    // FuzzySharp's 0-100 partial ratio of description against type.
                    var match = SortedTransactions
            .Where(l =>
                l.MatchStatus != "Matched" &&
                Math.Abs((statement.Date.ToDateTime(TimeOnly.MinValue) - l.TransactionDate.ToDateTime(TimeOnly.MinValue)).Days) <= 3 &&
                statement.Credit == l.debitAmount &&
                statement.Debit == l.creditAmount)                
            .OrderByDescending(l => l.refno != null && statement.Referencenumber != null && l.refno.Equals(statement.Referencenumber))
            .ThenByDescending(l => l.refno != null && statement.Referencenumber != null && l.refno.Contains(statement.Referencenumber))
            .ThenByDescending(l => !string.IsNullOrEmpty(l.Transaction_type)
                                  && !string.IsNullOrEmpty(statement.Description)
                                  && l.Transaction_type.Contains(statement.Description))
            .ThenByDescending(l => Fuzz.PartialRatio(statement.Description, l.Transaction_type))
            .ThenBy(l => Math.Abs(statement.Credit + statement.Debit - (l.debitAmount + l.creditAmount)))
            .FirstOrDefault();

                    // A candidate is accepted only if its reference scores above 80 on partial
                    // ratio. For example, a statement credit of 5000 on 2 March against a receipt
                    // debit of 5000 on 4 March qualifies by amount and date, but it still stays
                    // unmatched if the two references are dissimilar.
                    if (match != null && Fuzz.PartialRatio(statement.Referencenumber, match.refno) > 80)
                    {
                        // Records the pair by statement ID and the voucher's table key; both sides
                        // are then flagged Matched.
                        var frr = new automatches()
                        {
                            statementID = statement.ID,
                            ledgerID = match.originalID
                        };
                        matches.Add(frr);
                        statement.MatchStatus = "Matched";
                        match.MatchStatus = "Matched";
                    }
                }
            }
            else
            {
                // Logical method: the same date and amount filter, ordered by amount difference,
                // then only the first candidate is tested.
                foreach (var statement in bankstatement)
                {
                    var matchList = SortedTransactions
                     .Where(l =>
                         l.MatchStatus != "Matched" &&
                         Math.Abs((statement.Date.ToDateTime(TimeOnly.MinValue) - l.TransactionDate.ToDateTime(TimeOnly.MinValue)).Days) <= 3 &&
                         statement.Credit == l.debitAmount &&
                         statement.Debit == l.creditAmount)
                    .OrderBy(l => Math.Abs(statement.Credit + statement.Debit - (l.debitAmount + l.creditAmount))) // logical best match first
                        .ToList();
                    if (matchList.Any())
                    {
                        // Keyword test: the statement description must contain the candidate's
                        // Transaction_type, for example the counter account name on a payment or
                        // receipt.
                        bool isKeywordMatch = !string.IsNullOrEmpty(statement.Description) && !string.IsNullOrEmpty(matchList.First().Transaction_type) && statement.Description.Contains(matchList.First().Transaction_type);
                        // Reference test: the first five characters of both references must be
                        // equal, so "CHQ123456" and "CHQ12-9" match on "CHQ12"; the length checks
                        // keep Substring from throwing on short references.
                        bool isReferenceMatch = !string.IsNullOrEmpty(statement.Referencenumber) && !string.IsNullOrEmpty(matchList.First().refno)
                            && statement.Referencenumber.Length >= 5 && matchList.First().refno.Length >= 5
                            && statement.Referencenumber.Substring(0, 5) == matchList.First().refno.Substring(0, 5);

                        // Passing either test is enough; otherwise the statement and its candidate
                        // both stay unmatched.
                        if (isKeywordMatch || isReferenceMatch)
                        {
                            matches.Add(new automatches
                            {
                                statementID = statement.ID,
                                ledgerID = matchList.First().originalID
                            });
                            statement.MatchStatus = "Matched";
                            matchList.First().MatchStatus = "Matched";
                        }
                    }
                }
            }

            // --- Mark unmatched
            foreach (var statement in bankstatement.Where(p => string.IsNullOrEmpty(p.MatchStatus)))
            {
                // Everything the matcher did not flag is marked Unmatched, so every row carries a
                // status before binding and the button labels below can rely on it.
                statement.MatchStatus = "Unmatched";
            }

            foreach (var l in SortedTransactions.Where(l => string.IsNullOrEmpty(l.MatchStatus)))
            {
                l.MatchStatus = "Unmatched";
            }
            // The statement grid binds after matching, so the MatchStatus written above shows in
            // the grid.
            dgvBankStatements.DataSource = new BindingList<BankStatementViewModel>(bankstatement);
            // The ledger grid binds to SortedTransactions, the same objects the matcher flagged.
            dgvBankLedger.DataSource = new BindingList<Transaction>(SortedTransactions);



            //   Add Button + ComboBox Columns to dgvBankStatements
            if (!dgvBankStatements.Columns.Contains("ActionType"))
            {
                // The combo column is added only once; the Contains check stops repeat searches
                // adding a duplicate column.
                var comboColumn = new DataGridViewComboBoxColumn
                {
                    Name = "ActionType",
                    HeaderText = "Type",
                    DataPropertyName = "ActionType",
                    DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox,
                    FlatStyle = FlatStyle.Flat
                };
                // These choices are the exact strings the statement grid's click handler switches
                // on to pick which add form to open.
                comboColumn.Items.AddRange("Payment", "Receipt", "Sales", "Purchase", "PurchaseReturn", "SalesReturn", "Services", "Contraentry");
                dgvBankStatements.Columns.Add(comboColumn);
            }

            if (!dgvBankStatements.Columns.Contains("ActionButton"))
            {
                // The button text is set per row in the loop below (UseColumnTextForButtonValue is
                // false), so matched and unmatched rows read differently.
                var btnColumn = new DataGridViewButtonColumn
                {
                    Name = "ActionButton",
                    HeaderText = "Action",
                    Text = "Add/Update",
                    UseColumnTextForButtonValue = false
                };
                dgvBankStatements.Columns.Add(btnColumn);
            }
            // Matched rows show "Update", which writes the reconciled flag; others show "Add",
            // which opens the add form chosen in the Type column.
            foreach (DataGridViewRow row in dgvBankStatements.Rows)
            {
                string status = row.Cells["MatchStatus"]?.Value?.ToString();
                if (status == "Matched")
                {
                    row.Cells["ActionButton"].Value = "Update";
                }
                else
                {
                    row.Cells["ActionButton"].Value = "Add";
                }
            }

            if (!dgvBankLedger.Columns.Contains("ActionEdit"))
            {
                // One Edit button per ledger row; the column text is used for every row.
                var btnColumn = new DataGridViewButtonColumn
                {
                    Name = "ActionEdit",
                    HeaderText = "Action",
                    Text = "Edit",
                    UseColumnTextForButtonValue = true
                };
                dgvBankLedger.Columns.Add(btnColumn);
            }
            if (!dgvBankLedger.Columns.Contains("ActionButton"))
            {
                // The ledger's Update button; it acts only on Matched rows, as its click handler
                // shows.
                var btnColumn = new DataGridViewButtonColumn
                {
                    Name = "ActionButton",
                    HeaderText = "Action",
                    Text = "Update",
                    UseColumnTextForButtonValue = true
                };
                dgvBankLedger.Columns.Add(btnColumn);
            }
        }

        // Action when Button clicked
        private void dgvBankStatements_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Handles the statement grid's button: matched rows are reconciled in place, and other
            // rows open an add form of the chosen type.
            if (dgvBankStatements.Columns[e.ColumnIndex].Name == "ActionButton" && e.RowIndex >= 0)
            {
                var row = dgvBankStatements.Rows[e.RowIndex];
                string status = row.Cells["MatchStatus"].Value?.ToString();
                string actionType = row.Cells["ActionType"].Value?.ToString();
                // ID is the statement's primary key carried over from the join, used as the
                // update's target row.
                int statementID = Convert.ToInt32(row.Cells["ID"].Value);
                int banktransid = Convert.ToInt32(cmbBankList.SelectedValue);
                // Setting Reconciled = 1 removes the line from future searches, which keep only
                // Reconciled == 0.
                if (status == "Matched")
                {
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
                    {
                        conn.Open();
                        var cmdbank = new SQLiteCommand("Update bankstatements set Reconciled=@1 where companyid=@comp and ID=@3", conn);
                        cmdbank.Parameters.AddWithValue("@1", 1);
                        cmdbank.Parameters.AddWithValue("@2", banktransid);
                        cmdbank.Parameters.AddWithValue("@3", statementID);
                        cmdbank.Parameters.AddWithValue("@comp", CompanyID);
                        cmdbank.ExecuteNonQuery();
                    }
                    MessageBox.Show("Updating matched entry...");
                    dgvBankStatements.Rows.RemoveAt(e.RowIndex);
                    // The return stops a matched row from falling through to the add-form switch
                    // below.
                    return;
                }

                // Same closure pattern as the ledger edit: frm is set before ShowDialog, so the
                // callback can close it.
                Form frm = null;

                // actionType comes from the row's Type combo; if none is chosen it is null and
                // falls to the default prompt.
                switch (actionType)
                {

                    case "Receipt":
                        {
                            // No id argument is passed, so the control opens empty to create a new
                            // receipt; saving calls back to close the dialog and search again.
                            var add = new AddReceiptControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add Receipt",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Payment":
                        {
                            // Opens a blank payment form; the refreshed search picks up the new
                            // payment if its method is this bank and its date is in range.
                            var add = new AddPaymentControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add Payment",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;

                    case "Sales":
                        {
                            // Opens a blank sales form under the same close-and-refresh callback.
                            var add = new AddSalesControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add Sales",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Purchase":
                        {
                            // Opens a blank purchase form.
                            var add = new AddPurchaseControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add Purchase",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;

                    case "Services":
                        {
                            // "Services" opens the service-sale control, whose records come back
                            // as invoice rows.
                            var add = new AddSaleServiceControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add SaleService",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "PurchaseReturn":
                        {
                            // Opens a blank purchase return form.
                            var add = new AddPurchaseReturnControl(_parentPanel, () =>
                            {
                                frm.Close();
                                
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add PurchaseReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "SalesReturn":
                        {
                            // Opens a blank sales return form.
                            var add = new AddSalesReturnControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add SalesReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    case "Contraentry":
                        {
                            // Opens a blank contra entry form; it shows as a deposit or withdrawal
                            // depending on which side names this bank.
                            var add = new AddEditContraentryControl(_parentPanel, () =>
                            {
                                frm.Close();
                                search.PerformClick();
                            });
                            frm = new Form()
                            {
                                Text = "Add Contraentry",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.Sizable
                            };
                            add.Dock = DockStyle.Fill;
                            frm.Controls.Add(add);
                            frm.ShowDialog();
                        }
                        break;
                    default:
                        // Shown when the row's Type combo is left empty.
                        MessageBox.Show("Please select a type.");
                        break;
                }
            }
        }
        /// <summary>
        /// Swaps the host panel's content for the given control, docked to fill.
        /// </summary>
        private void NavigateTo(UserControl control)
        {
            _parentPanel.Controls.Clear();
            control.Dock = DockStyle.Fill;
            _parentPanel.Controls.Add(control);
        }
        /// <summary>
        /// Colours rows by status string: green for Matched, coral for Unmatched, and no change for
        /// any other value.
        /// </summary>
        private void ColorMatchedRows(DataGridView dgv, string statusColumn)
        {
            foreach (DataGridViewRow row in dgv.Rows)
            {
                string status = row.Cells[statusColumn].Value?.ToString();
                if (status == "Matched")
                {
                    row.DefaultCellStyle.BackColor = Color.LightGreen;
                }
                else if (status == "Unmatched")
                {
                    row.DefaultCellStyle.BackColor = Color.LightCoral;
                }
            }
        }
        /// <summary>
        /// Fills the bank list with the company's "Bank Accounts" type accounts.
        /// </summary>
        private void LoadAccounts()
        {
            var accounts = new List<financial_accounts>();
            var dbPath = models.GetDBpath();
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(" SELECT * FROM financial_accounts " +
                                " WHERE companyid = @comp " +
                                " AND account_type IN ('Bank Accounts') ", conn))
                {
                    cmd.Parameters.AddWithValue("@id", YearID);
                    // Only @comp appears in the SQL text, so the rows are limited by company
                    // alone.
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Only id, name, type and balance are read into each account.
                            accounts.Add(new financial_accounts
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

            // Binding a non-empty list selects its first account, so Search has a SelectedValue to
            // use right away.
            cmbBankList.DataSource = accounts;
            cmbBankList.DisplayMember = "DisplayName";

            // Set display and value members
            cmbBankList.ValueMember = "account_id";
        }

        /// <summary>
        /// Releases the components container when disposing, then lets the base class dispose the
        /// child controls.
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
        /// Creates the components container and sets font-based scaling; the constructor calls it
        /// before building the rest of the UI.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
