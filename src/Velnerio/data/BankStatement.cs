/*
 * Holds one bank statement line with a transaction Date and a PostDate, separate debit and credit
 * amounts and the running Balance, tied to a company, a login and accounts by int ids.
 */
using System;

namespace Velnerio.data
{
    public class BankStatement
    {
        public int ID { get; set; }
        public DateOnly Date { get; set; }
        public DateOnly PostDate { get; set; }
        public string Description { get; set; }
        public string Referencenumber { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Balance { get; set; }
        public int bankaccount_id { get; set; }
        public int realtedaccount_id { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        /// <summary>
        /// Reconciled is an int rather than a bool, and it is 0 when a row is built without setting
        /// it.
        /// </summary>
        public int Reconciled { get; set; }
    }
}
