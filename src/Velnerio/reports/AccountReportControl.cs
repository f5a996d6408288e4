/*
 * Loads a company's accounts from the SQLite database into the account combo box, and shows a
 * transaction list in a grid with three summary rows and an Edit button on each row.
 * BindTransactionGrid builds an all-text DataTable through ConvertToDataTable, appends opening,
 * period and closing totals through AddFooterRows, then binds the table and adds the button
 * column. Clicking Edit reads the row's hidden TransactionFile and OriginalID cells to choose
 * which editor control opens, modally and maximized, for that record. The footer labels written by
 * AddFooterRows are the same strings the click handler checks to skip those rows, so both must
 * change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

using Velnerio.data;
using Velnerio.purchases;
using Velnerio.returns;

namespace Velnerio.reports
{
    public partial class AccountReportControl : UserControl
    {
        /// <summary>
        /// Fills accountType with the current company's accounts whose type is one of the listed
        /// ledger groups, sorted by name, and makes that list the combo box's data source.
        /// </summary>
        private void LoadAccounts2()
        {
            // A new list on every call means a reload replaces the combo's items instead of adding
            // to the previous ones.
            accountType = new List<financial_accounts> { };
            string ww = data.models.GetDBpath();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + ww))
            {
                con.Open();
                // The type filter uses exact string equality, and SQLite's default text comparison
                // is case-sensitive, so an account whose type differs in spelling, case or spacing
                // from these literals is left out of the combo.
                using (SQLiteCommand cmd = new SQLiteCommand(
                        "SELECT * FROM financial_accounts WHERE  companyid=@comp and (account_type = 'Sundry Debtors(customers)' OR account_type = 'Sundry Debtors(Services)' OR account_type = 'Cash-in-Hand' OR account_type = 'Bank Accounts'  " +
                        "OR account_type='Sundry Creditors(Suppliers)' OR account_type='Expenses Indirect' OR account_type='Direct Expenses'" +
                        "OR account_type='Duties & Taxes'OR account_type='Capital Accounts'OR account_type='Loans & Advances(Asset)'" +
                        "OR account_type='Loan(Liability)'OR account_type='Fixed Assets'OR account_type='Income Indirect'OR account_type='Direct Income'" +
                        "OR account_type='Deposits(Assets)'OR account_type='Current Assets' " +
                        "OR account_type='Current Assets'OR account_type='Current Liabilities'" +
                        "OR account_type='Purchase Accounts' OR account_type='Sales Accounts' OR account_type='ServiceIncome')" +
                        "  order by account_name ", con))
                {
                    cmd.Parameters.AddWithValue("@id", YearID);
                    // Only @comp appears in the SQL text, so CompanyID alone limits which rows
                    // come back.
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Convert.ToInt32 and Convert.ToDecimal throw on a DBNull value, so a
                            // row with a null id or balance stops the whole load; a null name or
                            // type becomes an empty string instead.
                            accountType.Add(new financial_accounts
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

            cmbAccount.DataSource = accountType;
            cmbAccount.DisplayMember = "DisplayName";  // This is what the user sees
            cmbAccount.ValueMember = "account_id";     // This is the actual value
        }

        /// <summary>
        /// Rebuilds the grid from scratch: the transactions come first in list order, then the
        /// three summary rows, then an Edit button column at the far right. The six totals are
        /// shown as given; this method does not calculate them.
        /// </summary>
        private void BindTransactionGrid(
     List<Transaction> txList,
     decimal openingBaldr, decimal openingBalcr,
     decimal deb, decimal cre,
     decimal closingbaldr, decimal closingbalcr)
        {
            // Unbinding and clearing every column first keeps the manually added Edit column from
            // piling up once per rebind, since a column added by hand stays when the data source
            // changes.
            dgvTransactions.DataSource = null;
            dgvTransactions.Columns.Clear();

            DataTable dtTx = ConvertToDataTable(txList);

            // The footer rows go in after the transactions so they sit at the bottom of the grid.
            AddFooterRows(dtTx,openingBaldr,openingBalcr,deb,cre,closingbaldr,closingbalcr);

            dgvTransactions.DataSource = dtTx;

            // Both columns stay in the table because the click handler reads them to find the
            // record and the editor to open.
            dgvTransactions.Columns["OriginalID"].Visible = false;
            dgvTransactions.Columns["TransactionFile"].Visible = false;

            // “Edit” button column
            var btn = new DataGridViewButtonColumn
            {
                HeaderText = "Action",
                Text = "Edit",
                UseColumnTextForButtonValue = true,
                Name = "Edit"
            };
            // The button column is added after binding, so it comes after all the data columns.
            dgvTransactions.Columns.Add(btn);
            dgvTransactions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }
        /// <summary>
        /// Appends the opening, period and closing rows, with "-" in the first three columns and
        /// amounts in fixed two-decimal text, for example 1500 becomes "1500.00". Only six values
        /// are given, so OriginalID and TransactionFile stay DBNull on these rows.
        /// </summary>
        private void AddFooterRows(DataTable table,
    decimal openingBaldr, decimal openingBalcr,
    decimal deb, decimal cre,
    decimal closingbaldr, decimal closingbalcr)
        {
            // Opening
            table.Rows.Add("-", "-", "-", "Opening Balance :-",
                           openingBaldr.ToString("F2"), openingBalcr.ToString("F2"));
            // Period total
            table.Rows.Add("-", "-", "-", "Current Total :-",
                           deb.ToString("F2"), cre.ToString("F2"));
            // Closing
            table.Rows.Add("-", "-", "-", "Closing Balance :-",
                           closingbaldr.ToString("F2"), closingbalcr.ToString("F2"));
        }

        private void dgvTransactions_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 means the header was clicked, and clicks in any other column are
            // ignored.
            if (dgvTransactions.Columns[e.ColumnIndex].Name == "Edit" && e.RowIndex >= 0)
            {
                string details = dgvTransactions.Rows[e.RowIndex].Cells["Details"].Value?.ToString();
                // Footer rows are filtered out here, before OriginalID is read; their OriginalID
                // is DBNull, and Convert.ToInt32 would throw on it.
                if (details != "Opening Balance :-" && details != "Current Total :-" && details != "Closing Balance :-")
                {
                    string filePath = dgvTransactions.Rows[e.RowIndex].Cells["TransactionFile"].Value?.ToString();
                    int originalID = Convert.ToInt32(dgvTransactions.Rows[e.RowIndex].Cells["OriginalID"].Value);
                    // Each close callback captures this variable rather than its current null
                    // value. The form is assigned before ShowDialog, so it is set by the time an
                    // editor calls the callback.
                    Form form = null;
                    // The case labels must match the stored transactionfile text exactly,
                    // including case. For example, "Receipts" opens the receipt editor, while
                    // "Receipt" falls through to the default message.
                    switch (filePath)
                    {
                        case "Receipts":
                            var addReceipt = new Sales.AddReceiptControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add Receipt",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addReceipt.Dock = DockStyle.Fill;
                            form.Controls.Add(addReceipt);
                            // ShowDialog blocks until the editor window closes, either through the
                            // callback or by the user, and only then does the handler return.
                            form.ShowDialog();
                            break;
                        case "Payment":
                            var addPayment = new purchases.AddPaymentControl(_parentpanel,()=>form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add Payment",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addPayment.Dock = DockStyle.Fill;
                            form.Controls.Add(addPayment);
                            form.ShowDialog();
                            break;
                        case "Sales":
                            var addSales = new Sales.AddSalesControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add Sales",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addSales.Dock = DockStyle.Fill;
                            form.Controls.Add(addSales);
                            form.ShowDialog();
                            break;
                        case "Purchase":
                            var addPurchase = new purchases.AddPurchaseControl(_parentpanel,()=>form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add Purchase",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addPurchase.Dock = DockStyle.Fill;
                            form.Controls.Add(addPurchase);
                            form.ShowDialog();
                            break;
                        case "Services":
                            var addService = new returns.AddSaleServiceControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add SaleService",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addService.Dock = DockStyle.Fill;
                            form.Controls.Add(addService);
                            form.ShowDialog();
                            break;
                        case "PurchaseReturn":
                            var addPurchaseReturn = new returns.AddPurchaseReturnControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add PurchaseReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addPurchaseReturn.Dock = DockStyle.Fill;
                            form.Controls.Add(addPurchaseReturn);
                            form.ShowDialog();
                            break;
                        case "SalesReturn":
                            var addSalesReturn = new returns.AddSalesReturnControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Add SalesReturn",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            addSalesReturn.Dock = DockStyle.Fill;
                            form.Controls.Add(addSalesReturn);
                            form.ShowDialog();
                            break;
                        case "TDS":
                            var editTDS = new details.AddEditTDSControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Edit TDS Tran",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            editTDS.Dock = DockStyle.Fill;
                            form.Controls.Add(editTDS);
                            form.ShowDialog();
                            break;
                        case "Contraentry":
                            var editContraEntry = new details.AddEditContraentryControl(_parentpanel, () => form.Close(), originalID);
                            form = new Form
                            {
                                Text = "Edit Contraentry",
                                StartPosition = FormStartPosition.CenterScreen,
                                WindowState = FormWindowState.Maximized,
                                FormBorderStyle = FormBorderStyle.FixedSingle
                            };
                            editContraEntry.Dock = DockStyle.Fill;
                            form.Controls.Add(editContraEntry);
                            form.ShowDialog();
                            break;
                        // This branch is reached for any unrecognised value, including a null
                        // TransactionFile, so no editor opens.
                        default:
                            MessageBox.Show("Please select a type.");
                            break;
                    }
                   
                   
                }
            }
        }


        /// <summary>
        /// Converts transactions into a DataTable whose column order matches the positional values
        /// used here and in AddFooterRows. Rows keep the list's order, and no sorting happens in
        /// this method.
        /// </summary>
        private DataTable ConvertToDataTable(List<data.Transaction> sortedTxs)
        {
            DataTable table = new DataTable();
            // Columns added by name alone hold strings, so the grid sorts the dates and amounts as
            // text: "10.00" sorts before "9.00".
            table.Columns.Add("Date");
            table.Columns.Add("VoucherType");
            table.Columns.Add("VoucherNo");
            table.Columns.Add("Details");
            table.Columns.Add("Debit");
            table.Columns.Add("Credit");
            table.Columns.Add("OriginalID");
            table.Columns.Add("TransactionFile");

            foreach (var tx in sortedTxs)
            {
                table.Rows.Add(
                    tx.TransactionDate.ToString("dd/MM/yyyy"),
                    tx.Transaction_type,
                    tx.Voucherno,
                    tx.Description,
                    (tx.debitAmount).ToString("F2"),
                    (tx.creditAmount).ToString("F2"),
                    tx.originalID,
                    tx.transactionfile
                );
            }

            return table;
        }

    }
}
