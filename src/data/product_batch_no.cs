/*
 * Batch quantity record for a product tied to a transaction by trans_id and transtype, with dates
 * as DateOnly.
 */
using System;

namespace Velnerio.data
{
    /// <summary>
    /// Named batchStock; C# treats it as distinct from batchstock, which uses DateTime.
    /// </summary>
    public class batchStock
    {
        public int id { get; set; }
        public int product_id { get; set; }
        public int spitem_id { get; set; }
        public string transtype { get; set; }
        public int trans_id { get; set; }
        public decimal quantity { get; set; }
        public DateOnly mfgdate { get; set; }
        public DateOnly expirydate { get; set; }
        public string batchno { get; set; }

        public string slotno { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
