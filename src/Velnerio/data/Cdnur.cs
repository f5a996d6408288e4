using System;
using System.Collections.Generic;

namespace Velnerio.data
{
    /// <summary>
    /// Has no counterparty GSTIN, unlike Cdnr, so notes are not grouped by party.
    /// </summary>
    public class Cdnur
    {
        public string Nt_Num { get; set; }  // Note Number
        public string Nt_Dt { get; set; }   // Note Date
        public string Ntty { get; set; }    // Note Type (D for Debit, C for Credit)
        public decimal Val { get; set; }    // Total Note Value
        public string Typ { get; set; }
        public string Pos { get; set; }     // Place of Supply
        public List<ItemCDUR> Itms { get; set; }  // List of Items
    }

    /// <summary>
    /// Num is the item's serial position within its note.
    /// </summary>
    public class ItemCDUR
    {
        public int Num { get; set; }  // Serial Number
        public ItemDetailCDUR Itm_Det { get; set; }  // Item Details
    }

}
