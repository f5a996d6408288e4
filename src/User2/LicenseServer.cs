namespace Velnerio.User2
{
    // Where the licence server is; VELNERIO_LICENSE_SERVER points the program at another address.
    public static class LicenseServer
    {
        public static string BaseUrl =>
            Environment.GetEnvironmentVariable("VELNERIO_LICENSE_SERVER") ?? "https://licensing.example/api/dura/";
    }
}
