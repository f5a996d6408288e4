/*
 * Lookup row that pairs a SAC_CD code with its description; both may be null.
 */
namespace Velnerio.data
{
    public class sac_hsn
    {
        public int ID { get; set; }
        public string? SAC_CD { get; set; }
        public string? SAC_Description { get; set; }
    }
}
