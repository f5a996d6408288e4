/*
 * Pairs one statementID with one ledgerID; both are plain ints.
 */
namespace Velnerio.data
{
    public class automatches
    {
        public int statementID { get; set; }
        public int ledgerID {  get; set; }
    }
}
