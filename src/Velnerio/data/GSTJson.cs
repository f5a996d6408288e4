/*
 * Root object that gathers the gstin, fp, version and hash strings with one list per section (b2b,
 * b2cl, b2cs, cdnr, cdnur) and a single HSN wrapper whose data list holds the HSN rows.
 */
using System.Collections.Generic;

namespace Velnerio.data
{
    public class GSTJson
    {

        public string gstin { get; set; }
        public string fp { get; set; }
        public string version { get; set; }
        public string hash { get; set; }
        public List<B2B> b2b { get; set; }
        public List<B2CL> b2cl { get; set; }
        public List<B2CS> b2cs { get; set; }
        public List<Cdnr> cdnr { get; set; }
        public List<Cdnur> cdnur { get; set; }
        public HSN hsn { get; set; }
    }

    public class HSN
    {
        public List<HSNItem> data { get; set; }
    }
}
