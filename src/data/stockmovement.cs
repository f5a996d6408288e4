/*
 * Holds closingstock, stockQty and averageprice for a movement_date; no product field is present.
 */
namespace Velnerio.data
{
    public class stock_movements
    {
        public int stock_movements_id { get; set; }
        public decimal closingstock { get; set; }
        public decimal stockQty { get; set; }
        public decimal averageprice { get; set; }

        public DateOnly movement_date {  get; set; }

        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
