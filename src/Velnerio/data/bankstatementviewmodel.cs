/*
 * Display form of a BankStatement row. It drops the company, login, related account and Reconciled
 * fields, shows the bank account by name, and adds a MatchStatus string.
 */
using System;

namespace Velnerio.data
{
    public class BankStatementViewModel
    {
        public int ID { get; set; }
        public DateOnly Date { get; set; }
        public DateOnly PostDate { get; set; }
        public string Description { get; set; }
        public string Referencenumber { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Balance { get; set; }
        public string bankaccountname { get; set; }
        public string MatchStatus { get; set; }
    }
}
