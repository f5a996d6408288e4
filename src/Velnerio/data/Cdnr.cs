using System.Collections.Generic;

namespace Velnerio.data
{
    /// <summary>
    /// PascalCase names here, unlike the lowercase keys in B2B and B2CL; the emitted key casing
    /// depends on serializer settings.
    /// </summary>
    public class Cdnr
    {
        public string Ctin { get; set; }
        public List<NoteCDR> Nt { get; set; }
    }

    public class NoteCDR
    {
        public string Nt_Num { get; set; }  // Note Number
        public string Nt_Dt { get; set; }   // Note Date
        public string Ntty { get; set; }    // Note Type (D for Debit, C for Credit)
        public decimal Val { get; set; }    // Total Invoice Value
        public string Pos { get; set; }     // Place of Supply
        public string Rchrg { get; set; }   // Reverse Charge (Y/N)
        public List<ItemCDR> Itms { get; set; }  // List of Items
        public string Inv_Typ { get; set; } // Type of Invoice
    }

    public class ItemCDR 
    {
        public ItemDetailCDR Itm_Det { get; set; }
        public int Num { get; set; }
    }

    /// <summary>
    /// Unlike ItemDetails2, this carries CGST, SGST and IGST amounts side by side; which of them
    /// are non-zero is left to whoever fills it.
    /// </summary>
    public class ItemDetailCDR
    {
        /// <summary>
        /// Amounts are stored as given; nothing here recomputes them from Txval and Rt.
        /// </summary>
        public decimal Txval { get; set; }  // Taxable Value
        public decimal Rt { get; set; }     // Rate
        public decimal Csamt { get; set; }  // Cess Amount
        public decimal Camt { get; set; }   // CGST Amount
        public decimal Samt { get; set; }   // SGST Amount

        public decimal Iamt { get; set; }   // IGST Amount
    }
}
