/*
 * Carries opening and closing stock as value, quantity and average cost groups; averagecostos sits
 * with the opening figures.
 */
namespace Velnerio.data
{
    public class closingstockmodel
    {
        public decimal closingstock { get; set; }
        public decimal closingstockqty { get; set; }
        public decimal averagecost { get; set; }
        public decimal openingstock { get; set; }
        public decimal openingstockqty { get; set; }
        public decimal averagecostos { get; set; }
        
    }
}
