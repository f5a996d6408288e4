/*
 * Service orders run on the shared InvoiceControl. ServiceOrderKind names the serviceorders tables
 * and columns. It differs from the sales order kind by a cess column and by keying lines to
 * supplier_id, and it reads line names from services stored in the suppliers table.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using Velnerio.data;

namespace Velnerio.returns
{
    // Service order: `serviceorders` + `serviceorderitems`, lines through AddEditServiceOrderItemForm.
    public class AddServiceOrderControl : InvoiceControl
    {
        public AddServiceOrderControl(Panel parentPanel, Action onClose, int? id = null) : base(new ServiceOrderKind(), parentPanel, onClose, id) { }
    }

    public class ServiceOrderKind : OrderKind
    {
        public override string Title => "Service Order";
        public override string Table => "serviceorders";
        public override string DateColumn => "Order_date";
        public override string AmountColumn => "total_amount";
        protected override string CessColumn => "cess_amount";
        public override string ItemTable => "serviceorderitems";
        public override string ItemParentColumn => "ServiceOrderId";
        /// <summary>
        /// Line items hold the service's supplier_id; ItemName turns that id into the service name.
        /// </summary>
        public override string ItemProductColumn => "supplier_id";
        public override string NameProperty => "service_name";
        public override string PriceColumn => "sale_price";
        public override string TaxableColumn => "subtotal";
        public override string BatchType => "ServiceOrder";
        /// <summary>
        /// The party may come from any of these four groups.
        /// </summary>
        public override string[] PartyGroups => new[] { "Sundry Debtors(Services)", "Sundry Debtors(customers)", "Cash-in-Hand", "Bank Accounts" };

        /// <summary>
        /// Returns null when the id has no service row for this company.
        /// </summary>
        public override string ItemName(SQLiteConnection conn, int productId, int companyId) =>
            new models().GetSupplierById(productId, companyId, conn)?.service_name;

        public override InvoiceLine EditLine(InvoiceLine line, string billType)
        {
            // Cancel returns null; OK converts the dialog's item into an InvoiceLine, and a null
            // line starts a new item.
            using (var form = new AddEditServiceOrderItemForm(line == null ? null : ToItem<Serviceorderitem>(line), billType) { BillType = billType })
                return form.ShowDialog() == DialogResult.OK ? FromItem(form.SalesItem) : null;
        }

        public override (InvoiceHeader, List<InvoiceLine>) Load(SQLiteConnection conn, int id, int companyId)
        {
            var m = new models();
            var o = m.GetServiceOrderById(id, companyId, conn);
            // An unknown id gives (null, null).
            return o == null ? (null, null) : (Header(o.account_id, o.Order_date, o.OrderNumber, o.Notes), Lines(conn, companyId, m.GetServiceOrderItems(id, companyId, conn)));
        }
    }
}
