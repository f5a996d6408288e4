/*
 * Holds income tax return inputs. ITRData carries identity strings, nullable income and expense
 * amounts, a non-nullable TaxPaid, and IncomeSource and TDSDetail lists that start empty so
 * entries can be added at once.
 */
namespace Velnerio.data;

    public class ITRData
    {
        public string? TaxType { get; set; }
        public string? PAN { get; set; }
        public string? BusinessName { get; set; }
        public string? GSTIN { get; set; }
        /// <summary>
        /// Nullable amounts let a caller tell unset from zero, while TaxPaid reads 0 when unset.
        /// </summary>
        public decimal? Salary { get; set; }
        public decimal? Revenue { get; set; }
        public decimal? Expenses { get; set; }
        public decimal? Deductions { get; set; }
        public decimal TaxPaid { get; set; }
        public List<IncomeSource> IncomeSources { get; set; } = new();
        public List<TDSDetail> TDSList { get; set; } = new();
    }
    public class IncomeSource
    {
        public string? Type { get; set; }
        public decimal Amount { get; set; }
    }
    public class TDSDetail
    {
        public string? DeductorName { get; set; }
        public string? TAN { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal TDSAmount { get; set; }
    }
