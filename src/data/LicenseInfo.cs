namespace Velnerio.data
{
    // The licence server's answer about a phone number.
    public class LicenseInfo
    {
        public string PhoneNo { get; set; }
        public string License { get; set; }
        public string status { get; set; }
        /// <summary>
        /// An unset restore stays 0, since int has no null.
        /// </summary>
        public int restore { get; set; }
    }
}
