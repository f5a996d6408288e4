/*
 * Record keyed by supplier_id that describes a service: service_name, HSNcode, cost_price, Unit,
 * gst, cess and category.
 */
namespace Velnerio.data
{
    public class suppliers
    {
        public int supplier_id { get; set; }
        /// <summary>
        /// service_name is the only non-nullable string in this class.
        /// </summary>
        public string service_name { get; set; }
        public string? HSNcode { get; set; }
        public string? Description { get; set; }
        public decimal cost_price { get; set; }
        public string? Unit { get; set; }
        public decimal gst { get; set; }
        public string? category { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public decimal cess {  get; set; }
    }
}
