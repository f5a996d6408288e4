/*
 * Lets a user restore the application's SQLite database from a chosen backup file, but only after
 * the license server confirms the entered phone number and license key. The verify handler fetches
 * the license record, compares it with the inputs, and enables the restore button only on a full
 * match with restores remaining. The restore handler then asks the server to consume a restore
 * attempt, and only when the reply contains "Success" does it copy the file over the database path
 * and restart the application. The handlers share state only through the text boxes, the status
 * label and the restore button's enabled flag, so verification has to succeed before restore can
 * be clicked.
 */
using System;
using System.Windows.Forms;
using System.Net.Http;
using System.Text.Json;

namespace Velnerio.User2
{
    public class RestoreForm : Form
    {
        private TextBox txtPhone;
        private TextBox txtLicense;
        private Button btnVerify;
        private Button btnRestore;
        private Label lblStatus;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeComponent must run first: it creates the components container and sets the
        /// defaults. The Text assigned afterwards replaces its title, and InitializeUI then builds
        /// the visible controls.
        /// </summary>
        public RestoreForm()
        {
           
            InitializeComponent();
            this.Text = "Restore Database - Velnerio";
            InitializeUI();
        }

        /// <summary>
        /// Every control gets its own row in one full-width column. AnchorStyles.None on each
        /// control centers it inside its cell rather than stretching it.
        /// </summary>
        private void InitializeUI()
        {
            // Make the form full screen
            this.WindowState = FormWindowState.Maximized;
            this.BackColor = System.Drawing.Color.FromArgb(245, 248, 251);

            // Use TableLayoutPanel for flexible layout and centering
            var mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 5,
                Padding = new Padding(30),
                BackColor = System.Drawing.Color.White
            };
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            var lblTitle = new Label
            {
                Text = "Restore Database",
                Font = new System.Drawing.Font("Segoe UI", 24, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.FromArgb(0, 123, 255),
                AutoSize = true,
                 Anchor = AnchorStyles.None // Centered by layout
            };

            txtPhone = new TextBox
            {
                PlaceholderText = "Enter Phone Number",
                Width = 300,
                Anchor = AnchorStyles.None
            };
            // MaxLength caps input at 10 characters. The digit-only rule comes from the KeyPress
            // handler, which fires only on keystrokes.
            txtPhone.MaxLength = 10; // Limit to 10 digits
            txtPhone.KeyPress += txtPhone_KeyPress;

            txtLicense = new TextBox
            {
                PlaceholderText = "Enter License Key",
                Width = 300,
                Anchor = AnchorStyles.None
            };

            btnVerify = new Button
            {
                Text = "Verify",
                Width = 150,
                Height = 40,
                BackColor = System.Drawing.Color.FromArgb(0, 123, 255),
                ForeColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Bold),
                Anchor = AnchorStyles.None
            };
            btnVerify.Click += btnVerify_Click;

            // The restore button starts disabled, and only the success branch of btnVerify_Click
            // enables it.
            btnRestore = new Button
            {
                Text = "Restore Backup",
                Width = 150,
                Height = 40,
                BackColor = System.Drawing.Color.FromArgb(40, 167, 69),
                ForeColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Bold),
                Anchor = AnchorStyles.None,
                Enabled = false
            };
            btnRestore.Click += btnRestore_Click;

