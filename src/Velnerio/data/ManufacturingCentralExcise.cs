/*
 * Excise line that points to a manufacture process through ManufactureProcessId. It holds
 * product_id, quantity and unit with BED and NCCR rates and amounts, and ProductName keeps the
 * name next to the id.
 */
namespace Velnerio.data
{
    public class ManufacturingCentralExcise
    {
        public int Id { get; set; }
        public int ManufactureProcessId { get; set; }
        public int product_id { get; set; }
        public decimal quantity { get; set; }
        public string Unit { get; set; }
        public decimal BEDRate { get; set; }
        /// <summary>
        /// Amounts are stored next to their rates and are not derived here, so changing a rate
        /// leaves its amount as it was.
        /// </summary>
        public decimal BEDAmount { get; set; }
        public decimal NCCRRate { get; set; }
        public decimal NCCRAmount { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string ProductName { get; set; }
    }
}
