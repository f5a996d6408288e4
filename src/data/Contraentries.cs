/*
 * Records moving amount from from_account_id to to_account_id on entry_date, with serialnumber,
 * recon and banktranid as on the sales and payment records.
 */
using System;

namespace Velnerio.data
{
    public class Contraentries
    {
        public int contra_id { get; set; }
        public DateOnly entry_date { get; set; }
        public int from_account_id { get; set; }
        public int to_account_id { get; set; }
        public decimal amount { get; set; }
        public string description { get; set; }
        public int companyid { get; set; }
        public int loginid { get;set; } 
        public int serialnumber { get;set; }
        public int recon { get; set; }
        public int banktranid { get; set; }
    }
}
