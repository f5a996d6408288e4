/*
 * Sales invoice screen: AddSalesControl only hands a SalesKind to the shared InvoiceControl.
 * SalesKind supplies the tables, id and date columns, posting signs, tax-rate type and allowed
 * party groups that control uses. It also opens the item dialog for one line and loads a saved
 * invoice with its items for the current company.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.Sales
{
    // Sales invoice: `sales` + `sales_item`; stock goes out.
    public class AddSalesControl : InvoiceControl
    {
        public AddSalesControl(Panel parentPanel, Action onClose) : base(new SalesKind(), parentPanel, onClose, null) { }
        public AddSalesControl(Panel parentPanel, Action onClose, int? id) : base(new SalesKind(), parentPanel, onClose, id) { }
    }

    public class SalesKind : InvoiceKind
    {
        public override string Title => "Sales";
        public override string Table => "sales";
        public override string IdColumn => "sale_id";
        public override string DateColumn => "sale_date";
        public override string ItemTable => "sales_item";
        public override string ItemIdColumn => "sales_item_id";
        public override string ItemParentColumn => "sale_id";
        public override string PriceColumn => "sale_price";
        public override string TaxableColumn => "subtotal";
        /// <summary>
        /// The opposite of SalesReturnKind's +1 and -1.
        /// </summary>
        public override int StockSign => -1;
        public override string BatchType => "Sales";
        public override int PartySign => 1;
        public override string SystemAccount => "Sales";
        public override string GstRateType => "Sales";
        public override string[] PartyGroups => new[] { "Sundry Debtors(customers)", "Cash-in-Hand", "Bank Accounts" };

        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            // A null line opens an empty dialog for a new item. A cancelled dialog returns null.
            // Otherwise the dialog's item and batch become the returned line.
            using (var form = new AddEditSalesItemForm(line == null ? null : ToItem<SalesItem>(line), line?.Batch, billType) { BillType = billType })
            {
                if (form.ShowDialog() != DialogResult.OK) return null;
                var result = FromItem(form.SalesItem);
                result.Batch = form.BatchStock;
                return result;
            }
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var s = m.GetSalesById(conn, id, companyId);
            // (null, null) means no invoice with this id exists for this company.
            if (s == null) return (null, null);
            // Unlike a return, the header carries Mode, and Note comes from the detail column.
            var header = new InvoiceHeader { AccountId = s.account_id, Date = s.sale_date, SerialNumber = s.serialnumber, Mode = s.mode, InvoiceType = s.Invoice_type, SupplyType = s.Supply_Type, ReverseCharge = s.Reverse_charge, Note = s.detail };
            return (header, Lines(conn, companyId, m.GetSalesItemsBySalesId(id, companyId, conn)));
        }
    }
}
