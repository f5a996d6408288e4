/*
 * Role record with a role name and a free-text permission string for a company.
 */
namespace Velnerio.data
{
    public class user_roles
    {
        public int role_id { get; set; }
        public string? role_name { get; set; }
        public string? permission { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
