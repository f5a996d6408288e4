/*
 * Lookup row that pairs an HSN_CD code with its description; both may be null.
 */
using SkiaSharp;

namespace Velnerio.data
{
    public class hsn_sac
    {
        public int ID {  get; set; }
        public string? HSN_CD { get; set; }
        public string? HSN_Description { get; set; } 
    }
}
