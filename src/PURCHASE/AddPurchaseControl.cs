/*
 * Provides the purchase invoice screen by handing `PurchaseKind` to the shared `InvoiceControl`.
 * The kind class maps that control to the `purchase` and `purchase_item` tables. It supplies
 * column names, the stock and party signs, the GST rate type and the account groups a supplier may
 * come from. It opens the purchase line dialog for each line and rebuilds a saved invoice's header
 * and lines for editing.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.purchases
{
    // Purchase invoice: `purchase` + `purchase_item`; stock comes in.
    public class AddPurchaseControl : InvoiceControl
    {
        public AddPurchaseControl(Panel parentPanel, Action onClose) : base(new PurchaseKind(), parentPanel, onClose, null) { }
        public AddPurchaseControl(Panel parentPanel, Action onClose, int? id) : base(new PurchaseKind(), parentPanel, onClose, id) { }
    }

    public class PurchaseKind : InvoiceKind
    {
        public override string Title => "Purchase";
        public override string Table => "purchase";
        public override string IdColumn => "purchase_id";
        public override string DateColumn => "purchase_date";
        public override string ReferenceColumn => "invoice_no";
        public override string ReferenceLabel => "Supplier bill no";
        public override string ItemTable => "purchase_item";
        public override string ItemIdColumn => "purchase_item_id";
        public override string ItemParentColumn => "purchase_id";
        public override string PriceColumn => "cost_price";
        public override string TaxableColumn => "TotalPrice";
        public override int StockSign => 1;
        public override string BatchType => "Purchase";
        /// <summary>
        /// The purchase return kind uses the opposite stock and party signs, so a return undoes the
        /// effect of a purchase.
        /// </summary>
        public override int PartySign => -1;
        public override string SystemAccount => "Purchase";
        public override string GstRateType => "Purchase";
        /// <summary>
        /// Cash and bank accounts are listed with suppliers so a purchase can also be made against
        /// them directly.
        /// </summary>
        public override string[] PartyGroups => new[] { "Sundry Creditors(Suppliers)", "Cash-in-Hand", "Bank Accounts" };

        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            // A null line opens the dialog for a new item; for an existing line the dialog is
            // given its current batch.
            using (var form = new AddEditPurchaseItemForm(line == null ? null : ToItem<PurchaseItem>(line), line?.Batch, billType) { BillType = billType })
            {
                // Returning null on cancel tells the caller to leave the line list unchanged.
                if (form.ShowDialog() != DialogResult.OK) return null;
                var result = FromItem(form.PurchaseItem);
                // The batch chosen in the dialog travels with the line because it is not part of
                // the converted item.
                result.Batch = form.BatchStock;
                return result;
            }
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var p = m.GetPurchasesById(id, companyId, conn);
            // A (null, null) pair means the purchase does not exist for this company.
            if (p == null) return (null, null);
            var header = new InvoiceHeader { AccountId = p.account_id, Date = p.purchase_date, SerialNumber = p.serialnumber, Mode = p.mode, InvoiceType = p.Invoice_type, SupplyType = p.Supply_Type, ReverseCharge = p.Reverse_charge, Note = p.detail, Reference = p.invoice_no };
            return (header, Lines(conn, companyId, m.GetPurchaseItemsByPurchaseId(id, companyId, conn)));
        }
    }
}
