/*
 * Notification message for a user_id, with type, related_id and a text status; created_at is
 * DateOnly, so no time of day is stored.
 */
namespace Velnerio.data
{
    public class notifications
    {
        public int notification_id { get; set; }
        public int related_id { get; set; }
        public string type { get; set; }
        public string message { get; set; }
        public int user_id { get; set; }
        public string status { get; set; }
        public DateOnly created_at { get; set; }

        public int companyid { get; set; }
        public int loginid { get; set; }
    }
}
