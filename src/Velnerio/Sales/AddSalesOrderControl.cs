/*
 * Sales orders run on the shared InvoiceControl. AddSalesOrderControl only hands it a
 * SalesOrderKind, whose overrides name the tables and columns to use, supply the order-line dialog
 * and load a stored order with its lines.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.Sales
{
    // Sales order: `salesorder` + `salesorderitems`, lines through AddEditSalesOrderItemForm.
    public class AddSalesOrderControl : InvoiceControl
    {
        public AddSalesOrderControl(Panel parentPanel, Action onClose, int? id = null) : base(new SalesOrderKind(), parentPanel, onClose, id) { }
    }

    public class SalesOrderKind : OrderKind
    {
        public override string Title => "Sales Order";
        public override string Table => "salesorder";
        public override string DateColumn => "OrderDate";
        public override string AmountColumn => "Amount";
        public override string ItemTable => "salesorderitems";
        public override string ItemParentColumn => "SalesOrderId";
        public override string PriceColumn => "sale_price";
        public override string TaxableColumn => "subtotal";
        public override string BatchType => "SalesOrder";
        /// <summary>
        /// These are the account groups the order's party may come from.
        /// </summary>
        public override string[] PartyGroups => new[] { "Sundry Debtors(customers)", "Cash-in-Hand", "Bank Accounts" };

        /// <summary>
        /// A null line opens the dialog for a new item; Cancel returns null, and OK converts the
        /// dialog's item back into an InvoiceLine.
        /// </summary>
        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            using (var form = new AddEditSalesOrderItemForm(line == null ? null : ToItem<SalesOrderItem>(line), billType) { BillType = billType })
                return form.ShowDialog() == DialogResult.OK ? FromItem(form.SalesItem) : null;
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var o = m.GetSalesOrderById(id, companyId, conn);
            // An order not found for this company yields (null, null) rather than an empty header.
            return o == null ? (null, null) : (Header(o.account_id, o.OrderDate, o.OrderNumber, o.Notes), Lines(conn, companyId, m.GetSalesOrderItems(id, companyId, conn)));
        }
    }
}
