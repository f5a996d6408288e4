/*
 * Named tax percentage, stored as a decimal, for one companyid.
 */
namespace Velnerio.data
{
    public class tax_settings
    {
        public int tax_id { get; set; }
        public string? tax_name { get; set; }
        public decimal tax_percentage { get; set; }
        public int companyid { get; set; }
    }
}
