/*
 * Builds the sign-in window in code and controls entry to the rest of the program. Each time the
 * window is shown, it disables Login if the user table is empty. On Login it matches the typed
 * name and password against the stored users, replaces a plain stored password with a hashed one,
 * and fills SessionData with the user and company. It then hides itself and opens either the trial
 * window or the financial-year window. Each database step opens and closes its own SQLite
 * connection at the path from models.GetDBpath.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.User2
{
    // The first window: checks the user against the `user` table, then the trial in audit_logs,
    // and goes on to the home window; sign-up and restore are reached from here.
    public class LoginForm : Form
    {
        private TextBox txtUsername;
        private TextBox txtPassword;
        private Button btnLogin;
        private LinkLabel lnkSignUp;
        private LinkLabel lnkRestore;
        private Label lblStatus;
        /// <summary>
        /// Holds disposable designer components; it is created in InitializeComponent and released
        /// in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public LoginForm()
        {
            // Runs first, so the title and size set below replace the ones InitializeComponent
            // assigns.
            InitializeComponent();

            this.Text = "Login - VelneRio";
            this.Size = new Size(450, 380);
            this.StartPosition = FormStartPosition.CenterScreen;

            Label lblTitle = new Label()
            {
                Text = "Login",
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(180, 20)
            };
            Label lblUser = new Label() { Text = "User name", AutoSize = true, Location = new Point(30, 83) };
            Label lblPassword = new Label() { Text = "Password", AutoSize = true, Location = new Point(30, 123) };
            txtUsername = new TextBox() { PlaceholderText = "Username", Location = new Point(110, 80), Width = 220 };
            txtPassword = new TextBox() { PlaceholderText = "Password", Location = new Point(110, 120), Width = 220, UseSystemPasswordChar = true };
            btnLogin = new Button()
            {
                Text = "Login",
                Location = new Point(110, 165),
                Width = 220,
                Height = 35,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnLogin.Click += BtnLogin_Click;
            // Pressing Enter anywhere in the form fires BtnLogin_Click through this button.
            this.AcceptButton = btnLogin;

            lblStatus = new Label() { AutoSize = true, Location = new Point(110, 210), ForeColor = Color.DarkSlateGray };
            lnkSignUp = new LinkLabel() { Text = "New user? Sign up", AutoSize = true, Location = new Point(110, 240) };
            // The login form is only hidden, not closed; if it becomes visible again, the
            // VisibleChanged handler below reruns the user check.
            lnkSignUp.LinkClicked += (s, e) => { this.Hide(); new AddUserForm().Show(); };
            lnkRestore = new LinkLabel() { Text = "Restore a backup", AutoSize = true, Location = new Point(110, 270) };
            // Restore opens modally with this form as owner, so the login window waits until it
            // closes.
            lnkRestore.LinkClicked += (s, e) => new RestoreForm().ShowDialog(this);

            this.Controls.AddRange(new Control[] { lblTitle, lblUser, lblPassword, txtUsername, txtPassword, btnLogin, lblStatus, lnkSignUp, lnkRestore });
            // Fires on the first show and on every later show after Hide, so the empty-table check
            // stays current; hiding also raises the event, but Visible is then false.
            this.VisibleChanged += (s, e) => { if (Visible) ShowSignUpWhenNoUser(); };
        }

        private void ShowSignUpWhenNoUser()
        {
            using (var conn = new SQLiteConnection($"Data Source={models.GetDBpath()}"))
            {
                conn.Open();
                // With an empty user list only sign-up stays usable: Login is disabled and a hint
                // is shown, otherwise the hint is cleared.
                bool noUser = new models().UserList(conn).Count == 0;
                lblStatus.Text = noUser ? "No user yet: please sign up first." : "";
                btnLogin.Enabled = !noUser;
            }
        }

        private void BtnLogin_Click(object sender, EventArgs e)
        {
            // The name is trimmed but the password is passed exactly as typed, so spaces in a
            // password count.
            string message = Login(txtUsername.Text.Trim(), txtPassword.Text);
            if (message != null)
            {
                MessageBox.Show(message, "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The login form is hidden before the next window opens; IsTrialExpired reads
            // audit_logs on its own connection.
            this.Hide();
            if (IsTrialExpired())
                new TrialForm().Show();
            else
                new FinancialYear().Show();
        }

        // Checks the user name and password (against its hash, see AddUserForm.HashPassword); on success the session gets the user and the company. Returns why it refused, or null.
        public string Login(string username, string password)
        {
            // Blank or whitespace-only names and empty passwords are refused before any database
            // access; a password made only of spaces gets through.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
                return "Please enter user name and password.";
            using (var conn = new SQLiteConnection($"Data Source={models.GetDBpath()}"))
            {
                conn.Open();
                var m = new models();
                // Picks the first user in UserList order whose name matches exactly
                // (case-sensitive) and whose password checks out. For a stored value starting with
                // PBKDF2$, the text between the first and second $ is Base64-decoded as the salt,
                // the password is hashed again with it, and the full strings are compared. Any
                // other stored value is compared as plain text.
                user found = m.UserList(conn).FirstOrDefault(u => u.username == username && (u.password_hash.StartsWith("PBKDF2$")
                    ? AddUserForm.HashPassword(password, Convert.FromBase64String(u.password_hash.Split('$')[1])) == u.password_hash
                    : u.password_hash == password));
                if (found == null)
                    return "Invalid user name or password.";
                // A user saved before passwords were hashed: the password is hashed now.
                if (found.password_hash == password)
                    using (var cmd = new SQLiteCommand("UPDATE user SET password_hash = @hash WHERE user_id = @id", conn))
                    {
                        // The rewrite runs on the same open connection before the session is
                        // filled, so if it throws, SessionData is left unchanged.
                        cmd.Parameters.AddWithValue("@hash", AddUserForm.HashPassword(password));
                        cmd.Parameters.AddWithValue("@id", found.user_id);
                        cmd.ExecuteNonQuery();
                    }
                SessionData.SelectedLoginId = found.user_id;
                SessionData.SelectedLoginName = found.username;
                SessionData.SelectedCompanyId = found.companyid;
                // If GetOwnerInformation returns null, the ?. leaves SelectedCompanyName null
                // instead of throwing.
                SessionData.SelectedCompanyName = m.GetOwnerInformation(found.companyid, conn)?.CompanyName;
                return null;
            }
        }

        // audit_logs: 'YES' = on trial until `timestamp` (Unix milliseconds), 'NO' = licensed.
        public static bool IsTrialExpired()
        {
            using (var conn = new SQLiteConnection($"Data Source={models.GetDBpath()}"))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand("SELECT action, timestamp FROM audit_logs LIMIT 1", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    // No row at all in audit_logs counts as an expired trial.
                    if (!reader.Read())
                        return true;
                    // Only the first row the query returns is read; 'NO' ends the check before the
                    // timestamp is touched.
                    if (reader["action"].ToString() == "NO")
                        return false;
                    // Expired once the stored end time is earlier than now in Unix milliseconds.
                    // For example, a stored 1000 against a current 2000 gives true, and equal
                    // values give false.
                    return Convert.ToInt64(reader["timestamp"]) < DateTimeConverter.ToUnixMilliseconds(DateTime.Now);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(450, 380);
            this.Text = "LoginForm";
        }
    }
}
