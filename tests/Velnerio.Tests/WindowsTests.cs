using Velnerio.reports;
using Xunit;

namespace Velnerio.Tests
{
    [Collection("database")]
    public class WindowsTests
    {
        // Clicks every entry of a window's menu and returns the entries whose screen did not open.
        private static List<string> OpenEveryEntry(Form window, IEnumerable<string> entries)
        {
            var failed = new List<string>();
            window.WindowState = FormWindowState.Normal;
            window.Size = new System.Drawing.Size(1400, 1000);
            window.Show();
            foreach (var entry in entries)
            {
                Ui.Messages.Clear();
                try
                {
                    Ui.Click(window, entry);
                    Ui.PumpUntil(() => false, 50);
                }
                catch (Exception ex) { failed.Add(entry + ": " + ex.Message); }
                failed.AddRange(Ui.Messages.Where(m => m.Contains("rror") || m.Contains("xception")).Select(m => entry + ": " + m));
            }
            window.Close();
            return failed;
        }

        [Fact]
        public void EveryAdminAndReportsEntryOpensItsScreen()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            SessionData.SelectedFinancialYearId = 1;
            Ui.CloseMessageBoxes();
            var admin = OpenEveryEntry(new Form1(), new[] { "Company", "Products", "Accounts", "AccountDetails", "Financial Years", "Units", "UnitConversion",
                "Services", "Category", "GSTR1-Goods", "GSTR1-Services", "Bank Statement", "Bank Reconciliation", "Delete Statement", "Add-Signatures",
                "CentralExcise Return", "Manufacture", "TDS" });
            var reports = OpenEveryEntry(new ReportForm(), new[] { "Daily Summary", "Trial Balance", "Profit and Loss", "BalanceSheet", "Account Reports",
                "Expense Report", "Stock Report", "Stock Movement", "Sales Report", "Purchase Report", "PurchaseReturn Report", "SalesReturn Report",
                "Service Report", "TDS Report", "GST Collection Report", "Expiry Report" });
            Assert.Equal("", string.Join("\n", admin.Concat(reports)));
        }
    }
}
