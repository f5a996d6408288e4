/*
 * Builds a maximized reports window with a blue header, a sidebar of report buttons and a content
 * panel that holds one report control at a time, starting with the daily summary. Ctrl key
 * shortcuts open data-entry screens as modal dialogs on top of it. Sidebar clicks clear the panel
 * and choose a control by the button's Tag text, falling back to the daily summary for any text
 * not listed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using Velnerio.data;
using Velnerio.reports;
using Velnerio.Sales;
using Velnerio.User2;
using Guna.UI2.WinForms;
using Microsoft.Web.WebView2.WinForms;
using FontAwesome.Sharp;

namespace Velnerio.reports
{
	public class ReportForm : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pnlContent;
		private WebView2 webView21;

		public ReportForm()
		{
			InitializeComponent();
			this.WindowState = FormWindowState.Maximized;
			// Lets the form see key presses before the focused child control does, so the
			// shortcuts work anywhere in the window.
			this.KeyPreview = true;
			this.KeyDown += Form1_KeyDown;
		}

		private void Form1_KeyDown(object sender, KeyEventArgs e)
		{
			// Declared before the callbacks so each close lambda captures it; it is assigned
			// before ShowDialog, so it is set by the time a callback runs.
			Form addForm = null;

			if (e.Control && e.KeyCode == Keys.P)
			{
				var Purchase = new purchases.AddPurchaseControl(pnlContent, () => { addForm.Close(); });
				addForm = new Form
				{
					Text = "Add Purchase",
					StartPosition = FormStartPosition.CenterScreen,
					WindowState = FormWindowState.Maximized,
					FormBorderStyle = FormBorderStyle.Sizable
				};

				Purchase.Dock = DockStyle.Fill;
				addForm.Controls.Add(Purchase);
				// Blocks until the entry control's callback or the user closes the dialog.
				addForm.ShowDialog();
			}
			else if (e.Control && e.KeyCode == Keys.S)
			{
				var Sales = new AddSalesControl(pnlContent, () => { addForm.Close(); });

				addForm = new Form
				{
					Text = "Add Sales",
					StartPosition = FormStartPosition.CenterScreen,
					WindowState = FormWindowState.Maximized,
					FormBorderStyle = FormBorderStyle.Sizable
				};

				Sales.Dock = DockStyle.Fill;
				addForm.Controls.Add(Sales);
				addForm.ShowDialog();
			}
			else if (e.Control && e.KeyCode == Keys.R)
			{
				var Receipt = new AddReceiptControl(pnlContent, () => { addForm.Close(); });

				addForm = new Form
				{
					Text = "Add Receipt",
					StartPosition = FormStartPosition.CenterScreen,
					WindowState = FormWindowState.Maximized,
					FormBorderStyle = FormBorderStyle.Sizable
				};

				Receipt.Dock = DockStyle.Fill;
				addForm.Controls.Add(Receipt);
				addForm.ShowDialog();
			}
			else if (e.Control && e.KeyCode == Keys.Y)
			{
				var Payment = new purchases.AddPaymentControl(pnlContent, () => { addForm.Close(); });

				addForm = new Form
				{
					Text = "Add Payment",
					StartPosition = FormStartPosition.CenterScreen,
					WindowState = FormWindowState.Maximized,
					FormBorderStyle = FormBorderStyle.Sizable
				};

				Payment.Dock = DockStyle.Fill;
				addForm.Controls.Add(Payment);
				addForm.ShowDialog();
			}
			else if (e.Control && e.KeyCode == Keys.A)
			{
				new AddEditAccountForm().ShowDialog();
			}
			else if (e.Control && e.KeyCode == Keys.D)
			{
				new AddEditProductForm().ShowDialog();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The header row is a fixed 60 pixels and the sidebar a fixed 220 pixels, and the content
		/// panel fills the rest of the window.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(800, 450);
			Text = "ReportForm";

			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 2, ColumnCount = 1 };
			layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 60));
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			this.Controls.Add(layout);

			var pnlheader = new Panel { Dock = DockStyle.Fill, BackColor = Color.FromArgb(0, 123, 255) };
			layout.Controls.Add(pnlheader, 0, 0);

			var lblTitle = new Label
			{
				Text = "Velnerio",
				Font = new Font("Segoe UI", 16, FontStyle.Bold),
				ForeColor = Color.White,
				AutoSize = true,
				Location = new Point(10, 15)
			};
			pnlheader.Controls.Add(lblTitle);

			IconButton btnHome = new()
			{
				Text = "Home",
				Width = 100,
				Height = 27,
				Location = new Point(400, 15),
				BackColor = Color.White,
				ForeColor = Color.Black,
				IconChar = IconChar.Home,
				IconColor = Color.Black,
				IconSize = 24,
				FlatStyle = FlatStyle.Flat,
				TextImageRelation = TextImageRelation.ImageBeforeText
			};

			IconButton btnLogin = new()
			{
				Text = "Login",
				Width = 100,
				Height = 27,
				FlatStyle = FlatStyle.Flat,
				Location = new Point(520, 15),
				BackColor = Color.White,
				ForeColor = Color.Black,
				IconChar = IconChar.SignInAlt,
				IconColor = Color.Black,
				IconSize = 24,
				TextImageRelation = TextImageRelation.ImageBeforeText
			};

			IconButton btnLogout = new()
			{
				Text = "Logout",
				Width = 100,
				Height = 27,
				FlatStyle = FlatStyle.Flat,
				Location = new Point(640, 15),
				BackColor = Color.White,
				ForeColor = Color.Black,
				IconChar = IconChar.SignOutAlt,
				IconColor = Color.Black,
				IconSize = 24,
				TextImageRelation = TextImageRelation.ImageBeforeText
			};

			var lblwelcome = new Label
			{
				Text = $"Welcome, {SessionData.SelectedLoginName}",
				AutoSize = true,
				ForeColor = Color.White,
				Location = new Point(760, 20),
			};

			pnlheader.Controls.Add(btnHome);
			pnlheader.Controls.Add(btnLogin);
			pnlheader.Controls.Add(btnLogout);
			pnlheader.Controls.Add(lblwelcome);

			var subLayout = new TableLayoutPanel
			{
				Dock = DockStyle.Fill,
				ColumnCount = 2,
			};
			subLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
			subLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			layout.Controls.Add(subLayout, 0, 1);


			var pnlSidebar = new Panel
			{
				Dock = DockStyle.Fill,
				BackColor = Color.LightGray
			};
			subLayout.Controls.Add(pnlSidebar, 0, 0);

			var flowSidebar = new System.Windows.Forms.FlowLayoutPanel
			{
				Dock = DockStyle.Fill,
				FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
				WrapContents = false, // must FALSE else horizontal scroll issue  ( can do vertical scroll only)
				AutoScroll = true,
				Padding = new System.Windows.Forms.Padding(0, 10, 0, 0),
				BackColor = Color.Black,
				ForeColor = Color.White
			};
			pnlSidebar.Controls.Add(flowSidebar);
			string[] menuItems = new[]
	{
	"Dashboard", "Daily Summary", "Trial Balance",
	"Profit and Loss", "BalanceSheet", "Account Reports", "Expense Report", "Stock Report", "Stock Movement", "Sales Report", "Purchase Report", "PurchaseReturn Report", "SalesReturn Report", "Service Report" , "TDS Report" , "GST Collection Report", "Expiry Report"
};

			pnlContent = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
			subLayout.Controls.Add(pnlContent, 1, 0);

			// Dynamically create and add buttons to FlowLayoutPanel
			foreach (var item in menuItems)
			{
				var btn = new Button
				{
					Text = item,
					Width = 200,
					Height = 40,
					FlatStyle = FlatStyle.Flat,
					Font = new Font("Segoe UI", 10),
					Tag = item,
					TextAlign = ContentAlignment.MiddleLeft,
					Margin = new Padding(10, 5, 10, 5)
				};

				btn.FlatAppearance.BorderSize = 0;
				btn.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 123, 255);
				btn.Click += (s, e) =>
				{
					pnlContent.Controls.Clear();
					string selected = (string)((Button)s).Tag;

					if (selected == "Dashboard")
					{
						var chart = new FinancialYear();
						chart.Show();
						Close();
					}

					UserControl control = selected switch
					{
						"Profit and Loss" => new ProfitandlossControl(pnlContent),
						"BalanceSheet" => new BalanceSheetControl(pnlContent),
						"Account Reports" => new AccountReportControl(pnlContent),
						"Stock Report" => new StockReportControl(),
						"Stock Movement" => new StockMovementControl(),
						"Daily Summary" => new DailySummaryControl(pnlContent),
						"Sales Report" => new SalesReportControl(),
						"Expense Report" => new ExpenseReportControl(),
						"Purchase Report" => new PurchaseReportControl(),
						"PurchaseReturn Report" => new PurchaseReturnReportControl(),
						"SalesReturn Report" => new SalesReturnReportControl(),
						"Service Report" => new ServiceReportControl(),
						"TDS Report" => new TDSReportControl(),
						"GST Collection Report" => new GSTReportControl(pnlContent),
						"Expiry Report" => new Velnerio.Purchase.ExpiryProControl(),
						"Trial Balance" => new TrialBalanceControl(pnlContent),
						_ => new DailySummaryControl(pnlContent)
					};

					control.Dock = DockStyle.Fill;
					pnlContent.Controls.Add(control);
				};

				flowSidebar.Controls.Add(btn);
			}

			var initialControl = new DailySummaryControl(pnlContent);
			initialControl.Dock = DockStyle.Fill;
			pnlContent.Controls.Add(initialControl);

			// Event Handlers
			btnHome.Click += (s, e) =>
			{
				var chart = new FinancialYear();
				chart.Show();
				this.Close();
			};

			btnLogin.Click += (s, e) =>
			{
				var login = new LoginForm();
				this.Close();
				login.Show();
				AppState.ReturningFromAdmin = false;
			};

			btnLogout.Click += (s, e) =>
			{
				var result = MessageBox.Show("Are you sure you want to logout?", "Confirm Logout",
					MessageBoxButtons.YesNo);

				if (result == DialogResult.Yes)
				{
					Application.Exit();
				}
			};
			btnHome.FlatAppearance.BorderSize = 0;
			btnLogin.FlatAppearance.BorderSize = 0;
			btnLogout.FlatAppearance.BorderSize = 0;

		}


	}
}
