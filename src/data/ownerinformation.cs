/*
 * The company owner's profile: name, address, bank and tax identifiers, and settings held as
 * strings (Work, BillType, AllowNegative). The services GSTR-1 takes GSTno from it as the filer's
 * GSTIN and writes no JSON when no profile is found.
 */
namespace Velnerio.data
{
    public class ownerinformation
    {
        public int ID { get; set; }
        public string OwnerName { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string Phoneno { get; set; }
        public string email { get; set; }
        public string GSTno { get; set; }
        public string Adhaarno { get; set; }
        public string PanNo { get; set; }
        public string Bankname { get; set; }
        public string AccNo { get; set; }
        public string IFSCcode { get; set; }
        public string Work { get; set; }
        public string BillType { get; set; }
        public string AllowNegative { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string StateCode { get; set; }
        public string Pincode { get; set; }
    }
}
