/*
 * Posts sales, purchases, receipts and payments through the voucher controls on a fresh database,
 * then reads the trial balance, profit and loss and balance sheet controls and checks them against
 * hand-worked totals. Each test seeds the books with Books.Open and sets the session's year to 1,
 * and two tests add opening balances, so every expected amount follows from those steps. Message
 * boxes are closed by Ui's timer before the report controls are shown in a real Form.
 */
using Velnerio.data;
using Velnerio.purchases;
using Velnerio.reports;
using Velnerio.Sales;
using Xunit;

namespace Velnerio.Tests
{
    [Collection("database")]
    public class TrialBalanceTests
    {
        /// <summary>
        /// Capital is the id the first account added by OpeningBalances is expected to get, as the
        /// 6000 credit on Asha Capital and the ledger check rely on.
        /// </summary>
        private const int Cash = 1, Rent = 11, Capital = 12;

        // Capital and a loan that bought a van, the rest kept as cash: opening balances as the account form stores them.
        private static void OpeningBalances(TestDatabase db)
        {
            // The opening figures balance: 5000 capital plus 2000 loan against 3000 van plus the
            // 4000 cash set below.
            foreach (var (name, group, balance) in new[] { ("Asha Capital", "Capital Accounts", 5000), ("Van Loan", "Loan(Liability)", 2000), ("Van", "Fixed Assets", 3000) })
                db.Execute("INSERT INTO financial_accounts (account_name, account_type, balance, companyid, loginid) VALUES (@n, @t, @b, 1, 1)", ("@n", name), ("@t", group), ("@b", balance));
            db.Execute("UPDATE financial_accounts SET balance = 4000 WHERE account_name = 'Cash'");
        }

