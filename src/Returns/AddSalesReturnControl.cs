/*
 * Credit-note screen: AddSalesReturnControl only hands a SalesReturnKind to the shared
 * InvoiceControl, and SalesReturnKind supplies the return's tables, column names, posting signs,
 * tax-rate type and allowed party groups. It also opens the item dialog for one line and loads a
 * saved return with its items for the current company. A null id starts a new return, and a value
 * edits that one.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.returns
{
    // Sales return (credit note): `salesreturns` + `salesreturnitems`; stock comes back in.
    public class AddSalesReturnControl : InvoiceControl
    {
        public AddSalesReturnControl(Panel parentPanel, Action onClose) : base(new SalesReturnKind(), parentPanel, onClose, null) { }
        public AddSalesReturnControl(Panel parentPanel, Action onClose, int? id) : base(new SalesReturnKind(), parentPanel, onClose, id) { }
    }

    public class SalesReturnKind : InvoiceKind
    {
        public override string Title => "Sales Return";
        public override string Table => "salesreturns";
        public override string IdColumn => "sales_Rid";
        public override string DateColumn => "Date";
        public override string AmountColumn => "amount";
        public override string NoteColumn => "reason";
        public override string ReferenceColumn => "OriinvoiceID";
        public override string ReferenceLabel => "Original invoice";
        public override string ItemTable => "salesreturnitems";
        public override string ItemIdColumn => "sales_item_Rid";
        public override string ItemParentColumn => "sales_Rid";
        public override string PriceColumn => "sale_price";
        public override string TaxableColumn => "subtotal";
        /// <summary>
        /// These are the opposite of SalesKind's StockSign -1 and PartySign 1, while SystemAccount
        /// stays "Sales", so the same InvoiceControl code runs the other way for a return.
        /// </summary>
        public override int StockSign => 1;
        public override string BatchType => "SalesReturn";
        public override int PartySign => -1;
        public override string SystemAccount => "Sales";
        public override string GstRateType => "SalesReturn";
        /// <summary>
        /// Same groups as SalesKind, so a return can be made to any party that a sale can be made
        /// to.
        /// </summary>
        public override string[] PartyGroups => new[] { "Sundry Debtors(customers)", "Cash-in-Hand", "Bank Accounts" };

        /// <summary>
        /// A null line opens an empty dialog for a new item. A cancelled dialog returns null.
        /// </summary>
        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            using (var form = new AddEditSalesReturnItem(line == null ? null : ToItem<SalesreturnItem>(line), line?.Batch, billType) { BillType = billType })
            {
                if (form.ShowDialog() != DialogResult.OK) return null;
                // The dialog hands back its item through PurchaseItem, and the chosen batch is
                // copied onto the line separately.
                var result = FromItem(form.PurchaseItem);
                result.Batch = form.BatchStock;
                return result;
            }
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var r = m.GetSalesReturnById(id, companyId, conn);
            // (null, null) means no return with this id exists for this company.
            if (r == null) return (null, null);
            // Note is read from reason and Reference from OriinvoiceID, the columns that
            // NoteColumn and ReferenceColumn name above.
            var header = new InvoiceHeader { AccountId = r.account_id, Date = r.Date, SerialNumber = r.serialnumber, InvoiceType = r.Invoice_type, SupplyType = r.Supply_Type, ReverseCharge = r.Reverse_charge, Note = r.reason, Reference = r.OriinvoiceID };
            return (header, Lines(conn, companyId, m.GetSalesReturnItemsBySalesId(id, companyId, conn)));
        }
    }
}
