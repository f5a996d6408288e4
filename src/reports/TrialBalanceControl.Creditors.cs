/*
 * Builds a list of supplier accounts for one company, giving each account's stored opening balance
 * with debit and credit totals from transactions dated after the report end date up to today. It
 * opens a SQLite connection on the path the data models supply and reads account, purchase,
 * return, payment, sale, service-invoice and receipt lists through it. Each list is filtered to
 * "Sundry Creditors(Suppliers)" accounts of the requested company and summed per account id. These
 * per-account totals are left-joined onto the creditor accounts to form CreditorDto rows, and
 * every list is materialized before the connection is closed.
 */
using System;
using System.Linq;
using Velnerio.data;

namespace Velnerio.reports
{
    partial class TrialBalanceControl
    {
        /// <summary>
        /// Returns one CreditorDto per creditor account row. Only EndDate2 and Companyid shape the
        /// result: the window for every total is the day after EndDate2 through today, both ends
        /// inclusive.
        /// </summary>
        public System.Collections.Generic.List<CreditorDto> GetCreditorsList(DateOnly StartDate1, DateOnly EndDate2, int Companyid)
        {
            // Upper bound of every date window is the local current date, so the same call can
            // give different totals on different days.
            var today = DateOnly.FromDateTime(DateTime.Today);
            var m_db = new data.models();
            var dBpath = data.models.GetDBpath();
            // The connection is disposed when the using block ends, so every query below is turned
            // into a list with ToList before the return inside the block.
            using (var con = new System.Data.SQLite.SQLiteConnection("Data Source=" + dBpath))
            {
                con.Open();
                int? num = CompanyID;

                // The lists are loaded with the CompanyID member, or 1 when it is null. Rows are
                // then filtered against the Companyid parameter, so rows only appear if they are
                // in both.
                int valueOrDefault = num.GetValueOrDefault(1);
                // Opening balance is taken as stored on the account, with no adjustment for dates.
                var creditors = m_db.FinancialList(con, valueOrDefault)
                .Where(acc => acc.account_type == "Sundry Creditors(Suppliers)" && acc.companyid == Companyid)
                .Select(acc => new { id = acc.account_id, name = acc.account_name, openingBal = acc.balance })
                .ToList();

                // Window example: EndDate2 of 31 March with today 10 April keeps purchases dated 1
                // April through 10 April. If EndDate2 is today or later, the window is empty and
                // every total is zero.
                var purchaseGroups = (from purchase in m_db.PurchasesListById(valueOrDefault, con)
                                      join account in m_db.FinancialList(con, valueOrDefault) on purchase.account_id equals account.account_id
                                      where account.account_type == "Sundry Creditors(Suppliers)" && purchase.purchase_date >= EndDate2.AddDays(1) && purchase.purchase_date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                      group purchase by purchase.account_id into purchaseGroup
                                      select new { AccountId = purchaseGroup.Key, totalPurchase = purchaseGroup.Sum(p => p.total_amount) }).ToList();


                // Purchase returns are summed on their amount field, not total_amount, and later
                // count toward TotalCredit.
                var purchaseReturnGroups = (from purchase in m_db.PurchaseReturnListById(valueOrDefault, con)
                                            join account in m_db.FinancialList(con, valueOrDefault) on purchase.account_id equals account.account_id
                                            where account.account_type == "Sundry Creditors(Suppliers)" && purchase.Date >= EndDate2.AddDays(1) && purchase.Date <= today && account.companyid == Companyid && purchase.companyid == Companyid
                                            group purchase by purchase.account_id into purchaseGroup
                                            select new { AccountId = purchaseGroup.Key, totalPurchase = purchaseGroup.Sum(p => p.amount) }).ToList();



                // The payment account id is converted with Convert.ToInt32 both for the join and
                // for the group key. A value that cannot be parsed as an integer throws here, and
                // the whole method fails.
                var paymentGroups = (from payment in m_db.PaymentListById(valueOrDefault, con)
                                     join account in m_db.FinancialList(con, valueOrDefault) on Convert.ToInt32(payment.account_id) equals account.account_id
                                     where account.account_type == "Sundry Creditors(Suppliers)" && payment.payment_date >= EndDate2.AddDays(1) && payment.payment_date <= today && account.companyid == Companyid && payment.companyid == Companyid
                                     group payment by payment.account_id into paymentGroup
                                     select new { AccountId = Convert.ToInt32(paymentGroup.Key), totalPayment = paymentGroup.Sum(p => p.amount_paid) }).ToList();

                var salesGroups = (from sales in m_db.SalesListById(con, valueOrDefault)
                                   join account in m_db.FinancialList(con, valueOrDefault) on sales.account_id equals account.account_id
                                   where account.account_type == "Sundry Creditors(Suppliers)" && sales.sale_date >= EndDate2.AddDays(1) && sales.sale_date <= today && account.companyid == Companyid && sales.companyid == Companyid
                                   group sales by sales.account_id into saleGroup
                                   select new { AccountId = saleGroup.Key, totalSale = saleGroup.Sum(p => p.total_amount) }).ToList();

                var SalesReturnGroups = (from sales in m_db.SalesReturnListById(valueOrDefault, con)
                                         join account in m_db.FinancialList(con, valueOrDefault) on sales.account_id equals account.account_id
                                         where account.account_type == "Sundry Creditors(Suppliers)" && sales.Date >= EndDate2.AddDays(1) && sales.Date <= today && account.companyid == Companyid && sales.companyid == Companyid
                                         group sales by sales.account_id into saleGroup
                                         select new { AccountId = saleGroup.Key, totalSale = saleGroup.Sum(p => p.amount) }).ToList();

                // Service invoice totals for the window are added to TotalCredit.
                var serviceGroups = (from service in m_db.InvoiceListById(valueOrDefault, con)
                                     join account in m_db.FinancialList(con, valueOrDefault) on service.account_id equals account.account_id
                                     where account.account_type == "Sundry Creditors(Suppliers)" && service.service_date >= EndDate2.AddDays(1) && service.service_date <= today && account.companyid == Companyid && service.companyid == Companyid
                                     group service by service.account_id into serviceGroup
                                     select new { AccountId = serviceGroup.Key, totalServicePrice = serviceGroup.Sum(p => p.total_amount) }).ToList();



                // Receipts store the account id in accountname, so it is parsed as an integer for
                // the join and again for the key. It fails in the same way as payments on a
                // non-numeric value.
                var receiptGroups = (from receipt in m_db.ReceiptsListById(valueOrDefault, con)
                                     join account in m_db.FinancialList(con, valueOrDefault) on Convert.ToInt32(receipt.accountname) equals account.account_id
                                     where account.account_type == "Sundry Creditors(Suppliers)" && receipt.date >= EndDate2.AddDays(1) && receipt.date <= today && account.companyid == Companyid && receipt.companyid == Companyid
                                     group receipt by receipt.accountname into receiptGroup
                                     select new { AccountId = Convert.ToInt32(receiptGroup.Key), totalReceipt = receiptGroup.Sum(p => p.amount_paid) }).ToList();

                // Each join uses DefaultIfEmpty, so a creditor with no movement in a group still
                // appears, and the missing group reads as null and counts as zero below.
                var creditorsData = from creditor in creditors
                                    join purchase in purchaseGroups on creditor.id equals purchase.AccountId into purchasesGroup
                                    from pg in purchasesGroup.DefaultIfEmpty()
                                    join payment in paymentGroups on creditor.id equals payment.AccountId into paymentsGroup
                                    from pay in paymentsGroup.DefaultIfEmpty()
                                    join sales in salesGroups on creditor.id equals sales.AccountId into salesGroup
                                    from sl in salesGroup.DefaultIfEmpty()
                                    join receipt in receiptGroups on creditor.id equals receipt.AccountId into receiptGroup
                                    from recp in receiptGroup.DefaultIfEmpty()
                                    join service in serviceGroups on creditor.id equals service.AccountId into serviceGroup
                                    from serv in serviceGroup.DefaultIfEmpty()
                                    join saleR in SalesReturnGroups on creditor.id equals saleR.AccountId into saleRGroup
                                    from sr in saleRGroup.DefaultIfEmpty()
                                    join purR in purchaseReturnGroups on creditor.id equals purR.AccountId into purRGroup
                                    from purR in purRGroup.DefaultIfEmpty()


                                    select new CreditorDto
                                    {
                                        // TotalDebit adds purchases, sales returns and payments,
                                        // and TotalCredit adds services, purchase returns and
                                        // receipts. Example: purchases 500, payments 200 and a
                                        // purchase return 50 give TotalDebit 700 and TotalCredit
                                        // 50.
                                        CreditorID = creditor.id,
                                        CreditorCustomer = creditor.name,
                                        OpeningBalance = creditor.openingBal,

                                        TotalDebit = (pg != null ? pg.totalPurchase : 0) + (sr != null ? sr.totalSale : 0) + (pay != null ? pay.totalPayment : 0),

                                        TotalCredit = (serv != null ? serv.totalServicePrice : 0) + (purR != null ? purR.totalPurchase : 0) + (recp != null ? recp.totalReceipt : 0),


                                    };


                // The joined query runs only here, over the in-memory lists already loaded, while
                // the connection is still open.
                return creditorsData.ToList();


            }

        }
    }
}
