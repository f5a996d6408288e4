namespace Velnerio
{
    // A unit as AddEditUnitConverForm lists it.
    public class UnitItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
