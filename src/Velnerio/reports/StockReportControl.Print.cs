/*
 * Builds the stock movement report for one company and date range when the print button is
 * clicked. Six in-memory LINQ queries run over lists loaded through a models instance and one open
 * SQLite connection. They collect purchases, purchase returns, raw materials used in
 * manufacturing, production output, sales and sales returns, each grouped per product. Their
 * totals adjust the purchaseInward, purchaseQty, saleOutward and salesQty fields, and a
 * ProfitAndLossCalculator supplies the opening and closing stock figures. Rows are added as
 * opening stock, then each movement group, then closing stock, and the list is passed to
 * GenerateStockReport.
 */
using Velnerio.data;
using Guna.UI2.WinForms;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZXing.Common;
using ZXing.Rendering;

namespace Velnerio.reports
{
    public partial class StockReportControl : UserControl
    {
        /// <summary>
        /// Reads the company from CompanyID and the range from StartDate1 and EndDate1, so those
        /// must be set before the click. A null CompanyID falls back to company 1, and both ends of
        /// the range are inclusive in every date filter below.
        /// </summary>
        private void PrintButton_Click(object sender, EventArgs e)
        {
            // Every list below comes from this models instance, and each list call receives the
            // connection opened here.
            models df = new models();
            string dbPath = models.GetDBpath();
            // The using declaration keeps the connection open for all list calls and disposes it
            // when the method exits, including when an exception is thrown.
            using var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={dbPath}");
            connection.Open();

            int Companyid = CompanyID ?? 1;
            DateOnly startDate = StartDate1;
            DateOnly endDate = EndDate1;

            // Rows are added in display order: opening stock, then movement rows, then closing
            // stock.
            List<StockMovementReportModel> stockList = new List<StockMovementReportModel>();

            // Purchase lines per product: products are inner-joined to purchase items and their
            // purchase headers, then left-joined to unit conversions on product id, the line unit
            // matching ConvertedUnit, and type "Product". The anonymous-type keys match only when
            // all three values are equal, and the statement lambdas below make the chain run as
            // LINQ to Objects. The left join yields one row per matching conversion, or one row
            // with a null conversion when none matches.
            var purchasedItems = df.ProductList(connection, Companyid)
    .Join(df.PurchaseItemsList(Companyid, connection), // Outer source = Products, Inner source = PurchaseItems
        product => product.product_id,
        purchaseDetail => purchaseDetail.product_id,
        (product, purchaseDetail) => new { product, purchaseDetail }) // Result selector for first join
    .Join(df.PurchasesListById(Companyid, connection), // Outer source = {Product, PurchaseItem}, Inner source = Purchases
        a => a.purchaseDetail.purchase_id,
        purchase => purchase.purchase_id,
        (a, purchase) => new { a.product, a.purchaseDetail, purchase }) // Result selector for second join
    .GroupJoin(df.UnitConversionList(connection, Companyid), // Outer source = {Product, PurchaseItem, Purchases}, Inner source = UnitConversions
        a => new
        {
            productId = a.purchaseDetail.product_id,
            baseUnit = a.purchaseDetail.Unit,
            type = "Product"
        },
        uc => new
        {
            productId = uc.Productid,
            baseUnit = uc.ConvertedUnit,
            type = uc.type
        },
        (a, ucm) => new { a, ucm }) // Group join result
    .SelectMany(
        x => (x.ucm ?? new List<unitconversions> { null }).DefaultIfEmpty(), // Flatten left join
        (x, uc) => new { x.a, uc })
        .Where(x =>
        {
            // A row is kept only when the product, the purchase header and the line all carry the
            // selected company and the purchase date lies within the inclusive range.
            if (x.a.purchase == null)
                return false;

            // Check if the purchase date falls within the range
            bool isCorrectCompany = x.a.product.companyid == Companyid &&
                                    x.a.purchase.companyid == Companyid &&
                                    x.a.purchaseDetail.companyid == Companyid;
            if (isCorrectCompany) { 
                bool isWithinDateRange = x.a.purchase.purchase_date >= startDate && x.a.purchase.purchase_date <= endDate;
                return isWithinDateRange;
            }
            return false;


        })
    .Select(x =>
    {
        // A conversion whose BaseUnit differs from the line unit scales the quantity; otherwise
        // the recorded quantity is used. Example: 5 cases with factor 12 give 60, and the amount
        // is that normalized quantity times cost_price.
        decimal normalizedQty = x.uc != null && x.uc.BaseUnit != x.a.purchaseDetail.Unit
            ? x.a.purchaseDetail.quantity * x.uc.ConversionFactor
            : x.a.purchaseDetail.quantity;
        // Lines are grouped per product: PurchasedQty sums the normalized quantities, Date is the
        // latest purchase date, AverageCostPrice is the quantity-weighted cost and AveragePurchase
        // reduces to the total amount. Example: 10 at 5 and 20 at 8 give 50 + 160 = 210, so
        // AverageCostPrice 210 / 30 = 7 and AveragePurchase 30 × 210 / 30 = 210. A group whose
        // quantities sum to zero makes the decimal division throw DivideByZeroException.
        return new
        {
            Date = x.a.purchase.purchase_date,
            x.a.purchaseDetail.product_id,
            NormalizedQty = normalizedQty,
            PurchaseAmt = normalizedQty * x.a.purchaseDetail.cost_price,
            ProductName = x.a.product.product_name
        };
    }).GroupBy(x => x.product_id)
    .Select(g => new
    {
        productId = g.Key,
        PurchasedQty = g.Sum(x => x.NormalizedQty),
        Date = g.Max(x => x.Date),
        AverageCostPrice = g.Sum(x=>x.PurchaseAmt)/g.Sum(x=>x.NormalizedQty),
        AveragePurchase = g.Sum(x => x.NormalizedQty) * g.Sum(x => x.PurchaseAmt) / g.Sum(x => x.NormalizedQty),
        ProductName = g.Max(x => x.ProductName)
    })
        .ToList();


            // Purchase return lines per product are built like purchases but joined on
            // purchase_Rid and filtered on the return header's Date. The same grouping yields
            // returned quantity, weighted cost and total amount, which are later subtracted from
            // the purchase totals.
            var purchasedReturnItems = df.ProductList(connection, Companyid)
.Join(df.PurchaseReturnItems(Companyid, connection), // Outer source = Products, Inner source = PurchaseReturnItems
    product => product.product_id,
    purchaseDetail => purchaseDetail.product_id,
    (product, purchaseDetail) => new { product, purchaseDetail }) // Result selector for first join
.Join(df.PurchaseReturnListById(Companyid, connection), // Outer source = {Product, PurchaseReturnItem}, Inner source = PurchaseReturns
    a => a.purchaseDetail.purchase_Rid,
    purchase => purchase.purchase_Rid,
    (a, purchase) => new { a.product, a.purchaseDetail, purchase }) // Result selector for second join
.GroupJoin(df.UnitConversionList(connection, Companyid), // Outer source = {Product, PurchaseReturnItem, PurchaseReturn}, Inner source = UnitConversions
    a => new
    {
        productId = a.purchaseDetail.product_id,
        baseUnit = a.purchaseDetail.Unit,
        type = "Product"
    },
    uc => new
    {
        productId = uc.Productid,
        baseUnit = uc.ConvertedUnit,
        type = uc.type
    },
    (a, ucm) => new { a, ucm }) // Group join result
.SelectMany(
    x => (x.ucm ?? new List<unitconversions> { null }).DefaultIfEmpty(), // Flatten left join
    (x, uc) => new { x.a, uc })
    .Where(x =>
    {
        // These are the same company and inclusive date checks as for purchases, applied to the
        // return date.
        if (x.a.purchase == null)
            return false;

        // Check if the return date falls within the range
        bool isCorrectCompany = x.a.product.companyid == Companyid &&
                                x.a.purchase.companyid == Companyid &&
                                x.a.purchaseDetail.companyid == Companyid;
        if (isCorrectCompany)
        {
            bool isWithinDateRange = x.a.purchase.Date >= startDate && x.a.purchase.Date <= endDate;
            return isWithinDateRange;
        }
        return false;


    })
.Select(x =>
{
    // Uses the same unit normalization as purchases, and the return amount uses the line's
    // cost_price.
    decimal normalizedQty = x.uc != null && x.uc.BaseUnit != x.a.purchaseDetail.Unit
        ? x.a.purchaseDetail.quantity * x.uc.ConversionFactor
        : x.a.purchaseDetail.quantity;
    return new
    {
        Date = x.a.purchase.Date,
        x.a.purchaseDetail.product_id,
        NormalizedQty = normalizedQty,
        PurchaseAmt = normalizedQty * x.a.purchaseDetail.cost_price,
        ProductName = x.a.product.product_name
    };
}).GroupBy(x => x.product_id)
.Select(g => new
{
    productId = g.Key,
    PurchasedQty = g.Sum(x => x.NormalizedQty),
    Date = g.Max(x => x.Date),
    AverageCostPrice = g.Sum(x => x.PurchaseAmt) / g.Sum(x => x.NormalizedQty),
    AveragePurchase = g.Sum(x=>x.NormalizedQty)*g.Sum(x=>x.PurchaseAmt) / g.Sum(x=>x.NormalizedQty),
    ProductName = g.Max(x => x.ProductName)
})
    .ToList();


            // Sales lines per product are joined to sale headers on sale_id and left-joined to
            // unit conversions with the same three-part key. The aggregates use sale_price, so
            // AverageSalePrice is the quantity-weighted selling price and AverageSales the total
            // sales amount.
            var salesItems = df.ProductList(connection, Companyid)
    .Join(df.SalesItems(Companyid, connection), // Outer source = Products, Inner source = SalesItems
        product => product.product_id,
        purchaseDetail => purchaseDetail.product_id,
        (product, purchaseDetail) => new
        { product, purchaseDetail }) // Result selector for first join
    .Join(df.SalesListById(connection, Companyid), // Outer source = {Product, SalesItem}, Inner source = Sales
        a => a.purchaseDetail.sale_id,
        sale => sale.sale_id,
        (a, sale) => new { a.product, a.purchaseDetail, sale }
        )
    .GroupJoin(df.UnitConversionList(connection, Companyid), // Outer source = {Product, SalesItem, Sale}, Inner source = UnitConversions
        a => new
        {
            productId = a.purchaseDetail.product_id,
            baseUnit = a.purchaseDetail.Unit,
            type = "Product"
        },
        uc => new
        {
            productId = uc.Productid,
            baseUnit = uc.ConvertedUnit,
            type = uc.type
        },
        (a, ucm) => new { a, ucm }) // Group join result
    .SelectMany(
        x => (x.ucm ?? new List<unitconversions> { null }).DefaultIfEmpty(), // Flatten left join
        (x, uc) => new { x.a, uc })
        .Where(x =>
        {
            // Check if the sale date falls within the range
            bool isWithinDateRange = x.a.sale.sale_date >= startDate && x.a.sale.sale_date <= endDate;
            // A row passes only when the sale date is in the inclusive range and the line, sale
            // header and product all carry the selected company.
            bool isCorrectCompany = x.a.purchaseDetail.companyid == Companyid &&
                                    x.a.sale.companyid == Companyid &&
                                    x.a.product.companyid == Companyid;

            return isWithinDateRange && isCorrectCompany;
        })
    .Select(x =>
    {
        // A conversion with a different BaseUnit multiplies the sold quantity by ConversionFactor.
        // Example: 3 boxes with factor 10 give 30 units, and at a sale_price of 2 the amount is
        // 60.
        decimal normalizedQty = x.uc != null && x.uc.BaseUnit != x.a.purchaseDetail.Unit
            ? x.a.purchaseDetail.quantity * x.uc.ConversionFactor
            : x.a.purchaseDetail.quantity;
        return new
        {
            Date = x.a.sale.sale_date,
            x.a.purchaseDetail.product_id,
            NormalizedQty = normalizedQty,
            SaleAmt = normalizedQty * x.a.purchaseDetail.sale_price,
            ProductName = x.a.product.product_name
        };
    }).GroupBy(x => x.product_id)
    .Select(g => new
    {
        productId = g.Key,
        SoldQty = g.Sum(x => x.NormalizedQty),
        Date = g.Max(x => x.Date),
        AverageSalePrice = g.Sum(x => x.SaleAmt) / g.Sum(x => x.NormalizedQty),
        AverageSales = g.Sum(x => x.NormalizedQty)*g.Sum(x => x.SaleAmt) / g.Sum(x => x.NormalizedQty),
        ProductName = g.Max(x => x.ProductName)
    })
    .ToList();


            // Sales return lines per product are joined on sales_Rid and filtered on the return
            // header's Date. Their totals later reduce the sales figures, not the purchase
            // figures.
            var salesReturnItems = df.ProductList(connection, Companyid)
    .Join(df.SalesReturnItems(Companyid, connection), // Outer source = Products, Inner source = SalesReturnItems
        product => product.product_id,
        purchaseDetail => purchaseDetail.product_id,
        (product, purchaseDetail) => new { product, purchaseDetail }) // Result selector for first join
    .Join(df.SalesReturnListById(Companyid, connection), // Outer source = {Product, SalesReturnItem}, Inner source = SalesReturns
        a => a.purchaseDetail.sales_Rid,
        sale => sale.sales_Rid,
        (a, sale) => new { a.product, a.purchaseDetail, sale })
    .GroupJoin(df.UnitConversionList(connection, Companyid), // Outer source = {Product, SalesReturnItem, SalesReturn}, Inner source = UnitConversions
        a => new
        {
            productId = a.purchaseDetail.product_id,
            baseUnit = a.purchaseDetail.Unit,
            type = "Product"
        },
        uc => new
        {
            productId = uc.Productid,
            baseUnit = uc.ConvertedUnit,
            type = uc.type
        },
        (a, ucm) => new { a, ucm }) // Group join result
    .SelectMany(
        x => (x.ucm ?? new List<unitconversions> { null }).DefaultIfEmpty(), // Flatten left join
        (x, uc) => new { x.a, uc })
        .Where(x =>
        {
            // Check if the return date falls within the range
            bool isWithinDateRange = x.a.sale.Date >= startDate && x.a.sale.Date <= endDate;
            // The line, the return header and the product must all carry the selected company.
            bool isCorrectCompany = x.a.purchaseDetail.companyid == Companyid &&
                                    x.a.sale.companyid == Companyid &&
                                    x.a.product.companyid == Companyid;

            return isWithinDateRange && isCorrectCompany;
        })
    .Select(x =>
    {
        // Uses the same normalization as sales, and the amount is valued at the line's sale_price.
        decimal normalizedQty = x.uc != null && x.uc.BaseUnit != x.a.purchaseDetail.Unit
            ? x.a.purchaseDetail.quantity * x.uc.ConversionFactor
            : x.a.purchaseDetail.quantity;
        // AverageSales here equals the total return amount and AverageSalePrice the weighted
        // return price, computed the same way as for sales despite the different property order.
        return new
        {
            Date = x.a.sale.Date,
            x.a.purchaseDetail.product_id,
            NormalizedQty = normalizedQty,
            SaleAmt = normalizedQty * x.a.purchaseDetail.sale_price,
            ProductName = x.a.product.product_name
        };
    }).GroupBy(x => x.product_id)
    .Select(g => new
    {
        productId = g.Key,
        SoldQty = g.Sum(x => x.NormalizedQty),
        Date = g.Max(x => x.Date),
        AverageSales =g.Sum(x=>x.NormalizedQty)*g.Sum(x => x.SaleAmt)/ g.Sum(x=>x.NormalizedQty),
        AverageSalePrice = g.Sum(x => x.SaleAmt) / g.Sum(x => x.NormalizedQty),
        ProductName = g.Max(x => x.ProductName)
    })
    .ToList();

            // Raw materials used in manufacturing: products are matched to manufacture item lines
            // through PurchaseItemId, then to the manufacture process through
            // ManufactureProcessId. Rows are filtered by the process's ManufactureDate.
            var manufacturingItems = df.ProductList(connection, Companyid)
    .Join(df.ManufactureItemsList(Companyid, connection), // Outer source = Products, Inner source = raw materials
        product => product.product_id,
        purchaseDetail => purchaseDetail.PurchaseItemId,
        (product, purchaseDetail) => new { product, purchaseDetail }) // Result selector for first join
    .Join(df.ManufactureList(Companyid, connection), // Outer source = {Product, raw material}, Inner source = ManufactureProcesses
        a => a.purchaseDetail.ManufactureProcessId,
        sale => sale.Id,
        (a, sale) => new { a.product, a.purchaseDetail, sale }
        )
    .GroupJoin(df.UnitConversionList(connection, Companyid), // Outer source = {Product, raw material, ManufactureProcess}, Inner source = UnitConversions
        a => new
        {
            productId = a.purchaseDetail.PurchaseItemId,
            baseUnit = a.purchaseDetail.Unit,
            type = "Product"
        },
        uc => new
        {
            productId = uc.Productid,
            baseUnit = uc.ConvertedUnit,
            type = uc.type
        },
        (a, ucm) => new { a, ucm }) // Group join result
    .SelectMany(
        x => (x.ucm ?? new List<unitconversions> { null }).DefaultIfEmpty(), // Flatten left join
        (x, uc) => new { x.a, uc })
        .Where(x =>
        {
            // Check if the manufacture date falls within the range
            bool isWithinDateRange = x.a.sale.ManufactureDate >= startDate && x.a.sale.ManufactureDate <= endDate;
            // The item line, the process and the product must all carry the selected company, and
            // the manufacture date must be in the inclusive range.
            bool isCorrectCompany = x.a.purchaseDetail.companyid == Companyid &&
                                    x.a.sale.companyid == Companyid &&
                                    x.a.product.companyid == Companyid;

            return isWithinDateRange && isCorrectCompany;
        })
    .Select(x =>
    {
        // Takes QuantityUsed as recorded, valued at QuantityUsed × Cost, and groups by
        // PurchaseItemId under sales-style names. SoldQty is the quantity consumed,
        // AverageSalePrice the weighted unit cost and AverageSales the total cost. Example: 4 at
        // 25 and 6 at 30 give 280, SoldQty 10, average 28.
        return new
        {
            Date = x.a.sale.ManufactureDate,
            x.a.purchaseDetail.PurchaseItemId,
            NormalizedQty = x.a.purchaseDetail.QuantityUsed,
            CostPrice = x.a.purchaseDetail.QuantityUsed * x.a.purchaseDetail.Cost,
            ProductName = x.a.product.product_name
        };
    }).GroupBy(x => x.PurchaseItemId)
    .Select(g => new
    {
        PurchaseItemId = g.Key,
        SoldQty = g.Sum(x => x.NormalizedQty),
        Date = g.Max(x => x.Date),
        AverageSalePrice =g.Sum(x=>x.CostPrice)/ g.Sum(x=>x.NormalizedQty),
        AverageSales =g.Sum(x=>x.NormalizedQty) * g.Sum(x=>x.CostPrice) / g.Sum(x=>x.NormalizedQty),
        ProductName = g.Max(x => x.ProductName)
    })
    .ToList();

            // Finished goods from manufacturing: products are joined directly to manufacture
            // processes through ProductItemId, with no unit conversion step.
            var manufactureItems = df.ProductList(connection, Companyid)
    .Join(df.ManufactureList(Companyid, connection), // Outer source = Products, Inner source = ManufactureProcesses
        product => product.product_id,
        purchaseDetail => purchaseDetail.ProductItemId,
        (product, purchaseDetail) => new { product, purchaseDetail })// Result selector for first join

        .Where(a =>
        {

            // Check if the manufacture date falls within the range
            bool isWithinDateRange = a.purchaseDetail.ManufactureDate >= startDate && a.purchaseDetail.ManufactureDate <= endDate;
            // Rows need the process and the product to carry the selected company, and the
            // manufacture date must be in the inclusive range.
            bool isCorrectCompany = a.purchaseDetail.companyid == Companyid &&
                                    a.purchaseDetail.companyid == Companyid &&
                                    a.product.companyid == Companyid;

            return isWithinDateRange && isCorrectCompany;
        })
    .Select(a =>
    {

        // Output is valued at QuantityProduced × CostPerUnit. Per product, SoldQty is the quantity
        // produced and AverageSalePrice the weighted unit cost. AverageSales is sumCost × sumQty /
        // sumQty, which equals the total cost when the quantity is nonzero.
        return new
        {
            Date = a.purchaseDetail.ManufactureDate,
            a.purchaseDetail.ProductItemId,
            NormalizedQty = a.purchaseDetail.QuantityProduced,
            CostPrice = a.purchaseDetail.QuantityProduced * a.purchaseDetail.CostPerUnit,
            ProductName = a.product.product_name
        };
    })
    .GroupBy(x => x.ProductItemId)
    .Select(g => new
    {
        ProductItemId = g.Key,
        SoldQty = g.Sum(x => x.NormalizedQty),
        Date = g.Max(x => x.Date),
        AverageSalePrice = g.Sum(x => x.CostPrice) / g.Sum(x => x.NormalizedQty),
        AverageSales = g.Sum(x => x.CostPrice) * g.Sum(x => x.NormalizedQty) / g.Sum(x => x.NormalizedQty),
        ProductName = g.Max(x => x.ProductName)
    })
    .ToList();



            // These four totals are fields of the control rather than locals, and each click
            // overwrites them instead of adding to them.
            purchaseInward = purchasedItems.Sum(p => p.AveragePurchase);
            purchaseQty = purchasedItems.Sum(p => p.PurchasedQty);
            saleOutward = salesItems.Sum(p=>p.AverageSales);
            salesQty = salesItems.Sum(p => p.SoldQty);
            // The return, sales return and consumption totals are gathered here and applied below.
            var pr = purchasedReturnItems.Sum(p => p.AveragePurchase);
            var prq= purchasedReturnItems.Sum(p => p.PurchasedQty);
            var sr = salesReturnItems.Sum(p=>p.AverageSales);
            var srq = salesReturnItems.Sum(p=>p.SoldQty);
            var mr = manufacturingItems.Sum(p => p.AverageSales);
            var mrq = manufacturingItems.Sum(p=>p.SoldQty);

            // Purchase returns and consumed raw materials reduce the inward value and quantity,
            // and sales returns reduce the outward figures. Production then adds back to inward.
            // Example: purchases 1000, returns 100, consumed 200 and produced 400 give
            // purchaseInward 1000 − 100 − 200 + 400 = 1100.
            purchaseInward-=pr;
            purchaseQty -= prq;
            saleOutward -= sr;
            salesQty-=srq;
            purchaseInward-=mr;
            purchaseQty-=mrq;
            purchaseInward +=manufactureItems.Sum(p=>p.AverageSales);
            purchaseQty += manufactureItems.Sum(p => p.SoldQty);
            // The calculator gets the same range, models instance and company. Its
            // GetNewClosingStockAsync result is read directly rather than awaited and supplies
            // both the opening figures used here and the closing figures used later.
            var pf = new ProfitAndLossCalculator(startDate, endDate, df, Companyid);
            var sss = pf.GetNewClosingStockAsync();
            var openingStock = sss.openingstock;
            var openingStockQty = sss.openingstockqty;
            var openingAveCost = sss.averagecostos;
            // Picks the first financial year of the company that contains startDate, with both
            // ends inclusive. If none does, the opening row shows the default DateOnly,
            // 01/01/0001.
            financial_year fyear = df.FinancialYearsList(connection, Companyid).Where(f => f.start_date <= startDate && f.end_time >= startDate && f.companyid == Companyid).FirstOrDefault();
            // The opening row fills only the stock columns and is named Combined, since the
            // calculator's figures are for the whole company, not one product. In "dd/MM/yyyy" the
            // slash is replaced by the current culture's date separator.
            stockList.Add(new StockMovementReportModel
            {
                Date = fyear != null ? fyear.start_date.ToString("dd/MM/yyyy") : default(DateOnly).ToString("dd/MM/yyyy"),
                StockCostprice = openingAveCost,
                StockQty = openingStockQty,
                AvailableStock = openingStock,
                Particulars = "Opening Stock",
                ProductName = "Combined"
            });
            // Adds one row per purchased product, dated with its latest purchase in the range, and
            // these purchase rows fill only the Purchase columns.
            foreach (var detail in purchasedItems)
            {
                stockList.Add(new StockMovementReportModel
                {
                    Date = detail.Date.ToString("dd/MM/yyyy"),
                    PurchaseCostprice = detail.AverageCostPrice,
                    PurchaseQty = detail.PurchasedQty,
                    PurchaseInward = detail.AveragePurchase,
                    Particulars = "Purchase",
                    ProductName = detail.ProductName
                });


            }
            // Purchase return amounts are shown as computed, not negated, so only the Particulars
            // text distinguishes them from purchases.
            foreach (var detail in purchasedReturnItems)
            {
                stockList.Add(new StockMovementReportModel
                {
                    Date = detail.Date.ToString("dd/MM/yyyy"),
                    PurchaseCostprice = detail.AverageCostPrice,
                    PurchaseQty = detail.PurchasedQty,
                    PurchaseInward = detail.AveragePurchase,
                    Particulars = "Purchase Return",
                    ProductName = detail.ProductName
                });
            }

            // Raw material consumption is listed in the Purchase columns under the label
            // Manufacture.
            foreach (var detail in manufacturingItems)
            {
                stockList.Add(new StockMovementReportModel
                {
                    Date = detail.Date.ToString("dd/MM/yyyy"),
                    PurchaseCostprice = detail.AverageSalePrice,
                    PurchaseQty = detail.SoldQty,
                    PurchaseInward = detail.AverageSales,
                    Particulars = "Manufacture",
                    ProductName = detail.ProductName
                });
            }
            // Finished goods output is listed in the Purchase columns under the label Production.
            foreach (var detail in manufactureItems)
            {
                stockList.Add(new StockMovementReportModel
                {
                    Date = detail.Date.ToString("dd/MM/yyyy"),
                    PurchaseCostprice = detail.AverageSalePrice,
                    PurchaseQty = detail.SoldQty,
                    PurchaseInward = detail.AverageSales,
                    Particulars = "Production",
                    ProductName = detail.ProductName
                });
            }

            // Sales rows fill only the Sales columns, each dated with the product's latest sale in
            // the range.
            foreach (var detail in salesItems)
            {
                stockList.Add(new StockMovementReportModel
                {
                    Date = detail.Date.ToString("dd/MM/yyyy"),
                    SalesCostprice = detail.AverageSalePrice,
                    SalesQty = detail.SoldQty,
                    SalesOutward = detail.AverageSales,
                    Particulars = "Sales",
                    ProductName = detail.ProductName
                });


            }
            // Sales returns also use the Sales columns, with amounts shown as computed rather than
            // negated.
            foreach (var detail in salesReturnItems)
            {
                stockList.Add(new StockMovementReportModel
                {
                    Date = detail.Date.ToString("dd/MM/yyyy"),
                    SalesCostprice = detail.AverageSalePrice,
                    SalesQty = detail.SoldQty,
                    SalesOutward =detail.AverageSales,
                    Particulars = "Sales Return",
                    ProductName = detail.ProductName
                });
            }

            // The closing figures default to the calculator's result for the selected range.
            var ss = sss.closingstock;
            var qs = sss.closingstockqty;
            var aa = sss.averagecost;
            // When the range ends today or later by the local clock, the closing figures come
            // instead from GetTotalClosingStockValueAsync, which is also read without awaiting.
            if (endDate >= DateOnly.FromDateTime(DateTime.Now))
            {
                var ff = pf.GetTotalClosingStockValueAsync();
                ss = ff.closingstock;
                qs = ff.closingstockqty;
                aa = ff.averagecost;
            }
            // The closing row is always dated today, whatever the end date of the range.
            stockList.Add(new StockMovementReportModel
            {
                Date = DateOnly.FromDateTime(DateTime.Now).ToString("dd/MM/yyyy"),
                StockCostprice = aa,
                StockQty = qs,
                AvailableStock = ss,
                Particulars = "Closing Stock",
                ProductName = "Combined"
            });
            // ClosingStockss holds the closing value as text with two decimals, formatted with the
            // current culture.
            ClosingStockss = ss.ToString("F2");
            // Passes the finished rows and the range to GenerateStockReport. The connection stays
            // open during this call and is disposed after it returns.
            GenerateStockReport(stockList, startDate, endDate);



        }
    }
}
