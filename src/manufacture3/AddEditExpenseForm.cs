/*
 * Shows a dialog where the user picks an expense account for the session company and enters a
 * whole-number amount, then returns the choice as a ManufacturingExpense. The constructor builds
 * the layout, fills the account list from SQLite, and prefills values when an existing expense is
 * passed in. On Save, the selected account id is checked, the account name is looked up with a
 * second query, and the form closes with DialogResult OK. RawItem is assigned only on that path;
 * it stays null if the dialog is closed any other way.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;
using System.Drawing;
using System.ComponentModel;

namespace Velnerio.manufacture3
{
    public class AddEditExpenseForm : Form
    {
        private int? rawitemId;
        /// <summary>
        /// Both are filled from SessionData in InitializeUI. That runs before LoadProductData, so
        /// CompanyID already holds a value when it is bound as the query parameter.
        /// </summary>
        private int? CompanyID;
        private int? LoginID;

        public string BillType { get; set; }
        /// <summary>
        /// Built only in BtnSave_Click, just before the form closes with OK.
        /// </summary>
        public data.ManufacturingExpense RawItem { get; private set; }

        private TextBox search;
        private System.Windows.Forms.ComboBox Product;
        private ComboBox Unit;
        private NumericUpDown Amount;
        private TextBox Detail;
        private TextBox batchno;
        private TextBox slotno;
        private DateTimePicker mfgdate;
        private DateTimePicker expirydate;
        
        private List<data.financial_accounts> productList;
        private List<data.unitconversions> unitconversionList;
        string BasicUnit;
        private int SelectedProID;
        decimal costpriceadjusted;
        private bool isDiscountPercentChangedByUser = false;
        private bool isProgrammaticChange = false;
        private bool isFormLoaded = false;
        List<string> Unitnames;
        Button btnSave;
        Button close;
        private data.ManufacturingExpense loadingitem;
        private IContainer components;

        public AddEditExpenseForm(data.ManufacturingExpense salesItem = null)
        {
            // The order of these calls matters. InitializeUI overrides the size and title set
            // here, and LoadProductData binds to the Product combo box that InitializeUI creates.
            this.InitializeComponent();
            this.InitializeUI(salesItem);
            this.LoadProductData();
            if (salesItem != null)
            {
                // The cast value must lie between 0 and 1,000,000, because NumericUpDown throws
                // when Value is set outside Minimum and Maximum.
                this.Amount.Value = (decimal)salesItem.Amount;
                // This works because ValueMember is account_id, so the matching account becomes
                // selected. It must run after LoadProductData has set the DataSource.
                this.Product.SelectedValue = (object)salesItem.ExpenseAccount;
            }
         
        }

        private void InitializeUI(data.ManufacturingExpense salesItem = null)
        {
            this.Text = salesItem == null ? "Add Expenses " : "Edit Expenses";
            this.Width = 850;
            this.Height = 720;
            this.CompanyID = new int?(SessionData.SelectedCompanyId);
            this.LoginID = new int?(SessionData.SelectedLoginId);
            Label label = new Label() { Text = "Expenses Entry", Font = new Font("Segoe UI", 14f, FontStyle.Bold), Height = 50, Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.LightSteelBlue };
            this.Controls.Add((Control)label);
            Panel panel1 = new Panel() { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(20, 20, 20, 20) };
            this.Controls.Add((Control)panel1);
            // Index 0 puts the fill panel at the front of the z-order. Docking then lays it out
            // last, so it takes the space left below the top-docked heading instead of sitting
            // under it.
            this.Controls.SetChildIndex((Control)panel1, 0);
            TableLayoutPanel table = new TableLayoutPanel() { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(10) };
            // The table has two columns and fills them in order. Each call therefore adds one row,
            // with the right-aligned label in the 30% column and the control in the 70% column.
            Action<string, Control> action = (Action<string, Control>)((labelText, control) =>
            {
                System.Windows.Forms.Label label1 = new Label() { Text = labelText, AutoSize = true, Anchor = AnchorStyles.Right, TextAlign = ContentAlignment.MiddleRight, Margin = new Padding(5), Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(33, 37, 41) };
                control.Margin = new Padding(5);
                control.Width = 250;
                table.Controls.Add((Control)label1);
                    table.Controls.Add(control);
            });
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70f));
            panel1.Controls.Add((Control)table);

            this.Product = new ComboBox()
            {
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            action("Expense Name", (Control)Product);
            this.Amount = new NumericUpDown()
            {
                DecimalPlaces = 0,
                Maximum = 1000000M
            };
            // The number entered under the "Quantity" label is stored as the expense Amount.
            // DecimalPlaces 0 limits it to whole numbers.
            action("Quantity", (Control)Amount);
            this.btnSave = new Button()
            {
                Text = "Save",
                Width = 100,
                BackColor = Color.ForestGreen,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat,
                Height = 35
            };
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.FlatAppearance.MouseOverBackColor = Color.SeaGreen;
            this.close = new Button()
            {
                Text = "Close",
                Width = 100,
                BackColor = Color.Firebrick,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                FlatStyle = FlatStyle.Flat,
                Height = 35
            };
            this.close.FlatAppearance.BorderSize = 0;
            this.close.FlatAppearance.MouseOverBackColor = Color.IndianRed;
            FlowLayoutPanel row = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, Margin = new Padding(10) };
            row.Controls.Add((Control)this.btnSave);
            row.Controls.Add((Control)this.close);
            // This empty label fills the left cell, so the button row lands in the right column
            // under the inputs.
            table.Controls.Add((Control)new Label());
            table.Controls.Add((Control)row);
            this.btnSave.Click += new EventHandler(this.BtnSave_Click);
            this.close.Click += new EventHandler(this.Close_Click);
        }

        private void Close_Click(object sender, EventArgs e) => this.Close();

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // The button is disabled so a second click cannot run Save twice. It is turned back on
            // only when validation fails, since on success the form closes.
            this.btnSave.Enabled = false;
            // Convert.ToInt32 returns 0 for a null SelectedValue. An empty account list therefore
            // gives num 0, and the first test shows the message before the null test is ever
            // reached.
            int num = Convert.ToInt32(this.Product.SelectedValue);
            
            if (num == 0 || this.Product.SelectedValue==null)
            {
                MessageBox.Show("Add Item");
                this.btnSave.Enabled = true;
            }
            else
            {
                // ExpenseName is taken from a fresh database lookup rather than from the combo box
                // text. companyid and loginid come straight from SessionData.
                this.RawItem = new data.ManufacturingExpense()
                {
                    ExpenseAccount = Convert.ToInt32(this.Product.SelectedValue),
                    Amount = Amount.Value,
                    companyid = SessionData.SelectedCompanyId,
                    loginid = SessionData.SelectedLoginId,
                    ExpenseName = Getproductname(Convert.ToInt32(this.Product.SelectedValue))                   
                };
                // Setting DialogResult before Close lets a caller using ShowDialog see OK and then
                // read RawItem.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void LoadProductData()
        {
            this.productList = new List<data.financial_accounts>();
            string dbpath = models.GetDBpath();
            // The connection lives only for this using block. The accounts are copied into
            // productList, so the combo box does not depend on the open reader.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbpath))
            {
                connection.Open();
                // Only accounts of the session company with one of the three listed account_type
                // values are offered as expenses.
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM financial_accounts WHERE  companyid=@comp and (account_type ='Direct Expenses' or account_type = 'Expenses Indirect' or account_type='Duties & Taxes')", connection);
                cmd.Parameters.AddWithValue("@comp", (object)this.CompanyID);
                using (SQLiteDataReader sqLiteDataReader = cmd.ExecuteReader())
                {
                    while (sqLiteDataReader.Read())
                        this.productList.Add(new data.financial_accounts()
                        {account_id = Convert.ToInt32(sqLiteDataReader["account_id"]),
                            account_name = sqLiteDataReader["account_name"].ToString(),
                            account_type = sqLiteDataReader["account_type"].ToString(),
                            balance = (decimal)Convert.ToInt32(sqLiteDataReader["balance"]),
                            companyid = Convert.ToInt32(sqLiteDataReader["companyid"]),
                            loginid = Convert.ToInt32(sqLiteDataReader["loginid"])
                        });
                }
            }
            // Items display their DisplayName property, and account_id is the value. That is why
            // SelectedValue yields the id that BtnSave_Click and the constructor use.
            this.Product.DisplayMember = "DisplayName";
            this.Product.ValueMember = "account_id";
            this.Product.DataSource = (object)this.productList;
            if (this.loadingitem != null)
            {
                this.Product.SelectedValue = (object)this.loadingitem.ExpenseAccount;
            }
        }

        /// <summary>
        /// This opens its own connection and asks models for the account by id within the session
        /// company. It returns that account's account_name.
        /// </summary>
        private string Getproductname(int productid)
        {
            models model = new models();
            string dbpath = models.GetDBpath();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbpath))
            {
                connection.Open();
                financial_accounts account = model.getAccountByIdAndCompany(productid, connection, SessionData.SelectedCompanyId);
                return account.account_name;
            }
        }

        /// <summary>
        /// This disposes the designer container along with the form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// These designer defaults are set first and then overridden by InitializeUI, which sets
        /// the final title and the 850 by 720 size.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Text = "AddEditExpenseForm";
        }
    }
}
