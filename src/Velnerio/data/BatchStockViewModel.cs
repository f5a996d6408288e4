/*
 * Carries one batch stock movement for display: the product, the source named by transtype plus
 * trans_id, batch and slot labels, manufacture and expiry dates, and the quantity moved.
 */
using System;

namespace Velnerio.data
{
    public class batchstockViewModel
    {
        public int id { get; set; }
        public int product_id { get; set; }
        public string product_name { get; set; }
        public int spitem_id { get; set; }
        public string transtype { get; set; }
        public int trans_id { get; set; }
        public int serialno { get; set; }
        public decimal quantity { get; set; }
        /// <summary>
        /// DateOnly fields default to 0001-01-01 when left unset, not to null.
        /// </summary>
        public DateOnly mfgdate { get; set; }
        public DateOnly expirydate { get; set; }
        public string batchno { get; set; }
        public string slotno { get; set; }
        public DateOnly trans_date { get; set; }
        public int Balance { get; set; }

    }
}
