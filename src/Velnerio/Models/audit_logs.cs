/*
 * Records an action and its user_id; timestamp keeps only the date.
 */
namespace Velnerio.data
{
    public class audit_logs
    {
        public int log_id { get; set; }
        public string? action { get; set; }
        public string? user_id { get; set; }
        public DateOnly timestamp { get; set; }
    }
}
