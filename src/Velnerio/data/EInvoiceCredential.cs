/*
 * Stores per-company connection settings for two services side by side: an EInv-prefixed group and
 * an Ewb-prefixed group. Each group has a client id and secret, a user name and password, and
 * base, token and API URL strings. Each group also caches its last token with a nullable expiry,
 * and an IsActive flag sits on the whole record.
 */
using System;

namespace Velnerio.data
{
    public class EInvoiceCredential
    {
        public int Id { get; set; }
        public int CompanyId { get; set; }
        public int loginid { get; set; }
        public string EInvClientId { get; set; }
        public string EInvClientSecret { get; set; }
        public string EInvUserName { get; set; }
        public string EInvPassword { get; set; }
        public string EInvBaseUrl { get; set; }
        public string EInvTokenUrl { get; set; }
        public string EInvApiUrl { get; set; }
        public string EwbClientId { get; set; }
        public string EwbClientSecret { get; set; }
        public string EwbUserName { get; set; }
        public string EwbPassword { get; set; }
        public string EwbBaseUrl { get; set; }
        public string EwbTokenUrl { get; set; }
        public string EwbApiUrl { get; set; }
        public string LastEInvToken { get; set; }
        /// <summary>
        /// A null expiry means none has been stored, so any code that checks token freshness must
        /// handle null before comparing times.
        /// </summary>
        public DateTime? EInvTokenExpiry { get; set; }
        public string LastEwbToken { get; set; }
        public DateTime? EwbTokenExpiry { get; set; }
        public bool IsActive { get; set; }
    }
}
