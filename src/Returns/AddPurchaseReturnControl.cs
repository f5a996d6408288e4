/*
 * Provides the purchase return (debit note) screen by handing `PurchaseReturnKind` to the shared
 * `InvoiceControl`. The kind maps it to the `purchasereturns` and `purchasereturnitems` tables. It
 * sets the opposite stock and party signs from a purchase, stores the note as `reason` and stores
 * a reference to the original bill. Lines are edited through the purchase return dialog, each with
 * its chosen batch. Saved returns are rebuilt from their header row and items.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.returns
{
    // Purchase return (debit note): `purchasereturns` + `purchasereturnitems`; stock goes out.
    public class AddPurchaseReturnControl : InvoiceControl
    {
        public AddPurchaseReturnControl(Panel parentPanel, Action onClose) : base(new PurchaseReturnKind(), parentPanel, onClose, null) { }
        public AddPurchaseReturnControl(Panel parentPanel, Action onClose, int? id) : base(new PurchaseReturnKind(), parentPanel, onClose, id) { }
    }

    public class PurchaseReturnKind : InvoiceKind
    {
        public override string Title => "Purchase Return";
        public override string Table => "purchasereturns";
        public override string IdColumn => "purchase_Rid";
        public override string DateColumn => "Date";
        public override string AmountColumn => "amount";
        public override string NoteColumn => "reason";
        public override string ReferenceColumn => "OriinvoiceID";
        public override string ReferenceLabel => "Original bill";
        public override string ItemTable => "purchasereturnitems";
        public override string ItemIdColumn => "purchase_item_Rid";
        public override string ItemParentColumn => "purchase_Rid";
        public override string PriceColumn => "cost_price";
        public override string TaxableColumn => "TotalPrice";
        /// <summary>
        /// A -1 stock sign removes the returned quantity from stock, the reverse of a purchase's
        /// +1.
        /// </summary>
        public override int StockSign => -1;
        public override string BatchType => "PurchaseReturn";
        /// <summary>
        /// The party sign of 1 reverses the -1 a purchase posts to the supplier.
        /// </summary>
        public override int PartySign => 1;
        /// <summary>
        /// Returns post to the same "Purchase" system account as purchases, with the signs above
        /// deciding the direction.
        /// </summary>
        public override string SystemAccount => "Purchase";
        public override string GstRateType => "PurchaseReturn";
        public override string[] PartyGroups => new[] { "Sundry Creditors(Suppliers)", "Cash-in-Hand", "Bank Accounts" };

        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            // A new line passes a null item, while an edited line passes its item and current
            // batch so the dialog can show them.
            using (var form = new AddEditPurchaseReturnForm(line == null ? null : ToItem<PurchasereturnItem>(line), line?.Batch, billType) { BillType = billType })
            {
                if (form.ShowDialog() != DialogResult.OK) return null;
                var result = FromItem(form.PurchaseItem);
                // The batch from the dialog is copied onto the line so the return can be tied to
                // specific stock.
                result.Batch = form.BatchStock;
                return result;
            }
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var r = m.GetPurchaseReturnById(id, companyId, conn);
            // A missing return for this company gives (null, null) to the caller.
            if (r == null) return (null, null);
            // No payment mode is read here, unlike a purchase, so `Mode` keeps its default value.
            var header = new InvoiceHeader { AccountId = r.account_id, Date = r.Date, SerialNumber = r.serialnumber, InvoiceType = r.Invoice_type, SupplyType = r.Supply_Type, ReverseCharge = r.Reverse_charge, Note = r.reason, Reference = r.OriinvoiceID };
            return (header, Lines(conn, companyId, m.GetPurchaseReturnItemsByReturnId(id, companyId, conn)));
        }
    }
}
