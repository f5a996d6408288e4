/*
 * Pairs a display Name with a Code; both are set in the constructor and stay settable afterward.
 */
namespace Velnerio.data;

public class TransportMode
{
    public string Name { get; set; }
    public string Code { get; set; }

    public TransportMode(string name, string code)
    {
        Name = name;
        Code = code;
    }
    public override string ToString()
    {
        return Name; // Display Name in Dropdown
    }
}
