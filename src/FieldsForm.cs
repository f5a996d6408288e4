/*
 * Base dialog for the add/edit forms. A subclass constructor calls AddField, AddText or AddChoice
 * once per row in display order, then AddButtons, so the buttons take the row after the last
 * field. The Save click calls the subclass's Save. A non-null message is shown and the dialog
 * stays open. Null sets DialogResult to OK and then runs Saved.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio
{
    // What the add/edit dialogs share: a title, a label beside each field, Save and Close.
    // Save runs the dialog's own Save, which returns why it refused (shown to the user) or null.
    public abstract class FieldsForm : Form
    {
        /// <summary>
        /// Two fixed columns: labels at 150 and inputs at 300. Rows are added one per field.
        /// </summary>
        private readonly TableLayoutPanel table;
        /// <summary>
        /// Read from the session once, when the dialog is created. Later changes to the session do
        /// not reach an open dialog.
        /// </summary>
        protected int? CompanyID = SessionData.SelectedCompanyId;
        protected int? LoginID = SessionData.SelectedLoginId;
        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

        protected FieldsForm(string title)
        {
            this.Text = title;
            this.Width = 520;
            this.Height = 560;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.AutoScaleMode = AutoScaleMode.Font;
            table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(20), AutoScroll = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300));
            // The fill table is added before the docked title label, so WinForms docks the label
            // at the top first and the table takes the space left.
            Controls.Add(table);
            Controls.Add(new Label
            {
                Text = title,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Dock = DockStyle.Top,
                Height = 50,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.LightSteelBlue
            });
        }

        protected T AddField<T>(string label, T control) where T : Control
        {
            // The post-increment returns the old count as this row's index. For example, the first
            // field goes in row 0 and leaves RowCount at 1.
            int row = table.RowCount++;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = label, Anchor = AnchorStyles.Right, AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold) }, 0, row);
            control.Width = 250;
            control.Margin = new Padding(5);
            table.Controls.Add(control, 1, row);
            return control;
        }

        protected TextBox AddText(string label, string text = "") => AddField(label, new TextBox { Text = text });

        protected ComboBox AddChoice(string label, params string[] items)
        {
            // DropDownList allows only the given items.
            var combo = AddField(label, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            combo.Items.AddRange(items);
            // Pre-selecting the first item means SelectedItem is never null while items exist.
            if (items.Length > 0) combo.SelectedIndex = 0;
            return combo;
        }

        // Adds Save and Close below the fields.
        protected void AddButtons()
        {
            var btnSave = new Button { Text = "Save", Width = 120, Height = 35, BackColor = Color.ForestGreen, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            var btnClose = new Button { Text = "Close", Width = 120, Height = 35, BackColor = Color.Firebrick, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            // On refusal, the warning is shown and the entries stay in place for correction.
            btnSave.Click += (s, e) =>
            {
                string message = Save();
                if (message != null)
                {
                    MessageBox.Show(message, "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Set before Saved, so callers that used ShowDialog see OK.
                this.DialogResult = DialogResult.OK;
                Saved();
            };
            btnClose.Click += (s, e) => this.Close();
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(btnSave);
            buttons.Controls.Add(btnClose);
            // Placed in the input column of a new row, so the buttons must be added after the last
            // field.
            table.Controls.Add(buttons, 1, table.RowCount++);
        }

        // Writes the dialog's row; returns why it refused, or null.
        protected abstract string Save();

        // After a good save: the dialog closes.
        protected virtual void Saved() => this.Close();


        /// <summary>
        /// Uses current-culture parsing. Called with no boxes, it returns true because All holds on
        /// an empty sequence.
        /// </summary>
        protected static bool IsDecimal(params TextBox[] boxes) => boxes.All(b => decimal.TryParse(b.Text, out _));

        protected override void Dispose(bool disposing)
        {
            if (disposing) components.Dispose();
            base.Dispose(disposing);
        }
    }
}
