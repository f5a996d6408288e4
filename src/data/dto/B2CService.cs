namespace Velnerio.data;

public class VehicleType
{
    public string Name { get; set; } // e.g., "Regular", "FOV"
    public string Code { get; set; } // e.g., "R", "O"

    public VehicleType(string name, string code)
    {
        Name = name;
        Code = code;
    }

    /// <summary>
    /// Anything that shows items through ToString shows Name, never Code.
    /// </summary>
    public override string ToString()
    {
        return Name; // Display Name in Dropdown
    }
}
