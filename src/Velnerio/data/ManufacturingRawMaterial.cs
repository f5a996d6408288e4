/*
 * One raw material used by a manufacture process, naming the PurchaseItemId with its quantity,
 * unit, Cost and total, plus ProductName as text. total is stored as given and is not computed
 * here from QuantityUsed and Cost.
 */
namespace Velnerio.data
{
    public class ManufacturingRawMaterial
    {
        public int Id { get; set; }
        public int ManufactureProcessId { get; set; }
        public int PurchaseItemId { get; set; }
        public decimal QuantityUsed { get; set; }
        public decimal Cost { get; set; }
        public string Unit { get; set; }
        public decimal total {  get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string ProductName { get; set; }

    }
}
