/*
 * Provides the purchase order screen by handing `PurchaseOrderKind` to the shared
 * `InvoiceControl`. The kind maps it to the `purchaseorder` and `purchaseorderitems` tables. It
 * edits lines through the order item dialog and rebuilds a saved order from its row and items.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.purchases
{
    // Purchase order: `purchaseorder` + `purchaseorderitems`, lines through AddPurchaseOrderItemForm.
    public class AddPurchaseOrderControl : InvoiceControl
    {
        /// <summary>
        /// Leaving id at null opens an empty order; a value opens that saved order for editing.
        /// </summary>
        public AddPurchaseOrderControl(Panel parentPanel, Action onClose, int? id = null) : base(new PurchaseOrderKind(), parentPanel, onClose, id) { }
    }

    public class PurchaseOrderKind : OrderKind
    {
        public override string Title => "Purchase Order";
        public override string Table => "purchaseorder";
        public override string DateColumn => "OrderDate";
        public override string AmountColumn => "Amount";
        public override string ItemTable => "purchaseorderitems";
        public override string ItemParentColumn => "PurchaseOrderId";
        public override string PriceColumn => "cost_price";
        public override string TaxableColumn => "TotalPrice";
        public override string BatchType => "PurchaseOrder";
        public override string[] PartyGroups => new[] { "Sundry Creditors(Suppliers)", "Cash-in-Hand", "Bank Accounts" };

        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            // Unlike purchase lines, no batch is attached to the result, because the order dialog
            // returns only the item.
            using (var form = new AddPurchaseOrderItemForm(line == null ? null : ToItem<PurchaseOrderItem>(line), billType) { BillType = billType })
                return form.ShowDialog() == DialogResult.OK ? FromItem(form.SalesItem) : null;
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var o = m.GetPurchaseOrderById(id, companyId, conn);
            // The order number, date and notes fill the shared header through `Header`; a missing
            // order gives (null, null).
            return o == null ? (null, null) : (Header(o.account_id, o.OrderDate, o.OrderNumber, o.Notes), Lines(conn, companyId, m.GetPurchaseOrderItems(id, companyId, conn)));
        }
    }
}
