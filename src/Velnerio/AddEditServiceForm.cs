using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio
{
    // Adds and edits a service item (a row of `suppliers`), as ServiceControl lists them.
    public class AddEditServiceForm : Form
    {
        private readonly int? serviceId;
        private int? CompanyID;
        private int? LoginID;

        private TextBox txtName, txtHsn, txtDescription, txtPrice, txtGst, txtCess, txtCategory;
        private ComboBox cmbUnit;

        public AddEditServiceForm() : this(null) { }

        public AddEditServiceForm(int? id)
        {
            serviceId = id;
            InitializeComponent();
            InitializeUI();
            if (serviceId != null)
                LoadServiceData();
        }

        private void InitializeUI()
        {
            this.Text = serviceId == null ? "Add Service" : "Edit Service";
            this.Width = 500;
            this.Height = 480;
            CompanyID = SessionData.SelectedCompanyId;
            LoginID = SessionData.SelectedLoginId;

            var table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(20), AutoScroll = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300));
            Controls.Add(table);
            Controls.Add(new Label
            {
                Text = this.Text,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Dock = DockStyle.Top,
                Height = 50,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            });

            void AddField(string labelText, Control control)
            {
                int row = table.RowCount++;
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                table.Controls.Add(new Label { Text = labelText, Anchor = AnchorStyles.Right, AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold) }, 0, row);
                control.Width = 250;
                control.Margin = new Padding(5);
                table.Controls.Add(control, 1, row);
            }

            txtName = new TextBox();
            txtHsn = new TextBox();
            txtDescription = new TextBox();
            txtPrice = new TextBox { Text = "0" };
            cmbUnit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown };
            txtGst = new TextBox { Text = "0" };
            txtCess = new TextBox { Text = "0" };
            txtCategory = new TextBox();
            AddField("Service Name", txtName);
            AddField("SAC / HSN Code", txtHsn);
            AddField("Description", txtDescription);
            AddField("Price", txtPrice);
            AddField("Unit", cmbUnit);
            AddField("GST %", txtGst);
            AddField("Cess %", txtCess);
            AddField("Category", txtCategory);

            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                var cmd = new SQLiteCommand("SELECT name FROM units WHERE companyid = @comp", conn);
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read()) cmbUnit.Items.Add(reader["name"].ToString());
            }

            var btnSave = new Button { Text = "Save", Width = 120, Height = 35, BackColor = Color.ForestGreen, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            var btnClose = new Button { Text = "Close", Width = 120, Height = 35, BackColor = Color.Firebrick, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            btnSave.Click += BtnSave_Click;
            btnClose.Click += (s, e) => this.Close();
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(btnSave);
            buttons.Controls.Add(btnClose);
            table.Controls.Add(buttons, 1, table.RowCount);
        }

        private void LoadServiceData()
        {
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                var service = new models().GetSupplierById(serviceId.Value, CompanyID ?? 1, conn);
                if (service == null) return;
                txtName.Text = service.service_name;
                txtHsn.Text = service.HSNcode;
                txtDescription.Text = service.Description;
                txtPrice.Text = service.cost_price.ToString();
                cmbUnit.Text = service.Unit;
                txtGst.Text = service.gst.ToString();
                txtCess.Text = service.cess.ToString();
                txtCategory.Text = service.category;
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show("Service name is required.");
                return;
            }
            if (!decimal.TryParse(txtPrice.Text, out decimal price) || !decimal.TryParse(txtGst.Text, out decimal gst) || !decimal.TryParse(txtCess.Text, out decimal cess))
            {
                MessageBox.Show("Price, GST % and Cess % must be numbers.");
                return;
            }
            using (var conn = new SQLiteConnection("Data Source=" + models.GetDBpath()))
            {
                conn.Open();
                SQLiteCommand cmd;
                if (serviceId == null)
                    cmd = new SQLiteCommand(@"INSERT INTO suppliers (service_name, HSNcode, Description, cost_price, Unit, gst, category, companyid, loginid, cess)
                        VALUES (@name, @hsn, @desc, @price, @unit, @gst, @cat, @comp, @login, @cess)", conn);
                else
                {
                    cmd = new SQLiteCommand(@"UPDATE suppliers SET service_name = @name, HSNcode = @hsn, Description = @desc, cost_price = @price,
                        Unit = @unit, gst = @gst, category = @cat, cess = @cess WHERE supplier_id = @id AND companyid = @comp", conn);
                    cmd.Parameters.AddWithValue("@id", serviceId);
                }
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@hsn", txtHsn.Text.Trim());
                cmd.Parameters.AddWithValue("@desc", txtDescription.Text.Trim());
                cmd.Parameters.AddWithValue("@price", price);
                cmd.Parameters.AddWithValue("@unit", cmbUnit.Text.Trim());
                cmd.Parameters.AddWithValue("@gst", gst);
                cmd.Parameters.AddWithValue("@cat", txtCategory.Text.Trim());
                cmd.Parameters.AddWithValue("@comp", CompanyID);
                cmd.Parameters.AddWithValue("@login", LoginID);
                cmd.Parameters.AddWithValue("@cess", cess);
                cmd.ExecuteNonQuery();
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "AddEditServiceForm";
        }
    }
}
