/*
 * Builds an admin window entirely in code: a blue header with navigation buttons, a left menu
 * column and a white content panel that holds one user control at a time. Each menu button keeps
 * its caption in Tag. Its click handler clears the content panel, maps that caption to a new
 * control and docks it to fill the panel. Ctrl shortcuts open purchase, sales, receipt, payment,
 * account and product entry screens as modal dialogs.
 */
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System;
using Velnerio.Services;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using Velnerio.data;
using Velnerio.Sales;
using Velnerio.gst;
using Velnerio.purchases;
using Velnerio.User2;
namespace Velnerio
{
    using User2;
    public class Form1 : Form
    {
        private WebView2 webView21;
        private System.ComponentModel.IContainer components;
        private Button button1;
        private DataGridView dataGridView1;
        public Form1()
        {
            InitializeComponent();
            this.WindowState = FormWindowState.Maximized;
            // KeyPreview lets the form see keystrokes before the focused child control does, so
            // the Ctrl shortcuts work whichever control has focus.
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(Form1_KeyDown);

        }
        private void Form1_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Shared content host: created in InitializeComponent, refilled on every menu click and
        /// passed to the entry controls that the shortcuts open.
        /// </summary>
        private Panel pnlContent;
        /// <summary>
        /// Fills a new DataTable with every row of the owner information table and binds it to the
        /// grid; any failure is shown in a message box instead of propagating.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                string query = "SELECT * FROM ownerinformation";



                using (SQLiteConnection conn = DbHelper.GetConnection())
                {

                    DataTable dt = new DataTable();

                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }
                    }

