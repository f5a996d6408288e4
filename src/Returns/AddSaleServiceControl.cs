/*
 * Describes a service sale to the shared invoice editor, which AddSaleServiceControl opens with a
 * ServiceSaleKind. The kind gives the editor its table and column names for the invoice header and
 * its serviceitems lines. It also sets a stock sign of 0, a party sign of 1, the system account,
 * the GST rate type and the party groups a customer is picked from. It supplies three callbacks:
 * the line name, read from the suppliers row; the line editor dialog; and Load, which rebuilds a
 * saved invoice's header and lines from models.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.returns
{
    // Service invoice: `invoice` + `serviceitems` (the service items are `suppliers` rows); no stock.
    public class AddSaleServiceControl : InvoiceControl
    {
        /// <summary>
        /// Passes a null id to the base, while the overload below passes on the id it is given.
        /// </summary>
        public AddSaleServiceControl(Panel parentPanel, Action onClose) : base(new ServiceSaleKind(), parentPanel, onClose, null) { }
        public AddSaleServiceControl(Panel parentPanel, Action onClose, int? id) : base(new ServiceSaleKind(), parentPanel, onClose, id) { }
    }

    public class ServiceSaleKind : InvoiceKind
    {
        public override string Title => "Service Sale";
        public override string Table => "invoice";
        public override string IdColumn => "invoice_id";
        public override string DateColumn => "service_date";
        public override string ItemTable => "serviceitems";
        public override string ItemIdColumn => "serviceitms_id";
        public override string ItemParentColumn => "sale_id";
        /// <summary>
        /// Line products are looked up as suppliers rows, so a line's product id is a supplier_id.
        /// </summary>
        public override string ItemProductColumn => "supplier_id";
        public override string NameProperty => "service_name";
        public override string PriceColumn => "sale_price";
        public override string TaxableColumn => "subtotal";
        public override int StockSign => 0;
        public override string BatchType => "Service";
        public override int PartySign => 1;
        public override string SystemAccount => "Service Account";
        public override string GstRateType => "Services";
        public override string[] PartyGroups => new[] { "Sundry Debtors(Services)", "Sundry Debtors(customers)", "Cash-in-Hand", "Bank Accounts" };

        /// <summary>
        /// The null-conditional gives a null name when no suppliers row has this id for the
        /// company.
        /// </summary>
        public override string ItemName(SQLiteConnection conn, int productId, int companyId) =>
            new models().GetSupplierById(productId, companyId, conn)?.service_name;

        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            // A null line opens the dialog empty; otherwise the line is first converted to a
            // Serviceitem. The bill type goes both to the constructor and to the BillType
            // property.
            using (var form = new AddEditServiceItemForm(line == null ? null : ToItem<Serviceitem>(line), billType) { BillType = billType })
            {
                // A cancelled dialog gives null.
                if (form.ShowDialog() != DialogResult.OK) return null;
                return FromItem(form.SalesItem);
            }
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var s = m.GetInvoiceById(id, companyId, conn);
            // An id with no invoice in this company gives a pair of nulls, not an empty header.
            if (s == null) return (null, null);
            // The invoice's detail column becomes the header's Note, and service_date becomes its
            // Date.
            var header = new InvoiceHeader { AccountId = s.account_id, Date = s.service_date, SerialNumber = s.serialnumber, Mode = s.mode, InvoiceType = s.Invoice_type, SupplyType = s.Supply_Type, ReverseCharge = s.Reverse_charge, Note = s.detail };
            return (header, Lines(conn, companyId, m.GetServiceItemsBySaleId(id, companyId, conn)));
        }
    }
}
