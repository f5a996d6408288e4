/*
 * Holds one row of an indirect expense report: payment date, account, cash and bank amounts,
 * method, voucher number, TDS amount and description.
 */
using System;
namespace Velnerio.data
{
    public class IndirectExpenseReportVM
    {
        public DateOnly PaymentDate { get; set; }
        public string AccountName { get; set; }
        public decimal CashAmount { get; set; }
        public decimal BankAmount { get; set; }
        public string PaymentMethod { get; set; }
        public int VoucherNo { get; set; }
        public decimal TDSAmount { get; set; }
        public string Description { get; set; }
    }
}
