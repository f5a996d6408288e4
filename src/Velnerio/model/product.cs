/*
 * Product record with cost and sale prices, GST and cess values, stock and category, plus a
 * computed display label.
 */
namespace Velnerio.data
{
    public class product
    {
        public int product_id { get; set; }
        public string? product_name { get; set; }
        public string? sku { get; set; }
        public string? description { get; set; }
        public decimal cost_price { get; set; }
        public decimal sale_price { get; set; }
        public string? Unit { get; set; }
        public decimal GST { get; set; }
        public decimal stock { get; set; }
        public string? Categories { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public decimal discount { get; set;}
        public decimal cess { get; set;}

        public int redl {get; set;}

        /// <summary>
        /// Read-only and not stored; for product_name "Rice" and stock 12.5 it gives "Rice-12.5",
        /// and a null name gives "-12.5".
        /// </summary>
        public string display => $"{product_name}-{stock}";
    }
}
