/*
 * Two enums: document direction and shipping progress of an order.
 */
namespace Velnerio.data
{
    public enum type_enum { sales, purchase }

    public enum shipping_enum { pending, shipped, delivered }
}
