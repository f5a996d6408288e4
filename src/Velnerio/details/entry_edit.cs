namespace Velnerio.details
{
    // Named by `using static` in Velnerio/data/entities.cs; it holds nothing that file reads.
    public static class entry_edit
    {
    }
}
