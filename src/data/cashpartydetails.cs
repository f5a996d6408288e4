/*
 * A plain record of a party's address, state, contact and pincode, keyed by id and carrying type,
 * related_id, companyid and loginid; it has no behaviour of its own.
 */
namespace Velnerio.data
{
    public class cashpartydetails
    {
        public int id { get; set; }
        public string type { get; set; }
        public int related_id { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string stateCode { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string Pincode { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
