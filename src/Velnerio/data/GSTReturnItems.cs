/*
 * Declares plain property holders for GSTR-1 return data, with no behaviour of their own; every
 * amount is decimal, so sums of money avoid binary floating-point rounding.
 */
using System.Collections.Generic;

namespace Velnerio.data
{
    // GSTR-1 JSON sections: B2B invoices, B2CS summaries, CDNUR item details, HSN summary lines
    public class Invoice
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        /// <summary>
        /// Not initialized here, so a new Invoice has a null itms until a list is assigned.
        /// </summary>
        public List<Item> itms { get; set; }
    }

    /// <summary>
    /// Per-rate tax figures of one invoice line, with the same six amount fields as
    /// ServiceItemDetails.
    /// </summary>
    public class ItemDetails
    {
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// One summary row; unlike ItemDetails it also carries sply_ty, typ and pos alongside the
    /// amounts.
    /// </summary>
    public class B2CS
    {
        public string sply_ty { get; set; }
        public string typ { get; set; }
        public string pos { get; set; }
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Uses PascalCase properties and holds only four amounts, unlike the other item types.
    /// </summary>
    public class ItemDetailCDUR
    {
        public decimal Txval { get; set; }
        public decimal Rt { get; set; }
        public decimal Iamt { get; set; }
        public decimal Csamt { get; set; }
    }

    /// <summary>
    /// HSNItem has a num and no val, while HSN2 below has val and no num.
    /// </summary>
    public class HSNItem
    {
        public int num { get; set; }
        public string hsn_sc { get; set; }
        public string desc { get; set; }
        public string uqc { get; set; }
        public decimal qty { get; set; }
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Filled by models.getHSNEXCEL, whose query aliases its columns with these property names; val
    /// there is subtotal plus GST plus cess.
    /// </summary>
    public class HSN2
    {
        public string hsn_sc { get; set; }
        public string desc { get; set; }
        public string uqc { get; set; }
        public decimal qty { get; set; }
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public decimal val { get; set; }
    }

    /// <summary>
    /// Unlike HSN2, it keeps a supplyType text, so rows of different supply types stay distinct.
    /// </summary>
    public class HSNRawItem
    {
        public string Hsn_sc { get; set; }
        public string Decs { get; set; }
        public string UQC { get; set; }
        public decimal QTY { get; set; }
        public decimal Txval { get; set; }
        public decimal rate { get; set; }
        public string supplyType { get; set; }
        public decimal Iamt { get; set; }
        public decimal Camt { get; set; }
        public decimal Samt { get; set; }
        public decimal Csamt { get; set; }
        public decimal VAL { get; set; }
    }

    /// <summary>
    /// Same shape as Invoice, but its itms list holds ServiceItem rather than Item.
    /// </summary>
    public class ServiceInvoice
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        public List<ServiceItem> itms { get; set; }
    }

    public class ServiceItemDetails
    {
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
