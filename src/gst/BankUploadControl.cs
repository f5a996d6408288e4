/*
 * A user control that imports a bank statement file for the current session's company into the
 * local SQLite database. The constructor builds the form and fills the bank combo from
 * financial_accounts. The upload button checks the inputs and then picks a handler by file
 * extension. CSV and Excel rows go through PdfProcessor into BankStatement objects, are inserted
 * into bankstatements, and the host panel is then switched to BankReconciliation1. A PDF is
 * instead turned into a workbook for the user to save, and every handler reports success through
 * the shared _uploadSucceeded flag.
 */
using Velnerio.data;
using Velnerio.gst;
using ClosedXML.Excel;
using Guna.UI2.WinForms;
using System.Data;
using System.Data.SQLite;


namespace Velnerio.gst
{
    /// <summary>
    /// Lives inside a panel supplied by the caller; after a successful CSV or Excel import that
    /// same panel is cleared and given the reconciliation view.
    /// </summary>
    public class BankUploadControl : UserControl
    {
        // Declare private fields
        private Panel _parentPanel;
        /// <summary>
        /// Nullable session values captured in InitializeUi; when CompanyID or LoginID is null, the
        /// upload handler substitutes 1 for that id.
        /// </summary>
        private int? CompanyID,LoginID,YearID;

        /// <summary>
        /// Declared as ComboBox but assigned a Guna2ComboBox in InitializeUi; LoadAccounts binds
        /// its data, so it must exist before LoadAccounts runs.
        /// </summary>
        private ComboBox cmbBankList;
        /// <summary>
        /// Reset to false by the upload click handler before it dispatches, and set true by a
        /// Process method only once its work has completed; a false value after dispatch covers
        /// both a caught error and a cancelled PDF save dialog.
        /// </summary>
        private bool _uploadSucceeded;

        /// <summary>
        /// Order matters: InitializeUi creates cmbBankList and reads CompanyID from the session,
        /// and LoadAccounts needs both.
        /// </summary>
        public BankUploadControl(Panel panel)
        {
            InitializeComponent();
            _parentPanel = panel;
            InitializeUi();
            LoadAccounts();
        }

