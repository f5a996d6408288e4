/*
 * xUnit tests that drive the WinForms sign-up, first-company, login and trial forms against a
 * TestDatabase with a LicenceServerStandIn in scope, then check the stored rows through models and
 * the shown message text through Ui.Messages. Each test clicks a button and then calls
 * Ui.PumpUntil to keep processing UI events until the next form or message appears, because the
 * results show up only after that. Each test closes the forms it opened so later tests start
 * clean.
 */
using System.Data.SQLite;
using Velnerio.data;
using Velnerio.User2;
using Xunit;

namespace Velnerio.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so tests sharing the "database"
    /// collection do not interfere with each other's database.
    /// </summary>
    [Collection("database")]
    public class SignUpTests
    {
        /// <summary>
        /// The form is shown before filling so its controls exist; the fixed password "pass123" is
        /// the one the login check uses later.
        /// </summary>
        private static AddUserForm FillSignUp(string phone, string username = "ravi")
        {
            var form = new AddUserForm();
            form.Show();
            Ui.Field<TextBox>(form, "txtUsername").Text = username;
            Ui.Field<TextBox>(form, "txtEmail").Text = "ravi@example.in";
            Ui.Field<TextBox>(form, "txtPhone").Text = phone;
            Ui.Field<TextBox>(form, "txtPassword").Text = "pass123";
            return form;
        }

        [Fact]
        public void SignUpOnTheTrialThenFirstCompanyThenLogin()
        {
            using var db = new TestDatabase();
            using var server = new LicenceServerStandIn();
            Ui.CloseMessageBoxes();

            var form = FillSignUp("9876543210");
            Ui.Field<Button>(form, "btnSignUp").PerformClick();
            // A successful sign-up is detected by AddFirstCompanyForm opening, not by a return
            // value.
            Ui.PumpUntil(() => Application.OpenForms.OfType<AddFirstCompanyForm>().Any());

            using (var conn = db.Open())
            {
                var user = Assert.Single(new models().UserList(conn));
                Assert.Equal("ravi", user.username);
                // Only a hash with the "PBKDF2$" prefix is stored, never the plain password.
                Assert.StartsWith("PBKDF2$", user.password_hash);
                using var cmd = new SQLiteCommand("SELECT user_id, action, timestamp FROM audit_logs", conn);
                using var reader = cmd.ExecuteReader();
                Assert.True(reader.Read());
                Assert.Equal("YES", reader["action"]);
                // The trial row stores the key generated from the phone number in encrypted form
                // in user_id, "YES" in action, and the expiry as Unix milliseconds in timestamp.
                Assert.Equal(form.GenerateLicenseKey("9876543210"), CryptoHelper.Decrypt(reader["user_id"].ToString()));
                var expiry = DateTimeConverter.FromUnixMilliseconds(Convert.ToInt64(reader["timestamp"]));
                // The expiry must be three months ahead; the five-minute lower margin covers the
                // time between sign-up and this check.
                Assert.InRange(expiry, DateTime.Now.AddMonths(3).AddMinutes(-5), DateTime.Now.AddMonths(3));
            }
            // Sign-up still reaches the company form even though a message containing "Forbidden"
            // was shown.
            Assert.Contains(Ui.Messages, m => m.Contains("Forbidden"));

            var company = Application.OpenForms.OfType<AddFirstCompanyForm>().Single();
            Ui.Field<TextBox>(company, "txtCompany").Text = "Ravi Stores";
            Ui.Field<TextBox>(company, "txtOwner").Text = "Ravi";
            Ui.Field<TextBox>(company, "txtState").Text = "Tamil Nadu";
            Ui.Field<TextBox>(company, "txtStateCode").Text = "33";
            Ui.Click(company, "Save");
            Ui.PumpUntil(() => Application.OpenForms.OfType<LoginForm>().Any(f => f.Visible));

            using (var conn = db.Open())
            {
                var m = new models();
                Assert.Equal("Ravi Stores", Assert.Single(m.CompanyList(conn)).CompanyName);
                var year = Assert.Single(m.FinancialYearsList(conn, 1));
                Assert.Equal(4, year.start_date.Month);
                // Company id 1 gets exactly one financial year starting in April and a Cash ledger
                // of type Cash-in-Hand.
                Assert.Contains(m.FinancialList(conn, 1), a => a.account_name == "Cash" && a.account_type == "Cash-in-Hand");
            }
            var login = Application.OpenForms.OfType<LoginForm>().First(f => f.Visible);
            // Login returns error text on failure and null on success.
            Assert.Equal("Invalid user name or password.", login.Login("ravi", "pass124"));
            Assert.Null(login.Login("ravi", "pass123"));
            Assert.False(LoginForm.IsTrialExpired());
            // The forms are copied to a list first because closing a form changes
            // Application.OpenForms while it is being looped over.
            foreach (var open in Application.OpenForms.Cast<Form>().ToList()) open.Close();
        }

        [Fact]
        public void SignUpRefusesAnInvalidPhoneAndEmptyFields()
        {
            using var db = new TestDatabase();
            using var server = new LicenceServerStandIn();
            Ui.CloseMessageBoxes();

            // The test expects "1234567890" to be rejected as a mobile number.
            var form = FillSignUp("1234567890");
            Ui.Field<Button>(form, "btnSignUp").PerformClick();
            Ui.PumpUntil(() => Ui.Messages.Count > 0);
            Assert.Contains("Invalid mobile number", Ui.Messages.Single());

            Ui.Messages.Clear();
            form = FillSignUp("9876543210", username: "");
            Ui.Field<Button>(form, "btnSignUp").PerformClick();
            Ui.PumpUntil(() => Ui.Messages.Count > 0);
            Assert.Equal("Please fill in all required fields.", Ui.Messages.Single());
            // Neither refused attempt may write a user row.
            using (var conn = db.Open())
                Assert.Empty(new models().UserList(conn));
            foreach (var open in Application.OpenForms.Cast<Form>().ToList()) open.Close();
        }
    
        [Fact]
        public void TrialFormRefusesAKeyWhileTheLicenceServerRefuses()
        {
            using var db = new TestDatabase();
            using var server = new LicenceServerStandIn();
            Ui.CloseMessageBoxes();
            // A trial row whose expiry is one day in the past makes IsTrialExpired return true
            // before verification.
            db.Execute("INSERT INTO audit_logs (user_id, timestamp, action) VALUES (@k, @t, 'YES')",
                ("@k", CryptoHelper.Encrypt("ABCDEF0123456789")), ("@t", DateTimeConverter.ToUnixMilliseconds(DateTime.Now.AddDays(-1))));
            Assert.True(LoginForm.IsTrialExpired());

            var trial = new TrialForm();
            trial.Show();
            Ui.Messages.Clear();
            Ui.Field<TextBox>(trial, "txtphone").Text = "9876543210";
            Ui.Field<TextBox>(trial, "txtKey").Text = "ABCDEF0123456789";
            Ui.Field<Button>(trial, "btnVerify").PerformClick();
            Ui.PumpUntil(() => Ui.Messages.Count > 0);
            // When the licence server call fails, the key is refused and the trial stays expired.
            Assert.Equal("Server did not return a successful response.", Ui.Messages.Single());
            Assert.True(LoginForm.IsTrialExpired());
            trial.Close();
        }
    }
}
