/*
 * Nests one invoice shape three levels deep: B2CL groups InvoiceL entries under a pos string, each
 * InvoiceL lists Item2 rows, and each Item2 points at one ItemDetails2 that carries the amounts.
 * Item is a parallel row type that pairs num with ItemDetails instead.
 */
using System.Collections.Generic;

namespace Velnerio.data
{
    public class B2CL
    {
        public string pos { get; set; }
        public List<InvoiceL> inv { get; set; }
    }

    
    public class InvoiceL
    {
        public string inum { get; set; }
        public string idt { get; set; }
        /// <summary>
        /// val is decimal, so money stays exact to the cent, while idt is a plain string in
        /// whatever date format the caller writes.
        /// </summary>
        public decimal val { get; set; }
        public List<Item2> itms { get; set; }
    }

    public class Item2
    {
        public int num { get; set; }
        public ItemDetails2 itm_det { get; set; }
    }

    public class Item
    {
        public int num { get; set; }
        public ItemDetails itm_det { get; set; }
    }

    public class ItemDetails2
    {
        public decimal txval { get; set; }
        public decimal rt { get; set; }  // IGST Rate
        public decimal iamt { get; set; }  // IGST Amount
        public decimal csamt { get; set; }  // Cess Amount

    }
}
