/*
 * Shows a dialog that creates or edits one row of financial_accounts in the SQLite database for
 * the company held in SessionData. The constructor builds the layout in InitializeUI and fills the
 * account-type list from account_type, using one of two queries depending on whether an id was
 * given. LoadProductData then copies the stored row into the controls. BtnSave_Click reads the
 * controls back, turns the picker's time into Unix milliseconds, runs an INSERT when no id is set
 * or an UPDATE keyed on id and company otherwise, and ends with DialogResult.OK. Each database
 * step opens its own connection to the path from models.GetDBpath.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio
{
    public class AddEditAccountForm : Form
    {
        /// <summary>
        /// Null means add mode. Only the second constructor sets it, and it does so before
        /// InitializeUI, so the title and the later load and save branches all see the same value.
        /// </summary>
        private int? Accountid;
        private TextBox AccountName1;
        private ComboBox AccountType;
        private NumericUpDown Balance;
        private TextBox lastupdate;
        /// <summary>
        /// Company and login are copied from SessionData in InitializeUI. The company scopes both
        /// the load and the update, and both values are written on insert.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;
        private DateTimePicker datePicker;
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Used for a plain call with no arguments. It lists only the filtered account groups and
        /// never loads a stored row.
        /// </summary>
        public AddEditAccountForm()
        {
            InitializeComponent();
            InitializeUI();
           
        
            LoadAccountsAdd();
        }
        /// <summary>
        /// The id must be assigned before InitializeUI, which picks the window title from it.
        /// LoadProductData runs in both modes but fills the controls only when a row matches both
        /// id and company.
        /// </summary>
        public AddEditAccountForm(int? id = null)
        {
            Accountid = id;
            InitializeComponent();
            InitializeUI();
           

            if (Accountid.HasValue)
            {
                LoadAccountsEdit();
            }
            else
            {
                LoadAccountsAdd();
            }
            
            LoadProductData();
        }


        private void InitializeUI()
        {
            this.Text = Accountid == null ? "Add Account" : "Edit Account";
            this.Width = 500;
            this.Height = 400;
            // Removes whatever InitializeComponent added so the layout starts from an empty form.
            // The size set just above also replaces the designer's client size.
            this.Controls.Clear(); 
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;
            // Title Label
            Label titleLabel = new Label
            {
                Text = this.Text,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Dock = DockStyle.Top,
                Height = 50,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            };
            this.Controls.Add(titleLabel);

            // Panel to hold form
            Panel mainPanel = new Panel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                Padding = new Padding(20)
            };
            this.Controls.Add(mainPanel);
            // Docking is laid out from the back of the z-order to the front. Moving the Fill panel
            // to index 0 makes it take only the space left below the Top title label instead of
            // extending under it.
            this.Controls.SetChildIndex(mainPanel, 0);

            // Table layout
            TableLayoutPanel table = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                ColumnCount = 2,
                Padding = new Padding(10)
            };
            // Fixed widths of 150 for labels and 300 for inputs. Each input is later set to 250
            // wide so it fits inside its cell together with its margins.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300F));

            mainPanel.Controls.Add(table);

            // Add form controls
           
            AccountName1 = new TextBox();
            AccountType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // Two decimal places and a range of -100,000,000 to 9,999,999,999. A stored balance
            // outside this range makes the Value assignment in LoadProductData throw.
            Balance = new NumericUpDown {DecimalPlaces=2, Minimum = -100000000, Maximum = 9999999999 };
            // The custom format matches the one BtnSave_Click formats and parses with. ShowUpDown
            // replaces the drop-down calendar with spin buttons for each date and time part.
            datePicker = new DateTimePicker
            {
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd/MM/yyyy HH:mm:ss",
                ShowUpDown = true,
                Width = 250
            };




            // Add controls to table
            
            AddFormControl("Account Name", AccountName1);
            AddFormControl("Account Type", AccountType);
            AddFormControl("Balance", Balance);
            AddFormControl("Last Updated", datePicker);

            // Save and Cancel
            var btnSave = new Button
            {
                Text = "Save",
                Width = 120,
                Height = 35,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular)
            };
            btnSave.FlatAppearance.BorderSize = 0;
            btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;
            var btnCancel = new Button
            {
                Text = "Close",
                Width = 120,
                Height = 35,
                BackColor = Color.Firebrick,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular)
            };
            btnCancel.FlatAppearance.BorderSize = 0;
            btnCancel.FlatAppearance.MouseOverBackColor = Color.IndianRed;
            btnCancel.Click += (s, e) => this.Close();

            var buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                Margin = new Padding(10)
            };
            buttonPanel.Controls.Add(btnSave);
            buttonPanel.Controls.Add(btnCancel);

            // After the four AddFormControl calls RowCount is 4, so the empty spacer label and the
            // button panel share row 4 below the last field.
            table.Controls.Add(new Label(), 0, table.RowCount);
            table.Controls.Add(buttonPanel, 1, table.RowCount);

            btnSave.Click += BtnSave_Click;

            void AddFormControl(string labelText, Control control)
            {
                // Takes the current count as this row's index and then grows the count by one, so
                // the first call gets row 0 and the fourth gets row 3.
                int row = table.RowCount++;
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                Label lbl = new Label
                {
                    Text = labelText,
                    AutoSize = true,
                    Anchor = AnchorStyles.Right,
                    Margin = new Padding(5),
                    Font = new Font("Segoe UI", 9, FontStyle.Bold),
                    ForeColor = Color.FromArgb(33, 37, 41)
                };

                control.Width = 250;
                control.Margin = new Padding(5);
                control.Anchor = AnchorStyles.Left;

                table.Controls.Add(lbl, 0, row);
                table.Controls.Add(control, 1, row);
            }
        }

        private void LoadAccountsAdd()
        {
            string path = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={path}"))
            {
                conn.Open();
                // Six groups are left out of the list offered for new accounts, so a new account
                // can only be given one of the remaining groups. The results come back sorted by
                // group name.
                var cmd = new SQLiteCommand("SELECT account_group FROM account_type where account_group != 'Cash-in-Hand' and account_group!='Current Assets' and account_group!='Current Liabilities' and account_group!='ServiceIncome' and account_group!='Purchase Accounts' and account_group!='Sales Accounts' ORDER BY account_group ASC", conn);
                var reader = cmd.ExecuteReader();
                var units = new List<string>();
                while (reader.Read())
                {
                    units.Add(reader["account_group"].ToString());
                }
                // Binding a non-empty list selects its first entry, so SelectedItem has a value as
                // soon as at least one group exists.
                AccountType.DataSource = units;
            }
        }
        private void LoadAccountsEdit()
        {
            string path = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={path}"))
            {
                conn.Open();
                // Unlike the add list, every group is returned, so the type stored on an existing
                // account is present among the choices.
                var cmd = new SQLiteCommand("SELECT account_group FROM account_type   ORDER BY account_group ASC", conn);
                var reader = cmd.ExecuteReader();
                var units = new List<string>();
                while (reader.Read())
                {
                    units.Add(reader["account_group"].ToString());
                }
                AccountType.DataSource = units;
            }
        }

        private void LoadProductData()
        {
            // Accounts whose names exactly match one of these strings (case-sensitive) have their
            // name and type locked. Their balance and date stay editable.
            var sysaccounts = new List<string> { "Cash", "Purchase", "Sales", "Service Account","GST Payable Account" ,"TDS Payable Account", "TDS Receivable Account"};
            string path = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={path}"))
            {
                conn.Open();
                // The row is matched on both id and company, so an id belonging to another company
                // loads nothing and the controls keep their defaults.
                using (var cmd = new SQLiteCommand("SELECT  * FROM financial_accounts  WHERE account_id = @id and companyid=@comp", conn))
                {
                    cmd.Parameters.AddWithValue("@id", Accountid);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AccountName1.Text = reader["account_name"].ToString();
                            
                            AccountType.SelectedItem = reader["account_type"].ToString();
                            Balance.Value = Convert.ToDecimal(reader["balance"]);
                            
                            // The column is read as a 64-bit integer, the same form BtnSave_Click
                            // writes through DateTimeConverter.ToUnixMilliseconds.
                            long unixTime = Convert.ToInt64(reader["last_updated"]);
                            DateTime dt = DateTimeConverter.FromUnixMilliseconds(unixTime);
                            datePicker.Value = dt;
                            if (sysaccounts.Contains(AccountName1.Text))
                            {
                                AccountName1.Enabled = false;
                                AccountType.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            string name = AccountName1.Text.Trim();
           
            string type = AccountType.SelectedItem.ToString();
            decimal balance = Balance.Value;
            // Formatting to whole seconds and parsing the string back drops sub-second parts. For
            // example, a picker value of 14:05:30.750 is stored as 14:05:30.000 in milliseconds.
            string datTimeStr = datePicker.Value.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(datTimeStr))
            {
                datTimeStr = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            }
            // Convert the string date to Unix milliseconds
            long lastupdate_ = DateTimeConverter.ToUnixMilliseconds(DateTime.ParseExact(datTimeStr, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

            // The name is trimmed first, so a name of only spaces is rejected. In that case
            // nothing is written and the dialog stays open.
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show("Account Name  is required.");
                return;
            }

            string path = models.GetDBpath();
            using (var conn = new SQLiteConnection($"Data Source={path}"))
            {
                conn.Open();
                SQLiteCommand cmd;
                // A null id inserts a new row tagged with the current company and login. Otherwise
                // the existing row is updated only if it belongs to the current company.
                if (Accountid == null)
                {
                    cmd = new SQLiteCommand("INSERT INTO financial_accounts (account_name,account_type,balance,last_updated,companyid,loginid) VALUES (@1,@2,@3,@4,@5,@6)", conn);
                }
                else
                {
                    cmd = new SQLiteCommand("UPDATE financial_accounts SET account_name = @1,account_type=@2,balance=@3,last_updated=@4  WHERE account_id = @id and companyid=@comp", conn);
                    cmd.Parameters.AddWithValue("@id", Accountid);
                    cmd.Parameters.AddWithValue("@comp", CompanyID);
                }
                cmd.Parameters.AddWithValue("@1", name);
                cmd.Parameters.AddWithValue("@2", type);
                cmd.Parameters.AddWithValue("@3", balance);
                cmd.Parameters.AddWithValue("@4", lastupdate_);
                cmd.Parameters.AddWithValue("@5", CompanyID);
                cmd.Parameters.AddWithValue("@6", LoginID);
                cmd.ExecuteNonQuery();
            }

            // OK tells the caller that a row was written. The Close button exits without setting
            // this result.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// Standard disposal of the designer container. Controls added in InitializeUI belong to
        /// the form's Controls collection and are disposed by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the component container that Dispose relies on. The size and text set here are
        /// overwritten by InitializeUI, which runs right after.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "AddEditAccountForm";
        }


    }
}
