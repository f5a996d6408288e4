namespace Velnerio
{
    // A unit as AddEditUnitConverForm lists it.
    public class UnitItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        // AddEditUnitConverForm reads the chosen unit's name as its text
        public override string ToString() => Name;
    }
}