        [Fact]
        public void TrialBalanceDebitsEqualCreditsAfterASaleAndAPurchase()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            SessionData.SelectedFinancialYearId = 1;
            OpeningBalances(db);
            var day = new DateOnly(2026, 5, 10);
            var sale = new AddSalesControl(new Panel(), () => { });
            // Sale: 10 × 50 at 5% is 500 plus 25 tax. Purchase: 10 × 100 at 18% is 1000 plus 180,
            // the supplier's 1180 credit; tax paid 180 less tax collected 25 leaves the 155 debit
            // on GST Payable.
            sale.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            Assert.Null(sale.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 1, Date = day }));
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 10, 100, 18));
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 1, Date = day }));
            // The owner brings 1000 more capital in cash.
            var receipt = new AddReceiptControl(new Panel(), () => { });
            // A 1000 receipt from the capital account into cash lifts Asha Capital from 5000 to
            // 6000.
            Ui.Field<ComboBox>(receipt, "cmbParty").SelectedValue = Capital;
            Ui.Field<ComboBox>(receipt, "cmbCashBank").SelectedValue = Cash;
            Ui.Field<DateTimePicker>(receipt, "dtpDate").Value = new DateTime(2026, 5, 10);
            Ui.Field<TextBox>(receipt, "txtAmount").Text = "1000";
            Assert.Null(receipt.Save());
            // Rent of 500 paid from the bank, which held nothing: an overdraft, on the credit side.
            var payment = new AddPaymentControl(new Panel(), () => { });
            Ui.Field<ComboBox>(payment, "cmbParty").SelectedValue = Rent;
            // Account 10 is the bank the HDFC Bank line reports; with nothing in it, paying 500
            // leaves a 500 credit.
            Ui.Field<ComboBox>(payment, "cmbCashBank").SelectedValue = 10;
            Ui.Field<DateTimePicker>(payment, "dtpDate").Value = new DateTime(2026, 5, 10);
            Ui.Field<TextBox>(payment, "txtAmount").Text = "500";
            Assert.Null(payment.Save());
            // The timer also cancels any file dialog after two seconds, since SaveAs is null.
            Ui.CloseMessageBoxes();
            var window = new Form();
            var panel = new Panel();
            window.Controls.Add(panel);
            var report = new TrialBalanceControl(panel);
            panel.Controls.Add(report);
            window.Show();

            var lines = report.trialBalanceData;
            Assert.Equal(lines.Sum(l => l.Debit), lines.Sum(l => l.Credit));
            Assert.Contains(lines, l => l.AccountName == "GST Payable Account" && l.Debit == 155m);
            Assert.Contains(lines, l => l.AccountType == "Sundry Creditors(Suppliers)" && l.Credit == 1180m);
            Assert.Contains(lines, l => l.AccountName == "Asha Capital" && l.Credit == 6000m);
            Assert.Contains(lines, l => l.AccountName == "Van Loan" && l.Credit == 2000m);
            Assert.Contains(lines, l => l.AccountName == "Van" && l.Debit == 3000m);
            Assert.Contains(lines, l => l.AccountName == "HDFC Bank" && l.Credit == 500m);
            // Search and Print build the lines again: GST Payable stays in debit and the sides stay equal.
            Ui.Field<DateTimePicker>(report, "dtpStartDate").Value = new DateTime(2026, 4, 1);
            Ui.Field<DateTimePicker>(report, "dtpEndDate").Value = new DateTime(2027, 3, 31);
            foreach (var button in new[] { "Search", "Print" })
            {
                Ui.Click(report, button);
                Assert.Equal(report.trialBalanceData.Sum(l => l.Debit), report.trialBalanceData.Sum(l => l.Credit));
                Assert.Contains(report.trialBalanceData, l => l.AccountName == "GST Payable Account" && l.Debit == 155m);
            }
            using (var conn = db.Open())
                Assert.Equal((5000m, 6000m), (models.AccountLedger(conn, 1, Capital, day, day).OpeningCredit, models.AccountLedger(conn, 1, Capital, day, day).ClosingCredit));
            // The balance sheet of the same books: the current liabilities net to a debit and lower the liabilities.
            var sheet = new BalanceSheetControl(panel);
            // Finds a grid row by its first cell and returns its second cell's text; Single throws
            // if the name is missing or appears twice.
            string Amount(string grid, string name) => Ui.Field<DataGridView>(sheet, grid).Rows.Cast<DataGridViewRow>().Single(r => r.Cells[0].Value.ToString() == name).Cells[1].Value.ToString();
            Assert.Equal(Amount("dgvAssets", "Total Assets"), Amount("dgvSummary", "Total Liabilities and Equity"));
            window.Close();
        }

        [Fact]
        public void ProfitIsSalesLessPurchasesAndExpensesAndTheBalanceSheetBalances()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            SessionData.SelectedFinancialYearId = 1;
            OpeningBalances(db);
            var today = new DateOnly(2026, 5, 10);
            var sale = new AddSalesControl(new Panel(), () => { });
            // Sale: 10 × 120 at 18% is 1200 plus 216, the 1416 receivable. Purchase: 10 × 40 at 5%
            // is 400 plus 20; Amount Payable 616 is the supplier's 420 plus the net tax 196 (216 −
            // 20).
            sale.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 10, 120, 18));
            Assert.Null(sale.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 1, Date = today }));
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 10, 40, 5));
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 1, Date = today }));
            var payment = new AddPaymentControl(new Panel(), () => { });
            Ui.Field<ComboBox>(payment, "cmbParty").SelectedValue = Rent;
            Ui.Field<ComboBox>(payment, "cmbCashBank").SelectedValue = Cash;
            Ui.Field<DateTimePicker>(payment, "dtpDate").Value = new DateTime(2026, 5, 10);
            // Rent of 300 from cash leaves cash at 3700 of its opening 4000.
            Ui.Field<TextBox>(payment, "txtAmount").Text = "300";
            Assert.Null(payment.Save());
            Ui.CloseMessageBoxes();
            var window = new Form { Size = new System.Drawing.Size(1400, 1000) };
            var panel = new Panel();
            window.Controls.Add(panel);
            var sheet = new BalanceSheetControl(panel);
            var profit = new ProfitandlossControl(panel);
            panel.Controls.AddRange(new Control[] { sheet, profit });
            window.Show();

            // Sales 1200 less purchases 400 and rent 300, plus the closing stock (Rice 110 × 40 + Oil 10 × 100).
            var rows = Ui.Field<DataGridView>(profit, "dgv").Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
            Assert.Contains("Net Profit c/o|5900.00||", rows);
            Assert.Contains("Purchase Accounts|400.00|Closing Stock|5400.00", rows);
            string Amount(string grid, string name) => Ui.Field<DataGridView>(sheet, grid).Rows.Cast<DataGridViewRow>().Single(r => r.Cells[0].Value.ToString() == name).Cells[1].Value.ToString();
            Assert.Equal(("5400.00", "3700.00", "1416.00"), (Amount("dgvAssets", "Inventory"), Amount("dgvAssets", "Cash & Cash Equivalents"), Amount("dgvAssets", "Accounts Receivable")));
            Assert.Equal(("5900.00", "616.00"), (Amount("dgvLiabilities", "Reserve and Surplus"), Amount("dgvLiabilities", "Amount Payable")));
            // Both sides come to 13516: assets 5400 + 3700 + 1416 + the van's 3000; liabilities
            // 5000 capital + 2000 loan + 5900 profit + 616 payable.
            Assert.Equal("13516.00", Amount("dgvAssets", "Total Assets"));
            Assert.Equal("13516.00", Amount("dgvLiabilities", "Total Liabilities"));
            Assert.Equal("13516.00", Amount("dgvSummary", "Total Liabilities and Equity"));
            Ui.Click(sheet, "Print");
            // Print writes the sheet to the path models.GetPDFPath(1) gives, and PdfPig reads the
            // text back to find the total.
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(models.GetPDFPath(1)))
                Assert.Contains("13516.00", string.Join(" ", pdf.GetPages().Select(pg => pg.Text)));
            window.Close();

            // Rent above the gross profit (sales 1200 less purchases 400): the net loss comes out negative, as the year's close reads it.
            payment = new AddPaymentControl(new Panel(), () => { });
            Ui.Field<ComboBox>(payment, "cmbParty").SelectedValue = Rent;
            Ui.Field<ComboBox>(payment, "cmbCashBank").SelectedValue = Cash;
            Ui.Field<DateTimePicker>(payment, "dtpDate").Value = new DateTime(2026, 5, 10);
            Ui.Field<TextBox>(payment, "txtAmount").Text = "7000";
            Assert.Null(payment.Save());
            // Rent is now 300 + 7000, so 1200 − 400 − 7300 = −6500; the calculator's figure leaves
            // out the 5400 closing stock the profit and loss grid adds.
            Assert.Equal(-6500m, new ProfitAndLossCalculator(new DateOnly(2026, 4, 1), today, new models(), 1).CalculateProfitOrLoss());
        }

        [Fact]
        public void BalanceSheetOpensForACompanyWithNoBankAccount()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            SessionData.SelectedFinancialYearId = 1;
            // The sheet must still build with no bank account; the 6750 total is the 750 cash plus
            // the other assets Books.Open sets up, taken from the grid's last row.
            db.Execute("DELETE FROM financial_accounts WHERE account_type = 'Bank Accounts'");
            db.Execute("UPDATE financial_accounts SET balance = 750 WHERE account_name = 'Cash'");
            var sheet = new BalanceSheetControl(new Panel());
            var total = Ui.Field<DataGridView>(sheet, "dgvAssets").Rows.Cast<DataGridViewRow>().Last();
            Assert.Equal(("Total Assets", "6750.00"), (total.Cells[0].Value, total.Cells[1].Value));
        }
    }
}
