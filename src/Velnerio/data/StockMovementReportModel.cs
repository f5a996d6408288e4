/*
 * One row of a stock movement report, labelled by a Date string, Particulars and ProductName.
 * Purchases, sales, manufacturing use and manufacturing output each get three decimal columns: a
 * base column, a Qty column and a Costprice column. These are followed by AvailableStock,
 * StockQtyDate, StockQty and StockCostprice. All of these are stored values, not computed here.
 */
namespace Velnerio.data
{
    public class StockMovementReportModel
    {
        public string Date { get; set; }
        public string Particulars { get; set; }
        public string ProductName { get; set; }
        public decimal PurchaseInward { get; set; }
        public decimal PurchaseQty { get; set; }
        public decimal PurchaseCostprice { get; set; }
        public decimal SalesOutward { get; set; }
        public decimal SalesQty { get; set; }
        public decimal SalesCostprice { get; set; }
        public decimal ManuUsed {  get; set; }
        public decimal ManuUsedQty { get; set; }
        public decimal ManuUsedCostPrice { get; set; }
        public decimal ManuProduced {  get; set; }
        public decimal ManuProducedQty { get; set; }
        public decimal ManuProducedCostPrice { get; set; }
        public decimal AvailableStock { get; set; }
        public decimal StockQtyDate { get; set; }
        public decimal StockQty {  get; set; }
        public decimal StockCostprice {  get; set; }
    }
}
