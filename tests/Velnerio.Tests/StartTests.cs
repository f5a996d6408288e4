/*
 * Checks login, trial expiry and the encryption round trip. Each database test builds its own
 * TestDatabase, which points the program at a new file and removes it when the using scope ends.
 * Login also fills the static SessionData, so its company name comes from the ownerinformation row
 * inserted first.
 */
using System.Data.SQLite;
using Velnerio.data;
using Velnerio.User2;
using Xunit;

namespace Velnerio.Tests
{
    /// <summary>
    /// Tests in the "database" collection run one at a time, since TestDatabase sets a process-wide
    /// environment variable.
    /// </summary>
    [Collection("database")]
    public class StartTests
    {
        /// <summary>
        /// The password is stored as typed in password_hash, and role, company and login ids are
        /// all 1.
        /// </summary>
        private static void AddUser(TestDatabase db, string name, string password) =>
            db.Execute("INSERT INTO user (username, password_hash, email, phone, address, role_id, companyid, loginid) VALUES (@u, @p, 'a@b.in', '9876543210', '', 1, 1, 1)",
                ("@u", name), ("@p", password));

        [Fact]
        public void LoginChecksTheUserTableAndFillsTheSession()
        {
            using var db = new TestDatabase();
            db.Execute("INSERT INTO ownerinformation (CompanyName, OwnerName, State, StateCode) VALUES ('Asha Traders', 'Asha', 'Karnataka', '29')");
            AddUser(db, "asha", "s3cret");
            var login = new LoginForm();

            Assert.Equal("Invalid user name or password.", login.Login("asha", "wrong"));
            Assert.Equal("Please enter user name and password.", login.Login("", "s3cret"));
            // A null result means the login succeeded.
            Assert.Null(login.Login("asha", "s3cret"));
            // A password kept as typed (before passwords were hashed) is hashed at its first login.
            using (var conn = db.Open())
                Assert.StartsWith("PBKDF2$", new models().UserList(conn).Single().password_hash);
            // Logging in again checks the password against the hash written by the first login.
            Assert.Null(login.Login("asha", "s3cret"));
            Assert.Equal("asha", SessionData.SelectedLoginName);
            Assert.Equal(1, SessionData.SelectedCompanyId);
            Assert.Equal("Asha Traders", SessionData.SelectedCompanyName);
        }

        [Fact]
        public void TrialIsExpiredOnlyPastItsDateUnlessLicensed()
        {
            using var db = new TestDatabase();
            long future = DateTimeConverter.ToUnixMilliseconds(DateTime.Now.AddMonths(3));
            long past = DateTimeConverter.ToUnixMilliseconds(DateTime.Now.AddDays(-1));
            // With no audit_logs row, the trial counts as expired.
            Assert.True(LoginForm.IsTrialExpired());
            // A 'YES' row dated three months ahead keeps the trial open until its timestamp
            // passes, and changing the action to 'NO' clears expiry.
            db.Execute("INSERT INTO audit_logs (user_id, timestamp, action) VALUES ('k', @t, 'YES')", ("@t", future));
            Assert.False(LoginForm.IsTrialExpired());
            db.Execute("UPDATE audit_logs SET timestamp = @t", ("@t", past));
            Assert.True(LoginForm.IsTrialExpired());
            db.Execute("UPDATE audit_logs SET action = 'NO'");
            Assert.False(LoginForm.IsTrialExpired());
        }

        [Fact]
        public void CryptoHelperDecryptsWhatItEncrypts()
        {
            string sealedKey = CryptoHelper.Encrypt("A1B2C3D4E5F60718");
            Assert.NotEqual("A1B2C3D4E5F60718", sealedKey);
            Assert.Equal("A1B2C3D4E5F60718", CryptoHelper.Decrypt(sealedKey));
        }
    }
}
