/*
 * Return record with a type, related_id, return_date and total_return_amount.
 */
namespace Velnerio.data
{
    public class returns
    {
        public int returns_id { get; set; }
        public type_enum type { get; set; }
        public int related_id { get; set; }
        public DateOnly return_date { get; set; }
        public decimal total_return_amount { get; set; }
    }
}
