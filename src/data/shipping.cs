/*
 * Shipment record for a sale with carrier, tracking_number, shipping_date, deivery_date and a
 * status enum.
 */
using System;

namespace Velnerio.data
{
    public class shipping
    {
        public int shipping_id { get; set; }
        public int sale_id { get; set; }
        public string? carrier { get; set; }
        public string? tracking_number { get; set; }
        public DateOnly shipping_date { get; set; }
        public DateOnly deivery_date { get; set; }
        public shipping_enum status { get; set; }
    }
}
