/*
 * Feedback record linking customer_id and sale_id with an integer rating and comments; nothing
 * here limits rating's range.
 */
namespace Velnerio.data
{
    public class customers_feedback
    {
        public int feedback_id { get; set; }
        public int customer_id { get; set; }
        public int sale_id { get; set; }
        public int rating { get; set; }
        public string? comments { get; set; }
        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