        /// <summary>
        /// Builds the whole form at runtime: a scrolling, padded fill panel holding a two-column
        /// table (30% labels, 70% inputs) with rows for title, bank, file path, browse, upload and
        /// the format help.
        /// </summary>
        private void InitializeUi()
        {
            // Session ids are copied here, before any query runs, because LoadAccounts filters by
            // CompanyID.
            CompanyID  = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            YearID = SessionData.SelectedFinancialYearId;
            // Main container panel
            Panel formPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            Controls.Add(formPanel);
            BackColor = Color.FromArgb(245, 248, 251); // soft blue-gray professional background
                                                       // TableLayoutPanel - 2 columns: Labels | Controls
            TableLayoutPanel layout = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Top,
                CellBorderStyle = TableLayoutPanelCellBorderStyle.None
            };

            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70f));
            formPanel.Controls.Add(layout);

            // Title Label
            Label lbltitle = new Label
            {
                Text = "Upload Bank Statement - CSV / Excel / PDF",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                AutoSize = true,
                ForeColor = Color.FromArgb(33, 37, 41), // Dark slate
                Margin = new Padding(5)
            };
            // Added without a cell position, so it takes the first free cell; the span stretches
            // it across both columns.
            layout.Controls.Add(lbltitle);
            layout.SetColumnSpan(lbltitle, 2);

            // Bank label + combo
            layout.Controls.Add(new Label
            {
                Text = "Select Bank:",
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41) // Dark slate
            }, 0, 1);

            cmbBankList = new Guna2ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 300,
                Margin = new Padding(5)
            };
            layout.Controls.Add(cmbBankList, 1, 1);

            // File label + browse
            layout.Controls.Add(new Label
            {
                Text = "Select File:",
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                ForeColor = Color.FromArgb(33, 37, 41)
            }, 0, 2);

            // Read-only, so the path normally comes from the browse dialog; the upload handler
            // reads its Text.
            TextBox txtFilePath = new TextBox
            {
                ReadOnly = true,
                Width = 300,
                Margin = new Padding(5)
            };
            layout.Controls.Add(txtFilePath, 1, 2);

            Button btnBrowse = new Button
            {
                Text = "📁 Browse",
                Width = 120,
                Height = 32,
                BackColor = Color.FromArgb(13, 110, 253),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 9, FontStyle.Bold)
            };
            btnBrowse.FlatAppearance.BorderSize = 0;
            btnBrowse.Click += (s, e) =>
            {
                // On cancel the text box keeps whatever path it already held.
                using (OpenFileDialog ofd = new OpenFileDialog { Filter = "Supported Files (*.csv;*.xlsx;*.pdf)|*.csv;*.xlsx;*.pdf" })
                {
                    if (ofd.ShowDialog() == DialogResult.OK)
                        txtFilePath.Text = ofd.FileName;
                }
            };
            // The empty label fills the label column so the browse button sits in the input column
            // of row 3.
            layout.Controls.Add(new Label(), 0, 3);
            layout.Controls.Add(btnBrowse, 1, 3);

            // Upload button
            Button btnUpload = new Button
            {
                Text = "⬆️ Upload and Reconcile",
                Width = 200,
                Height = 36,
                BackColor = Color.SeaGreen,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Margin = new Padding(5),
                Font = new Font("Segoe UI", 9, FontStyle.Bold)
            };
            btnUpload.FlatAppearance.BorderSize = 0;
            btnUpload.Click += (s, e) =>
            {
                // Checks run in order: both selections first, then whether the file still exists,
                // so a path deleted after browsing is caught before any parsing.
                if (cmbBankList.SelectedItem == null || string.IsNullOrWhiteSpace(txtFilePath.Text))
                {
                    MessageBox.Show("Please select a bank and a file.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                string sourcePath = txtFilePath.Text;
                if (!File.Exists(sourcePath))
                {
                    MessageBox.Show("Please select a valid file.");
                    return;
                }
                // SelectedValue is the account_id because LoadAccounts sets ValueMember; a null
                // value becomes 0, and missing session ids become 1.
                int bankid = Convert.ToInt32(cmbBankList.SelectedValue ?? 0);
                int companyid = this.CompanyID ?? 1;
                int loginid = this.LoginID ?? 1;
                // Lowercased so that, for example, 'Jan.CSV' yields '.csv'; an unmatched extension
                // returns before the success check.
                string extension = Path.GetExtension(sourcePath).ToLower();
                // Reset here so a success from an earlier click cannot trigger the message for
                // this one.
                _uploadSucceeded = false;
                if (extension == ".csv")
                {
                    ProcessCsvFile(companyid, bankid, loginid, sourcePath);
                }
                else if (extension == ".xlsx" || extension == ".xls")
                {
                    ProcessExcelFile(companyid, bankid, loginid, sourcePath);
                }
                else if (extension == ".pdf")
                {
                    ProcessPDF(companyid, bankid, loginid, sourcePath);
                }
                else
                {
                    MessageBox.Show("Only CSV, Excel (.xlsx/.xls), and PDF files are supported.");
                    return;
                }
                // The handlers show their own messages first, so a success produces two dialogs,
                // while a failure leaves the flag false and only the error dialog appears.
                if (_uploadSucceeded)
                    MessageBox.Show($"File '{sourcePath}' uploaded successfully.");
            };
            // Same placeholder trick as row 3, putting the upload button in the input column of
            // row 4.
            layout.Controls.Add(new Label(), 0, 4);
            layout.Controls.Add(btnUpload, 1, 4);

            // Instruction label
            Label lblFormat = new Label
            {
                Text = "📋 Required Format for Upload",
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Color.DarkSlateBlue,
                AutoSize = true,
                Margin = new Padding(10, 20, 10, 5)
            };
            layout.Controls.Add(lblFormat);
            layout.SetColumnSpan(lblFormat, 2);
            Label lblInstruction = new Label
            {
                Text = "Columns: Date, Description, Referencenumber, PostDate, Debit, Credit, Balance\n" +
                       "Example:\n" +
                       "25-01-2025, Payment to Supplier, INV12345, 26-01-2025, 1500.00, 0.00, 3500.00",
                Font = new Font("Consolas", 9),
                AutoSize = true,
                Margin = new Padding(10)
            };
            layout.Controls.Add(lblInstruction);
            layout.SetColumnSpan(lblInstruction, 2);
        }
        /// <summary>
        /// Loads the CSV into a DataTable, then runs NormalizeColumns, ProcessAmountType and
        /// ProcessAmountType2 in that order before ProcessBankStatement turns the rows into
        /// BankStatement objects. An exception from any step is caught and shown, which leaves
        /// _uploadSucceeded false.
        /// </summary>
        private void ProcessCsvFile(int companyid, int bankid, int loginid, string filePath)
        {
            PdfProcessor processor = new PdfProcessor();
            try
            {
                // Load and normalize (your existing methods)
                DataTable csvTable = processor.LoadCsvToDataTable(filePath);
                csvTable = processor.NormalizeColumns(csvTable);
                csvTable = processor.ProcessAmountType(csvTable);
                csvTable = processor.ProcessAmountType2(csvTable);
                // Call your existing logic
                List<BankStatement> bankStatements = processor.ProcessBankStatement(csvTable);

                // Assign user info and bank account
                foreach (var txn in bankStatements)
                {
                    // Ids are stamped on every row before the database is opened, and the insert
                    // loop reads them back from each txn.
                    txn.companyid = companyid;
                    txn.loginid = loginid;
                    txn.bankaccount_id = bankid;
                }

                // Insert into database
                string dbPath = models.GetDBpath();


                // One connection serves all rows with no transaction around them, so if an insert
                // throws partway, the rows already executed stay in the table and the catch
                // reports the error.
                using (var conn = new SQLiteConnection("Data Source=" + dbPath))
                {
                    conn.Open();

                    foreach (var txn in bankStatements)
                    {        // Convert to DateTime

                        // Both DateOnly values are widened to midnight and stored as the
                        // millisecond integers that DateTimeConverter returns.
                        DateTime postDate = txn.PostDate.ToDateTime(TimeOnly.MinValue);

                        DateTime date = txn.Date.ToDateTime(TimeOnly.MinValue);

                        long postDateMillis = DateTimeConverter.ToUnixMilliseconds(postDate);
                        long CrDateMillis = DateTimeConverter.ToUnixMilliseconds(date);
                        // Insert with converted values
                        using (SQLiteCommand cmd = new SQLiteCommand("Insert into bankstatements (Date,Description,Debit,Credit,Balance,PostDate,Referencenumber,realtedaccount_id,companyid,loginid,Reconciled,bankaccount_id) values(@1,@2,@3,@4,@5,@6,@7,@8,@9,@10,@11,@12) ", conn))
                        {
                            // @1 receives the transaction date and @6 the post date; @8
                            // (realtedaccount_id) and @11 (Reconciled) are always 0, so each new
                            // row starts unlinked and unreconciled.
                            cmd.Parameters.AddWithValue("@1", CrDateMillis);
                            cmd.Parameters.AddWithValue("@2", txn.Description);
                            cmd.Parameters.AddWithValue("@3", txn.Debit);
                            cmd.Parameters.AddWithValue("@4", txn.Credit);
                            cmd.Parameters.AddWithValue("@5", txn.Balance);
                            cmd.Parameters.AddWithValue("@6", postDateMillis);
                            cmd.Parameters.AddWithValue("@7", txn.Referencenumber);
                            cmd.Parameters.AddWithValue("@8", 0);
                            cmd.Parameters.AddWithValue("@9", txn.companyid);
                            cmd.Parameters.AddWithValue("@10", txn.loginid);
                            cmd.Parameters.AddWithValue("@11", 0);
                            cmd.Parameters.AddWithValue("@12", txn.bankaccount_id);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }


                // Reached only after every insert has run, so any exception above leaves the flag
                // false.
                _uploadSucceeded = true;
                MessageBox.Show("Bank statement processed and saved successfully.");
                // The new view receives the same host panel; clearing that panel removes this
                // control, so the form is replaced rather than stacked.
                var transactionview = new BankReconciliation1(_parentPanel);
               transactionview.Dock = DockStyle.Fill; // Ensure it replicates the panels width

               _parentPanel.Controls.Clear(); // Clear previous content
                _parentPanel.Controls.Add(transactionview);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}");
            }
        }
        /// <summary>
        /// Follows the same pipeline and insert as ProcessCsvFile and differs only in the reader
        /// (ReadExcelFile) and the message texts, so a change to the insert column list has to be
        /// made in both methods.
        /// </summary>
        private void ProcessExcelFile(int companyid, int bankid, int loginid, string filePath)
        {
            try
            {
                // The processor is created inside the try block here, so a failure while
                // constructing it is also reported through the Excel error dialog.
                PdfProcessor processor = new PdfProcessor();
                // Load and clean your Excel data
                DataTable excelTable = processor.ReadExcelFile(filePath);
                excelTable = processor.NormalizeColumns(excelTable);
                excelTable = processor.ProcessAmountType(excelTable);
                excelTable = processor.ProcessAmountType2(excelTable);

                List<BankStatement> bankStatements = processor.ProcessBankStatement(excelTable);

                // Assign user info and bank account
                foreach (var txn in bankStatements)
                {
                    txn.companyid = companyid;
                    txn.loginid = loginid;
                    txn.bankaccount_id = bankid;
                }

                // Insert into database
                string dbPath = models.GetDBpath();
                using (var conn = new SQLiteConnection("Data Source=" + dbPath))
                {
                    conn.Open();


                    foreach (var txn in bankStatements)
                    {        // Convert to DateTime

                        DateTime postDate = txn.PostDate.ToDateTime(TimeOnly.MinValue);

                        DateTime date = txn.Date.ToDateTime(TimeOnly.MinValue);

                        long postDateMillis = DateTimeConverter.ToUnixMilliseconds(postDate);
                        long CrDateMillis = DateTimeConverter.ToUnixMilliseconds(date);
                        // Insert with converted values
                        using (SQLiteCommand cmd = new SQLiteCommand("Insert into bankstatements (Date,Description,Debit,Credit,Balance,PostDate,Referencenumber,realtedaccount_id,companyid,loginid,Reconciled,bankaccount_id) values(@1,@2,@3,@4,@5,@6,@7,@8,@9,@10,@11,@12) ", conn))
                        {
                            cmd.Parameters.AddWithValue("@1", CrDateMillis);
                            cmd.Parameters.AddWithValue("@2", txn.Description);
                            cmd.Parameters.AddWithValue("@3", txn.Debit);
                            cmd.Parameters.AddWithValue("@4", txn.Credit);
                            cmd.Parameters.AddWithValue("@5", txn.Balance);
                            cmd.Parameters.AddWithValue("@6", postDateMillis);
                            cmd.Parameters.AddWithValue("@7", txn.Referencenumber);
                            cmd.Parameters.AddWithValue("@8", 0);
                            cmd.Parameters.AddWithValue("@9", txn.companyid);
                            cmd.Parameters.AddWithValue("@10", txn.loginid);
                            cmd.Parameters.AddWithValue("@11", 0);
                            cmd.Parameters.AddWithValue("@12", txn.bankaccount_id);
                            cmd.ExecuteNonQuery();
                        }
                    }

                }

                // As in the CSV path, success is recorded only after all rows have been inserted
                // and before the view is swapped.
                _uploadSucceeded = true;
                MessageBox.Show("Bank statement processed and saved successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                var transactionview = new BankReconciliation1(_parentPanel);
                transactionview.Dock = DockStyle.Fill; // Ensure it replicates the panels width

                _parentPanel.Controls.Clear(); // Clear previous content
                _parentPanel.Controls.Add(transactionview);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while processing the Excel file:\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Writes nothing to the database: PDFTableExtractor converts the PDF's table to workbook
        /// bytes, the user picks where to save them, and the saved file is then passed to
        /// explorer.exe to open.
        /// </summary>
        private void ProcessPDF(int companyId, int bankId, int loginId, string filePath)
        {
            var extractor = new PDFTableExtractor();

            try
            {
                // Extraction runs before the save dialog, so an extraction failure is reported
                // without asking for a save location.
                var excelBytes = extractor.ExtractTableToExcel(filePath);

                using (var saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Excel Files (*.xlsx)|*.xlsx";
                    saveFileDialog.FileName = "ExtractedTable.xlsx";

                    // Cancelling leaves _uploadSucceeded false, so the click handler adds no
                    // further message.
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        File.WriteAllBytes(saveFileDialog.FileName, excelBytes);
                        _uploadSucceeded = true;

                        MessageBox.Show($"Excel file saved successfully at:\n{saveFileDialog.FileName}", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // Open it
                        System.Diagnostics.Process.Start("explorer.exe", saveFileDialog.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error processing PDF:\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Parses with DateTime.TryParse under the current culture and drops the time part; text
        /// that cannot be parsed throws an Exception whose message carries the input.
        /// </summary>
        private DateOnly ParseDate(string dateString)
        {
            if (DateTime.TryParse(dateString, out DateTime parsedDate))
            {
                return DateOnly.FromDateTime(parsedDate);
            }

            throw new Exception($"Invalid date format: {dateString}");
        }
        /// <summary>
        /// Reads the rows of financial_accounts for the current company whose account_type is 'Bank
        /// Accounts' and binds them to the combo, where account_id becomes the bankid used for
        /// uploads. With no matching rows the combo stays empty, and upload stops at the validation
        /// message.
        /// </summary>
        private void LoadAccounts()
        {
            var parties = new List<financial_accounts>();
            string dbPath = models.GetDBpath();

            using (var conn = new SQLiteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                string query = " SELECT * FROM financial_accounts " + " WHERE companyid = @comp " + " AND account_type IN ('Bank Accounts') ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", YearID);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Convert.ToDecimal throws on a NULL balance, and because this runs
                            // from the constructor, one such row stops the control from being
                            // built.
                            parties.Add(new financial_accounts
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

            // Binding happens after the reader and connection are closed, since the list is fully
            // materialized first.
            cmbBankList.DataSource = parties;
            cmbBankList.DisplayMember = "DisplayName";
            cmbBankList.ValueMember = "account_id";
        }
        /// <summary>
        /// Releases the container created in InitializeComponent; the controls built in
        /// InitializeUi are children of this control and are disposed by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Runs first in the constructor; it creates the components container that Dispose releases
        /// and sets font-based scaling before the runtime layout is added.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
