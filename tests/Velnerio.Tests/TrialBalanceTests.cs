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
        [Fact]
        public void TrialBalanceDebitsEqualCreditsAfterASaleAndAPurchase()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            SessionData.SelectedFinancialYearId = 1;
            var day = new DateOnly(2026, 5, 10);
            var sale = new AddSalesControl(new Panel(), () => { });
            sale.Lines.Add(Books.Line(Books.Rice, "Rice", "KG", 10, 50, 5));
            Assert.Null(sale.Save(new InvoiceHeader { AccountId = Books.Customer, SerialNumber = 1, Date = day }));
            var purchase = new AddPurchaseControl(new Panel(), () => { });
            purchase.Lines.Add(Books.Line(Books.Oil, "Oil", "LTR", 10, 100, 18));
            Assert.Null(purchase.Save(new InvoiceHeader { AccountId = Books.Supplier, SerialNumber = 1, Date = day }));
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
            window.Close();
        }
    }
}
