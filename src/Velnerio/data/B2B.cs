/*
 * Groups a list of Invoice entries under one ctin value; GSTJson keeps a list of these in b2b.
 */
using System.Collections.Generic;

namespace Velnerio.data
{
    public class B2B
    {
        public string ctin { get; set; }
        public List<Invoice> inv { get; set; }
    }
}
