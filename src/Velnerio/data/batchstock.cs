/*
 * Batch quantity record for a product, tied to a transaction through trans_id and transtype.
 */
using System;

namespace Velnerio.data
{
    public class batchstock
    {
        public int id { get; set; }
        public int product_id { get; set; }
        public decimal quantity { get; set; }
        public int spitem_id { get; set; }
        public int trans_id { get; set; }
        /// <summary>
        /// Dates are DateTime here, while batchStock uses DateOnly; the two class names differ only
        /// in case.
        /// </summary>
        public  DateTime mfgdate { get; set; }
        public DateTime expirydate { get; set; }
        public string batchno { get; set; }
        public string slotno { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string transtype { get; set; }
    }
}
