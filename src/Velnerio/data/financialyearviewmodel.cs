/*
 * One financial year, with its start and end dates as strings and a display label.
 */
namespace Velnerio.data
{
    public class financialyearViewModel
    {
        public int ID { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string label { get; set; }
    }
}
