using System;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.User2
{
    // After sign-up: the first company, its current financial year and the system accounts
    // that the vouchers and reports look up; then back to the login window.
    public class AddFirstCompanyForm : Form
    {
        private TextBox txtCompany, txtOwner, txtAddress, txtCity, txtState, txtStateCode, txtPincode, txtPhone, txtEmail, txtGst;
        private System.ComponentModel.IContainer components = null;

        // System accounts and their groups (AddEditAccountForm keeps these names for the program).
        private static readonly (string Name, string Group)[] SystemAccounts =
        {
            ("Cash", "Cash-in-Hand"), ("Purchase", "Purchase Accounts"), ("Sales", "Sales Accounts"),
            ("Service Account", "ServiceIncome"), ("GST Payable Account", "Current Liabilities"),
            ("TDS Payable Account", "Current Liabilities"), ("TDS Receivable Account", "Current Assets"),
        };

        public AddFirstCompanyForm()
        {
            InitializeComponent();
            this.Text = "Your Company - VelneRio";
            this.Size = new Size(500, 560);
            this.StartPosition = FormStartPosition.CenterScreen;

            var table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(20), AutoScroll = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 280));
            Controls.Add(table);
            Controls.Add(new Label { Text = "Your Company", Font = new Font("Segoe UI", 16, FontStyle.Bold), Dock = DockStyle.Top, Height = 50, TextAlign = ContentAlignment.MiddleCenter });

            TextBox AddField(string label)
            {
                int row = table.RowCount++;
                var box = new TextBox { Width = 250 };
                table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Right }, 0, row);
                table.Controls.Add(box, 1, row);
                return box;
            }

            txtCompany = AddField("Company Name *");
            txtOwner = AddField("Owner Name *");
            txtAddress = AddField("Address");
            txtCity = AddField("City");
            txtState = AddField("State *");
            txtStateCode = AddField("State Code *");
            txtPincode = AddField("Pincode");
            txtPhone = AddField("Phone");
            txtEmail = AddField("Email");
            txtGst = AddField("GSTIN");

            var btnSave = new Button { Text = "Save", Width = 200, Height = 35, BackColor = Color.FromArgb(0, 123, 255), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            btnSave.Click += BtnSave_Click;
            table.Controls.Add(btnSave, 1, table.RowCount);
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            string message = SaveCompany(txtCompany.Text.Trim(), txtOwner.Text.Trim(), txtAddress.Text.Trim(), txtCity.Text.Trim(), txtState.Text.Trim(),
                txtStateCode.Text.Trim(), txtPincode.Text.Trim(), txtPhone.Text.Trim(), txtEmail.Text.Trim(), txtGst.Text.Trim().ToUpper());
            if (message != null)
            {
                MessageBox.Show(message, "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MessageBox.Show("Company saved. Please log in.", "VelneRio", MessageBoxButtons.OK, MessageBoxIcon.Information);
            var login = Application.OpenForms.OfType<LoginForm>().FirstOrDefault() ?? new LoginForm();
            login.Show();
            this.Close();
        }

        // Saves the company with its first financial year and system accounts; returns why it refused, or null.
        public static string SaveCompany(string company, string owner, string address, string city, string state,
            string stateCode, string pincode, string phone, string email, string gstin)
        {
            if (string.IsNullOrEmpty(company) || string.IsNullOrEmpty(owner) || string.IsNullOrEmpty(state) || string.IsNullOrEmpty(stateCode))
                return "Please fill in company name, owner name, state and state code.";

            int loginId = SessionData.SelectedLoginId == 0 ? 1 : SessionData.SelectedLoginId;
            using (var conn = new SQLiteConnection($"Data Source={models.GetDBpath()}"))
            {
                conn.Open();
                using (var tx = conn.BeginTransaction())
                {
                    var cmd = new SQLiteCommand(@"INSERT INTO ownerinformation (CompanyName, OwnerName, Address, City, State, StateCode, Pincode, Phoneno, email, GSTno, BillType, AllowNegative)
                        VALUES (@1, @2, @3, @4, @5, @6, @7, @8, @9, @10, 'GST', 'NO'); SELECT last_insert_rowid();", conn, tx);
                    foreach (var (name, value) in new[] { ("@1", company), ("@2", owner), ("@3", address), ("@4", city), ("@5", state), ("@6", stateCode), ("@7", pincode), ("@8", phone), ("@9", email), ("@10", gstin) })
                        cmd.Parameters.AddWithValue(name, value);
                    int companyId = Convert.ToInt32(cmd.ExecuteScalar());

                    // The Indian financial year: 1 April to 31 March
                    DateTime today = DateTime.Today;
                    int startYear = today.Month >= 4 ? today.Year : today.Year - 1;
                    var start = new DateTime(startYear, 4, 1);
                    var end = new DateTime(startYear + 1, 3, 31, 23, 59, 59);
                    cmd = new SQLiteCommand(@"INSERT INTO financial_year (start_date, end_time, Label, type, companyid, loginid)
                        VALUES (@start, @end, @label, '', @comp, @login)", conn, tx);
                    cmd.Parameters.AddWithValue("@start", DateTimeConverter.ToUnixMilliseconds(start));
                    cmd.Parameters.AddWithValue("@end", DateTimeConverter.ToUnixMilliseconds(end));
                    cmd.Parameters.AddWithValue("@label", $"{startYear}-{(startYear + 1) % 100:00}");
                    cmd.Parameters.AddWithValue("@comp", companyId);
                    cmd.Parameters.AddWithValue("@login", loginId);
                    cmd.ExecuteNonQuery();

                    foreach (var (name, group) in SystemAccounts)
                    {
                        cmd = new SQLiteCommand(@"INSERT INTO financial_accounts (account_name, account_type, balance, last_updated, companyid, loginid)
                            VALUES (@name, @type, 0, @now, @comp, @login)", conn, tx);
                        cmd.Parameters.AddWithValue("@name", name);
                        cmd.Parameters.AddWithValue("@type", group);
                        cmd.Parameters.AddWithValue("@now", DateTimeConverter.ToUnixMilliseconds(today));
                        cmd.Parameters.AddWithValue("@comp", companyId);
                        cmd.Parameters.AddWithValue("@login", loginId);
                        cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "AddFirstCompanyForm";
        }
    }
}
