namespace Velnerio
{
    // Set by the Admin and Reports windows' Login buttons when they hand back to the login window.
    public static class AppState
    {
        public static bool ReturningFromAdmin { get; set; }
    }
}
