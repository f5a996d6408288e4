/*
 * One expense charged to a manufacture process: ExpenseAccount is an int account id, Amount is the
 * charge, and ExpenseName keeps the text name next to the id.
 */
namespace Velnerio.data
{
    public class ManufacturingExpense
    {
        public int Id { get; set; }
        public int ManufactureProcessId { get; set; }
        public int ExpenseAccount { get; set; }
        public decimal Amount { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
        public string ExpenseName { get; set; }

    }
}
