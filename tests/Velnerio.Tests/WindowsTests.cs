/*
 * Smoke-tests Form1 and ReportForm by clicking each menu entry in turn and collecting failures,
 * and checks that building the FinancialYear window selects the year holding today, adding one
 * when needed.
 */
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
            // A normal 1400 × 1000 window is shown before any click, so each screen opens in a
            // visible window of known size.
            window.WindowState = FormWindowState.Normal;
            window.Size = new System.Drawing.Size(1400, 1000);
            window.Show();
            foreach (var entry in entries)
            {
                Ui.Messages.Clear();
                try
                {
                    Ui.Click(window, entry);
                    // The condition is always false, so this just pumps window events for 50 ms to
                    // let the screen open and any message box be caught.
                    Ui.PumpUntil(() => false, 50);
                }
                catch (Exception ex) { failed.Add(entry + ": " + ex.Message); }
                // 'rror' and 'xception' match both Error/error and Exception/exception; such
                // message texts count as failures alongside thrown exceptions.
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
            // Compared with an empty string so a failure prints every broken entry with its
            // reason.
            Assert.Equal("", string.Join("\n", admin.Concat(reports)));
        }
    
        [Fact]
        public void HomeWindowChoosesTheCurrentYearAndAddsItWhenANewYearBegins()
        {
            using var db = new TestDatabase();
            Books.Open(db);
            // The stored years are moved to a 2025-26 span; the count of two expects today to lie
            // past its end, so building FinancialYear must add a year starting 1 April.
            db.Execute("UPDATE financial_year SET start_date = @s, end_time = @e, Label = '2025-26'",
                ("@s", DateTimeConverter.ToUnixMilliseconds(new DateTime(2025, 4, 1))), ("@e", DateTimeConverter.ToUnixMilliseconds(new DateTime(2026, 3, 31))));
            var home = new FinancialYear();
            using var conn = db.Open();
            var years = new data.models().FinancialYearsList(conn, 1);
            var today = DateOnly.FromDateTime(DateTime.Today);
            // Exactly one stored year must contain today, and the session must point at it.
            var current = Assert.Single(years, y => y.start_date <= today && today <= y.end_time);
            Assert.Equal((4, 1), (current.start_date.Month, current.start_date.Day));
            Assert.Equal(current.financial_year_id, SessionData.SelectedFinancialYearId);
            Assert.Equal(2, years.Count);
            home.Dispose();
        }
    }
}
