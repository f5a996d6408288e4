namespace Velnerio.data
{
    // A product's closing stock: quantity, average price and value.
    public class AveragePriceQty
    {
        public decimal Quantity { get; set; }
        public decimal AveragePrice { get; set; }
        public decimal ClosingStockvalue { get; set; }
    }
}
