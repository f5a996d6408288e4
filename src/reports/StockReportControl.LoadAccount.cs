/*
 * Builds a stock movement report for one company over a financial-year date range and shows it in
 * a grid with a totals line. It reads products, purchases, purchase returns, sales, sales returns,
 * manufacture consumption and production through the same open SQLite connection. Each source is
 * joined to products and unit conversions, filtered by date and company, and grouped into one row
 * per product. Opening and closing stock come from ProfitAndLossCalculator. The rows go into a
 * DataTable bound to dgvStockReport, and the net purchase and sales totals go to totalsLabel. It
 * relies on the fields YearID, CompanyID, StartDate1 and EndDate1, and it writes the last two
 * along with the four running totals.
 */
using FuzzySharp.Utils;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Velnerio.data;
using SkiaSharp;
using iText.Kernel.Pdf;
using Document = iText.Layout.Document;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Kernel.Colors;
using ClosedXML.Excel;
using System.Text.Json;
using System.Security.Cryptography;
using System.Net.Http;
using ZXing;
using System.Net.Http.Headers;
using Guna.UI2.WinForms.Enums;
using DataTable = System.Data.DataTable;
using iText.Layout.Borders;
using FontAwesome.Sharp;

namespace Velnerio.reports
{
    public partial class StockReportControl : UserControl
    {
        /// <summary>
        /// Sets StartDate1 and EndDate1 from the session financial year, then replaces the grid
        /// contents and both labels. Every model query runs inside the using block, and each one
        /// ends in ToList, so all data is read before the connection is disposed. The net totals
        /// are assigned to purchaseInward, purchaseQty, saleOutward and salesQty, which are fields,
        /// so later code can read them after this method returns.
        /// </summary>
        private void LoadAccount()
        {
            var sessionFinancialYear = YearID;
            models model = new();
            string connectionstring = @"Data Source=" + models.GetDBpath();

            // Every model list call below takes this one connection instead of opening its own.
            using (SQLiteConnection conn = new(connectionstring))
            {
                conn.Open();


                // When no company is selected, everything is scoped to company 1.
                int Companyid = CompanyID ?? 1; ;


                List<StockMovementReportModel> report = new List<StockMovementReportModel>();


                // With no session year, or with a year id that matches no financial year,
                // StartDate1 and EndDate1 keep whatever values they already had, and the report
                // uses them.
                if (sessionFinancialYear != null)
                {
                    // Finds the financial year whose id equals the session year and that belongs
                    // to the current company. FirstOrDefault returns null if none matches, and
                    // that case skips the date update.
                    var yearid = model.FinancialYearsList(conn, CompanyID ?? 1).FirstOrDefault(f => f.financial_year_id == sessionFinancialYear && f.companyid == Companyid);

                    if (yearid != null)
                    {
                        string dateFormat = "dd/MM/yyyy";
                        // Formatting the dates and parsing them back with the same invariant
                        // pattern gives the same calendar day. DateOnly.FromDateTime then keeps
                        // only the date part.
                        string _startDate = yearid.start_date.ToString(dateFormat);
                        string _endDate = yearid.end_time.ToString(dateFormat);

                        DateTime parsedStartDate = DateTime.ParseExact(_startDate, dateFormat, CultureInfo.InvariantCulture);
                        DateTime parsedEndDate = DateTime.ParseExact(_endDate, dateFormat, CultureInfo.InvariantCulture);

                        StartDate1 = DateOnly.FromDateTime(parsedStartDate);
                        EndDate1 = DateOnly.FromDateTime(parsedEndDate);
                    }

                    model.FinancialYearsList(conn, Companyid).FirstOrDefault(fy => fy.start_date <= DateOnly.FromDateTime(DateTime.Today) &&
                                                                              fy.end_time >= DateOnly.FromDateTime(DateTime.Today) && fy.companyid == Companyid);
                }

                // Both bounds are inclusive in every query below, so a transaction dated on
                // endDate is counted.
                DateOnly endDate = EndDate1;
                DateOnly startDate = StartDate1;

                // The range label always uses the dd/MM/yyyy form, whatever the current culture.
                reportRangeLabel.Text = $"Stock Report from {startDate:dd/MM/yyyy} to {endDate:dd/MM/yyyy}";

                // Purchases. The group join on unit conversion, followed by DefaultIfEmpty, is a
                // left join. A line with no conversion row still appears, with uc null. If several
                // conversion rows match, the same line appears once for each of them. The match
                // needs the same product, a ConvertedUnit equal to the line's unit, and conversion
                // type "Product".
                var itemsPurchase = (from product in model.ProductList(conn, Companyid)
                                     join purchaseDetail in model.PurchaseItemsList(Companyid, conn)
                                         on product.product_id equals purchaseDetail.product_id
                                     join purchase in model.PurchasesListById(Companyid, conn)
                                         on purchaseDetail.purchase_id equals purchase.purchase_id
                                     join uc in model.UnitConversionList(conn, Companyid)
                                         on new { PurchaseItemId = purchaseDetail.product_id, PurchaseUnit = purchaseDetail.Unit, type = "Product" }
                                         equals new { PurchaseItemId = uc.Productid, PurchaseUnit = uc.ConvertedUnit, type = uc.type } into normalizeGroup
                                     from uc in normalizeGroup.DefaultIfEmpty()
                                     where purchase != null
                                           && purchase.purchase_date >= startDate
                                           && purchase.purchase_date <= endDate && product.companyid == Companyid && purchase.companyid == Companyid && purchaseDetail.companyid == Companyid
                                     let normalizedQty = (uc != null) && (uc.BaseUnit != purchaseDetail.Unit)
                                     ? purchaseDetail.quantity * uc.ConversionFactor
                                     : purchaseDetail.quantity
                                     select new
                                     {
                                         // One row per purchase line, with quantity in base units
                                         // and cost equal to the normalized quantity times
                                         // cost_price. For example, a line of 2 in a converted
                                         // unit with ConversionFactor 12 gives 24, and at
                                         // cost_price 5 that is 120.
                                         Date = purchase.purchase_date,
                                         product_id = purchaseDetail.product_id,
                                         PurchasedQty = normalizedQty,
                                         PurchasedCost = normalizedQty * purchaseDetail.cost_price,
                                         ProductName = product.product_name
                                     } into x
                                     group x by x.product_id into g
                                     select new
                                     {
                                         // Grouping by product id alone merges every purchase of
                                         // that product in the range into one row. Date becomes
                                         // the latest purchase date, and ProductName the largest
                                         // name string. AverageCostPrice is total cost divided by
                                         // total quantity. AveragePurchase is total quantity times
                                         // total cost divided by total quantity, which equals
                                         // total cost. For example, 10 at 5 and 5 at 8 give
                                         // quantity 15, cost 90, average 6, and AveragePurchase
                                         // 90.
                                         ProductId = g.Key,
                                         PurchasedQty = g.Sum(x => x.PurchasedQty),
                                         Date = g.Max(x => x.Date),
                                         AverageCostPrice = (g.Sum(x => x.PurchasedCost) / g.Sum(x => x.PurchasedQty)),
                                         AveragePurchase = (g.Sum(x => x.PurchasedQty) * (g.Sum(x => x.PurchasedCost)) / g.Sum(x => x.PurchasedQty)),
                                         ProductName = g.Max(x => x.ProductName)
                                     }).ToList();

                // Purchase returns use the same shape as purchases. Lines are linked to their
                // return header through purchase_Rid and filtered on the header's Date. The
                // resulting figures are positive here and are only subtracted later, in the
                // totals.
                var itemsPurchaseReturn = (from product in model.ProductList(conn, Companyid)
                                           join purchaseDetail in model.PurchaseReturnItems(Companyid, conn)
                                               on product.product_id equals purchaseDetail.product_id
                                           join purchase in model.PurchaseReturnListById(Companyid, conn)
                                               on purchaseDetail.purchase_Rid equals purchase.purchase_Rid
                                           join uc in model.UnitConversionList(conn, Companyid)
                                               on new { PurchaseItemId = purchaseDetail.product_id, PurchaseUnit = purchaseDetail.Unit, type = "Product" }
                                               equals new { PurchaseItemId = uc.Productid, PurchaseUnit = uc.ConvertedUnit, type = uc.type } into normalizeGroup
                                           from uc in normalizeGroup.DefaultIfEmpty()
                                           where purchase != null
                                                 && purchase.Date >= startDate
                                                 && purchase.Date <= endDate && product.companyid == Companyid && purchase.companyid == Companyid && purchaseDetail.companyid == Companyid
                                           let normalizedQty = (uc != null) && (uc.BaseUnit != purchaseDetail.Unit)
                                           ? purchaseDetail.quantity * uc.ConversionFactor
                                           : purchaseDetail.quantity
                                           select new
                                           {
                                               Date = purchase.Date,
                                               product_id = purchaseDetail.product_id,
                                               PurchasedQty = normalizedQty,
                                               PurchasedCost = normalizedQty * purchaseDetail.cost_price,
                                               ProductName = product.product_name
                                           } into x
                                           group x by x.product_id into g
                                           select new
                                           {
                                               ProductId = g.Key,
                                               PurchasedQty = g.Sum(x => x.PurchasedQty),
                                               Date = g.Max(x => x.Date),
                                               AverageCostPrice = (g.Sum(x => x.PurchasedCost) / g.Sum(x => x.PurchasedQty)),
                                               AveragePurchase = (g.Sum(x => x.PurchasedQty) * (g.Sum(x => x.PurchasedCost)) / g.Sum(x => x.PurchasedQty)),
                                               ProductName = g.Max(x => x.ProductName)
                                           }).ToList();

                // Sales use the same left join for unit normalization. Value is the normalized
                // quantity times sale_price, so AverageSalePrice is a quantity-weighted selling
                // price and AverageSales is the total sales value.
                var itemsSales = (from product in model.ProductList(conn, Companyid)
                                  join si in model.SalesItems(Companyid, conn)
                                      on product.product_id equals si.product_id
                                  join s in model.SalesListById(conn, Companyid)
                                      on si.sale_id equals s.sale_id
                                  join uc in model.UnitConversionList(conn, Companyid)
                                      on new { PurchaseItemId = si.product_id, PurchaseUnit = si.Unit, type = "Product" }
                                      equals new { PurchaseItemId = uc.Productid, PurchaseUnit = uc.ConvertedUnit, type = uc.type } into normalizeGroup
                                  from uc in normalizeGroup.DefaultIfEmpty()
                                  where s.sale_date >= startDate
                                        && s.sale_date <= endDate && si.companyid == Companyid && s.companyid == Companyid && product.companyid == Companyid
                                  let normalizedQty = (uc != null) && (uc.BaseUnit != si.Unit)
                                  ? si.quantity * uc.ConversionFactor
                                  : si.quantity
                                  select new
                                  {
                                      Date = s.sale_date,
                                      product_id = si.product_id,
                                      SoldQty = normalizedQty,
                                      SoldCostprice = normalizedQty * si.sale_price,
                                      ProductName = product.product_name
                                  } into x
                                  group x by x.product_id into g
                                  select new
                                  {
                                      ProductId = g.Key,
                                      Date = g.Max(x => x.Date),
                                      SoldQty = g.Sum(x => x.SoldQty),
                                      AverageSalePrice = (g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                      AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                      ProductName = g.Max(x => x.ProductName)
                                  }).ToList();

                // Sales returns are linked through sales_Rid and dated by the return header's
                // Date. Their values are built with sale_price, just as sales are.
                var itemsSalesReturn = (from product in model.ProductList(conn, Companyid)
                                        join si in model.SalesReturnItems(Companyid, conn)
                                            on product.product_id equals si.product_id
                                        join s in model.SalesReturnListById(Companyid, conn)
                                            on si.sales_Rid equals s.sales_Rid
                                        join uc in model.UnitConversionList(conn, Companyid)
                                            on new { PurchaseItemId = si.product_id, PurchaseUnit = si.Unit, type = "Product" }
                                            equals new { PurchaseItemId = uc.Productid, PurchaseUnit = uc.ConvertedUnit, type = uc.type } into normalizeGroup
                                        from uc in normalizeGroup.DefaultIfEmpty()
                                        where s.Date >= startDate
                                              && s.Date <= endDate && si.companyid == Companyid && s.companyid == Companyid && product.companyid == Companyid
                                        let normalizedQty = (uc != null) && (uc.BaseUnit != si.Unit)
                                        ? si.quantity * uc.ConversionFactor
                                        : si.quantity
                                        select new
                                        {
                                            Date = s.Date,
                                            product_id = si.product_id,
                                            SoldQty = normalizedQty,
                                            SoldCostprice = normalizedQty * si.sale_price,
                                            ProductName = product.product_name
                                        } into x
                                        group x by x.product_id into g
                                        select new
                                        {
                                            ProductId = g.Key,
                                            Date = g.Max(x => x.Date),
                                            SoldQty = g.Sum(x => x.SoldQty),
                                            AverageSalePrice = (g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                            AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                            ProductName = g.Max(x => x.ProductName)
                                        }).ToList();

                // Manufacture consumption. The items used in a manufacture process are matched to
                // products through PurchaseItemId, and to their process through
                // ManufactureProcessId, which is dated by ManufactureDate.
                var itemsManufacture = (from product in model.ProductList(conn, Companyid)
                                        join si in model.ManufactureItemsList(Companyid, conn)
                                            on product.product_id equals si.PurchaseItemId
                                        join s in model.ManufactureList(Companyid, conn)
                                            on si.ManufactureProcessId equals s.Id
                                        join uc in model.UnitConversionList(conn, Companyid)
                                            on new { PurchaseItemId = si.PurchaseItemId, PurchaseUnit = si.Unit, type = "Product" }
                                            equals new { PurchaseItemId = uc.Productid, PurchaseUnit = uc.ConvertedUnit, type = uc.type } into normalizeGroup
                                        from uc in normalizeGroup.DefaultIfEmpty()
                                        where s.ManufactureDate >= startDate
                                              && s.ManufactureDate <= endDate && si.companyid == Companyid && s.companyid == Companyid && product.companyid == Companyid
                                        let normalizedQty = (uc != null) && (uc.BaseUnit != si.Unit)
                                        ? si.QuantityUsed * uc.ConversionFactor
                                        : si.QuantityUsed
                                        select new
                                        {
                                            // Quantity and value here come from QuantityUsed and
                                            // QuantityUsed times Cost on each line. The property
                                            // names mirror the sales query, but these figures are
                                            // consumed stock.
                                            Date = s.ManufactureDate,
                                            PurchaseItemId = si.PurchaseItemId,
                                            SoldQty = si.QuantityUsed,
                                            SoldCostprice = si.QuantityUsed * si.Cost,
                                            ProductName = product.product_name
                                        } into x
                                        group x by x.PurchaseItemId into g
                                        select new
                                        {
                                            ProductId = g.Key,
                                            Date = g.Max(x => x.Date),
                                            SoldQty = g.Sum(x => x.SoldQty),
                                            AverageSalePrice = (g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                            AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                            ProductName = g.Max(x => x.ProductName)
                                        }).ToList();



                // Production. Finished products are matched to manufacture processes through
                // ProductItemId, with no unit conversion join. Quantity is QuantityProduced, and
                // value is QuantityProduced times CostPerUnit.
                var itemsProduction = (from product in model.ProductList(conn, Companyid)
                                       join s in model.ManufactureList(Companyid, conn)
                                       on product.product_id equals s.ProductItemId
                                       where s.ManufactureDate >= startDate
                                             && s.ManufactureDate <= endDate && s.companyid == Companyid && s.companyid == Companyid && product.companyid == Companyid
                                       select new
                                       {
                                           Date = s.ManufactureDate,
                                           ProductItemId = s.ProductItemId,
                                           SoldQty = s.QuantityProduced,
                                           SoldCostprice = s.QuantityProduced * s.CostPerUnit,
                                           ProductName = product.product_name
                                       } into x
                                       group x by x.ProductItemId into g
                                       select new
                                       {
                                           ProductId = g.Key,
                                           Date = g.Max(x => x.Date),
                                           SoldQty = g.Sum(x => x.SoldQty),
                                           AverageSalePrice = (g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                           AverageSales = (g.Sum(x => x.SoldQty) * g.Sum(x => x.SoldCostprice) / g.Sum(x => x.SoldQty)),
                                           ProductName = g.Max(x => x.ProductName)
                                       }).ToList();



                // Each total sums the per-product aggregates. For purchases, that is the sum of
                // the total costs.
                purchaseInward = itemsPurchase.Sum(p => p.AveragePurchase);
                purchaseQty = itemsPurchase.Sum(p => p.PurchasedQty);
                saleOutward = itemsSales.Sum(p => p.AverageSales);
                salesQty = itemsSales.Sum(p => p.SoldQty);
                var manofatureAmount = itemsManufacture.Sum(p => p.AverageSales);
                var manofatureQty = itemsManufacture.Sum(p => p.SoldQty);
                var prodAmount = itemsProduction.Sum(p => p.AverageSales);
                var prodQty = itemsProduction.Sum(p => p.SoldQty);

                var prAmount = itemsPurchaseReturn.Sum(p => p.AveragePurchase);
                var prQty = itemsPurchaseReturn.Sum(p => p.PurchasedQty);
                var srAmount = itemsSalesReturn.Sum(p => p.AverageSales);
                var srQty = itemsSalesReturn.Sum(p => p.SoldQty);

                // Net inward is purchases minus purchase returns minus consumed materials plus
                // produced goods. Net outward is sales minus sales returns. For example, purchases
                // 1000, returns 100, consumption 200 and production 300 give a net inward of 1000.
                purchaseInward -= prAmount;
                purchaseQty -= prQty;
                saleOutward -= srAmount;
                salesQty -= srQty;


                purchaseInward -= manofatureAmount;
                purchaseQty -= manofatureQty;

                purchaseInward += prodAmount;
                purchaseQty += prodQty;


                // The calculator receives the same range, model and company. The value it returns
                // supplies both the opening figures used here and the default closing figures used
                // further down.
                ProfitAndLossCalculator calculator = new(startDate, endDate, model, Companyid);
                var closingStockOpening = calculator.GetNewClosingStockAsync();

                var openingStockAmountOpening = closingStockOpening.openingstock;
                var openingStockQtyOpening = closingStockOpening.openingstockqty;
                var averageCostOs = closingStockOpening.averagecostos;


                // The opening row is dated at the start of the financial year that contains
                // startDate. If none contains it, the default DateOnly is used, which prints as
                // 01/01/0001.
                var financialyearDate = (model.FinancialYearsList(conn, Companyid)
        .Where(f => f.start_date <= startDate && f.end_time >= startDate && f.companyid == Companyid)).FirstOrDefault();


                DateOnly financialyear = new DateOnly();
                if (financialyearDate != null)
                {
                    financialyear = financialyearDate.start_date;

                }

                // The opening row comes first in the report and covers all products together,
                // which is why its name is "Combined". It fills only the stock columns.
                report.Add(new StockMovementReportModel() { Date = financialyear.ToString("dd/MM/yyyy"), StockCostprice = averageCostOs, StockQty = openingStockQtyOpening, AvailableStock = openingStockAmountOpening, Particulars = "Opening Stock", ProductName = "Combined" });
                // Rows are added in a fixed order after the opening row: purchases, purchase
                // returns, manufacture, production, sales, sales returns, and then closing. Each
                // one carries the latest date for its product.
                foreach (var item in itemsPurchase)
                {
                    report.Add(new StockMovementReportModel { Date = item.Date.ToString("dd/MM/yyyy"), PurchaseCostprice = item.AverageCostPrice, PurchaseQty = item.PurchasedQty, PurchaseInward = item.AveragePurchase, Particulars = "Purchase", ProductName = item.ProductName });
                }


                foreach (var item in itemsPurchaseReturn)
                {
                    report.Add(new StockMovementReportModel { Date = item.Date.ToString("dd/MM/yyyy"), PurchaseCostprice = item.AverageCostPrice, PurchaseQty = item.PurchasedQty, PurchaseInward = item.AveragePurchase, Particulars = "Purchase Return", ProductName = item.ProductName });
                }


                // Manufacture consumption and production both go into the purchase columns. Only
                // Particulars tells them apart from purchases.
                foreach (var item in itemsManufacture)
                {
                    report.Add(new StockMovementReportModel { Date = item.Date.ToString("dd/MM/yyyy"), PurchaseCostprice = item.AverageSalePrice, PurchaseQty = item.SoldQty, PurchaseInward = item.AverageSales, Particulars = "Manufacture", ProductName = item.ProductName });
                }


                foreach (var item in itemsProduction)
                {
                    report.Add(new StockMovementReportModel { Date = item.Date.ToString("dd/MM/yyyy"), PurchaseCostprice = item.AverageSalePrice, PurchaseQty = item.SoldQty, PurchaseInward = item.AverageSales, Particulars = "Production", ProductName = item.ProductName });
                }

                foreach (var item in itemsSales)
                {
                    report.Add(new StockMovementReportModel { Date = item.Date.ToString("dd/MM/yyyy"), SalesCostprice = item.AverageSalePrice, SalesQty = item.SoldQty, SalesOutward = item.AverageSales, Particulars = "Sales", ProductName = item.ProductName });

                }

                foreach (var item in itemsSalesReturn)
                {
                    report.Add(new StockMovementReportModel { Date = item.Date.ToString("dd/MM/yyyy"), SalesCostprice = item.AverageSalePrice, SalesQty = item.SoldQty, SalesOutward = item.AverageSales, Particulars = "Sales Return", ProductName = item.ProductName });

                }


                // By default, the closing figures come from the same calculator call as the
                // opening figures.
                var closingStock = closingStockOpening.closingstock;
                var closingStockQty = closingStockOpening.closingstockqty;
                var averageCost = closingStockOpening.averagecost;

                // When the range reaches today or later, the closing figures come from
                // GetTotalClosingStockValueAsync instead.
                if (endDate >= DateOnly.FromDateTime(DateTime.Now))
                {
                    var closingStockOpening2 = calculator.GetTotalClosingStockValueAsync();

                    closingStock = closingStockOpening2.closingstock;
                    closingStockQty = closingStockOpening2.closingstockqty;
                    averageCost = closingStockOpening2.averagecost;
                }

                // The closing row is always dated today, even when endDate is in the past. Only
                // its average cost is rounded, to two places, with midpoints rounded away from
                // zero, so 2.345 becomes 2.35.
                report.Add(new StockMovementReportModel() { Date = DateOnly.FromDateTime(DateTime.Now).ToString("dd/MM/yyyy"), StockCostprice = Math.Round(averageCost, 2, MidpointRounding.AwayFromZero), StockQty = closingStockQty, AvailableStock = closingStock, Particulars = "Closing Stock", ProductName = "Combined" });



                // F2 uses the current culture, so the decimal separator in the totals line follows
                // the machine settings.
                string value = closingStock.ToString("F2");


                // Report table



                DataTable tb = ConvertToDataTable(report);


                // Binding the new table replaces any rows from an earlier call.
                dgvStockReport.DataSource = tb;
                // The four net totals are written with default formatting, and only the closing
                // stock uses the two-decimal string.
                totalsLabel.Text = $"Totals: Purchase Inward = {purchaseInward}, Purchase Qty = {purchaseQty}, Sale Outward = {saleOutward}, Sales Qty = {salesQty},  Closing Stock = {value}";



            }


        }
    }
}
