/*
 * Logs one reconciliation, linking the transaction named by TransactionType and TransactionID to a
 * BankTransactionId on the Reconciledate, with company and login ids.
 */
using System;

namespace Velnerio.data
{
    public class ReconciliationAudit
    {
        public int AuditId { get; set; }
        public string TransactionType { get; set; }
        public int TransactionID { get; set; }
        public int BankTransactionId { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public DateOnly Reconciledate { get; set; }
    }
}
