/*
 * Computes current liabilities, current assets and closing stock figures for one company, using
 * the class's companyid, StartDate and EndDate members and lists loaded through models. Each
 * public method opens its own SQLite connection from models.GetDBpath(), loads whole lists, and
 * then filters, joins and sums them in memory with LINQ. The asset and liability totals start from
 * stored account balances and adjust them by TDS, payment and receipt entries dated after EndDate
 * up to today. Closing stock valuation calls a per-product weighted-average method once for each
 * purchased product, and each of those calls opens another connection, while
 * GetNewClosingStockAsync reads stored stock movement snapshots instead.
 */
using System.Data.SQLite;

namespace Velnerio.data
{
    public partial class ProfitAndLossCalculator
    {
        /// <summary>
        /// Returns the Current Liabilities total with its sign flipped, adjusted by TDS, payment
        /// and receipt entries dated from the day after EndDate through today.
        /// </summary>
        public decimal CalculateCurrentLiabilites()
        {
            // Uses the local machine date as the upper bound for every post-period movement below.
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // Adds the stored balances of this company's accounts whose type is exactly
                // "Current Liabilities". The unary plus leaves each balance unchanged.
                decimal financialccounts = models.FinancialList(connection,companyid).Where(p =>p.account_type== "Current Liabilities" && p.companyid ==companyid).ToList().Sum(p => +p.balance);
                // Keeps only the two liability-side TDS types. Only Amount is later summed.
                var paymenttds = models.TdsTransactionListById(connection, companyid).Where(s => s.TransactionDate >= EndDate.AddDays(1) && s.TransactionDate <= today && s.companyid == companyid && (s.TransactionType == "TDS Deduction" || s.TransactionType == "TDS from Expense")).Select(s => new { s.account_id, s.TransactionType, s.ID, TransactionId = s.ID, s.TransactionDate, s.Amount }).ToList();
                // This is an inner join, so a payment is dropped if its account_id matches no
                // account. Convert.ToInt32 throws a FormatException on a non-numeric account_id.
                var paymentamounts = models.PaymentListById(companyid, connection)
                              .Join(
                                  models.FinancialList(connection,companyid),
                                  payment => Convert.ToInt32(payment.account_id),
                                  account => account.account_id,
                                  (payment, account) => new { payment, account })
                              .Where(a => a.account.account_type== "Current Liabilities" && a.payment.payment_date >= EndDate.AddDays(1) && a.payment.payment_date <= today && a.payment.companyid == companyid && a.account.companyid == companyid)
                              .Select(a => new { a.payment.amount_paid })
                              .ToList();
                // Receipts reach their account through accountname parsed as an integer, so a
                // receipt whose accountname is not a number throws before any filtering happens.
                var receiptamounts = models.ReceiptsListById(companyid, connection)
                            .Join(
                                models.FinancialList(connection, companyid),
                                payment => Convert.ToInt32(payment.accountname),
                                account => account.account_id,
                                (payment, account) => new { payment, account })
                            .Where(a => a.account.account_type == "Current Liabilities" && a.payment.date >= EndDate.AddDays(1) && a.payment.date <= today && a.payment.companyid == companyid && a.account.companyid == companyid)
                            .Select(a => new { a.payment.amount_paid })
                            .ToList();
                decimal paymentamount = paymentamounts.Sum(p => p.amount_paid);
                decimal receiptamount = receiptamounts.Sum(p => p.amount_paid);
                decimal tdsbalance = paymenttds.Sum(p => p.Amount);

                decimal Hgh;

                Hgh = 0;
                // Both branches yield the negated balance. For example, -500 becomes 500 and 300
                // becomes -300.
                if (financialccounts < 0)
                {
                    Hgh = Math.Abs(financialccounts);

                }
                else
                {
                    Hgh = -financialccounts;
                }
                // For example, with a balance of -1000, TDS of 50, payments of 200 and receipts of
                // 100, the result is 1000 - 50 + 200 - 100 = 1050.
                return Hgh - tdsbalance + paymentamount - receiptamount;
                 
            }
                

        }
        /// <summary>
        /// Mirrors the liabilities calculation for "Current Assets", using the asset-side TDS types
        /// "TDS Receipt" and "TDS from Income".
        /// </summary>
        public decimal CalculateCurrentAssets()
        {
            DateOnly today = DateOnly.FromDateTime(DateTime.Today);
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // Sums the stored balances of this company's "Current Assets" accounts. The match
                // is on the exact type string.
                decimal financialccounts = models.FinancialList(connection, companyid).Where(p => p.account_type == "Current Assets" && p.companyid== companyid  ).ToList().Sum(p=> + p.balance);
                var paymenttds = models.TdsTransactionListById(connection, companyid).Where(s => s.TransactionDate >= EndDate.AddDays(1) && s.TransactionDate <= today && s.companyid == companyid && (s.TransactionType == "TDS Receipt" || s.TransactionType == "TDS from Income")).Select(s => new {s.account_id,s.TransactionType,s.ID,TransactionId = s.ID,s.TransactionDate,s.Amount }).ToList();
                var paymentamounts = models.PaymentListById(companyid,connection)
                              .Join(
                                  models.FinancialList(connection, companyid),
                                  payment => Convert.ToInt32(payment.account_id),
                                  account => account.account_id,
                                  (payment, account) => new { payment, account })
                              .Where(a => a.account.account_type == "Current Assets" && a.payment.payment_date >= EndDate.AddDays(1) && a.payment.payment_date <= today && a.payment.companyid == companyid && a.account.companyid == companyid)
                              .Select(a => new { a.payment.amount_paid })
                              .ToList();
                var receiptamounts = models.ReceiptsListById(companyid, connection)
                            .Join(
                                models.FinancialList(connection, companyid),
                                payment => Convert.ToInt32(payment.accountname),
                                account => account.account_id,
                                (payment, account) => new { payment, account })
                            .Where(a => a.account.account_type == "Current Assets" && a.payment.date >= EndDate.AddDays(1) && a.payment.date <= today && a.payment.companyid == companyid && a.account.companyid == companyid)
                            .Select(a => new { a.payment.amount_paid })
                            .ToList();
                decimal paymentamount = paymentamounts.Sum(p => p.amount_paid);
                decimal receiptamount = receiptamounts.Sum(p => p.amount_paid);
                decimal tdsbalance = paymenttds.Sum(p => p.Amount);

                decimal Hgh;

                Hgh = 0;
                // Unlike the liabilities version, both branches give the absolute value, so -400
                // and 400 both become 400.
                if (financialccounts < 0)
                {
                    Hgh = Math.Abs(financialccounts);

                }
                else
                {
                    Hgh = financialccounts;
                }
                // For example, with a balance of 400, TDS of 20, payments of 100 and receipts of
                // 30, the result is 400 - 20 + 100 - 30 = 450.
                return Hgh - tdsbalance + paymentamount - receiptamount;
                
            }


        }
       
        
        /// <summary>
        /// Returns the quantity-weighted average cost price of one product over the financial year
        /// that contains EndDate. The method runs synchronously and opens its own connection.
        /// </summary>
        public decimal GetAveragePurchasePriceAsync(int productId)
        {
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // Takes the first financial year whose range covers EndDate. If none covers it,
                // this is null, and the date filter below throws once a row for this product and
                // company reaches it.
                var today = models.FinancialYearsList(connection, companyid).FirstOrDefault(f => f.start_date <= EndDate && f.end_time >= EndDate);

                // Joins purchase lines to their purchase headers so that the header's
                // purchase_date can restrict the lines to the chosen year.
                var purchaseDetails = models.PurchaseItemsList(companyid, connection)
                                .Join(
                                models.PurchasesListById(companyid, connection),
                                pi => pi.purchase_id,
                                p => p.purchase_id,
                                (pi, p) => new { pi, p })
                                .Where(a => a.pi.product_id == productId && a.pi.companyid == companyid && a.p.companyid == companyid && a.p.purchase_date >= today.start_date && a.p.purchase_date <= today.end_time)
                                .Select(a => new { a.pi.quantity, a.pi.cost_price, productId }).ToList();


                // Returns 0 when there are no matching lines or every quantity is zero. The
                // callers store that 0 as the product's average, so the cost price fallback is not
                // used for it.
                if (!purchaseDetails.Any() || purchaseDetails.All(pd => pd.quantity == 0))
                {
                    return 0; // No purchases or no quantity purchased
                }

                decimal totalpurchasecost = purchaseDetails.Sum(pd => pd.quantity * pd.cost_price);
                decimal totalpurchaseitems = purchaseDetails.Sum(pd => pd.quantity);

                // The sum of quantity times cost, divided by the total quantity: 10 units at 5
                // plus 30 at 7 gives (50 + 210) / 40 = 6.5. The zero check guards against
                // quantities that cancel out.
                return (totalpurchaseitems == 0) ? 0 : (totalpurchasecost / totalpurchaseitems);
            }
        }
        
        /// <summary>
        /// Values the company's total stock, pricing each product at its financial-year average
        /// purchase price or, if it had no purchases that year, at its own cost price.
        /// </summary>
        public closingstockmodel GetTotalClosingStockValueAsync()
        {
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                // Uses the same financial-year lookup as GetAveragePurchasePriceAsync, with the
                // same null behaviour when no year covers EndDate.
                var today = models.FinancialYearsList(connection, companyid).FirstOrDefault(f => f.start_date <= EndDate && f.end_time >= EndDate);

                // Collects the products that appear on at least one purchase dated inside that
                // year. Distinct depends on the equality of the product type.
                var uniqueproducts = models.ProductList(connection, companyid)
                          .Join(models.PurchaseItemsList(companyid, connection),
                                 pd => pd.product_id,
                                 pi => pi.product_id,
                                 (pd, pi) => new { pd, pi })
                          .Join(models.PurchasesListById(companyid, connection),
                                 a => a.pi.purchase_id,
                                 p => p.purchase_id,
                                 (a, p) => new { a, p })
                          .Where(a => a.a.pd.companyid == companyid && a.a.pi.companyid == companyid && a.p.companyid == companyid && a.p.purchase_date >= today.start_date && a.p.purchase_date <= today.end_time)
                          .Select(a => a.a.pd)
                          .Distinct().ToList();

                decimal sum;
                sum = 0;

                decimal sum1;
                sum1 = 0;
                var totalAveragePrices = new Dictionary<int, decimal>();
                foreach (var product in uniqueproducts)
                {
               // Each call opens a separate connection and reloads the purchase lists while this
               // connection stays open. The indexer assignment makes a repeated product overwrite
               // its entry instead of throwing.
               var averagePrice = GetAveragePurchasePriceAsync(product.product_id);
                    totalAveragePrices[product.product_id] = averagePrice;
                }
                // Walks every product of the company, not only the ones purchased, so stock bought
                // in earlier years is still counted.
                var allItems =  models.ProductList(connection, companyid).Where(p => p.companyid == companyid).ToList();
                foreach (var product in allItems)
                {
                    decimal averagePrice;
                    // A product missing from the dictionary falls back to its cost_price. A
                    // product present with an average of 0 keeps that 0.
                    if (!totalAveragePrices.TryGetValue(product.product_id, out averagePrice))
                    {
                        // If not found, use the product's cost price
                        averagePrice = product.cost_price;
                    }

                    // For example, product A with 10 units at 6.5 adds 65, and product B with 5
                    // units at a cost_price of 4 adds 20, so the sum is 85 and the quantity is 15.
                    sum += (averagePrice * product.stock);

                    sum1 += product.stock;
                }
                var Result = new closingstockmodel();
                // A total quantity of zero returns all zeros, which avoids a division by zero. It
                // also zeroes the value even when positive and negative stocks cancelled.
                if (sum1 == 0)
                {
                    Result.averagecost = 0;
                    Result.closingstockqty = 0;
                    Result.closingstock =0;
                }
                else
                {
                    // Continuing the example, the average cost is 85 / 15, about 5.67.
                    Result.averagecost = sum / sum1;
                    Result.closingstockqty = sum1;
                    Result.closingstock = sum;
                }
                 
                return Result;
            }
        }
        /// <summary>
        /// Builds opening and closing stock values, quantities and average prices from the stored
        /// stock movement rows rather than from purchases.
        /// </summary>
        public closingstockmodel GetNewClosingStockAsync()
        {
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                var response = new closingstockmodel()
                    { closingstock = 0,openingstock = 0, closingstockqty = 0,openingstockqty=0,averagecost=0,averagecostos=0};

                var result = models.Stock_MovementsList(connection,companyid);
               // Among movements before StartDate (a movement on StartDate itself is excluded),
               // ordering by the boolean descending puts rows with a positive closingstock first
               // and then the newest. The result is the latest positive row, or else the latest
               // row of any value.
               var openingstock= result.Where(p => p.movement_date < StartDate && p.companyid==companyid).OrderByDescending(p => p.closingstock > 0)
                        .ThenByDescending(p => p.movement_date).FirstOrDefault();
                // Takes the first movement dated exactly EndDate, in whatever order the list
                // returns it.
                var closingstock=result.Where(p => p.movement_date == EndDate && p.companyid == companyid).FirstOrDefault();

                // The fallback is tried only when EndDate has no row or its row's value is zero,
                // and only if an opening row exists.
                if(closingstock==null || closingstock.closingstock==0)
                {
                    if(openingstock != null)
                    {
                       // Checks for any movement inside the period, not only purchases. With none,
                       // the opening snapshot is carried forward as the closing one.
                       var totalpurchases = result.Any(p => p.movement_date >= StartDate && p.movement_date <= EndDate && p.companyid == companyid);
                        if (!totalpurchases)
                        {
                            closingstock = openingstock;
                        }
                        else
                        {
                            // Otherwise uses the latest movement up to EndDate that has a positive
                            // closingstock. This can still be null, which leaves the closing
                            // figures at 0.
                            closingstock = result.Where(p => p.movement_date <= EndDate && p.companyid == companyid && p.closingstock > 0).OrderByDescending(p=>p.movement_date).FirstOrDefault();
                        }
                       

                    }
                }
                // averagecost comes from the closing row and averagecostos from the opening row,
                // and a null row yields 0 for each of its fields.
                if (openingstock != null)
                {
                    response.closingstock = closingstock?.closingstock ?? 0;
                    response.openingstock=openingstock?.closingstock ?? 0;
                    response.closingstockqty = closingstock?.stockQty ?? 0;
                    response.openingstockqty = openingstock?.stockQty ?? 0;

                    response.averagecost = closingstock?.averageprice ?? 0;
                    response.averagecostos=openingstock?.averageprice ?? 0;
                }
                else  
                {
                    response.closingstock = closingstock?.closingstock ?? 0;
                    response.openingstock = openingstock?.closingstock ?? 0;
                    response.closingstockqty = closingstock?.stockQty ?? 0;
                    response.openingstockqty = openingstock?.stockQty ?? 0;
                    response.averagecost = closingstock?.averageprice ?? 0;
                    response.averagecostos = openingstock?.averageprice ?? 0;
                }

                return response;
            }
        }

        /// <summary>
        /// Same weighted average as GetAveragePurchasePriceAsync, but restricted to purchases dated
        /// from StartDate through EndDate instead of a financial year.
        /// </summary>
        public decimal GetAveragePurchasePriceAsyncforStock(int productId)
        {
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();
                var result = new AveragePriceQty();
                // Filters on the purchase header date, so a line counts only if its header's
                // purchase_date falls within StartDate to EndDate, both ends included.
                var purchaseDetails = models.PurchaseItemsList(companyid, connection)
                                .Join(models.PurchasesListById(companyid, connection),
                                pi => pi.purchase_id,
                                p => p.purchase_id,
                                (pi, p) => new { pi, p })
                                .Where(a => a.pi.product_id == productId && a.pi.companyid == companyid && a.p.companyid == companyid && a.p.purchase_date >= StartDate && a.p.purchase_date <= EndDate)
                                .Select(a => new { a.pi.quantity, a.pi.cost_price, productId }).ToList();


                if (!purchaseDetails.Any() || purchaseDetails.All(pd => pd.quantity == 0))
                {
                    return 0; // No purchases or no quantity purchased
                }

                decimal totalpurchasecost = purchaseDetails.Sum(pd => pd.quantity * pd.cost_price);
                decimal totalpurchaseitems = purchaseDetails.Sum(pd => pd.quantity);

                return (totalpurchaseitems == 0) ? 0 : (totalpurchasecost / totalpurchaseitems);
            }
        }

        /// <summary>
        /// Returns one entry per company product, in ProductList order, giving its stock and its
        /// stock value priced at the period average or at its cost price.
        /// </summary>
        public List<AveragePriceQty> GetTotalClosingStockValueAsyncforStock()
        {
            List<AveragePriceQty> datalist = new List<AveragePriceQty>();
            string connectionString = models.GetDBpath();

            using (var connection = new SQLiteConnection("Data Source=" + connectionString))
            {
                connection.Open();

                // Selects the products purchased between StartDate and EndDate. Only these get a
                // computed average below.
                var uniqueproducts = models.ProductList(connection, companyid)
                          .Join(models.PurchaseItemsList(companyid, connection),
                                 pd => pd.product_id,
                                 pi => pi.product_id,
                                 (pd, pi) => new { pd, pi })
                          .Join(models.PurchasesListById(companyid, connection),
                                 a => a.pi.purchase_id,
                                 p => p.purchase_id,
                                 (a, p) => new { a, p })
                          .Where(a => a.a.pd.companyid == companyid && a.a.pi.companyid == companyid && a.p.companyid == companyid && a.p.purchase_date >= StartDate && a.p.purchase_date <= EndDate)
                          .Select(a => a.a.pd)
                          .Distinct().ToList();


                var totalAveragePrices = new Dictionary<int, decimal>();
                foreach (var product in uniqueproducts)
                {
                    // Each product triggers its own connection and a full reload of the purchase
                    // lists.
                    var averagePrice = GetAveragePurchasePriceAsyncforStock(product.product_id);
                    totalAveragePrices[product.product_id] = averagePrice;
                }
                var allItems = models.ProductList(connection, companyid).Where(p => p.companyid == companyid).ToList();
                foreach (var product in allItems)
                {
                    decimal averagePrice;
                    // Products with no purchases in the period use cost_price, while a computed
                    // average of 0 is kept as 0.
                    if (!totalAveragePrices.TryGetValue(product.product_id, out averagePrice))
                    {
                        // If not found, use the product's cost price
                        averagePrice = product.cost_price;
                    }
                    // AveragePrice is filled from cost_price, while ClosingStockvalue uses the
                    // looked-up average. For example, 10 units with an average of 6.5 and a
                    // cost_price of 7 give AveragePrice 7 and a value of 65.
                    datalist.Add(new AveragePriceQty() { Quantity=product.stock, AveragePrice=product.cost_price, ClosingStockvalue=averagePrice*product.stock});
                   
                }

                return datalist;
            }
        }
    }
}
