/*
 * The main window after login. It makes sure the session company has a financial year covering
 * today, lists its years newest first, and writes the chosen year's id into SessionData. The
 * window shows the dashboard in a scrolling panel. Its top bar has Admin and Reports buttons that
 * open those windows and close this one. A FormClosed handler ends the application once no visible
 * form remains.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio
{
    // The home window after login: the company's financial year chosen into the session, the dashboard,
    // and the way to the Admin and Reports windows.
    public class FinancialYear : Form
    {
        private ComboBox cmbYear;
        private Panel pnlContent;
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FinancialYear()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this title replaces the one set there.
            this.Text = "VelneRio - " + SessionData.SelectedCompanyName;
            this.WindowState = FormWindowState.Maximized;
            this.StartPosition = FormStartPosition.CenterScreen;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 45, BackColor = Color.FromArgb(33, 37, 41), Padding = new Padding(8) };
            top.Controls.Add(new Label { Text = SessionData.SelectedCompanyName + "   Financial year:", ForeColor = Color.White, AutoSize = true, Margin = new Padding(5, 8, 5, 0) });
            cmbYear = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160, DisplayMember = "Label", ValueMember = "financial_year_id" };
            top.Controls.Add(cmbYear);
            // Each button holds a factory, so its window is only created when the button is
            // clicked.
            foreach (var (text, open) in new (string, Func<Form>)[] { ("Admin", () => new Form1()), ("Reports", () => new reports.ReportForm()) })
            {
                var button = new Button { Text = text, Width = 100, Height = 28, BackColor = Color.White, FlatStyle = FlatStyle.Flat, Margin = new Padding(15, 0, 0, 0) };
                // Show comes before Close so the FormClosed check below still finds a visible form
                // and does not exit.
                button.Click += (s, e) => { open().Show(); this.Close(); };
                top.Controls.Add(button);
            }
            pnlContent = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            // The fill panel is added before the top bar, so the bar docks first and the panel
            // fills the rest.
            Controls.Add(pnlContent);
            Controls.Add(top);

            // Opens its own connection from models.GetDBpath rather than through DbHelper.
            using (var conn = new SQLiteConnection($"Data Source={models.GetDBpath()}"))
            {
                conn.Open();
                var today = DateOnly.FromDateTime(DateTime.Today);
                // A new financial year begins on 1 April: the company gets it on its first login of the year
                if (!new models().FinancialYearsList(conn, SessionData.SelectedCompanyId).Any(y => y.start_date <= today && today <= y.end_time))
                    models.AddFinancialYear(conn, SessionData.SelectedCompanyId, SessionData.SelectedLoginId, DateTime.Today);
                // The list is read again so that it includes any year just added. It is sorted
                // newest first.
                var years = new models().FinancialYearsList(conn, SessionData.SelectedCompanyId).OrderByDescending(y => y.start_date).ToList();
                cmbYear.DataSource = years;
                // If no year covers today, it falls back to the newest. With no years at all, the
                // session's year id is left unchanged.
                var current = years.FirstOrDefault(y => y.start_date <= today && today <= y.end_time) ?? years.FirstOrDefault();
                if (current != null)
                {
                    cmbYear.SelectedItem = current;
                    SessionData.SelectedFinancialYearId = current.financial_year_id;
                }
            }
            pnlContent.Controls.Add(new DashboardControl(pnlContent) { Dock = DockStyle.Fill });
            // Attached after the initial selection, so binding the list does not run it.
            cmbYear.SelectedIndexChanged += (s, e) =>
            {
                if (cmbYear.SelectedItem is financial_year year)
                    SessionData.SelectedFinancialYearId = year.financial_year_id;
            };
            // Exits when no forms remain, or when all remaining forms are hidden. Closing this
            // window while another visible window is open leaves the application running.
            this.FormClosed += (s, e) => { if (Application.OpenForms.Count == 0 || Application.OpenForms.Cast<Form>().All(f => !f.Visible)) Application.Exit(); };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup. The constructor then overrides the title and maximizes the window.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1200, 750);
            this.Text = "FinancialYear";
        }
    }
}
