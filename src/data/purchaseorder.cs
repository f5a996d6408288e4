/*
 * Purchase order for a supplier with dates, total and a status enum.
 */
using System;

namespace Velnerio.data
{
    public class purchase_order
    {
        public int purchase_order_id { get; set; }
        public int supplier_id { get; set; }
        public DateOnly order_date { get; set; }
        public DateOnly expected_date { get; set; }
        public purchase_status_enum status { get; set; }
        public decimal total_amount { get; set; }
    }

    /// <summary>
    /// Unnumbered members take 0, 1 and 2 in order, so reordering them changes their numeric
    /// values.
    /// </summary>
    public enum purchase_status_enum
        {
            Pending,
            Approved,
            Received,
        }
}
