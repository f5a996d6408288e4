/*
 * Exercises the bank-statement screens against a fresh test database. A receipt paid into the bank
 * is matched by a loaded CSV statement line, and both sides are reconciled through the grids'
 * action buttons. A transfer line is routed to the contra entry form, and a delete on the second
 * reconciliation screen is checked for which lines it keeps. Private event handlers are invoked
 * through reflection rather than by clicking.
 */
using System.IO;
using System.Reflection;
using Velnerio.data;
using Velnerio.gst;
using Velnerio.Sales;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Velnerio.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, so tests that open
    /// the shared books cannot interfere.
    /// </summary>
    [Collection("database")]
    public class BankTests
    {
        /// <summary>
        /// Ledger id used as the cash/bank side of the receipt and as the statement lines' bank
        /// account.
        /// </summary>
        private const int Bank = 10;

        /// <summary>
        /// Looks up a non-public instance method by name and runs it. A missing name makes
        /// GetMethod return null, so the call fails. An overloaded name throws
        /// AmbiguousMatchException. An exception inside the method arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static void Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        [Fact]
        public void CsvStatementLoadsAndReconcilesAgainstAReceiptOfTheSameAmountAndDate()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            Ui.CloseMessageBoxes();
            // The receipt of 600 into the bank on 20 May with reference UTR991 is the ledger entry
            // the statement line below must match.
            var receipt = new AddReceiptControl(new Panel(), () => { });
            Ui.Field<ComboBox>(receipt, "cmbParty").SelectedValue = Books.Customer;
            Ui.Field<ComboBox>(receipt, "cmbCashBank").SelectedValue = Bank;
            Ui.Field<DateTimePicker>(receipt, "dtpDate").Value = new DateTime(2026, 5, 20);
            Ui.Field<TextBox>(receipt, "txtAmount").Text = "600";
            Ui.Field<TextBox>(receipt, "txtChequeNo").Text = "UTR991";
            Assert.Null(receipt.Save());

            string csv = Path.GetTempFileName();
            // One credit of 600.00 with the same date and reference as the receipt, so the search
            // should pair the two.
            File.WriteAllText(csv, "Date,Description,Referencenumber,PostDate,Debit,Credit,Balance\n20-05-2026,NEFT RAVI STORES,UTR991,20-05-2026,0,600.00,10600.00\n");
            var panel = new Panel();
            Call(new BankUploadControl(panel), "ProcessCsvFile", 1, Bank, 1, csv);
            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            window.Controls.Add(panel);
            window.Show();
            // Processing the file is expected to leave the first reconciliation screen as the
            // panel's first control.
            var reconciliation = Assert.IsType<BankReconciliation1>(panel.Controls[0]);
            Ui.Field<ComboBox>(reconciliation, "cmbBankList").SelectedValue = Bank;
            Ui.Field<DateTimePicker>(reconciliation, "startDate").Value = new DateTime(2026, 5, 1);
            Ui.Field<DateTimePicker>(reconciliation, "endDate").Value = new DateTime(2026, 5, 31);
            Call(reconciliation, "BtnSearch_Click", null, EventArgs.Empty);

            var statements = Ui.Field<DataGridView>(reconciliation, "dgvBankStatements");
            var ledger = Ui.Field<DataGridView>(reconciliation, "dgvBankLedger");
            Assert.Equal("Matched", statements.Rows[0].Cells["MatchStatus"].Value);
            Assert.Equal("Matched", ledger.Rows[0].Cells["MatchStatus"].Value);
            // Clicking the action button on the matched row of each grid reconciles that side; the
            // database reads below confirm both were marked.
            Call(reconciliation, "DgvBankLedger_CellContentClick", ledger, new DataGridViewCellEventArgs(ledger.Columns["ActionButton"].Index, 0));
            Call(reconciliation, "dgvBankStatements_CellContentClick", statements, new DataGridViewCellEventArgs(statements.Columns["ActionButton"].Index, 0));

            using var conn = db.Open();
            var m = new models();
            Assert.Equal(1, m.GetReceiptsById(1, 1, conn).recon);
            var line = Assert.Single(m.BankList(1, conn));
            Assert.Equal((1, 600m, "UTR991"), (line.Reconciled, line.Credit, line.Referencenumber));

            // A transfer to another bank: "Contraentry" chosen as its type opens the contra entry screen.
            db.Execute("INSERT INTO bankstatements (Date, PostDate, Description, Referencenumber, Debit, Credit, Balance, bankaccount_id, realtedaccount_id, companyid, loginid, Reconciled) VALUES (@d, @d, 'TO HDFC', 'TRF1', 2000, 0, 8600, @b, 0, 1, 1, 0)",
                ("@d", DateTimeConverter.ToUnixMilliseconds(new DateTime(2026, 5, 21))), ("@b", Bank));
            // Searching again loads the newly inserted 2000 debit into the statements grid beside
            // the matched line.
            Call(reconciliation, "BtnSearch_Click", null, EventArgs.Empty);
            var transfer = statements.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["Referencenumber"].Value.ToString() == "TRF1");
            transfer.Cells["ActionType"].Value = "Contraentry";
            string opened = null;
            // A 50 ms timer finds the form by its title, records the title and closes it; it is
            // stopped once the handler call returns.
            var closer = new Timer { Interval = 50 };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Text == "Add Contraentry").ToList().ForEach(f => { opened = f.Text; f.Close(); });
            closer.Start();
            Call(reconciliation, "dgvBankStatements_CellContentClick", statements, new DataGridViewCellEventArgs(statements.Columns["ActionButton"].Index, transfer.Index));
            closer.Stop();
            Assert.Equal("Add Contraentry", opened);
            window.Close();
        }

        [Fact]
        public void DeleteStatementRemovesTheUnreconciledLinesOfTheAccountAndPeriod()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // Three lines of 10 dated 20, 21 and 22 May, of which only the 21st is marked
            // reconciled.
            foreach (var (day, reconciled) in new[] { (20, 0), (21, 1), (22, 0) })
                db.Execute("INSERT INTO bankstatements (Date, PostDate, Description, Referencenumber, Debit, Credit, Balance, bankaccount_id, realtedaccount_id, companyid, loginid, Reconciled) VALUES (@d, @d, 'x', 'r', 0, 10, 0, @b, 0, 1, 1, @r)",
                    ("@d", DateTimeConverter.ToUnixMilliseconds(new DateTime(2026, 5, day))), ("@b", Bank), ("@r", reconciled));
            Ui.CloseMessageBoxes();
            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            var screen = new BankReconciliation2Control(new Panel());
            window.Controls.Add(screen);
            window.Show();
            Ui.Field<ComboBox>(screen, "cmbBankList").SelectedValue = Bank;
            Ui.Field<DateTimePicker>(screen, "startDate").Value = new DateTime(2026, 5, 20);
            Ui.Field<DateTimePicker>(screen, "endDate").Value = new DateTime(2026, 5, 21);
            // Answers Yes to the delete confirmation.
            Ui.Answer = DialogResult.Yes;
            Call(screen, "Delete_Click", null, EventArgs.Empty);
            using var conn = db.Open();
            // Only the 20th is removed: the 21st lies in the period but is reconciled, and the
            // 22nd lies outside the 20–21 May range.
            Assert.Equal(new[] { 21, 22 }, new models().BankList(1, conn).Select(l => l.Date.Day).OrderBy(d => d));
            window.Close();
        }
    }
}
