/*
 * One TDS entry against an account: an Amount, a TransactionType string, a DateOnly date and a
 * Description, scoped by company and login.
 */
using System;

namespace Velnerio.data
{
    public class TDSTransaction
    {
        public int ID { get; set; }
        public int account_id { get; set; }
        public decimal Amount { get; set; }
        public string TransactionType { get; set; }
        public DateOnly TransactionDate { get; set; }
        public string Description { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
