/*
 * A trial-activation window takes a phone number and a key, asks a remote license endpoint about
 * that phone number and, if the reply's status is "OK", compares the key with a decrypted value
 * from the first audit_logs row of the local SQLite database. On a match it sets that row's action
 * to 'NO', hides itself and opens LoginForm. The constructor runs InitializeComponent and then
 * InitializeUI, which rebuilds the whole layout in code. Verification runs asynchronously on the
 * Verify click. Each failure ends in a message box, and a reply that is not "OK" closes the
 * application.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.User2
{
    public class TrialForm : Form
    {
        /// <summary>
        /// The input and image controls are created in InitializeUI, not in InitializeComponent.
        /// BtnVerify_Click reads txtKey and txtphone.
        /// </summary>
        private TextBox txtKey;
        private Button btnVerify;
        private PictureBox picBarcode;
        private TextBox txtphone;
        /// <summary>
        /// Created in InitializeComponent and released in Dispose. The controls built in
        /// InitializeUI are held by the form's Controls collection instead.
        /// </summary>
        private IContainer components;

        public TrialForm()
        {
            // The order matters: InitializeUI runs second, so its Text and 600x500 Size replace
            // the 800x450 ClientSize and "TrialForm" title set here.
            InitializeComponent();
            InitializeUI();
        }

        private void InitializeUI()
        {
            this.Text = "Trial Verification";
            this.Size = new Size(600, 500);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Color.FromArgb(245, 248, 251);
            // Clearing makes InitializeUI the only source of child controls. InitializeComponent
            // adds none, so this works as a reset.
            this.Controls.Clear();
            

            // Header
            var header = new Label()
            {
                Text = "Enter Your Trial Key",
                Font = new System.Drawing.Font("Segoe UI", 18, System.Drawing.FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Top,
                Height = 60,
                BackColor = Color.LightSteelBlue
            };
            this.Controls.Add(header);

            // Scrollable container
            var scrollPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(0, 70, 0, 0)
            };
            // The 70-pixel top padding keeps the table below the 60-pixel docked header.
            this.Controls.Add(scrollPanel);

            // With AutoSize and Dock Top, the table grows by one row for each wrapped control
            // added below. The scroll panel shows scrollbars once the table is taller than the
            // window.
            var container = new TableLayoutPanel()
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                ColumnCount = 1,
                RowCount = 0
            };
            // The single column takes the full width. CenterControl's Anchor None wrappers are
            // therefore centred in each row.
            container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            scrollPanel.Controls.Add(container);

            // --- Phone No Input ---
            txtphone = new TextBox()
            {
                PlaceholderText = "Enter Phone no",
                Width = 300,
                Margin = new Padding(5),
                Font = new System.Drawing.Font("Segoe UI", 12)
            };
            // Together with txtPhone_KeyPress, typing is limited to at most 10 digit characters.
            txtphone.MaxLength = 10; // Limit to 10 digits
            container.Controls.Add(CenterControl(txtphone));

            // Key textbox
            txtKey = new TextBox()
            {
                PlaceholderText = "Enter Trial Key",
                Width = 300,
                Margin = new Padding(5),
                Font = new System.Drawing.Font("Segoe UI", 12)
            };
            container.Controls.Add(CenterControl(txtKey));

            // Verify Button
            btnVerify = new Button()
            {
                Text = "Verify",
                Width = 120,
                Height = 35,
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Margin = new Padding(10)
            };
            btnVerify.FlatAppearance.BorderSize = 0;
            btnVerify.Click += BtnVerify_Click;
            container.Controls.Add(CenterControl(btnVerify));

            // Barcode display
            picBarcode = new PictureBox()
            {
                Size = new Size(400, 200),
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(10)
            };

            // The image is looked up under an images folder beside the executable. If it is
            // missing, only a warning appears during construction, and the form still opens with
            // an empty picture box.
            string imagePath = Path.Combine(Application.StartupPath, "images", "barcodeimage.jpeg");
            if (File.Exists(imagePath))
            {
                picBarcode.Image = Image.FromFile(imagePath);
            }
            else
            {
                MessageBox.Show("Barcode image not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            container.Controls.Add(CenterControl(picBarcode));

            // Info label
            var infoLabel = new Label()
            {
                Text = "Make a payment of ₹15,000 for lifetime license.\nSend the payment screenshot to 5550100123\nwith your registered mobile number to get your key.",
                AutoSize = true,
                Font = new System.Drawing.Font("Segoe UI", 11, System.Drawing.FontStyle.Regular),
                ForeColor = Color.DarkSlateGray,
                TextAlign = ContentAlignment.MiddleCenter,
                Margin = new Padding(20)
            };
            container.Controls.Add(CenterControl(infoLabel));

            // Only allow numeric and control keys in txtPhone
            txtphone.KeyPress += new KeyPressEventHandler(txtPhone_KeyPress);
        }

        /// <summary>
        /// Wraps one control in an auto-sizing, non-wrapping FlowLayoutPanel. GrowAndShrink sizes
        /// the panel to fit the control and its margin, and Anchor None centres the panel inside
        /// its table cell.
        /// </summary>
        private Control CenterControl(Control control)
        {
            var panel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Anchor = AnchorStyles.None,
                WrapContents = false,
                Margin = new Padding(5),
                Padding = new Padding(0),
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            panel.Controls.Add(control);
            return panel;
        }


        /// <summary>
        /// The key is checked before the phone number. If both boxes are empty, only the
        /// license-key warning appears. Whitespace-only input counts as empty because both values
        /// are trimmed first.
        /// </summary>
        private async void BtnVerify_Click(object sender, EventArgs e)
        {
            string enteredKey = txtKey.Text.Trim();
            string txtphonenull = txtphone.Text.Trim();
            if (string.IsNullOrEmpty(enteredKey))
            {
                MessageBox.Show("Please enter a license key.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrEmpty(txtphonenull))
            {
                MessageBox.Show("Please enter a Phone No.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                models m = new models();
                string dbPath = models.GetDBpath();
                // The connection opens before the network call and stays open across the awaits.
                // The using block closes it on every early return.
                using (var conn = new System.Data.SQLite.SQLiteConnection($"Data Source={dbPath}"))
                {
                    conn.Open();
                    bool hasInternet = true;
                    LicenseInfo licenseInfo = null;

                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // BaseUrl is joined to "GetVelnerio" with no separator added, so it
                            // must end with its own slash. The trimmed phone text becomes the
                            // hostno query value.
                            string url = $"{LicenseServer.BaseUrl}GetVelnerio?hostno={txtphonenull}";
                            var response = await client.GetAsync(url);

                            if (response.IsSuccessStatusCode)
                            {
                                var json = await response.Content.ReadAsStringAsync();
                                licenseInfo = JsonSerializer.Deserialize<LicenseInfo>(json);
                            }
                            else
                            {
                                // A non-success HTTP status stops here, before hasInternet is
                                // checked or the database is read.
                                MessageBox.Show("Server did not return a successful response.", "Server Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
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

                    // ✅ License Issued by Owner
                    if (licenseInfo != null && licenseInfo.status == "OK")
                    {
                        // Without ORDER BY, LIMIT 1 reads whichever row SQLite returns first. If
                        // the table is empty, ExecuteScalar returns null. A NULL column gives
                        // DBNull, whose ToString is empty. Both cases lead to "Trial license not
                        // found".
                        using (var cmd = new System.Data.SQLite.SQLiteCommand("SELECT  user_id FROM audit_logs Limit 1", conn))
                        {
                            var result = cmd.ExecuteScalar()?.ToString();
                            if (!string.IsNullOrEmpty(result))
                            {
                                // The stored value is decrypted and compared with the trimmed
                                // entered key by exact, case-sensitive string equality.
                                string keytest = CryptoHelper.Decrypt(result);
                                if (keytest == enteredKey)
                                {
                                    // The subquery selects the same first row, so only that row's
                                    // action becomes 'NO'.
                                    new System.Data.SQLite.SQLiteCommand("UPDATE audit_logs SET action = 'NO' WHERE log_id = (SELECT log_id FROM audit_logs LIMIT 1)", conn).ExecuteNonQuery();
                                    MessageBox.Show("Key verified successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    // The form is hidden rather than closed, so this instance
                                    // stays alive while LoginForm runs.
                                    this.Hide();
                                    new LoginForm().Show();
                                }
                                else
                                {
                                    MessageBox.Show("Invalid license key.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                            }
                            else
                            {
                                MessageBox.Show("Trial license not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("License not issued by Owner. Access denied.", "Unlicensed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Application.Exit closes every open form. The return ends the handler
                        // right away.
                        Application.Exit();
                        return;
                    }

                  
                }
            }
            catch (Exception ex)
            {
                // Catches everything the inner code does not handle, such as SQLite, decryption,
                // JSON and timeout errors, and shows the exception message.
                MessageBox.Show("Unexpected error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Setting Handled drops the keystroke. For example, '7' and Backspace get through, while
        /// 'a', '-' and space are rejected.
        /// </summary>
        private void txtPhone_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allow only numeric keys and control keys (like backspace)
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The size and title set here are overwritten by InitializeUI. The Container created here
        /// is what Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "TrialForm";
        }
    }
}
