/*
 * Turns a click on a grid's edit button into an editor for that row's transaction, chosen by its
 * T_type column: a sales, sales-return or purchase-return control. The editor replaces everything
 * in the shared _parentPanel and gets the row's ID plus a callback. When invoked, that callback
 * clears the panel and adds a new ReturnGSTControl. The grid's last row is treated as a totals
 * row: its edit button is shown blank and clicks on it are ignored.
 */
using System;
using System.Windows.Forms;

namespace Velnerio.gst
{
    public partial class ReturnGSTControl : UserControl
    {
        private void DgvProducts_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative RowIndex is the header row. The last row is the totals row, so neither
            // can open an editor.
            if (e.RowIndex < 0 || e.RowIndex == dgvProducts.Rows.Count - 1)
                return;

            // Only button-column clicks go on; clicks in other cells do nothing.
            if (dgvProducts.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
            {
                var row = dgvProducts.Rows[e.RowIndex];
                // The cast assumes the grid is bound to DataRowView items that carry ID and T_type
                // columns.
                int id = Convert.ToInt32(((System.Data.DataRowView)row.DataBoundItem)["ID"]);
                string tType = Convert.ToString(((System.Data.DataRowView)row.DataBoundItem)["T_type"]);

                if (dgvProducts.Columns[e.ColumnIndex].Name == "editBtn")
                {
                    // Only "Sales", "SR" and "PR" open an editor; any other T_type leaves the
                    // panel as it is.
                    if (tType == "Sales")
                    {
                        // The callback builds a new ReturnGSTControl rather than reusing this
                        // instance.
                        Velnerio.Sales.AddSalesControl addSalesControl = new Velnerio.Sales.AddSalesControl(_parentPanel, () =>
                        {
                            _parentPanel.Controls.Clear();
                            ReturnGSTControl salesInvControl = new ReturnGSTControl(_parentPanel);
                            salesInvControl.Dock = DockStyle.Fill;
                            _parentPanel.Controls.Add(salesInvControl);
                        }, id);
                        addSalesControl.Dock = DockStyle.Fill;
                        // Clearing first leaves the editor as the panel's only child.
                        _parentPanel.Controls.Clear();
                        _parentPanel.Controls.Add(addSalesControl);
                    }
                    if (tType == "SR")
                    {
                        Velnerio.returns.AddSalesReturnControl addSalesReturnControl = new Velnerio.returns.AddSalesReturnControl(_parentPanel, () =>
                        {
                            _parentPanel.Controls.Clear();
                            ReturnGSTControl salesInvControl = new ReturnGSTControl(_parentPanel);
                            salesInvControl.Dock = DockStyle.Fill;
                            _parentPanel.Controls.Add(salesInvControl);
                        }, id);
                        addSalesReturnControl.Dock = DockStyle.Fill;
                        _parentPanel.Controls.Clear();
                        _parentPanel.Controls.Add(addSalesReturnControl);
                    }
                    if (tType == "PR")
                    {
                        Velnerio.returns.AddPurchaseReturnControl addPurchaseReturnControl = new Velnerio.returns.AddPurchaseReturnControl(_parentPanel, () =>
                        {
                            _parentPanel.Controls.Clear();
                            ReturnGSTControl salesInvControl = new ReturnGSTControl(_parentPanel);
                            salesInvControl.Dock = DockStyle.Fill;
                            _parentPanel.Controls.Add(salesInvControl);
                        }, id);
                        addPurchaseReturnControl.Dock = DockStyle.Fill;
                        _parentPanel.Controls.Clear();
                        _parentPanel.Controls.Add(addPurchaseReturnControl);
                    }
                }
            }
        }

        private void dgvProducts_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Hide edit button (empty text) on TOTAL row
            if (e.RowIndex == dgvProducts.Rows.Count - 1 &&
                dgvProducts.Columns[e.ColumnIndex].Name == "editBtn")
            {
                // Setting FormattingApplied to true keeps the grid from formatting this cell
                // further, so the button shows no text.
                e.Value = "";
                e.FormattingApplied = true;
            }
        }
    }
}