            lblStatus = new Label
            {
                Text = "",
                ForeColor = System.Drawing.Color.DarkRed,
                Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Italic),
                AutoSize = true,
                Anchor = AnchorStyles.None
            };

            // Add controls to the layout for vertical arrangement
            mainLayout.Controls.Add(lblTitle, 0, 0);
            mainLayout.Controls.Add(txtPhone, 0, 1);
            mainLayout.Controls.Add(txtLicense, 0, 2);
            mainLayout.Controls.Add(btnVerify, 0, 3);
            mainLayout.Controls.Add(btnRestore, 0, 4);
            mainLayout.Controls.Add(lblStatus, 0, 5);

            this.Controls.Add(mainLayout);
        }

        // Event for verify button
        private async void btnVerify_Click(object sender, EventArgs e)
        {
            // The trimmed values are both sent to the server and compared with its reply, so
            // surrounding spaces don't cause a mismatch.
            string phone = txtPhone.Text.Trim();
            string license = txtLicense.Text.Trim();

            if (string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(license))
            {
                MessageBox.Show("Please enter both phone number and license key.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // hasInternet becomes false only when HttpRequestException is thrown. A
                // non-success status leaves licenseInfo null, which later takes the mismatch
                // branch rather than the no-internet message.
                bool hasInternet = true;
                Velnerio.data.LicenseInfo licenseInfo = null;
                try
                {
                    // If the 10-second timeout expires, HttpClient throws TaskCanceledException
                    // rather than HttpRequestException, so it reaches the outer catch and appears
                    // as an "Error:" status.
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    {
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        // Uri.EscapeDataString percent-encodes the phone so any character it
                        // contains stays inside the hostno query value.
                        var response = await client.GetAsync($"{LicenseServer.BaseUrl}GetVelnerio?hostno={Uri.EscapeDataString(phone)}");
                        if (response.IsSuccessStatusCode)
                        {
                            var json = await response.Content.ReadAsStringAsync();
                            // By default System.Text.Json matches property names case-sensitively,
                            // so the reply's JSON names must match LicenseInfo's properties
                            // exactly. A body of literal null yields null.
                            licenseInfo = System.Text.Json.JsonSerializer.Deserialize<Velnerio.data.LicenseInfo>(json);
                        }
                    }
                }
                catch (HttpRequestException)
                {
                    hasInternet = false;
                }

                if (!hasInternet)
                {
                    MessageBox.Show("Internet not available. Please check your connection.", "No Internet", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // All five checks must pass, and the string comparisons are exact and
                // case-sensitive. For example, a record with a matching phone and license, status
                // "OK" and restore 0 still falls to the else branch.
                if (licenseInfo != null && licenseInfo.PhoneNo == phone && licenseInfo.License == license && licenseInfo.status == "OK" && licenseInfo.restore > 0)
                {
                    lblStatus.Text = "License verified. Please restore.";
                    lblStatus.ForeColor = System.Drawing.Color.Green;
                    btnRestore.Enabled = true;
                }
                else
                {
                    // The same message also covers a null record, whether it came from a failed
                    // status or an unparsable-to-object reply.
                    lblStatus.Text = "License does not match or Restore Attempts expired.";
                    lblStatus.ForeColor = System.Drawing.Color.Red;
                }
            }
            catch (Exception ex)
            {
                // The outer catch also receives deserialization errors from malformed JSON and the
                // timeout case, showing their message in the label.
                lblStatus.Text = "Error: " + ex.Message;
                lblStatus.ForeColor = System.Drawing.Color.Red;
            }
        }

        // Event for restore button
        private async void btnRestore_Click(object sender, EventArgs e)
        {
            // The filter limits the dialog's listing to .db files.
            var ofd = new OpenFileDialog
            {
                Filter = "SQLite Database (*.db)|*.db",
                Title = "Select Backup File"
            };
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The phone is read from the text box again here rather than kept from
                    // verification.
                    string phone = txtPhone.Text.Trim();
                    // Consume a restore attempt on the server, then copy the backup over the database
                    using (var client = new HttpClient())
                    {
                        // This call runs before the copy, so the server-side attempt is consumed
                        // even if File.Copy later throws.
                        var response = await client.GetAsync($"{LicenseServer.BaseUrl}Updaterestore?hostno={Uri.EscapeDataString(phone)}");
                        if (!response.IsSuccessStatusCode)
                        {
                            MessageBox.Show("Failed to update restore count on server. Restore not allowed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        var respString = await response.Content.ReadAsStringAsync();
                        // Any reply body containing "Success" anywhere counts as permission.
                        // Otherwise the copy is skipped.
                        if (!respString.Contains("Success"))
                        {
                            MessageBox.Show("No restore attempts remaining for this license.", "Restore Blocked", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        // GetDBpath supplies the destination, and the backup replaces whatever
                        // file is at that path.
                        string destPath = Velnerio.data.models.GetDBpath();
                        // Passing true replaces an existing file. If the target is locked, the
                        // resulting IOException is shown by the catch below.
                        System.IO.File.Copy(ofd.FileName, destPath, true); // overwrite
                        MessageBox.Show("Database restored successfully. The application will now restart.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Restart closes and relaunches the application so the restored database
                        // is opened fresh.
                        Application.Restart();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Restore failed: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // Allow only digits in phone textbox
        private void txtPhone_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace pass through so editing still works. Setting
            // Handled discards every other non-digit key.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releases the components container created in InitializeComponent. The base call then
        /// disposes the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the container, scaling mode and initial size. The title assigned here is replaced
        /// right after by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "RestoreForm";
        }
    }
}
