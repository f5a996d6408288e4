/*
 * One conversion of a product between a base unit and another unit by ConversionFactor, stored per
 * company; models.UnitConversionList reads these rows.
 */
namespace Velnerio.data
{
    public class unitconversions
    {
        public int Id { get; set; }
        public int Productid { get; set; }
        public string BaseUnit { get; set; }
        public string ConvertedUnit { get; set; }
        public decimal ConversionFactor { get; set; }
        public string type { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
