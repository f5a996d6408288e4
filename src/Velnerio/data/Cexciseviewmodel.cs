/*
 * Display form of one excise line for a manufacture process, pairing BED and NCCR rates with their
 * amounts; unlike ManufacturingCentralExcise it names the item as text and keeps date as a string.
 */
namespace Velnerio.data
{
    public class Cexciseviewmodel
    {
        public int Id { get; set; }
        public int ManufactureProcessId { get; set; }
        public string item { get; set; }
        public decimal quantity { get; set; }
        public string Unit { get; set; }
        public decimal BEDRate { get; set; }
        public decimal BEDAmount { get; set; }
        public decimal NCCRRate { get; set; }
        public decimal NCCRAmount { get; set; }
        public string batchno { get; set; }
        public string date { get; set; }

    }
}
