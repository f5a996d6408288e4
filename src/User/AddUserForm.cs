/*
 * Collects new account details, validates the phone number, and checks online that the number is
 * not already registered. It then stores the user and a trial key in the local SQLite database,
 * reports the signup to the license server, and opens the company form. The click handler runs
 * these steps in order. SaveTrialKey must run before SendLicenseToServerLive because it fills the
 * licenseKey field that the server call sends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.User2
{
    public class AddUserForm : Form
    {
        private TextBox txtUsername;
        private TextBox txtEmail;
        private TextBox txtPhone;
        private TextBox txtAddress;
        private TextBox txtPassword;
        private ComboBox roleComboBox;
        private Button btnSignUp;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Holds the generated trial key. It stays empty until SaveTrialKey runs during a signup.
        /// </summary>
        string licenseKey = "";

        public AddUserForm()
        {
            // Runs first so the designer defaults (800x450 client size and a placeholder title)
            // are overwritten by the title and 500x500 size set below.
            InitializeComponent();

            this.Text = "Sign Up - VelneRio";
            this.Size = new Size(500, 500);
            this.StartPosition = FormStartPosition.CenterScreen;

            Label lblTitle = new Label()
            {
                Text = "Create Account",
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(170, 20)
            };

            txtUsername = CreateTextBox("Username", 60);
            txtEmail = CreateTextBox("Email", 110);
            txtPhone = CreateTextBox("Phone", 160);
            txtAddress = CreateTextBox("Address", 210);
            txtPassword = CreateTextBox("Password", 260);
            txtPassword.UseSystemPasswordChar = true;

            roleComboBox = new ComboBox()
            {
                Location = new Point(150, 310),
                Width = 200,
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // Only these two entries exist, and index 0 makes "Admin" the default selection.
            roleComboBox.Items.AddRange(new string[] { "Admin", "User" });
            roleComboBox.SelectedIndex = 0;


            btnSignUp = new Button()
            {
                Text = "Sign Up",
                Location = new Point(150, 360),
                Width = 200,
                Height = 35,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnSignUp.Click += BtnSignUp_Click;

            this.txtPhone.KeyPress += txtPhone_KeyPress;

            this.Controls.AddRange(new Control[] {
                lblTitle, txtUsername, txtEmail, txtPhone, txtAddress, txtPassword, roleComboBox, btnSignUp
            });
        }

        /// <summary>
        /// Places every box at x=150 with width 200; callers supply the vertical offset, spaced 50
        /// pixels apart from 60 to 260.
        /// </summary>
        private TextBox CreateTextBox(string placeholder, int top)
        {
            TextBox tb = new TextBox()
            {
                PlaceholderText = placeholder,
                Location = new Point(150, top),
                Width = 200
            };

            // Matches "Phone" case-insensitively and caps typed length at 10, the same length the
            // click handler later requires.
            if (placeholder.ToLower().Contains("phone"))
            {
                tb.MaxLength = 10;
            }

            return tb;
        }

        /// <summary>
        /// Disables the button on entry and re-enables it on every validation failure or caught
        /// exception. After a successful signup it stays disabled while the form hides.
        /// </summary>
        private async void BtnSignUp_Click(object sender, EventArgs e)
        {
            string username = txtUsername.Text.Trim();
            string email = txtEmail.Text.Trim();
            string phone = txtPhone.Text.Trim();
            string address = txtAddress.Text.Trim();
            string password = txtPassword.Text.Trim();
            string role = roleComboBox.SelectedItem?.ToString() ?? "";
            // Anything other than the exact text "Admin" maps to role 2, so "User" gives 2.
            int roleId = (role == "Admin") ? 1 : 2;
            // Every new user gets company 1 and login 1.
            int companyId = 1;
            int loginId = 1;

            btnSignUp.Enabled = false; // Disable button to prevent multiple clicks

            //  Validate phone number
            if (phone.Length != 10 || !phone.All(char.IsDigit))
            {
                MessageBox.Show("Enter a valid 10-digit phone number", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                btnSignUp.Enabled = true;
                return;
            }

            // A number such as 5123456789 passes the digit check but fails here because it starts
            // below 6.
            if (!IsValidIndianMobileUsingLib(phone))
            {
                MessageBox.Show("Invalid mobile number. Please enter a valid 10-digit Indian number.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnSignUp.Enabled = true;
                return;
            }
            //  Validate mandatory fields
            if (string.IsNullOrWhiteSpace(username) ||
                string.IsNullOrWhiteSpace(password) ||
                string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(phone))
            {
                MessageBox.Show("Please fill in all required fields.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                btnSignUp.Enabled = true;
                return;
            }

            try
            {
                //  Check whether the phone number is already registered
                bool hasInternet = true;
                LicenseInfo result = null;
                try
                {
                    using (var client = new HttpClient())
                    {
                        // Looks the number up on the license server before anything is written
                        // locally.
                        var licenseCheckUrl = $"{LicenseServer.BaseUrl}GetVelnerio?hostno={phone}";
                        var lresponse = await client.GetAsync(licenseCheckUrl);
                        // A non-success status leaves result null, so signup continues as if the
                        // number were new.
                        if (lresponse.IsSuccessStatusCode)
                        {
                            var json = await lresponse.Content.ReadAsStringAsync();
                            result = System.Text.Json.JsonSerializer.Deserialize<LicenseInfo>(json);
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    // Only HttpRequestException is treated as no connection; any other failure
                    // falls through to the outer catch.
                    hasInternet = false;
                }

                if (!hasInternet)
                {
                    MessageBox.Show("Internet not available. Please check your connection.",
                                    "No Internet", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    btnSignUp.Enabled = true;
                    return;
                }
                // Counts as a duplicate only when the server's returned PhoneNo equals the entered
                // number exactly.
                if (result != null && result.PhoneNo == phone)
                {
                    MessageBox.Show("Phone number already exists.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    btnSignUp.Enabled = true;
                    return;
                }

                user user = new user()
                {
                    username = username,
                    password_hash = HashPassword(password),
                    email = email,
                    phone = phone,
                    address = address,
                    role_id = roleId,
                    companyid = companyId,
                    loginid = loginId
                };

                var dbPath = models.GetDBpath();

                // The user row and the audit_logs row are written on this one open connection as
                // two separate commands.
                using (var conn = new System.Data.SQLite.SQLiteConnection($"Data Source={dbPath}"))
                {
                    conn.Open();

                    string query = @"INSERT INTO user 
(username, password_hash, email, phone, address, role_id, companyid, loginid) 
VALUES (@username, @password, @email, @phone, @address, @roleId, @companyId, @loginId)";


                    using (var cmd = new System.Data.SQLite.SQLiteCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@username", username);
                        // Binds the salted PBKDF2 string from the user object; the plain password
                        // is not stored in this row.
                        cmd.Parameters.AddWithValue("@password", user.password_hash);
                        cmd.Parameters.AddWithValue("@email", email);
                        cmd.Parameters.AddWithValue("@phone", phone);
                        cmd.Parameters.AddWithValue("@address", address);
                        cmd.Parameters.AddWithValue("@roleId", roleId);
                        cmd.Parameters.AddWithValue("@companyId", companyId);
                        cmd.Parameters.AddWithValue("@loginId", loginId);

                        cmd.ExecuteNonQuery();
                    }
                    // Sets licenseKey as a side effect, so it must come before the server call on
                    // the next line.
                    SaveTrialKey(conn, phone);

                    // This call returns a string in every case (success body, "Error: …" or
                    // "Exception: …"), and whichever it returns is shown to the user.
                    string licenseResponse = await SendLicenseToServerLive(
                        phone, licenseKey, username, password, "NO", "24/10/1976", "Desk", 1);


                    // Shows the server reply only while the form still has a live window handle.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, licenseResponse, "License Response", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }));
                    }

                    // Show company form next
                    new AddFirstCompanyForm().Show();
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                // Catches failures from opening the database, the inserts, JSON parsing, and any
                // lookup error other than HttpRequestException.
                MessageBox.Show("Server error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnSignUp.Enabled = true;
            }

        }
        private async Task<string> SendLicenseToServerLive(
            string phone, string license, string username, string password,
            string type, string expiryDate, string source, int restore)
        {
            try
            {
                var requestParams = new Dictionary<string, string>
        {
            { "PhoneNo", phone },
            { "License", license },
            { "Username", username },
            { "Password", password },
            { "Type", type },
            { "ExpiryDate", expiryDate },
            { "source", source },
            { "restore", restore.ToString() }
        };

                // Escapes each key and value separately, so a space becomes %20 and & or = inside
                // a value cannot split a pair.
                string queryString = string.Join("&", requestParams.Select(kv =>
                    Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));

                string fullUrl = LicenseServer.BaseUrl + "saveVelnerio?" + queryString;

                // The client is disposed when the method returns, whether it succeeds or fails.
                using var client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(fullUrl);

                string responseString = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return responseString;
                }
                else
                {
                    // The status code and body come back as text instead of an exception, so the
                    // caller needs no error handling of its own.
                    return $"Error: {response.StatusCode}\n{responseString}";
                }
            }
            catch (Exception ex)
            {
                return "Exception: " + ex.Message;
            }
        }
        /// <summary>
        /// SHA-256 of the number plus a fixed suffix gives the same key for the same number on
        /// every run.
        /// </summary>
        public string GenerateLicenseKey(string mobileNumber)
        {
            string salt = "MySecretSalt";
            string data = mobileNumber + salt;

            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(data));
                // The 32-byte hash becomes 64 hex characters once the dashes are removed, and the
                // first 16 are kept, which is the first 8 bytes.
                string hash = BitConverter.ToString(hashBytes).Replace("-", "").Substring(0, 16);
                return hash.ToUpper();
            }
        }
        // What password_hash keeps of a password: "PBKDF2$" + salt + "$" + PBKDF2-SHA256 of the password with that salt (Base64),
        // a new random salt unless the stored one is given (LoginForm checks a typed password so).
        public static string HashPassword(string password, byte[] salt = null)
        {
            if (salt == null)
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(salt = new byte[16]);
            // With 100000 iterations, the 16-byte salt encodes to 24 Base64 characters and the
            // 32-byte derived key to 44.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 100000, HashAlgorithmName.SHA256))
                return "PBKDF2$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(pbkdf2.GetBytes(32));
        }
        public void SaveTrialKey(System.Data.SQLite.SQLiteConnection conn, string phone)
        {
            licenseKey = GenerateLicenseKey(phone);
            // Stores the key only after passing it through CryptoHelper.Encrypt.
            string encryptedKey = CryptoHelper.Encrypt(licenseKey);
            // Sets the trial expiry to three months from the local current time, converted to Unix
            // milliseconds.
            long unixMilliseconds = DateTimeConverter.ToUnixMilliseconds(DateTime.Now.AddMonths(3));

            string insertQuery = @"INSERT INTO audit_logs (user_id, timestamp, action) 
                         VALUES (@user_id, @timestamp, @action)";

            using (var cmd = new System.Data.SQLite.SQLiteCommand(insertQuery, conn))
            {
                // Uses audit_logs columns to hold the trial data: user_id gets the encrypted key,
                // timestamp gets the expiry and action gets "YES".
                cmd.Parameters.AddWithValue("@user_id", encryptedKey);
                cmd.Parameters.AddWithValue("@timestamp", unixMilliseconds);
                cmd.Parameters.AddWithValue("@action", "YES");
                cmd.ExecuteNonQuery();
            }
        }
        private void txtPhone_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allow only digits and control keys
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                // Setting Handled drops the character, while control keys such as Backspace still
                // work. Pasted text is not filtered here.
                e.Handled = true;
            }
        }
        public static bool IsValidIndianMobileUsingLib(string number)
        {
            // Requires exactly ten digits starting with 6–9. For example, 9876543210 passes and is
            // then parsed as +919876543210.
            if (!System.Text.RegularExpressions.Regex.IsMatch(number, @"^[6-9]\d{9}$"))
                return false;

            var phoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
            try
            {
                var parsed = phoneUtil.Parse("+91" + number, "IN");
                // Lets the phone-number library reject numbers that match the pattern but are not
                // valid Indian numbers.
                return phoneUtil.IsValidNumberForRegion(parsed, "IN");
            }
            catch (PhoneNumbers.NumberParseException)
            {
                // A parse failure counts as invalid instead of propagating to the click handler.
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when disposing is true, then always lets the
            // base Form dispose its controls.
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
            this.ClientSize = new Size(800, 450);
            this.Text = "AddUserForm";
        }
    }
}
