/*
 * A login user row: name, password hash, contact details, a role_id and the company and login it
 * belongs to.
 */
namespace Velnerio.data
{
    public class user
    {
        public int user_id { get; set; }
        public string username { get; set; }
        public string password_hash { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public int role_id { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
