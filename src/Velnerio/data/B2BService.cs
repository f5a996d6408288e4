/*
 * Has the same shape as B2B, but its inv list holds ServiceInvoice entries instead of Invoice
 * ones.
 */
using System.Collections.Generic;

namespace Velnerio.data
{
    public class B2BService
    {
        public string ctin { get; set; }
        public List<ServiceInvoice> inv { get; set; }
    }

    
}
