/*
 * Header row for one production run, with the produced item, quantity, total and per-unit cost,
 * batch number and expiry date, owned by a company and a login.
 */
using System;

namespace Velnerio.data
{
    public class ManufactureProcess
    {
        public int Id { get; set; }
        public DateOnly ManufactureDate { get; set; }
        public int ProductItemId { get; set; }
        public decimal QuantityProduced { get; set; }
        public decimal TotalCost { get; set; }
        /// <summary>
        /// Nothing here keeps CostPerUnit equal to TotalCost / QuantityProduced (500 over 20 units
        /// gives 25), so code that changes one must update the other.
        /// </summary>
        public decimal CostPerUnit { get; set; }
        public DateOnly ExpiryDate { get; set; }
        public string batchno {  get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
