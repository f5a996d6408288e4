/*
 * Builds a screen that gathers the current day's vouchers for the session's company and shows them
 * in a grid, with a button to export them to a PDF. There are nine kinds: purchases, sales,
 * receipts, payments, contra entries, purchase returns, sales returns, service invoices and TDS
 * entries. The constructor builds the layout, stores the host panel and then loads the grid, so
 * the session IDs and the grid exist before the first query runs. LoadDaySummaryData and the print
 * handler run the same queries into a list of Transaction rows. The first binds that list through
 * ConvertToDataTable and the second hands it to GenerateDayReportSummary. Each grid row keeps its
 * voucher kind and source record id, which the Edit button uses to open the matching editor in a
 * modal window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Guna.UI2.WinForms;
using System.Drawing;
using Velnerio.data;
using iText.Layout.Element;
using System.IO;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Properties;
using iText.IO.Image;
using Velnerio.Sales;
using iText.Kernel.Colors;
using FontAwesome.Sharp;
using Velnerio.purchases;
using Velnerio.details;
using Velnerio.returns;
using System.Data.SQLite;
using Color = System.Drawing.Color;
using Image = iText.Layout.Element.Image;
using HorizontalAlignment = iText.Layout.Properties.HorizontalAlignment;

namespace Velnerio.reports
{
    /// <summary>
    /// Hosts the whole report as one child control. The icon, heading, Print PDF button and
    /// read-only grid sit at fixed pixel positions rather than being docked, so resizing the host
    /// does not move or stretch them.
    /// </summary>
    public class DailySummaryControl : UserControl
    {
        /// <summary>
        /// Host panel, handed on unchanged to every edit control that dgvDaySummary_CellClick
        /// opens.
        /// </summary>
        private Panel _parentpanel;
        private Label lblHeading;
        private DataGridView dgvDaySummary;
        /// <summary>
        /// Copied from SessionData once, when the layout is built, so later session changes are not
        /// seen by this instance. When CompanyID is null, every query and both PDF paths fall back
        /// to company 1.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private int? YearID;
        private Button btnPrintPDF;
        /// <summary>
        /// Container created by InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Order matters here. InitializeDaySummaryLayout creates dgvDaySummary and sets CompanyID,
        /// and LoadDaySummaryData needs both, so the load has to come last. The host panel only
        /// needs to be stored before a row's Edit button is clicked.
        /// </summary>
        public DailySummaryControl(Panel parentpanel)
        {
            InitializeComponent();
            InitializeDaySummaryLayout();
            _parentpanel = parentpanel;
            LoadDaySummaryData();
        }

        /// <summary>
        /// Creates every control in code and wires the grid's click and paint handlers.
        /// AutoGenerateColumns is off, so a bound field only appears in the grid if a column for it
        /// is added here.
        /// </summary>
        private void InitializeDaySummaryLayout()
        {
            // Shared styling for buttons. It sets Height to 28, which overrides the 30-pixel
            // height in the Print PDF initializer, so that button ends up 120 by 28.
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

            // These are assigned here and not in the constructor, which is one reason the layout
            // call must run before LoadDaySummaryData reads CompanyID.
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;
            var headerIcon = new FontAwesome.Sharp.IconPictureBox
            {
                IconChar = FontAwesome.Sharp.IconChar.ChartPie,
                IconColor = Color.FromArgb(0, 123, 255),
                IconSize = 24,
                Size = new Size(32, 32),
                Location = new Point(10, 10)
            };

            // The heading starts at x=40, just right of the 32-pixel icon placed at x=10, so the
            // two share one header row.
            lblHeading = new Label
            {
                Text = "Day Summary Report",
                Font = new Font("Segoe UI", 14F, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(40, 10)
            };

            this.Controls.Add(headerIcon);
            this.Controls.Add(lblHeading);
            this.BackColor = Color.FromArgb(245, 248, 251);

            // The button sits at y=45, below the header row. The grid starts at y=85, leaving room
            // for the button's height.
            btnPrintPDF = new Button
            {
                Text = "Print PDF",
                Location = new Point(10, 45),
                Size = new Size(120, 30)
            };
            btnPrintPDF.Click += new EventHandler(BtnPrintPDF_Click);
            StyleButton(btnPrintPDF);

            this.Controls.Add(btnPrintPDF);
            // The grid is read-only and has no new-row placeholder, so every row is a loaded
            // voucher and each row's Edit cell maps to a real record.
            dgvDaySummary = new DataGridView
            {
                Name = "dgvDaySummary",
                Location = new Point(10, 85),
                Size = new Size(1000, 400),
                ReadOnly = true,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
                BackgroundColor = Color.White
            };
            // Wrapping combined with AllCells row sizing lets receipt and payment descriptions
            // show in full, since they embed a newline before the reference number.
            dgvDaySummary.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgvDaySummary.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            // Each DataPropertyName must equal a column name in the table built by
            // ConvertToDataTable. Binding goes by name, so the table's column order does not have
            // to match the order here.
            dgvDaySummary.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Date", DataPropertyName = "TransactionDate" });
            // The Name is set so dgvDaySummary_CellClick can read the voucher kind with
            // Cells["transactionfile"]. Columns added without a Name cannot be looked up that way.
            dgvDaySummary.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "VoucherType", DataPropertyName = "transactionfile", Name = "transactionfile" });
            dgvDaySummary.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Voucher No", DataPropertyName = "Voucherno" });
            dgvDaySummary.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Description", DataPropertyName = "Transaction_type" });
            dgvDaySummary.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Debit", DataPropertyName = "debitAmount" });
            dgvDaySummary.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Credit", DataPropertyName = "creditAmount" });
            // Hidden column that carries the source record id. The Edit handler reads it by the
            // name originalID to open the right record, so removing it or renaming it breaks
            // editing.
            var originalIDColumn = new DataGridViewTextBoxColumn
            {
                HeaderText = "OriginalID",
                DataPropertyName = "originalID",
                Name = "originalID",
                Visible = false
            };

            dgvDaySummary.Columns.Add(originalIDColumn);
            // UseColumnTextForButtonValue shows Edit in every row without a bound value. The cell
            // is then drawn over by DgvDaySummary_CellPainting, but clicks still arrive through
            // CellClick.
            DataGridViewButtonColumn viewButtonColumn = new DataGridViewButtonColumn
            {
                HeaderText = "Action",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Name = "Action",
            };

            dgvDaySummary.Columns.Add(viewButtonColumn);
            this.Controls.Add(dgvDaySummary);
            // Click handling and custom painting both key on the column Name "Action", so that
            // name must stay the same in all three places.
            dgvDaySummary.CellClick += dgvDaySummary_CellClick;
            dgvDaySummary.CellPainting += DgvDaySummary_CellPainting;

        }
        /// <summary>
        /// Owner-draws only the Action column, as a filled blue box with centred white Edit text.
        /// Every other cell returns before Handled is set, so the grid paints it normally.
        /// </summary>
        private void DgvDaySummary_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Negative indexes are header cells, including the Action header, and they keep the
            // grid's default look.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            string colName = dgvDaySummary.Columns[e.ColumnIndex].Name;


            // These defaults are replaced in the Action branch. Every other column returns before
            // they are used.
            string label = "";
            Color bgColor = Color.Gray;

            if (colName == "Action")
            {
                label = "Edit";
                bgColor = Color.FromArgb(0, 123, 255);
            }
            else
            {
                return;
            }

            // The normal background and border are drawn first, so the box sits inside the usual
            // grid lines and selection colour.
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            // The box is inset 2 pixels on each side. For example, a 100 by 24 cell at (0,0) gives
            // a 96 by 20 box at (2,2).
            var btnRect = new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y + 2, e.CellBounds.Width - 4, e.CellBounds.Height - 4);

            // The brush is disposed at the end of the block, because a new one is created on every
            // paint of every Action cell.
            using (Brush brush = new SolidBrush(bgColor))
            {
                e.Graphics.FillRectangle(brush, btnRect);
            }

            using (Brush textBrush = new SolidBrush(Color.White))
            {
                StringFormat sf = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                e.Graphics.DrawString(label, dgvDaySummary.Font, textBrush, btnRect, sf);
            }

            // Handled stops the grid from drawing its default button on top of the custom one.
            e.Handled = true;
        }

        /// <summary>
        /// Runs the same queries as LoadDaySummaryData for today's date and passes the sorted list
        /// to GenerateDayReportSummary instead of binding it. The PDF therefore reflects the
        /// database at click time, which can differ from the grid if records changed after the grid
        /// was loaded.
        /// </summary>
        private void BtnPrintPDF_Click(object sender, EventArgs e)
        {
            // Both bounds of every date filter below use this value, so only vouchers dated
            // exactly today match.
            var startDate = DateOnly.FromDateTime(DateTime.Today);
            models mod = new models();
            string connectionString = models.GetDBpath();
            // One open connection serves all nine queries. The using block closes it after the PDF
            // has been written and the save dialog has finished.
            using (SQLiteConnection connection = new SQLiteConnection($"Data Source={connectionString}"))
            {
                connection.Open();
                // Falls back to company 1 when the session has no selected company.
                int companyid = CompanyID ?? 1;
                List<Transaction> transactions = new List<Transaction>();
                // Inner join with the company's accounts, so a purchase whose account_id has no
                // matching account is left out of the report. The amount excludes tax: total 1180
                // with GST 180 and cess 0 gives 1000.
                var resultpur = (from p in mod.PurchasesListById(companyid, connection)
                               join ac in mod.FinancialList(connection, companyid)
                               on p.account_id equals ac.account_id
                               where p.purchase_date >= startDate && p.purchase_date <= startDate
                                     && p.companyid == companyid && ac.companyid == companyid
                               select new { p.account_id, p.serialnumber, p.purchase_id, p.purchase_date, p.total_amount, ac.account_name, p.gst_amount, purchase_without_gst = p.total_amount - p.gst_amount - p.cess_amount }).ToList();
                foreach (var result in resultpur)
                {
                    // Purchases fill only the Credit side, and debitAmount keeps its default. The
                    // Voucher No shown is the purchase's serialnumber, while originalID holds
                    // purchase_id for editing.
                    transactions.Add(new Transaction
                    {
                        Accountid = result.account_id,
                        Voucherno = result.serialnumber,
                        Transaction_type = result.account_name,
                        TransactionDate = result.purchase_date,
                        creditAmount = result.purchase_without_gst,
                        transactionfile = "Purchase",
                        originalID = result.purchase_id
                    });
                }
                // Sales follow the same pattern but land on the Debit side. The net amount is
                // total minus GST minus cess, for example 590 - 90 - 0 = 500.
                var resultse = (from s in mod.SalesListById(connection, companyid)
                                join ac in mod.FinancialList(connection, companyid)
                                on s.account_id equals ac.account_id
                                where s.sale_date >= startDate && s.sale_date <= startDate
                                      && s.companyid == companyid && ac.companyid == companyid
                                select new { s.sale_id, s.account_id, ac.account_name, s.serialnumber, s.sale_date, s.total_amount, s.gst_amount, sgst = s.gst_amount, saleswithoutgst = s.total_amount - s.gst_amount - s.cess_amount }).ToList();
                foreach (var results in resultse)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.account_id,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.sale_date,
                        debitAmount = results.saleswithoutgst,
                        transactionfile = "Sales",
                        originalID = results.sale_id
                    });
                }
                // Receipts keep their account in accountname, so it is passed through
                // Convert.ToInt32 to compare with the integer account_id. The same converted value
                // becomes the row's Accountid.
                var resulter = (from r in mod.ReceiptsListById(companyid, connection)
                                join ac in mod.FinancialList(connection, companyid)
                                on Convert.ToInt32(r.accountname) equals ac.account_id
                                where r.date >= startDate && r.date <= startDate
                                      && r.companyid == companyid && ac.companyid == companyid
                                select new { r.serialnumber, ac.account_name, r.date, r.amount_paid, accountid = Convert.ToInt32(r.accountname), receiptsid = r.receipts_id, r.Chequeno }).ToList();
                foreach (var results in resulter)
                {
                    // The cheque reference follows a newline, so it shows as a second line in the
                    // wrapped grid cell and the PDF cell. A null Chequeno concatenates as empty
                    // text.
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name + "\n refno:-" + results.Chequeno,
                        TransactionDate = results.date,
                        creditAmount = results.amount_paid,
                        transactionfile = "Receipts",
                        originalID = results.receiptsid
                    });
                }
                // Payments mirror receipts but go on the Debit side. Their account_id is also run
                // through Convert.ToInt32 before the join.
                var resultpayer = (from p in mod.PaymentListById(companyid, connection)
                                   join ac in mod.FinancialList(connection, companyid)
                                   on Convert.ToInt32(p.account_id) equals ac.account_id
                                   where p.payment_date >= startDate && p.payment_date <= startDate
                                         && p.companyid == companyid && ac.companyid == companyid
                                   select new { p.serialnumber, ac.account_name, p.payment_date, p.amount_paid, accountid = Convert.ToInt32(p.account_id), paymentid = p.payment_id, p.Chequeno }).ToList();
                foreach (var results in resultpayer)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name + "\n refno:-" + results.Chequeno,
                        TransactionDate = results.payment_date,
                        debitAmount = results.amount_paid,
                        transactionfile = "Payment",
                        originalID = results.paymentid
                    });
                }
                // Contra entries join on the from account only. The row therefore shows that
                // account's name, with the full amount as a credit.
                var resultContra = (from c in mod.ContraEntryListById(companyid, connection)
                                    join ac in mod.FinancialList(connection, companyid)
                                    on c.from_account_id equals ac.account_id
                                    where c.entry_date >= startDate && c.entry_date <= startDate
                                          && c.companyid == companyid && ac.companyid == companyid
                                    select new { c.serialnumber, ac.account_name, c.entry_date, c.amount, accountid = c.from_account_id, contraid = c.contra_id }).ToList();
                foreach (var results in resultContra)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.entry_date,
                        creditAmount = results.amount,
                        transactionfile = "Contraentry",
                        originalID = results.contraid
                    });
                }
                // Purchase returns use the side opposite to purchases, Debit, with the same
                // net-of-tax amount: amount minus GST minus cess.
                var resultpurre = (from r in mod.PurchaseReturnListById(companyid, connection)
                                   join ac in mod.FinancialList(connection, companyid)
                                   on r.account_id equals ac.account_id
                                   where r.Date >= startDate && r.Date <= startDate
                                         && r.companyid == companyid && ac.companyid == companyid
                                   select new { accountid = r.account_id, ac.account_name, r.serialnumber, r.Date, pwgst = r.amount - r.gst_amount - r.cess_amount, r.purchase_Rid }).ToList();
                foreach (var results in resultpurre)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.Date,
                        debitAmount = results.pwgst,
                        transactionfile = "PurchaseReturn",
                        originalID = results.purchase_Rid
                    });
                }
                // Sales returns use the side opposite to sales, Credit, with the same net-of-tax
                // calculation.
                var resultsalre = (from r in mod.SalesReturnListById(companyid, connection)
                                   join ac in mod.FinancialList(connection, companyid)
                                   on r.account_id equals ac.account_id
                                   where r.Date >= startDate && r.Date <= startDate
                                         && r.companyid == companyid && ac.companyid == companyid
                                   select new { accountid = r.account_id, ac.account_name, r.serialnumber, r.Date, pwgst = r.amount - r.gst_amount - r.cess_amount, r.sales_Rid }).ToList();
                foreach (var results in resultsalre)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.Date,
                        creditAmount = results.pwgst,
                        transactionfile = "SalesReturn",
                        originalID = results.sales_Rid
                    });
                }
                // Service invoices go on the Debit side. They are tagged "Services", which the
                // Edit switch maps to the sale-service editor.
                var resultSer = (from s in mod.InvoiceListById(companyid, connection)
                                 join ac in mod.FinancialList(connection, companyid)
                                 on s.account_id equals ac.account_id
                                 where s.service_date >= startDate && s.service_date <= startDate
                                       && s.companyid == companyid && ac.companyid == companyid
                                 select new { accountid = s.account_id, ac.account_name, s.serialnumber, s.service_date, saleswithoutgst = s.total_amount - s.gst_amount - s.cess_amount, s.invoice_id }).ToList();
                foreach (var results in resultSer)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.service_date,
                        debitAmount = results.saleswithoutgst,
                        transactionfile = "Services",
                        originalID = results.invoice_id
                    });
                }
                // TDS entries are filtered by date and company with Where before the join, which
                // gives the same rows as filtering afterwards. TType and Ttype both hold
                // TransactionType.
                var resultTds = (from ttype in mod.TdsTransactionListById(connection, companyid)
                                 .Where(s => s.TransactionDate >= startDate && s.TransactionDate <= startDate
                                 && s.companyid == companyid)
                                 join ac in mod.FinancialList(connection, companyid)
                                 on ttype.account_id equals ac.account_id
                                 select new { TType = ttype.TransactionType, accountid = ttype.account_id, Ttype = ttype.TransactionType, ac.account_name, voucherid = ttype.ID, ID = ttype.ID, ttype.TransactionDate, ttype.Amount }).ToList();

                // Only four TransactionType values produce rows. Deductions and expense TDS become
                // debits labelled (TDS Paid), while TDS receipts and income TDS become credits
                // labelled (TDS Receipt). Any other value adds nothing, and the entry ID serves as
                // both voucher number and originalID.
                foreach (var results in resultTds)
                {
                    if (results.Ttype == "TDS Deduction" || results.TType == "TDS from Expense")
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = results.accountid,
                            Voucherno = results.ID,
                            Transaction_type = results.account_name + " (TDS Paid)",
                            TransactionDate = results.TransactionDate,
                            debitAmount = results.Amount,
                            transactionfile = "TDS",
                            originalID = results.voucherid
                        });
                    }
                    else if (results.TType == "TDS Receipt" || results.TType == "TDS from Income")
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = results.accountid,
                            Voucherno = results.ID,
                            Transaction_type = results.account_name + " (TDS Receipt)",
                            TransactionDate = results.TransactionDate,
                            creditAmount = results.Amount,
                            transactionfile = "TDS",
                            originalID = results.voucherid
                        });
                    }
                }
                // OrderByDescending is a stable sort, and every row carries today's date. Rows
                // therefore stay in insertion order: purchases, sales, receipts, payments, contra,
                // purchase returns, sales returns, services, then TDS.
                var sortedTransactions = new List<Transaction>();
                sortedTransactions = transactions.OrderByDescending(p => p.TransactionDate).ToList();
                // The list may be empty, in which case the PDF contains a no-transactions line
                // instead of a table.
                GenerateDayReportSummary(sortedTransactions);
            }
        }


        /// <summary>
        /// Public, so it can be called again to reload. Each call opens a new connection, runs the
        /// nine queries for today and replaces the grid's DataSource with a new table, so the grid
        /// shows a fresh snapshot rather than appending rows.
        /// </summary>
        public void LoadDaySummaryData()
        {
            // Recomputed on every call, so a reload after midnight switches to the new day.
            var startDate = DateOnly.FromDateTime(DateTime.Today);
            models mod = new models();
            string connectionString = models.GetDBpath();
            using (SQLiteConnection connection = new SQLiteConnection($"Data Source={connectionString}"))
            {
                connection.Open();
                // Same fallback to company 1 as in the print handler, so the grid and the PDF read
                // the same company.
                int companyid = CompanyID ?? 1;
                List<Transaction> transactions = new List<Transaction>();
                // Each block below follows one pattern: query the voucher kind, inner-join the
                // company's accounts, keep today's rows, then map them to Transaction. The debit
                // or credit side is fixed per kind, exactly as in BtnPrintPDF_Click.
                var resultpur = (from p in mod.PurchasesListById(companyid, connection)
                               join ac in mod.FinancialList(connection, companyid)
                               on p.account_id equals ac.account_id
                               where p.purchase_date >= startDate && p.purchase_date <= startDate
                                     && p.companyid == companyid && ac.companyid == companyid
                               select new { p.account_id, p.serialnumber, p.purchase_id, p.purchase_date, p.total_amount, ac.account_name, p.gst_amount, purchase_without_gst = p.total_amount - p.gst_amount - p.cess_amount }).ToList();
                foreach (var result in resultpur)
                {
                    // The transactionfile values set in these blocks are the keys that
                    // dgvDaySummary_CellClick switches on. Renaming one without changing its case
                    // sends that kind's Edit clicks to the default message.
                    transactions.Add(new Transaction
                    {
                        Accountid = result.account_id,
                        Voucherno = result.serialnumber,
                        Transaction_type = result.account_name,
                        TransactionDate = result.purchase_date,
                        creditAmount = result.purchase_without_gst,
                        transactionfile = "Purchase",
                        originalID = result.purchase_id
                    });
                }
                var resultse = (from s in mod.SalesListById(connection, companyid)
                                join ac in mod.FinancialList(connection, companyid)
                                on s.account_id equals ac.account_id
                                where s.sale_date >= startDate && s.sale_date <= startDate
                                      && s.companyid == companyid && ac.companyid == companyid
                                select new { s.sale_id, s.account_id, ac.account_name, s.serialnumber, s.sale_date, s.total_amount, s.gst_amount, sgst = s.gst_amount, saleswithoutgst = s.total_amount - s.gst_amount - s.cess_amount }).ToList();
                foreach (var results in resultse)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.account_id,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.sale_date,
                        debitAmount = results.saleswithoutgst,
                        transactionfile = "Sales",
                        originalID = results.sale_id
                    });
                }
                // As in the print handler, the receipt's accountname is converted to an integer
                // for both the join key and the stored Accountid.
                var resulter = (from r in mod.ReceiptsListById(companyid, connection)
                                join ac in mod.FinancialList(connection, companyid)
                                on Convert.ToInt32(r.accountname) equals ac.account_id
                                where r.date >= startDate && r.date <= startDate
                                      && r.companyid == companyid && ac.companyid == companyid
                                select new { r.serialnumber, ac.account_name, r.date, r.amount_paid, accountid = Convert.ToInt32(r.accountname), receiptsid = r.receipts_id, r.Chequeno }).ToList();
                foreach (var results in resulter)
                {
                    // The newline before refno is the reason the grid turns on wrapping and
                    // automatic row height.
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name + "\n refno:-" + results.Chequeno,
                        TransactionDate = results.date,
                        creditAmount = results.amount_paid,
                        transactionfile = "Receipts",
                        originalID = results.receiptsid
                    });
                }
                var resultpayer = (from p in mod.PaymentListById(companyid, connection)
                                   join ac in mod.FinancialList(connection, companyid)
                                   on Convert.ToInt32(p.account_id) equals ac.account_id
                                   where p.payment_date >= startDate && p.payment_date <= startDate
                                         && p.companyid == companyid && ac.companyid == companyid
                                   select new { p.serialnumber, ac.account_name, p.payment_date, p.amount_paid, accountid = Convert.ToInt32(p.account_id), paymentid = p.payment_id, p.Chequeno }).ToList();
                foreach (var results in resultpayer)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name + "\n refno:-" + results.Chequeno,
                        TransactionDate = results.payment_date,
                        debitAmount = results.amount_paid,
                        transactionfile = "Payment",
                        originalID = results.paymentid
                    });
                }
                // Contra rows carry the from account's id and name, so a contra entry is listed
                // once, under its source account.
                var resultContra = (from c in mod.ContraEntryListById(companyid, connection)
                                    join ac in mod.FinancialList(connection, companyid)
                                    on c.from_account_id equals ac.account_id
                                    where c.entry_date >= startDate && c.entry_date <= startDate
                                          && c.companyid == companyid && ac.companyid == companyid
                                    select new { c.serialnumber, ac.account_name, c.entry_date, c.amount, accountid = c.from_account_id, contraid = c.contra_id }).ToList();
                foreach (var results in resultContra)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.entry_date,
                        creditAmount = results.amount,
                        transactionfile = "Contraentry",
                        originalID = results.contraid
                    });
                }
                var resultpurre = (from r in mod.PurchaseReturnListById(companyid, connection)
                                   join ac in mod.FinancialList(connection, companyid)
                                   on r.account_id equals ac.account_id
                                   where r.Date >= startDate && r.Date <= startDate
                                         && r.companyid == companyid && ac.companyid == companyid
                                   select new { accountid = r.account_id, ac.account_name, r.serialnumber, r.Date, pwgst = r.amount - r.gst_amount - r.cess_amount, r.purchase_Rid }).ToList();
                foreach (var results in resultpurre)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.Date,
                        debitAmount = results.pwgst,
                        transactionfile = "PurchaseReturn",
                        originalID = results.purchase_Rid
                    });
                }
                var resultsalre = (from r in mod.SalesReturnListById(companyid, connection)
                                   join ac in mod.FinancialList(connection, companyid)
                                   on r.account_id equals ac.account_id
                                   where r.Date >= startDate && r.Date <= startDate
                                         && r.companyid == companyid && ac.companyid == companyid
                                   select new { accountid = r.account_id, ac.account_name, r.serialnumber, r.Date, pwgst = r.amount - r.gst_amount - r.cess_amount, r.sales_Rid }).ToList();
                foreach (var results in resultsalre)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.Date,
                        creditAmount = results.pwgst,
                        transactionfile = "SalesReturn",
                        originalID = results.sales_Rid
                    });
                }
                var resultSer = (from s in mod.InvoiceListById(companyid, connection)
                                 join ac in mod.FinancialList(connection, companyid)
                                 on s.account_id equals ac.account_id
                                 where s.service_date >= startDate && s.service_date <= startDate
                                       && s.companyid == companyid && ac.companyid == companyid
                                 select new { accountid = s.account_id, ac.account_name, s.serialnumber, s.service_date, saleswithoutgst = s.total_amount - s.gst_amount - s.cess_amount, s.invoice_id }).ToList();
                foreach (var results in resultSer)
                {
                    transactions.Add(new Transaction
                    {
                        Accountid = results.accountid,
                        Voucherno = results.serialnumber,
                        Transaction_type = results.account_name,
                        TransactionDate = results.service_date,
                        debitAmount = results.saleswithoutgst,
                        transactionfile = "Services",
                        originalID = results.invoice_id
                    });
                }
                // TDS rows take their voucher number from the entry ID rather than a serial
                // number, so their Voucher No column counts differently from the other kinds.
                var resultTds = (from ttype in mod.TdsTransactionListById(connection, companyid)
                                 .Where(s => s.TransactionDate >= startDate && s.TransactionDate <= startDate
                                 && s.companyid == companyid)
                                 join ac in mod.FinancialList(connection, companyid)
                                 on ttype.account_id equals ac.account_id
                                 select new { TType = ttype.TransactionType, accountid = ttype.account_id, Ttype = ttype.TransactionType, ac.account_name, voucherid = ttype.ID, ID = ttype.ID, ttype.TransactionDate, ttype.Amount }).ToList();

                // The branch depends on the exact TransactionType text, including case and
                // spacing. A TDS entry with any other type string never appears in the grid.
                foreach (var results in resultTds)
                {
                    if (results.Ttype == "TDS Deduction" || results.TType == "TDS from Expense")
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = results.accountid,
                            Voucherno = results.ID,
                            Transaction_type = results.account_name + " (TDS Paid)",
                            TransactionDate = results.TransactionDate,
                            debitAmount = results.Amount,
                            transactionfile = "TDS",
                            originalID = results.voucherid
                        });
                    }
                    else if (results.TType == "TDS Receipt" || results.TType == "TDS from Income")
                    {
                        transactions.Add(new Transaction
                        {
                            Accountid = results.accountid,
                            Voucherno = results.ID,
                            Transaction_type = results.account_name + " (TDS Receipt)",
                            TransactionDate = results.TransactionDate,
                            creditAmount = results.Amount,
                            transactionfile = "TDS",
                            originalID = results.voucherid
                        });
                    }
                }
                // Stable sort on a single date keeps the kind-by-kind order of the blocks above.
                var sortedTransactions = new List<Transaction>();
                sortedTransactions = transactions.OrderByDescending(p => p.TransactionDate).ToList();
                // Converted to a DataTable so the grid can bind each column through
                // DataPropertyName and show the date as preformatted text.
                var dataTable = ConvertToDataTable(sortedTransactions);
                dgvDaySummary.DataSource = dataTable;
            }
        }
        /// <summary>
        /// Flattens the list into a table whose column names match the grid's DataPropertyName
        /// values. Rows.Add fills columns by position, so each argument must follow the Columns.Add
        /// order here, not the grid's column order.
        /// </summary>
        private System.Data.DataTable ConvertToDataTable(List<Transaction> transactions)
        {
            var dataTable = new System.Data.DataTable();
            // The date is stored as text in dd/MM/yyyy form, so the grid shows it day first
            // exactly as written, without applying its own date formatting.
            dataTable.Columns.Add("TransactionDate", typeof(string));
            dataTable.Columns.Add("Transaction_type", typeof(string));
            dataTable.Columns.Add("transactionfile", typeof(string));
            // Voucher numbers go into an integer column, so each Voucherno value must be
            // convertible to int when its row is added.
            dataTable.Columns.Add("Voucherno", typeof(int));
            // Amounts are decimal columns. A side never set for a row shows whatever default
            // Transaction gives it.
            dataTable.Columns.Add("debitAmount", typeof(decimal));
            dataTable.Columns.Add("creditAmount", typeof(decimal));
            // Bound to the hidden originalID grid column, which is the value the Edit handler
            // converts to the record id.
            dataTable.Columns.Add("originalID", typeof(int));
            foreach (var transaction in transactions)
            {
                // The argument order matches the column order above: date text, description, kind,
                // voucher number, debit, credit, source id.
                dataTable.Rows.Add(
                    transaction.TransactionDate.ToString("dd/MM/yyyy"),
                    transaction.Transaction_type,
                    transaction.transactionfile,
                    transaction.Voucherno,
                    transaction.debitAmount,
                    transaction.creditAmount,
                    transaction.originalID
                );
            }
            return dataTable;
        }

        /// <summary>
        /// Opens an editor for the clicked row. The hidden originalID gives the record id and
        /// transactionfile chooses which editor control to build. Each editor receives the host
        /// panel, a close callback and the id, and is shown in a maximized modal Form, so this
        /// method returns only after that window closes.
        /// </summary>
        private void dgvDaySummary_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks and clicks in any column other than Action are ignored.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && dgvDaySummary.Columns[e.ColumnIndex].Name == "Action")
            {
                // Every row must carry an originalID, because Convert.ToInt32 throws when handed
                // DBNull.
                int recordId = Convert.ToInt32(dgvDaySummary.Rows[e.RowIndex].Cells["originalID"].Value);
                // The null-conditional yields null for an empty cell, and a null value falls
                // through to the default case.
                string transactionType = dgvDaySummary.Rows[e.RowIndex].Cells["transactionfile"].Value?.ToString();
                // Declared before any control is built so each close callback can capture it. Each
                // lambda reads editForm only when invoked, by which time the Form below has been
                // assigned. The callback must not be invoked before that assignment, since
                // editForm is still null until then.
                Form editForm = null;

                switch (transactionType)
                {
                    case "Receipts":

                        // The control is built with the callback first and placed in the form
                        // afterwards. This order works only because the lambda dereferences
                        // editForm when it runs, not when it is created.
                        var control = new AddReceiptControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit Receipt",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        // Fill docking makes the editor take the whole maximized window.
                        control.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control);
                        // ShowDialog blocks until the editor closes, either through the callback
                        // or through the window's own close box.
                        editForm.ShowDialog();
                        break;

                    case "Payment":
                        // Payment rows pass the payment_id that the loaders stored in originalID.
                        var control2 = new AddPaymentControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit Payment",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control2.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control2);
                        editForm.ShowDialog();
                        break;

                    case "Sales":
                        // Sales rows pass sale_id and open the sales editor in the same modal
                        // pattern.
                        var control3 = new AddSalesControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit Sales",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control3.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control3);
                        editForm.ShowDialog();
                        break;

                    case "Purchase":
                        // Purchase rows pass purchase_id.
                        var control4 = new AddPurchaseControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit Purchase",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control4.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control4);
                        editForm.ShowDialog();
                        break;

                    case "Services":
                        // Rows tagged Services open the sale-service editor with the invoice_id.
                        var control5 = new AddSaleServiceControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit SaleService",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control5.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control5);
                        editForm.ShowDialog();
                        break;

                    case "PurchaseReturn":
                        // Purchase return rows pass purchase_Rid, which the loaders stored as
                        // originalID.
                        var control6 = new AddPurchaseReturnControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit PurchaseReturn",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control6.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control6);
                        editForm.ShowDialog();
                        break;

                    case "SalesReturn":
                        // Sales return rows pass sales_Rid.
                        var control7 = new AddSalesReturnControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit SalesReturn",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control7.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control7);
                        editForm.ShowDialog();
                        break;

                    case "TDS":
                        // TDS rows pass the TDS entry ID, which the loaders stored as both voucher
                        // number and originalID.
                        var control8 = new AddEditTDSControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit TDS Tran",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control8.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control8);
                        editForm.ShowDialog();
                        break;

                    case "Contraentry":
                        // Contra rows pass contra_id.
                        var control9 = new AddEditContraentryControl(_parentpanel, () => editForm.Close(), recordId);

                        editForm = new Form
                        {
                            Text = "Edit Contraentry",
                            StartPosition = FormStartPosition.CenterScreen,
                            WindowState = FormWindowState.Maximized,
                            FormBorderStyle = FormBorderStyle.Sizable
                        };

                        control9.Dock = DockStyle.Fill;
                        editForm.Controls.Add(control9);
                        editForm.ShowDialog();
                        break;

                    // Every kind the loaders write has a matching case, so this message appears
                    // only for an empty or unexpected voucher type.
                    default:
                        MessageBox.Show("Please select a type.");
                        break;
                }

            }
        }
        /// <summary>
        /// Writes the PDF to the company's fixed path from models.GetPDFPath, then asks where to
        /// save it and copies the finished file there. The header uses the owner record when one
        /// exists and placeholder lines otherwise. A title and today's date follow, then either the
        /// voucher table with totals or a no-transactions line.
        /// </summary>
        private void GenerateDayReportSummary(List<Transaction> SortedTransactions)
        {
            var mod = new models();
            string connectionString = models.GetDBpath();
            using (SQLiteConnection connection = new SQLiteConnection($"Data Source={connectionString}"))
            {
                connection.Open();
                // The owner record can be null, and the header branch below handles both cases.
                var owner = mod.GetOwnerInformation(CompanyID ?? 1, connection);
                // The same path is read again after the document closes, to copy from. It is
                // overwritten on every export.
                string dest = models.GetPDFPath(CompanyID ?? 1);
                using (PdfWriter writer = new PdfWriter(dest))
                {
                    using (PdfDocument pdf = new PdfDocument(writer))
                    {
                        using (Document document = new Document(pdf))
                        {
                            // Standard PDF base fonts are created by name, so no font file is
                            // needed. The variable named courier holds Helvetica-Bold, as created
                            // here.
                            PdfFont font = PdfFontFactory.CreateFont("Times-Roman");
                            PdfFont font2 = PdfFontFactory.CreateFont("Courier");
                            PdfFont courier = PdfFontFactory.CreateFont("Helvetica-Bold");
                            PdfFont helveticaFont = PdfFontFactory.CreateFont("Helvetica");
                            if (owner != null)
                            {
                                // Two-column header at 20% and 80% of the usable width: logo on
                                // the left, company details on the right.
                                Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 20, 80 })).UseAllAvailableWidth();

                                string logoPath = models.GetLogoPath(CompanyID ?? 1);
                                // When the logo file is absent, a "No Logo" cell fills the left
                                // column so the table keeps its two cells.
                                if (File.Exists(logoPath))
                                {
                                    Image logo = new Image(ImageDataFactory.Create(logoPath));

                                    float originalWidth = logo.GetImageWidth();
                                    float originalHeight = logo.GetImageHeight();
                                    float targetWidth = 100;
                                    float targetHeight = 100;
                                    // Uniform scale to fit a 100 by 100 box while keeping the
                                    // aspect ratio. A 400 by 200 image gives min(0.25, 0.5) = 0.25
                                    // and is drawn at 100 by 50. A 50 by 50 image gives 2 and is
                                    // enlarged to 100 by 100.
                                    var scale = Math.Min((float)targetWidth / originalWidth, (float)targetHeight / originalHeight);
                                    logo.Scale(scale, scale);

                                    logo.SetHorizontalAlignment(HorizontalAlignment.LEFT);
                                    headerTable.AddCell(new Cell()
                                        .Add(logo)
                                        .SetBorder(Border.NO_BORDER)
                                        .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                                }
                                else
                                {
                                    headerTable.AddCell(new Cell()
                                        .Add(new Paragraph("No Logo").SetFontSize(12).SetFont(courier))
                                        .SetBorder(Border.NO_BORDER)
                                        .SetVerticalAlignment(VerticalAlignment.MIDDLE));
                                }
                                // The SetFont and SetFontSize at the end set the paragraph
                                // defaults, and Text pieces keep their own values where they set
                                // them. So the city line is Helvetica at 10 and the Work line is
                                // Helvetica at 14.
                                Paragraph titleParagraph = new Paragraph()
                                    .Add(new Text("Account Report\n").SetFont(courier).SetFontSize(14))
                                    .Add(new Text("M/s " + owner.CompanyName + "\n").SetFont(courier).SetFontSize(12))
                                    .Add(new Text(owner.Address + "\n").SetFont(helveticaFont).SetFontSize(10))
                                    .Add(new Text(owner.City + "," + owner.State + "\n").SetFontSize(10))
                                    .Add(new Text($"GSTIN: {owner.GSTno} | Mobile: {owner.Phoneno}\n").SetFont(helveticaFont).SetFontSize(10))
                                    .Add(new Text("Email: " + owner.email + "\n").SetFont(helveticaFont).SetFontSize(10))
                                    .Add(new Text(owner.Work))
                                    .SetFont(helveticaFont)
                                    .SetFontSize(14)
                                    .SetTextAlignment(TextAlignment.LEFT);
                                headerTable.AddCell(new Cell().Add(titleParagraph).SetBorder(Border.NO_BORDER).SetVerticalAlignment(VerticalAlignment.MIDDLE));

                                document.Add(headerTable);
                            }

                            else
                            {
                                // Without an owner record, three centred placeholder lines stand
                                // in for the company header.
                                Paragraph headerCompany = new Paragraph("Company Name")
                                    .SetTextAlignment(TextAlignment.CENTER)
                                    .SetFont(font2)
                                    .SetFontSize(16)
                                    .SetFontColor(new DeviceRgb(0, 102, 204))
                                    .SetBold()
                                    .SetMarginBottom(4);
                                document.Add(headerCompany);

                                Paragraph headerAddress = new Paragraph("Address not available")
                                    .SetTextAlignment(TextAlignment.CENTER)
                                    .SetFont(font2)
                                    .SetFontSize(10)
                                    .SetFontColor(new DeviceRgb(105, 105, 105))
                                    .SetMarginBottom(2);
                                document.Add(headerAddress);

                                Paragraph headerContact = new Paragraph("Contact information not available")
                                    .SetTextAlignment(TextAlignment.CENTER)
                                    .SetFont(font2)
                                    .SetFontSize(10)
                                    .SetFontColor(new DeviceRgb(105, 105, 105))
                                    .SetMarginBottom(10);
                                document.Add(headerContact);
                            }

                            document.Add(
                               new Paragraph("Day Report Summary")
                                    .SetFontSize(16)
                                    .SetBold()
                                    .SetTextAlignment(TextAlignment.CENTER)
                                    .SetMarginBottom(10));
                            // Prints the generation day, which is the same day the queries
                            // filtered on unless midnight passed in between.
                            document.Add(
                                new Paragraph(DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy"))
                                    .SetFontSize(12)
                                    .SetTextAlignment(TextAlignment.LEFT)
                                    .SetMarginBottom(10));
                            // A null or empty list takes the else branch and produces a message
                            // instead of an empty table.
                            if (SortedTransactions != null && SortedTransactions.Count > 0)
                            {
                                // Six relative widths summing to 13.5 are spread over the full
                                // width. Description gets the widest share, 3/13.5, about 22%.
                                Table table = new Table(new float[] { 1.5f, 2.5f, 2.5f, 3, 2, 2 })
                                    .UseAllAvailableWidth();

                                string[] headers = { "Date", "Voucher Type", "Voucher No", "Description", "Debit", "Credit" };
                                foreach (var header in headers)
                                {
                                    // Header cells are repeated at the top of each page when the
                                    // table runs over a page break.
                                    table.AddHeaderCell(new Paragraph(header)
                                        .SetBold().SetFontSize(10));
                                }
                                foreach (var transaction in SortedTransactions)
                                {
                                    table.AddCell(new Paragraph(transaction.TransactionDate.ToString("dd/MM/yyyy")));
                                    // AddCell returns the Table, so the chained SetFontSize(9)
                                    // sets the table's font size, which every cell inherits. It
                                    // does not set just this cell's size.
                                    table.AddCell(transaction.transactionfile).SetFontSize(9);
                                    table.AddCell(transaction.Voucherno.ToString()).SetFontSize(9);
                                    table.AddCell(transaction.Transaction_type).SetFontSize(9);
                                    // Two decimals: 1000 prints as 1000.00, with the decimal
                                    // separator following the current culture.
                                    table.AddCell(transaction.debitAmount.ToString("F2")).SetFontSize(9);
                                    table.AddCell(transaction.creditAmount.ToString("F2")).SetFontSize(9);
                                }
                                // The total row is one cell spanning the first four columns,
                                // followed by the two column sums. For example, sales of 1000 and
                                // a payment of 500 as debits, plus a receipt of 300 as a credit,
                                // give 1500.00 and 300.00.
                                table.AddCell(new Cell(1, 4)
                                    .Add(new Paragraph("Total").SetBold()));
                                table.AddCell(new Paragraph(SortedTransactions.Sum(p => p.debitAmount).ToString("F2"))).SetFontSize(9);
                                table.AddCell(new Paragraph(SortedTransactions.Sum(p => p.creditAmount).ToString("F2"))).SetFontSize(9);

                                document.Add(table);
                            }
                            else
                            {
                                // Written in place of the table, so a day with no vouchers still
                                // yields a valid PDF with header, title and date.
                                document.Add(
                                    new Paragraph("No transactions found for the selected dates.")
                                        .SetFontSize(12)
                                        .SetItalic());
                            }
                            // Closing the Document flushes and closes the PDF and its writer, so
                            // the file at dest is complete before the copy below reads it.
                            document.Close();

                            string sourcePath = models.GetPDFPath(CompanyID ?? 1);
                            string filename = $"daysummary.pdf";

                            // The dialog is shown after the file is written. Cancelling leaves the
                            // PDF only at the company path.
                            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                            {
                                saveFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
                                saveFileDialog.FileName = filename;

                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    string destPath = saveFileDialog.FileName;
                                    try
                                    {
                                        // Overwrite is true, so an existing file at the chosen
                                        // path is replaced. A failure such as a locked target is
                                        // caught and reported in a message box instead of
                                        // propagating.
                                        System.IO.File.Copy(sourcePath, destPath, true);
                                        MessageBox.Show("PDF downloaded successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Error saving PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }

                        }

                    }
                }

            }
        }


        /// <summary>
        /// Releases the designer container. Child controls added to Controls are disposed by the
        /// base UserControl.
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
        /// Minimal designer setup that creates the container Dispose releases and sets font-based
        /// autoscaling. All visible controls are built in InitializeDaySummaryLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
