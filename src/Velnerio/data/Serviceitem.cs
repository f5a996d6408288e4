/*
 * Data class for one service line on a sale, tied by sale_id, naming the service by supplier_id
 * and service_name and carrying quantity, price, discount, GST and cess figures.
 */
namespace Velnerio.data
{
    /// <summary>
    /// Differs from serviceitems in name and in having service_name; the two are separate types.
    /// </summary>
    public class Serviceitem
    {
        public int serviceitms_id { get; set; }
        public int sale_id { get; set; }
        public int supplier_id { get; set; }
        public string? service_name { get; set; }
        public decimal quantity { get; set;}
        public decimal sale_price { get; set; }
        public decimal subtotal { get; set; }
        public decimal Netamount { get; set; }
        public decimal discountper { get; set; }
        public decimal discount { get; set; }
        public decimal GSTper { get; set; }
        public decimal GSTamount { get; set; }
        public decimal cessper { get; set; }
        public decimal cessamount { get; set; }
        public string? Unit { get; set; }
        public string? Detail { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
