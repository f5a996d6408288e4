/*
 * Term record keyed by term_id with a Commencement date and a free-text status.
 */
using System;

namespace Velnerio.data
{
    public class payment_terms
    {
        public int term_id { get; set; }
        public DateOnly Commencement { get; set; }
        public string status { get; set; }
        public int  companyid { get; set; }
        public int loginid { get; set; }
    }
}
