/*
 * Holds one account's party details: contact, address, city, state and state code, pincode, and
 * GST, Aadhaar and PAN numbers. It is tied to its ledger account by account_id and kept per
 * company and login by companyid and loginid.
 */
namespace Velnerio.data
{
    public class Account_details
    {
        public int detail_id { get; set; }
        public int account_id { get; set; }
        public string account_type { get; set; }
        public string company_name { get; set; }
        public string phone_no { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string StateCode { get; set; }
        public string gst_no { get; set; }
        public string adhaar_no { get; set; }
        public string panno { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string Pincode { get; set; }
    }
}
