/*
 * Financial year span from start_date to end_time with a Label, plus profitandloss and closing
 * stock figures, each group with its own last-updated date.
 */
namespace Velnerio.data
{
    public class financial_year
    {
        public int financial_year_id { get; set; }
        public DateOnly start_date { get; set; }
        public DateOnly end_time { get; set; }
        public string Label { get; set; }

        public decimal profitandloss {  get; set; }
        public string type { get; set; }
        public DateOnly lastupdatedPL {  get; set; }
        public decimal closingstock {  get; set; }
        public decimal averagecostprice {  get; set; }
        public DateOnly lastupdatedstock {  get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