                    dataGridView1.DataSource = dt;

                }

            }

            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// The welcome text reads the session login name only once, here, so that name must be set
        /// before the form is constructed. Menu captions also serve as the switch keys, so renaming
        /// an entry means changing its case too. An unmatched caption falls back to the products
        /// control, which is also the control shown at startup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "Admin";
            TableLayoutPanel layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 2,
                ColumnCount = 1
            };
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 60));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.Controls.Add(layout);
            Panel top = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(0, 123, 255)
            };
            layout.Controls.Add(top, 0, 0);

            // Title Label
            Label lblTitle = new Label
            {
                Text = "Velnerio",
                Font = new Font("Segoe UI", 16, FontStyle.Bold),
                ForeColor = Color.White,
                AutoSize = true,
                Location = new Point(10, 15)
            };
            top.Controls.Add(lblTitle);

            // Home Button
            var btnHome = new FontAwesome.Sharp.IconButton
            {
                Text = "Home",
                Width = 100,
                Height = 27,
                Location = new Point(400, 15),
                BackColor = Color.White,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                IconChar = FontAwesome.Sharp.IconChar.Home,
                IconColor = Color.Black,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };

            // Login Button
            var btnLogin = new FontAwesome.Sharp.IconButton
            {
                Text = "Login",
                Width = 100,
                Height = 27,
                Location = new Point(520, 15),
                BackColor = Color.White,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                IconChar = FontAwesome.Sharp.IconChar.ArrowRightToBracket,
                IconColor = Color.Black,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };

            // Logout Button
            var btnLogout = new FontAwesome.Sharp.IconButton
            {
                Text = "Logout",
                Width = 100,
                Height = 27,
                Location = new Point(640, 15),
                BackColor = Color.White,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                IconChar = FontAwesome.Sharp.IconChar.ArrowRightFromBracket,
                IconColor = Color.Black,
                IconSize = 24,
                TextImageRelation = TextImageRelation.ImageBeforeText
            };


            // Welcome Label
            Label lblWelcome = new Label
            {
                Text = "Welcome, " + SessionData.SelectedLoginName,
                AutoSize = true,
                ForeColor = Color.White,
                Location = new Point(760, 20)
            };

            // Add controls to top panel
            top.Controls.Add(btnHome);
            top.Controls.Add(btnLogin);
            top.Controls.Add(btnLogout);
            top.Controls.Add(lblWelcome);
            // Main layout: side menu + content
            TableLayoutPanel mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2
            };
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
            mainLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.Controls.Add(mainLayout, 0, 1);
            // Left menu panel
            Panel leftPanel = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.LightGray
            };
            mainLayout.Controls.Add(leftPanel, 0, 0);
            // Right content panel
            pnlContent = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.White
            };
            mainLayout.Controls.Add(pnlContent, 1, 0);
            FlowLayoutPanel flpButtons = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(0, 10, 0, 0),
                BackColor = Color.Black,
                ForeColor = Color.White
            };
            leftPanel.Controls.Add(flpButtons);
            string[] menuItems = {
    "Dashboard", "Company", "Products", "Accounts", "AccountDetails", "Financial Years",
    "Units", "UnitConversion", "Services",
    "Category",
    "GSTR1-Goods", "GSTR1-Services", "Bank Statement", "Bank Reconciliation", "Delete Statement","Add-Signatures",
    "CentralExcise Return", "DatabaseBackup", "Manufacture", "TDS"
};

            foreach (string item in menuItems)
            {
                Button btn = new Button
                {
                    Text = item,
                    Width = 200,
                    Height = 40,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("Segoe UI", 10, FontStyle.Regular),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Margin = new Padding(10, 5, 10, 5),
                    Tag = item // store name to retrieve inside
                };

                btn.FlatAppearance.BorderSize = 0;
                btn.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 123, 255);

                btn.Click += (s, e) =>
                {
                    pnlContent.Controls.Clear(); // Remove any previous content

                    var btnClicked = ((Button)s).Tag.ToString();

                    if (btnClicked == "Dashboard")
                    {
                        FinancialYear fy = new FinancialYear();
                        fy.Show();
                        this.Close();
                    }
                    if (btnClicked == "DatabaseBackup")
                    {
                        DatabaseUtils.AutoBackupDatabase(models.GetDBpath());
                    }
                    UserControl uc;

                    switch (btnClicked)
                    {
                        case "Company":
                            uc = new CompanyControl();
                            break;
                        case "Products":
                            uc = new ProductControl();
                            break;
                        case "Accounts":
                            uc = new AccountControl();
                            break;
                        case "AccountDetails":
                            uc = new AccountDetailControl();
                            break;
                        case "Units":
                            uc = new UnitsControl();
                            break;
                        case "UnitConversion":
                            uc = new UnitConversionControl();
                            break;
                        case "Services":
                            uc = new ServiceControl();
                            break;
                        case "Category":
                            uc = new CategoryControl();
                            break;
                        case "Financial Years":
                            uc = new FinancialYearsControl();
                            break;
                        case "GSTR1-Goods":
                            uc = new ReturnGSTControl(pnlContent);
                            break;
                        case "GSTR1-Services":
                            uc = new ReturnGST2Control(pnlContent);
                            break;
                        case "Bank Statement":
                            uc = new BankUploadControl(pnlContent);
                            break;
                        case "Bank Reconciliation":
                            uc = new BankReconciliation1(pnlContent);
                            break;
                        case "Delete Statement":
                            uc = new BankReconciliation2Control(pnlContent);
                            break;
                        case "Add-Signatures":
                            uc = new AddSignatureControl();
                            break;
                        case "CentralExcise Return":
                            uc = new CentralExciseControl(pnlContent);
                            break;
                        case "Manufacture":
                            uc = new Velnerio.manufacture3.ManufactureControl(pnlContent);
                            break;
                        case "TDS":
                            uc = new Velnerio.details.TDSControl(pnlContent);
                            break;
                        default:
                            uc = new ProductControl();
                            break;
                    }

                    uc.Dock = DockStyle.Fill;
                    pnlContent.Controls.Add(uc);
                };

                flpButtons.Controls.Add(btn);

            }

            // Initial content (e.g., load Products)
            UserControl ucCompany = new ProductControl();
            ucCompany.Dock = DockStyle.Fill;
            pnlContent.Controls.Add(ucCompany);

            // Home click handler
            btnHome.Click += (s, e) =>
            {
                FinancialYear fy = new FinancialYear();
                fy.Show();
                this.Close();
            };

            btnLogin.Click += (s, e) =>
            {
                var lLogin = new User2.LoginForm();
                this.Close();
                lLogin.Show();
                AppState.ReturningFromAdmin = false;
            };


            btnLogout.Click += (s, e) =>
            {
                var confirm = MessageBox.Show("Are you sure you want to logout?", "Confirm Logout", MessageBoxButtons.YesNo);
                if (confirm == DialogResult.Yes)
                {
                    Application.Exit(); // fully closes app and background process
                }
            };
            btnHome.FlatAppearance.BorderSize = 0;
            btnLogin.FlatAppearance.BorderSize = 0;
            btnLogout.FlatAppearance.BorderSize = 0;
        }
        private void Form1_KeyDown(object? sender, KeyEventArgs e)
        {
            // Each close callback captures this variable, and it is assigned the host form before
            // ShowDialog, so the callback finds a non-null form when it runs.
            Form parentForm = null;


            if (e.Control && e.KeyCode == Keys.P)
            {
                AddPurchaseControl uc = new AddPurchaseControl(pnlContent, () => parentForm.Close());

                Form form = new Form
                {
                    Text = "Add Purchase",
                    StartPosition = FormStartPosition.CenterParent,
                    WindowState = FormWindowState.Maximized,
                    FormBorderStyle = FormBorderStyle.Sizable
                };
                parentForm = form;

                uc.Dock = DockStyle.Fill;
                parentForm.Controls.Add(uc);

                // ShowDialog blocks until the host closes; the return then skips the remaining
                // shortcut checks.
                form.ShowDialog();
                return;
            }
            if (e.Control && e.KeyCode == Keys.S)
            {
                var uc = new AddSalesControl(pnlContent, () => parentForm.Close());

                Form form = new Form
                {
                    Text = "Add Sales",
                    StartPosition = FormStartPosition.CenterParent,
                    WindowState = FormWindowState.Maximized,
                    FormBorderStyle = FormBorderStyle.Sizable
                };
                parentForm = form;
                uc.Dock = DockStyle.Fill;
                parentForm.Controls.Add(uc);

                form.ShowDialog();
                return;
            }
            if (e.Control && e.KeyCode == Keys.R)
            {
                AddReceiptControl uc1 = new AddReceiptControl(pnlContent, () => parentForm.Close());
                Form form = new Form
                {
                    Text = "Add Receipt",
                    StartPosition = FormStartPosition.CenterParent,
                    WindowState = FormWindowState.Maximized,
                    FormBorderStyle = FormBorderStyle.Sizable
                };
                parentForm = form;
                uc1.Dock = DockStyle.Fill;
                parentForm.Controls.Add(uc1);

                form.ShowDialog();
                return;
            }
            if (e.Control && e.KeyCode == Keys.Y)
            {
                AddPaymentControl uc1 = new AddPaymentControl(pnlContent, () => parentForm.Close());

                Form form = new Form
                {
                    Text = "Add Payment",
                    StartPosition = FormStartPosition.CenterParent,
                    WindowState = FormWindowState.Maximized,
                    FormBorderStyle = FormBorderStyle.Sizable
                };
                parentForm = form;
                uc1.Dock = DockStyle.Fill;
                parentForm.Controls.Add(uc1);

                form.ShowDialog();
                return;
            }
            // Unlike the entry controls above, these forms are opened without the content panel or
            // a close callback.
            if (e.Control && e.KeyCode == Keys.A)
            {
                Form form = new AddEditAccountForm();
                form.ShowDialog();
                return;
            }
            if (e.Control && e.KeyCode == Keys.D)
            {
                Form form = new AddEditProductForm(null);
                form.ShowDialog();
                return;
            }
        }
    }
}
