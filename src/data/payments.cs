/*
 * Payment record against account_id with amount_paid, balance, method, date and description, plus
 * cheque and bank details and serialnumber, recon and banktranid.
 */
namespace Velnerio.data
{
    public class payments
    {
        public int payment_id { get; set; }
        public int account_id { get; set; }
        public decimal balance { get; set; }
        public string payment_method { get; set; }
        public decimal amount_paid { get; set; }
        public DateOnly payment_date { get; set; }
        public string description {  get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public int serialnumber { get; set; }
        public string Chequeno { get; set; }
        /// <summary>
        /// chqdate is text, so no date format is checked here, unlike payment_date.
        /// </summary>
        public string chqdate { get; set; }

        public string Bankname { get; set; }
        public int recon { get; set; }
        public int banktranid { get; set; }
    }
}
