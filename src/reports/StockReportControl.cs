/*
 * Builds a stock movement report for one company and a chosen date range, and shows it in a grid
 * with a totals line. The search handler opens one SQLite connection and runs six LINQ queries
 * over lists from the models layer: purchases, purchase returns, sales, sales returns, manufacture
 * consumption and production output. Each query converts quantities to a base unit, filters by
 * date and company, and groups the result per product. The rows are placed between an
 * opening-stock row and a closing-stock row, both taken from ProfitAndLossCalculator. Net inward
 * and outward totals are kept in members of the control and written to a label.
 */
using Velnerio.data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace Velnerio.reports
{
    public partial class StockReportControl : UserControl
    {
        /// <summary>
        /// Runs the whole report when the search button is clicked. Every query ends in ToList
        /// inside the using block, so all data is read while the connection is open, before it is
        /// disposed. The grid and both labels are replaced on each click.
        /// </summary>
        private void SearchButton_Click(object sender, EventArgs e)
        {
            // These formatted strings are used only in the range label. The date filters below use
            // the DateOnly values instead.
            string start = startDatePicker.Value.ToString("dd/MM/yyyy");
            string end = endDatePicker.Value.ToString("dd/MM/yyyy");
            // The models instance supplies every list queried below and is also passed to the
            // profit and loss calculator. The connection is passed separately to each list call.
            var db = new models();

            string dbpath = models.GetDBpath();
            using (var con = new SQLiteConnection($"Data Source={dbpath}"))
            {
                // The connection is opened before any models list call receives it.
                con.Open();

                // When no company is set, company 1 is used. Every query filters the product, the
                // detail row and the header row by this id.
                int Companyid = CompanyID ?? 1;
                // Date drops the time of day, so the inclusive >= and <= checks take in whole days
                // at both ends of the range.
                DateOnly startDate = DateOnly.FromDateTime(startDatePicker.Value.Date);
                DateOnly endDate = DateOnly.FromDateTime(endDatePicker.Value.Date);
                // Keeps the chosen range in members of the control, in addition to the local
                // variables used here.
                StartDate1 = startDate;
                EndDate1 = endDate;
                reportRangeLabel.Text = $"Stock Report from {start} to {end}";
                var stocks = new List<StockMovementReportModel>();
                // Purchases per product. Products are inner-joined to purchase lines and headers
                // by id. Unit conversions are left-joined on product id, the line's unit matching
                // ConvertedUnit, and type "Product". If a conversion row exists and its BaseUnit
                // differs from the line's unit, the quantity is multiplied by ConversionFactor;
                // for example, 2 boxes at factor 12 become 24. Otherwise the raw quantity is kept.
                // If more than one conversion row matches a line, that line appears once per
                // match. In each group, Date is the latest purchase date.
                var purchaseItems = (from product in db.ProductList(con, Companyid)
                                     join purchaseDetail in db.PurchaseItemsList(Companyid, con) on product.product_id equals purchaseDetail.product_id
                                     join purchase in db.PurchasesListById(Companyid, con) on purchaseDetail.purchase_id equals purchase.purchase_id
                                     join uc in db.UnitConversionList(con, Companyid)
                                         on new { pid = purchaseDetail.product_id, unit = purchaseDetail.Unit, type = "Product" }
                                         equals new { pid = uc.Productid, unit = uc.ConvertedUnit, type = uc.type }
                                     into ucm
                                     from uc in ucm.DefaultIfEmpty()
                                     where purchase != null
                                     && purchase.purchase_date >= startDate
                                     && purchase.purchase_date <= endDate
                                     && product.companyid == Companyid
                                     && purchase.companyid == Companyid
                                     && purchaseDetail.companyid == Companyid
                                     let normalizedQty = uc != null && uc.BaseUnit != purchaseDetail.Unit
                                                         ? purchaseDetail.quantity * uc.ConversionFactor
                                                         : purchaseDetail.quantity
                                     select new
                                     {
                                         // Line cost is the normalized quantity times cost_price.
                                         // AverageCostPrice is total cost over total quantity: 24
                                         // units at 5 plus 6 units at 10 gives 180/30 = 6.
                                         // AveragePurchase is (30 × 180) / 30 = 180, the summed
                                         // cost.
                                         Date = purchase.purchase_date,
                                         purchaseDetail.product_id,
                                         PurchasedQty = normalizedQty,
                                         PurchasedCost = normalizedQty * purchaseDetail.cost_price,
                                         ProductName = product.product_name
                                     })
                                          .GroupBy(x => x.product_id)
                                          .Select(g => new
                                          {
                                              product_id = g.Key,
                                              PurchasedQty = g.Sum(x => x.PurchasedQty),
                                              Date = g.Max(x => x.Date),
                                              AverageCostPrice = g.Sum(x => x.PurchasedCost)/ g.Sum(x => x.PurchasedQty),
                                              AveragePurchase = (g.Sum(x => x.PurchasedQty) * g.Sum(x => x.PurchasedCost)) / g.Sum(x => x.PurchasedQty),
                                              ProductName = g.Max(x => x.ProductName)
                                          })
                                          .ToList();
                // Purchase returns per product, built like the purchase query. Lines join headers
                // on purchase_Rid, and the header Date field is the one filtered.
                var purchaseReturnItems = (from product in db.ProductList(con, Companyid)
                                           join purchaseDetail in db.PurchaseReturnItems(Companyid, con) on product.product_id equals purchaseDetail.product_id
                                           join purchase in db.PurchaseReturnListById(Companyid, con) on purchaseDetail.purchase_Rid equals purchase.purchase_Rid
                                           join uc in db.UnitConversionList(con, Companyid)
                                               on new { pid = purchaseDetail.product_id, unit = purchaseDetail.Unit, type = "Product" }
                                               equals new { pid = uc.Productid, unit = uc.ConvertedUnit, type = uc.type }
                                           into ucm
                                           from uc in ucm.DefaultIfEmpty()
                                           where purchase != null
                                           && purchase.Date >= startDate
                                           && purchase.Date <= endDate
                                           && product.companyid == Companyid
                                           && purchase.companyid == Companyid
                                           && purchaseDetail.companyid == Companyid
                                           let normalizedQty = uc != null && uc.BaseUnit != purchaseDetail.Unit
                                                               ? purchaseDetail.quantity * uc.ConversionFactor
                                                               : purchaseDetail.quantity
                                           select new
                                           {
                                               // Field names match the purchase query, so the
                                               // totals and the grid rows treat returns through the
                                               // same PurchasedQty and AveragePurchase members.
                                               Date = purchase.Date,
                                               purchaseDetail.product_id,
                                               PurchasedQty = normalizedQty,
                                               PurchasedCost = normalizedQty * purchaseDetail.cost_price,
                                               ProductName = product.product_name
                                           })
                                          .GroupBy(x => x.product_id)
                                          .Select(g => new
                                          {
                                              product_id = g.Key,
                                              PurchasedQty = g.Sum(x => x.PurchasedQty),
                                              Date = g.Max(x => x.Date),
                                              AverageCostPrice = g.Sum(x => x.PurchasedCost) / g.Sum(x => x.PurchasedQty),
                                              AveragePurchase = (g.Sum(x => x.PurchasedQty) * g.Sum(x => x.PurchasedCost)) / g.Sum(x => x.PurchasedQty),

                                              ProductName = g.Max(x => x.ProductName)
                                          })
                                          .ToList();
                // Sales per product, with the same unit conversion. This query has no null check
                // on the header. Line value uses sale_price, so the SoldCostprice field here holds
                // sale value, not cost.
                var SalesItems = (from product in db.ProductList(con, Companyid)
                                  join si in db.SalesItems(Companyid, con) on product.product_id equals si.product_id
                                  join s in db.SalesListById(con, Companyid) on si.sale_id equals s.sale_id
                                  join uc in db.UnitConversionList(con, Companyid)
                                      on new { pid = si.product_id, unit = si.Unit, type = "Product" }
                                      equals new { pid = uc.Productid, unit = uc.ConvertedUnit, type = uc.type }
                                  into ucm
                                  from uc in ucm.DefaultIfEmpty()
                                  where s.sale_date >= startDate
                                  && s.sale_date <= endDate
                                  && si.companyid == Companyid
                                  && s.companyid == Companyid
                                  && product.companyid == Companyid
                                  let normalizedQty = uc != null && uc.BaseUnit != si.Unit
                                                     ? si.quantity * uc.ConversionFactor
                                                     : si.quantity
                                  select new
                                  {
                                      // AverageSalePrice is total value over total normalized
                                      // quantity. AverageSales works out to the summed value, as
                                      // in the purchase query.
                                      Date = s.sale_date,
                                      si.product_id,
                                      SoldQty = normalizedQty,
                                      SoldCostprice = normalizedQty * si.sale_price,
                                      ProductName = product.product_name
                                  })
                                        .GroupBy(x => x.product_id)
                                        .Select(g => new
                                        {
                                            product_id = g.Key,
                                            Date = g.Max(x => x.Date),
                                            SoldQty = g.Sum(x => x.SoldQty),
                                            AverageSalePrice = g.Sum(x => x.SoldCostprice)/ g.Sum(x => x.SoldQty),
                                            AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice)) / g.Sum(x => x.SoldQty),
                                            ProductName = g.Max(x => x.ProductName)
                                        })
                                        .ToList();
               

                // Sales returns per product. Lines join headers on sales_Rid and filter on the
                // header Date, in the same shape as the sales query.
                var salesReturnItems = (from product in db.ProductList(con, Companyid)
                                        join si in db.SalesReturnItems(Companyid, con) on product.product_id equals si.product_id
                                        join s in db.SalesReturnListById(Companyid, con) on si.sales_Rid equals s.sales_Rid
                               join uc in db.UnitConversionList(con, Companyid)
                                   on new { pid = si.product_id, unit = si.Unit, type = "Product" }
                                   equals new { pid = uc.Productid, unit = uc.ConvertedUnit, type = uc.type }
                               into ucm
                               from uc in ucm.DefaultIfEmpty()
                               where s.Date >= startDate
                               && s.Date <= endDate
                               && si.companyid == Companyid
                               && s.companyid == Companyid
                               && product.companyid == Companyid
                               let normalizedQty = uc != null && uc.BaseUnit != si.Unit
                                                  ? si.quantity * uc.ConversionFactor
                                                  : si.quantity
                               select new
                               {
                                   // Uses sale_price like the sales query, so returns are valued
                                   // at their recorded sale price.
                                   Date = s.Date,
                                   si.product_id,
                                   SoldQty = normalizedQty,
                                   SoldCostprice = normalizedQty * si.sale_price,
                                   ProductName = product.product_name
                               })
                                             .GroupBy(x => x.product_id)
                                             .Select(g => new
                                             {
                                                 product_id = g.Key,
                                                 Date = g.Max(x => x.Date),
                                                 SoldQty = g.Sum(x => x.SoldQty),
                                                 AverageSalePrice = g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty),
                                                 AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice)) / g.Sum(x => x.SoldQty),

                                                 ProductName = g.Max(x => x.ProductName)
                                             })
                                             .ToList();
                // Materials consumed by manufacturing. Products are matched on the item's
                // PurchaseItemId, items join their process header through ManufactureProcessId =
                // Id, and the header's ManufactureDate is filtered. QuantityUsed is unit-converted
                // the same way as the other quantities.
                var manufactureItems = (from product in db.ProductList(con, Companyid)
                                        join si in db.ManufactureItemsList(Companyid, con) on product.product_id equals si.PurchaseItemId
                                  join s in db.ManufactureList(Companyid, con) on si.ManufactureProcessId equals s.Id
                                  join uc in db.UnitConversionList(con, Companyid)
                                      on new { pid = si.PurchaseItemId, unit = si.Unit, type = "Product" }
                                      equals new { pid = uc.Productid, unit = uc.ConvertedUnit, type = uc.type }
                                  into ucm
                                  from uc in ucm.DefaultIfEmpty()
                                  where s.ManufactureDate >= startDate
                                  && s.ManufactureDate <= endDate
                                  && si.companyid == Companyid
                                  && s.companyid == Companyid
                                  && product.companyid == Companyid
                                  let normalizedQty = uc != null && uc.BaseUnit != si.Unit
                                                     ? si.QuantityUsed * uc.ConversionFactor
                                                     : si.QuantityUsed
                                  select new
                                  {
                                      // Value is the converted quantity used times the item's
                                      // Cost. Grouping is by PurchaseItemId, which is exposed as
                                      // product_id in the result.
                                      Date = s.ManufactureDate,
                                      si.PurchaseItemId,
                                      SoldQty = normalizedQty,
                                      SoldCostprice = normalizedQty * si.Cost,
                                      ProductName = product.product_name
                                  })
                                        .GroupBy(x => x.PurchaseItemId)
                                        .Select(g => new
                                        {
                                            product_id = g.Key,
                                            Date = g.Max(x => x.Date),
                                            SoldQty = g.Sum(x => x.SoldQty),
                                            AverageSalePrice = g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty),
                                            AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice)) / g.Sum(x => x.SoldQty),
                                            ProductName = g.Max(x => x.ProductName)
                                        })
                                        .ToList();
                // Finished goods produced. Products join manufacture headers on ProductItemId. No
                // unit conversion is applied, so QuantityProduced is taken as recorded.
                var productionItems = (from product in db.ProductList(con, Companyid)
                                       join s in db.ManufactureList(Companyid, con) on product.product_id equals s.ProductItemId
                                           where s.ManufactureDate >= startDate
                                           && s.ManufactureDate <= endDate
                                           && s.companyid == Companyid
                                           && s.companyid == Companyid
                                           && product.companyid == Companyid
                                       select new
                                       {
                                           // Value is QuantityProduced times CostPerUnit. Over a
                                           // group this gives the total cost and the weighted cost
                                           // per unit.
                                           Date = s.ManufactureDate,
                                           s.ProductItemId,
                                           SoldQty = s.QuantityProduced,
                                           SoldCostprice = s.QuantityProduced * s.CostPerUnit,
                                           ProductName = product.product_name
                                       }).GroupBy(x => x.ProductItemId)
                                        .Select(g => new
                                        {
                                            product_id = g.Key,
                                            Date = g.Max(x => x.Date),
                                            SoldQty = g.Sum(x => x.SoldQty),
                                            AverageSalePrice = g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty),
                                            AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice)) / g.Sum(x => x.SoldQty),
                                            ProductName = g.Max(x => x.ProductName)
                                        })
                                        .ToList();

                // These four values are stored in members of the control and are shown on the
                // totals label. The rest of the totals are local.
                purchaseInward = purchaseItems.Sum(p => p.AveragePurchase );
                purchaseQty = purchaseItems.Sum(p => p.PurchasedQty);
                saleOutward = SalesItems.Sum(p => p.AverageSales );
                salesQty = SalesItems.Sum(p => p.SoldQty );

                // AveragePurchase and AverageSales equal each group's summed value, so these sums
                // are the total values for each movement type.
                var purchaseReturnTotals = purchaseReturnItems.Sum(p => p.AveragePurchase);
                var purchaseReturnQty = purchaseReturnItems.Sum(p => p.PurchasedQty);
                var salesReturnInward = salesReturnItems.Sum(p => p.AverageSales);
                var salesReturnQty = salesReturnItems.Sum(p => p.SoldQty);
                var manufactureInward = manufactureItems.Sum(p => p.AverageSales);
                var manufactureQty = manufactureItems.Sum(p => p.SoldQty);
                var productionInward =   productionItems.Sum(p => p.AverageSales );
                var productionQty = productionItems.Sum(p => p.SoldQty );

                // Net inward value is purchases minus purchase returns minus manufacturing
                // consumption plus production. With 1000, 100, 200 and 300 this gives 1000 - 100 -
                // 200 + 300 = 1000. Quantity is netted the same way.
                purchaseInward =purchaseInward- purchaseReturnTotals;
                purchaseQty =purchaseQty- purchaseReturnQty ;
                // Net outward is sales minus sales returns, for both value and quantity.
                saleOutward = saleOutward -salesReturnInward;
                salesQty = salesQty -salesReturnQty;
                purchaseInward = purchaseInward - manufactureInward;
                purchaseQty = purchaseQty - manufactureQty;
                purchaseInward = purchaseInward + productionInward;
                purchaseQty = purchaseQty + productionQty;

                // Opening and closing stock come from the calculator for the same range, models
                // instance and company; the connection opened here is not passed to it. The
                // opening row takes openingstock as AvailableStock, openingstockqty as StockQty
                // and averagecostos as StockCostprice.
                var plcal = new ProfitAndLossCalculator(startDate, endDate, db, Companyid);
                closingstockmodel closing = plcal.GetNewClosingStockAsync();
                var openingStock = closing.openingstock;
                var openingStockAmt = closing.openingstockqty;
                var openingstockcost = closing.averagecostos;
                // Fetch Financial Year
                var financialYear = db.FinancialYearsList(con,Companyid)
                .Where(f => f.start_date <= startDate && f.end_time >= startDate && f.companyid == Companyid)
                .FirstOrDefault();

                // The first row is dated at the start of the financial year that contains the
                // report's start date. If no such year matches, the default DateOnly is formatted
                // instead.
                stocks.Add(new StockMovementReportModel
                {
                    Date = (financialYear != null ? financialYear.start_date : default(DateOnly)).ToString("dd/MM/yyyy"),
                    StockCostprice = openingstockcost,
                    StockQty = openingStockAmt,
                    AvailableStock = openingStock,
                    Particulars = "Opening Stock",
                    ProductName = "Combined"
                });

                // The grid rows follow a fixed order: opening, purchases, purchase returns,
                // manufacture, production, sales, sales returns, then closing. There is one row
                // per product in each block.
                foreach (var item in purchaseItems)
                {
                    stocks.Add(new StockMovementReportModel
                    {
                        Date = item.Date.ToString("dd/MM/yyyy"),
                        PurchaseCostprice = item.AverageCostPrice,
                        PurchaseQty = item.PurchasedQty,
                        PurchaseInward = item.AveragePurchase,
                        Particulars = "Purchase",
                        ProductName = item.ProductName
                    });
                }
                // Return rows fill the same purchase columns as purchases. They are told apart
                // only by Particulars, and their values stay positive here.
                foreach (var item in purchaseReturnItems)
                {
                    stocks.Add(new StockMovementReportModel
                    {
                        Date = item.Date.ToString("dd/MM/yyyy"),
                        PurchaseCostprice = item.AverageCostPrice,
                        PurchaseQty = item.PurchasedQty,
                        PurchaseInward = item.AveragePurchase,
                        Particulars = "Purchase Return",
                        ProductName = item.ProductName
                    });
                }
                // Manufacturing consumption is shown in the purchase columns, using the query's
                // SoldQty and AverageSales fields.
                foreach (var item in manufactureItems)
                {
                    stocks.Add(new StockMovementReportModel
                    {
                        Date = item.Date.ToString("dd/MM/yyyy"),
                        PurchaseCostprice = item.AverageSalePrice,
                        PurchaseQty = item.SoldQty,
                        PurchaseInward = item.AverageSales,
                        Particulars = "Manufacture",
                        ProductName = item.ProductName
                    });
                }
                // Production output also goes into the purchase columns, matching how it is added
                // to net inward above.
                foreach (var item in productionItems)
                {
                    stocks.Add(new StockMovementReportModel
                    {
                        Date = item.Date.ToString("dd/MM/yyyy"),
                        PurchaseCostprice = item.AverageSalePrice,
                        PurchaseQty = item.SoldQty,
                        PurchaseInward = item.AverageSales,
                        Particulars = "Production",
                        ProductName = item.ProductName
                    });
                }
                // Sales rows fill only the sales columns, so their purchase and stock fields keep
                // their defaults.
                foreach (var item in SalesItems)
                {
                    stocks.Add(new StockMovementReportModel
                    {
                        Date = item.Date.ToString("dd/MM/yyyy"),
                        SalesCostprice = item.AverageSalePrice,
                        SalesQty = item.SoldQty,
                        SalesOutward = item.AverageSales,
                        Particulars = "Sales",
                        ProductName = item.ProductName
                    });
                }
                // Sales returns use the sales columns, with positive values, like the sales rows.
                foreach (var item in salesReturnItems)
                {
                    stocks.Add(new StockMovementReportModel
                    {
                        Date = item.Date.ToString("dd/MM/yyyy"),
                        SalesCostprice = item.AverageSalePrice,
                        SalesQty = item.SoldQty,
                        SalesOutward = item.AverageSales,
                        Particulars = "Sales Return",
                        ProductName = item.ProductName
                    });
                }
                // By default the closing figures come from the same calculator result that
                // supplied the opening figures.
                decimal closingStock = closing.closingstock;
                decimal closingStockAmt = closing.closingstockqty;
                decimal closingStockCost = closing.averagecost;
                // When the range ends today or later, the closing figures are replaced by the
                // results of GetTotalClosingStockValueAsync. For example, a range ending yesterday
                // keeps the first set of figures.
                if (endDate >= DateOnly.FromDateTime(DateTime.Now))
                {
                    var closingstockobj = plcal.GetTotalClosingStockValueAsync();
                    closingStock = closingstockobj.closingstock;
                    closingStockAmt = closingstockobj.closingstockqty;
                    closingStockCost = closingstockobj.averagecost;
                }
                
                // The closing row is always dated today, whatever end date was chosen. Its cost is
                // rounded to two places away from zero, so 2.345 shows as 2.35.
                stocks.Add(new StockMovementReportModel
                {
                    Date = DateOnly.FromDateTime(DateTime.Now).ToString("dd/MM/yyyy"),
                    StockCostprice = Math.Round(closingStockCost, 2, MidpointRounding.AwayFromZero),
                    StockQty = closingStockAmt,
                    AvailableStock = closingStock,
                    Particulars = "Closing Stock",
                    ProductName = "Combined"
                });
                // Only the closing stock is fixed to two decimals on the totals label. The other
                // four totals print in their default format.
                var closingStr = closingStock.ToString("F2");
                // Bind to DataGridView
                var dataTable = ConvertToDataTable(stocks);
                // The grid is bound to a new DataTable made from the rows list, replacing any
                // earlier result.
                dgvStockReport.DataSource = dataTable;
                // The label shows the net figures computed above, not the plain sums of the grid's
                // columns.
                totalsLabel.Text = $"Totals: Purchase Inward = {purchaseInward}, Purchase Qty = {purchaseQty}, Sale Outward = {saleOutward}, Sales Qty = {salesQty}, Closing Stock = {closingStr}";
            }
        }

    }
}
